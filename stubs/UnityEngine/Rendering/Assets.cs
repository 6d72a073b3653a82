// Stand-in for Unity's render assets (Shader, Material, MaterialPropertyBlock, Texture, Texture2D, Sprite, TextAsset): they keep their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		internal Shader() { }
		// The shader of that name (there is one of each: none is compiled here).
		internal static Shader Named(string name)
		{
			if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

		// Like Unity's default shaders: a main colour (white) and a main texture.
		internal Material() : this(Shader.Named("Sprites/Default")) { }
		public Material(Shader shader)
		{
			this.shader = shader;
			m_Props["_Color"] = Color.white;
			m_Props["_MainTex"] = null;
		}
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		/// <summary>
		/// Unity answers from the shader's declared properties; this stub answers true only for
		/// names set so far, which are _Color and _MainTex from the constructors plus any given to
		/// a setter.
		/// </summary>
		public bool HasProperty(string name) => m_Props.ContainsKey(name);
		T Get<T>(string name) => m_Props.TryGetValue(name, out var v) && v is T t ? t : default;
		public void SetColor(string name, Color value) => m_Props[name] = value;
		public Color GetColor(string name) => Get<Color>(name);
		public void SetFloat(string name, float value) => m_Props[name] = value;
		public float GetFloat(string name) => Get<float>(name);
		public void SetInt(string name, int value) => m_Props[name] = (float)value;
		public int GetInt(string name) => (int)GetFloat(name);
		public void SetTexture(string name, Texture value) => m_Props[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name);
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public void Clear() => m_Props.Clear();
		public void SetColor(string name, Color value) => m_Props[name] = value;
		public Color GetColor(string name) => m_Props.TryGetValue(name, out var v) && v is Color c ? c : default;
		public void SetFloat(string name, float value) => m_Props[name] = value;
		public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float f ? f : 0f;
		internal void CopyFrom(MaterialPropertyBlock other) { m_Props.Clear(); foreach (var kv in other.m_Props) m_Props[kv.Key] = kv.Value; }
	}

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		internal Texture() { }
		public virtual int width => m_Width;
		public virtual int height => m_Height;
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		// A blank placeholder: 4x4, as Unity makes a texture it could not load.
		internal Texture2D() : this(4, 4) { }
		public Texture2D(int width, int height) { Resize(width, height); }

		// New pixels are opaque white (Unity leaves them undefined).
		public bool Resize(int width, int height)
		{
			m_Width = Math.Max(0, width); m_Height = Math.Max(0, height);
			m_Pixels = new Color[m_Width * m_Height];
			Array.Fill(m_Pixels, Color.white);
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return default;
			x = Math.Clamp(x, 0, m_Width - 1); y = Math.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
		}
		public Color[] GetPixels() => (Color[])m_Pixels.Clone();
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, colors.Length);
		}
		/// <summary>
		/// Empty in this stub: Unity uploads the pixels to the GPU here, but the pixels live only
		/// in this array, so SetPixel and SetPixels already show up in GetPixel and EncodeToPNG.
		/// </summary>
		public void Apply() { }

		// Nothing is drawn, so the screen holds the main camera's clear colour (black without a camera).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var cam = Camera.main;
			var bg = cam != null ? cam.backgroundColor : Color.black;
			bg.a = 1f;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					if (sx >= 0 && sy >= 0 && sx < Screen.width && sy < Screen.height) SetPixel(destX + x, destY + y, bg);
				}
		}

		public byte[] EncodeToPNG() => Png.Encode(m_Width, m_Height, m_Pixels);

		// PNG only (Unity also reads JPEG).
		public bool LoadImage(byte[] data)
		{
			if (!Png.TryDecode(data, out int w, out int h, out var pixels)) return false;
			m_Width = w; m_Height = h; m_Pixels = pixels;
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;

		// A blank placeholder: 100x100 pixels at 100 per unit, pivot at the centre.
		internal Sprite() : this(null, new Rect(0f, 0f, 100f, 100f), new Vector2(50f, 50f), 100f) { }
		Sprite(Texture2D texture, Rect rect, Vector2 pivotPixels, float pixelsPerUnit)
		{
			m_Texture = texture;
			this.rect = rect;
			pivot = pivotPixels;
			this.pixelsPerUnit = pixelsPerUnit;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
			if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
			{
				Debug.LogError("Could not create sprite: the rectangle is outside the texture");
				return null;
			}
			return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit) { name = texture.name };
		}

		/// <summary>
		/// A placeholder sprite has no texture until this is read, then gets a blank white one of
		/// its rect's size; a Unity sprite always has its texture.
		/// </summary>
		public Texture2D texture => m_Texture ??= new Texture2D((int)rect.width, (int)rect.height) { name = name };
		public Rect rect { get; }
		// In pixels from the rect's bottom-left corner, as in Unity.
		public Vector2 pivot { get; }
		public float pixelsPerUnit { get; }
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public string text => Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => (byte[])m_Bytes.Clone();
		public override string ToString() => text;
	}
}
