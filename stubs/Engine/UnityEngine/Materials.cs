// Stand-in for UnityEngine.Material, Shader, Texture, Texture2D, RenderTexture and Sprite (engine stand-in, headless): keep their values and properties, render nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		internal Shader() { }

		// Every shader counts as included in the build: Find gives the one shader of that name.
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader shader)) found[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	public class Material : Object
	{
		// The property table: colours, floats and textures by name; texture offsets and scales by texture name.
		internal Dictionary<string, object> values = new Dictionary<string, object>();
		internal Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		internal Object owner; // the renderer whose own copy this is

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		internal Material(Material source)
		{
			name = source.name + " (Instance)";
			shader = source.shader;
			values = new Dictionary<string, object>(source.values);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return values.TryGetValue("_MainTex", out object t) ? (Texture)t : null; } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string name) { return values.ContainsKey(name) || offsets.ContainsKey(name) || scales.ContainsKey(name); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return values.TryGetValue(name, out object c) && c is Color color ? color : default(Color); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
	}

	public class Texture : Object
	{
		internal int widthValue, heightValue;

		internal Texture() { }

		public int width { get { return widthValue; } }
		public int height { get { return heightValue; } }
	}

	public class Texture2D : Texture
	{
		internal Texture2D() { }
		public Texture2D(int width, int height) { widthValue = width; heightValue = height; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

		public static Texture2D whiteTexture { get; } = new Texture2D(4, 4) { name = "UnityWhite" };

		// No pixels are kept: reading and applying them does nothing.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// Lays the textures side by side in one row (with padding between them), resizes this texture to hold
		// them, and gives each one's place as a 0-1 rect, in the order given.
		public Rect[] PackTextures(Texture2D[] textures, int padding)
		{
			var rects = new Rect[textures.Length];
			int total = 0, tallest = 0;
			foreach (Texture2D t in textures)
			{
				total += t.width;
				if (t.height > tallest) tallest = t.height;
			}
			total += padding * System.Math.Max(0, textures.Length - 1);
			widthValue = System.Math.Max(1, total);
			heightValue = System.Math.Max(1, tallest);
			int x = 0;
			for (int i = 0; i < textures.Length; i++)
			{
				rects[i] = new Rect((float)x / widthValue, 0f, (float)textures[i].width / widthValue, (float)textures[i].height / heightValue);
				x += textures[i].width + padding;
			}
			return rects;
		}
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { widthValue = width; heightValue = height; }

		public static RenderTexture active { get; set; }
	}

	public class Sprite : Object
	{
		internal Texture2D texture;

		internal Sprite() { }

		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}
}
