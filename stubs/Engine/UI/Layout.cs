// Stand-in for UnityEngine.UI.LayoutElement and CanvasScaler (engine stand-in, headless): keep their settings; lay out nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public float minHeight { get; set; } = -1f;
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}
}
