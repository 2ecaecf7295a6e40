// Stand-in for the Unity engine: Texture, Texture2D and RenderTexture, plain holders of their size and pixels (nothing is drawn).
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ETC2_RGBA8 = 47
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		Default = 7
	}

	public class Texture : Object
	{
		protected int m_Width;

		protected int m_Height;

		public Texture()
		{
		}

		public virtual int width
		{
			get { return m_Width; }
		}

		public virtual int height
		{
			get { return m_Height; }
		}

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color32[] m_Pixels;

		private TextureFormat m_Format;

		/// <summary>A placeholder (Resources' blank art): a small white texture.</summary>
		public Texture2D() : this(4, 4, TextureFormat.RGBA32, false)
		{
			Fill(new Color32(255, 255, 255, 255));
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = Math.Max(1, width);
			m_Height = Math.Max(1, height);
			m_Format = format;
			m_Pixels = new Color32[m_Width * m_Height];
		}

		public TextureFormat format
		{
			get { return m_Format; }
		}

		public static Texture2D whiteTexture
		{
			// This stub builds a new texture on every read, and likewise for blackTexture. In
			// Unity, each of the two is one shared built-in texture.
			get { return Filled("UnityWhite", new Color32(255, 255, 255, 255)); }
		}

		public static Texture2D blackTexture
		{
			get { return Filled("UnityBlack", new Color32(0, 0, 0, 255)); }
		}

		private static Texture2D Filled(string name, Color32 color)
		{
			Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			texture.Fill(color);
			texture.name = name;
			return texture;
		}

		private void Fill(Color32 color)
		{
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i] = color;
			}
		}

		private int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % m_Width) + m_Width) % m_Width;
				y = ((y % m_Height) + m_Height) % m_Height;
			}
			else
			{
				x = Math.Max(0, Math.Min(m_Width - 1, x));
				y = Math.Max(0, Math.Min(m_Height - 1, y));
			}
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y)
		{
			return m_Pixels[Index(x, y)];
		}

		/// <summary>The colour at u, v (0..1) filtered between the four nearest pixels.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_Width - 0.5f;
			float y = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(x);
			int y0 = (int)Math.Floor(y);
			float fx = x - x0;
			float fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				return;
			}
			m_Pixels[y * m_Width + x] = color;
		}

		public Color[] GetPixels()
		{
			return GetPixels(0, 0, m_Width, m_Height);
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					result[j * blockWidth + i] = m_Pixels[Index(x + i, y + j)];
				}
			}
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, m_Width, m_Height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null || colors.Length < blockWidth * blockHeight)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		/// <summary>
		/// Empty in this stub, since pixels are read straight back from the array. In Unity, Apply
		/// uploads the changes to the GPU and can rebuild mipmaps or drop the readable copy.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
		{
		}

		/// <summary>Reads a PNG into the texture, resizing it; false (and the texture kept) when the bytes are no PNG it can read.</summary>
		public bool LoadImage(byte[] data)
		{
			return LoadImage(data, false);
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int width;
			int height;
			Color32[] pixels;
			// Only PNG is decoded here, and markNonReadable is ignored. Unity's LoadImage also
			// reads JPG data.
			if (!PngCodec.Decode(data, out width, out height, out pixels))
			{
				return false;
			}
			m_Width = width;
			m_Height = height;
			m_Pixels = pixels;
			m_Format = TextureFormat.RGBA32;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return PngCodec.Encode(m_Width, m_Height, m_Pixels);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture() : this(256, 256, 24)
		{
		}

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }

		public RenderTextureFormat format { get; set; }
	}
}
