// Part of the plain stand-in of the Unity engine: Image and RawImage, holders of a sprite or a texture.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Vertical,
			Radial90,
			Radial180,
			Radial360
		}

		[SerializeField]
		private Sprite m_Sprite;

		[System.NonSerialized]
		private Sprite m_OverrideSprite;

		[SerializeField]
		private Type m_Type = Type.Simple;

		[SerializeField]
		private bool m_PreserveAspect;

		[SerializeField]
		private bool m_FillCenter = true;

		[SerializeField]
		private FillMethod m_FillMethod = FillMethod.Radial360;

		[SerializeField]
		private float m_FillAmount = 1f;

		[SerializeField]
		private bool m_FillClockwise = true;

		[SerializeField]
		private int m_FillOrigin;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// Shown instead of sprite while set (a button's SpriteSwap state).
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; }
		}

		public bool fillCenter
		{
			get { return m_FillCenter; }
			set { m_FillCenter = value; }
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set { m_FillMethod = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public bool fillClockwise
		{
			get { return m_FillClockwise; }
			set { m_FillClockwise = value; }
		}

		public int fillOrigin
		{
			get { return m_FillOrigin; }
			set { m_FillOrigin = value; }
		}

		public override Texture mainTexture
		{
			// A missing sprite gives null here; Unity gives the material's texture or a plain
			// white one.
			get { return overrideSprite == null ? null : overrideSprite.texture; }
		}

		public float preferredWidth
		{
			// This stub uses the raw sprite rect. Unity divides it by pixelsPerUnit, and for
			// Sliced or Tiled it uses the border size.
			get { return overrideSprite == null ? 0f : overrideSprite.rect.width; }
		}

		public float preferredHeight
		{
			get { return overrideSprite == null ? 0f : overrideSprite.rect.height; }
		}

		public override void SetNativeSize()
		{
			// This stub keeps the current anchors; Unity first sets anchorMax to anchorMin and
			// then sets sizeDelta.
			if (overrideSprite != null && rectTransform != null)
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, preferredWidth);
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, preferredHeight);
			}
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;

		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; }
		}

		public override Texture mainTexture
		{
			get { return m_Texture; }
		}

		public override void SetNativeSize()
		{
			if (m_Texture != null && rectTransform != null)
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_Texture.width * m_UVRect.width);
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Texture.height * m_UVRect.height);
			}
		}
	}
}
