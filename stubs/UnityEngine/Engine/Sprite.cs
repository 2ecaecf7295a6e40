// Stand-in for the Unity engine: Sprite, a plain holder of its texture, rect, pivot and border (nothing is drawn).
namespace UnityEngine
{
	public enum SpriteMeshType
	{
		FullRect,
		Tight
	}

	public sealed class Sprite : Object
	{
		private Texture2D m_Texture;

		private Rect m_Rect;

		private Vector2 m_Pivot;

		private float m_PixelsPerUnit = 100f;

		private Vector4 m_Border;

		/// <summary>A placeholder (Resources' blank art): a sprite over the whole of a small white texture.</summary>
		public Sprite() : this(new Texture2D())
		{
		}

		private Sprite(Texture2D texture)
		{
			m_Texture = texture;
			m_Rect = new Rect(0f, 0f, texture.width, texture.height);
			m_Pivot = new Vector2(m_Rect.width * 0.5f, m_Rect.height * 0.5f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		}

		/// <summary>pivot is relative to the rect (0..1), as in Unity; the sprite keeps it in pixels.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null)
			{
				return null;
			}
			Sprite sprite = new Sprite(texture);
			sprite.m_Rect = rect;
			sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.m_PixelsPerUnit = pixelsPerUnit;
			sprite.m_Border = border;
			return sprite;
		}

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		public Texture2D associatedAlphaSplitTexture
		{
			get { return null; }
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		public Rect textureRect
		{
			get { return rect; }
		}

		public Vector2 textureRectOffset
		{
			get { return Vector2.zero; }
		}

		/// <summary>In pixels from the rect's bottom left corner, as in Unity.</summary>
		public Vector2 pivot
		{
			get { return m_Pivot; }
		}

		public float pixelsPerUnit
		{
			get { return m_PixelsPerUnit; }
		}

		/// <summary>left, bottom, right, top, in pixels.</summary>
		public Vector4 border
		{
			get { return m_Border; }
		}

		public bool packed
		{
			get { return false; }
		}

		/// <summary>In local units: the rect around the pivot, divided by pixelsPerUnit.</summary>
		public Bounds bounds
		{
			get
			{
				Rect r = rect;
				Vector2 p = pivot;
				Vector3 size = new Vector3(r.width / m_PixelsPerUnit, r.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((r.width * 0.5f - p.x) / m_PixelsPerUnit, (r.height * 0.5f - p.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
