// Stand-in for UnityEngine.UI.Graphic, Text and Image (engine stand-in, headless): keep colour, text and sprite; draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		string textValue = "";

		public string text { get { return textValue; } set { textValue = value ?? ""; } }
		public int fontSize { get; set; } = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}
}
