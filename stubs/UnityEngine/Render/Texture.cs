// Stand-in for the Unity engine: Texture, Texture2D, RenderTexture, Sprite, Font and their enums (pixels held, nothing drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		static Texture2D s_White;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (s_White == null)
				{
					s_White = new Texture2D(4, 4);
					s_White.name = "UnityWhite";
					Color[] c = new Color[16];
					for (int i = 0; i < c.Length; i++)
						c[i] = Color.white;
					s_White.SetPixels(c);
				}
				return s_White;
			}
		}

		Color[] Pixels()
		{
			if (m_Pixels == null || m_Pixels.Length != width * height)
				m_Pixels = new Color[Math.Max(0, width * height)];
			return m_Pixels;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				Pixels()[y * width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			if (width <= 0 || height <= 0)
				return new Color(0f, 0f, 0f, 0f);
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return Pixels()[y * width + x];
		}

		public void SetPixels(Color[] colors)
		{
			Color[] p = Pixels();
			Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
		}

		public Color[] GetPixels()
		{
			return (Color[])Pixels().Clone();
		}

		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		Sprite()
		{
		}

		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(rect.width, rect.height) / pixelsPerUnit;
				Vector2 center = (new Vector2(rect.width, rect.height) * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}
	}

	public sealed class Font : Object
	{
		public Material material { get; set; }

		public Font()
		{
			material = new Material(Shader.Find("GUI/Text Shader"));
			material.mainTexture = new Texture2D(256, 256);
		}

		public Font(string name) : this()
		{
			this.name = name;
		}
	}
}
