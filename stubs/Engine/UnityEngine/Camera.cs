// Stand-in for UnityEngine.Camera and Light (engine stand-in, headless): keep their settings and render nothing; the camera projects points as a perspective camera would.
using System.Linq;

namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point, Area }

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public LightShadows shadows { get; set; } = LightShadows.None;
		public LightType type { get; set; } = LightType.Point;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public int cullingMask { get; set; } = -1;
		public float nearClipPlane { get; set; } = 0.3f;
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }

		/// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Headless.Engine.LiveObjects())
					if (go.CompareTag("MainCamera") && go.activeInHierarchy)
					{
						Camera c = go.GetComponents<Camera>().FirstOrDefault(cam => cam.enabled);
						if (c != null) return c;
					}
				return null;
			}
		}

		public void Render() { }

		// The size in pixels of what the camera draws into: its target texture, else the screen.
		float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// Half the view's height at depth 1, from the vertical field of view.
		float HalfHeight { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		/// <summary>Pixels from the bottom left of the screen; z is the depth in world units in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float aspect = PixelWidth / PixelHeight, half = HalfHeight * local.z;
			if (half == 0f) return new Vector3(PixelWidth * 0.5f, PixelHeight * 0.5f, local.z);
			return new Vector3(
				(local.x / (half * aspect) * 0.5f + 0.5f) * PixelWidth,
				(local.y / half * 0.5f + 0.5f) * PixelHeight,
				local.z);
		}

		/// <summary>The world point under screen pixel (x, y) at depth z in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float aspect = PixelWidth / PixelHeight, half = HalfHeight * position.z;
			var local = new Vector3(
				(position.x / PixelWidth * 2f - 1f) * half * aspect,
				(position.y / PixelHeight * 2f - 1f) * half,
				position.z);
			return transform.position + transform.rotation * local;
		}
	}
}
