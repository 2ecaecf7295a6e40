// Part of the plain stand-in of the Unity engine: Image and RawImage, holders of their sprite or texture and fill settings.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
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

		public enum OriginHorizontal
		{
			Left,
			Right
		}

		public enum OriginVertical
		{
			Bottom,
			Top
		}

		public enum Origin90
		{
			BottomLeft,
			TopLeft,
			TopRight,
			BottomRight
		}

		public enum Origin180
		{
			Bottom,
			Left,
			Top,
			Right
		}

		public enum Origin360
		{
			Bottom,
			Right,
			Top,
			Left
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

		[SerializeField]
		private float m_AlphaHitTestMinimumThreshold;

		protected Image()
		{
		}

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (ReferenceEquals(m_Sprite, value))
				{
					return;
				}
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Sprite overrideSprite
		{
			get { return activeSprite; }
			set
			{
				if (ReferenceEquals(m_OverrideSprite, value))
				{
					return;
				}
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		private Sprite activeSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
		}

		public Type type
		{
			get { return m_Type; }
			set
			{
				if (m_Type == value)
				{
					return;
				}
				m_Type = value;
				SetVerticesDirty();
			}
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set
			{
				m_PreserveAspect = value;
				SetVerticesDirty();
			}
		}

		public bool fillCenter
		{
			get { return m_FillCenter; }
			set
			{
				m_FillCenter = value;
				SetVerticesDirty();
			}
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set
			{
				if (m_FillMethod == value)
				{
					return;
				}
				m_FillMethod = value;
				m_FillOrigin = 0;
				SetVerticesDirty();
			}
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (m_FillAmount == clamped)
				{
					return;
				}
				m_FillAmount = clamped;
				SetVerticesDirty();
			}
		}

		public bool fillClockwise
		{
			get { return m_FillClockwise; }
			set
			{
				m_FillClockwise = value;
				SetVerticesDirty();
			}
		}

		public int fillOrigin
		{
			get { return m_FillOrigin; }
			set
			{
				m_FillOrigin = value;
				SetVerticesDirty();
			}
		}

		public float alphaHitTestMinimumThreshold
		{
			get { return m_AlphaHitTestMinimumThreshold; }
			set { m_AlphaHitTestMinimumThreshold = value; }
		}

		public float eventAlphaThreshold
		{
			get { return 1f - m_AlphaHitTestMinimumThreshold; }
			set { m_AlphaHitTestMinimumThreshold = 1f - value; }
		}

		public override Texture mainTexture
		{
			get
			{
				Sprite s = activeSprite;
				if (s == null)
				{
					if (material != null && material.mainTexture != null)
					{
						return material.mainTexture;
					}
					return base.mainTexture;
				}
				return s.texture;
			}
		}

		public bool hasBorder
		{
			get
			{
				Sprite s = activeSprite;
				return s != null && s.border.sqrMagnitude > 0f;
			}
		}

		public float pixelsPerUnit
		{
			get
			{
				float spritePixelsPerUnit = 100f;
				Sprite s = activeSprite;
				if (s != null)
				{
					spritePixelsPerUnit = s.pixelsPerUnit;
				}
				float referencePixelsPerUnit = 100f;
				Canvas localCanvas = canvas;
				if (localCanvas != null)
				{
					referencePixelsPerUnit = localCanvas.referencePixelsPerUnit;
				}
				return spritePixelsPerUnit / referencePixelsPerUnit;
			}
		}

		public override void SetNativeSize()
		{
			Sprite s = activeSprite;
			if (s == null)
			{
				return;
			}
			float w = s.rect.width / pixelsPerUnit;
			float h = s.rect.height / pixelsPerUnit;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(w, h);
			SetAllDirty();
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth
		{
			get { return 0f; }
		}

		public virtual float preferredWidth
		{
			get
			{
				Sprite s = activeSprite;
				if (s == null)
				{
					return 0f;
				}
				if (m_Type == Type.Sliced || m_Type == Type.Tiled)
				{
					return (s.border.x + s.border.z) / pixelsPerUnit;
				}
				return s.rect.width / pixelsPerUnit;
			}
		}

		public virtual float flexibleWidth
		{
			get { return -1f; }
		}

		public virtual float minHeight
		{
			get { return 0f; }
		}

		public virtual float preferredHeight
		{
			get
			{
				Sprite s = activeSprite;
				if (s == null)
				{
					return 0f;
				}
				if (m_Type == Type.Sliced || m_Type == Type.Tiled)
				{
					return (s.border.y + s.border.w) / pixelsPerUnit;
				}
				return s.rect.height / pixelsPerUnit;
			}
		}

		public virtual float flexibleHeight
		{
			get { return -1f; }
		}

		public virtual int layoutPriority
		{
			get { return 0; }
		}

		// With a hit-test threshold, a raycast reaches the image only where the sprite's alpha is at least the threshold.
		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
		{
			if (m_AlphaHitTestMinimumThreshold <= 0f)
			{
				return true;
			}
			if (m_AlphaHitTestMinimumThreshold > 1f)
			{
				return false;
			}
			Sprite s = activeSprite;
			if (s == null || s.texture == null)
			{
				return true;
			}
			Vector2 local;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out local))
			{
				return false;
			}
			Rect rect = GetPixelAdjustedRect();
			if (rect.width <= 0f || rect.height <= 0f)
			{
				return false;
			}
			Rect textureRect = s.textureRect;
			float u = (textureRect.x + textureRect.width * (local.x - rect.x) / rect.width) / s.texture.width;
			float v = (textureRect.y + textureRect.height * (local.y - rect.y) / rect.height) / s.texture.height;
			try
			{
				return s.texture.GetPixelBilinear(u, v).a >= m_AlphaHitTestMinimumThreshold;
			}
			catch (UnityException e)
			{
				Debug.LogError("Using alphaHitTestMinimumThreshold greater than 0 on Image whose sprite texture cannot be read. " + e.Message, this);
				return true;
			}
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;

		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage()
		{
		}

		public override Texture mainTexture
		{
			get
			{
				if (m_Texture == null)
				{
					if (material != null && material.mainTexture != null)
					{
						return material.mainTexture;
					}
					return base.mainTexture;
				}
				return m_Texture;
			}
		}

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (ReferenceEquals(m_Texture, value))
				{
					return;
				}
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set
			{
				if (m_UVRect == value)
				{
					return;
				}
				m_UVRect = value;
				SetVerticesDirty();
			}
		}

		public override void SetNativeSize()
		{
			Texture tex = mainTexture;
			if (tex == null)
			{
				return;
			}
			int w = Mathf.RoundToInt(tex.width * uvRect.width);
			int h = Mathf.RoundToInt(tex.height * uvRect.height);
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(w, h);
		}
	}
}
