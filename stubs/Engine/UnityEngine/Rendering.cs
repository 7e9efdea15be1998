// Stand-in for UnityEngine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer, MeshFilter, Projector, TextMesh, Terrain, Canvas, LensFlare, FlareLayer, GUILayer; engine stand-in, headless): keep what they are given, draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		// Starts with one blank material, as a renderer in a scene has one.
		Material[] shared = { new Material { name = "Default-Material" } };

		public bool enabled { get; set; } = true;
		public bool useLightProbes { get; set; } = true;
		// Nothing is drawn: a renderer counts as visible when it would be drawn.
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
		}

		// Reading material(s) gives this renderer its own copy of each shared material, made once, as Unity does.
		Material Own(int i)
		{
			Material m = shared[i];
			if (m != null && m.owner != this) shared[i] = m = new Material(m) { owner = this };
			return m;
		}

		public Material material
		{
			get { return shared.Length > 0 ? Own(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++) Own(i);
				return (Material[])shared.Clone();
			}
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		// Starts with a blank mesh, as a skinned renderer in a scene has one.
		public Mesh sharedMesh { get; set; } = new Mesh { name = "Blank Mesh" };
		public Transform[] bones { get; set; } = new Transform[0];
	}

	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[2];
		internal Color startColor = Color.white, endColor = Color.white;

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) System.Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public void Clear() { }
	}

	public class MeshFilter : Component
	{
		Mesh meshValue = new Mesh { name = "Blank Mesh" };
		// Reading mesh gives this filter its own copy of the shared mesh, made once, as Unity does.
		public Mesh mesh
		{
			get
			{
				if (meshValue != null && meshValue.owner != this) meshValue = new Mesh(meshValue) { owner = this };
				return meshValue;
			}
			set { meshValue = value; }
		}
	}

	public class Projector : Behaviour { }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class Terrain : Behaviour
	{
		public bool castShadows { get; set; } = true;
	}

	public class Canvas : Behaviour { }

	public class LensFlare : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class FlareLayer : Behaviour { }

	public class GUILayer : Behaviour { }
}
