// Part of the plain stand-in of the Unity engine: Mask and RectMask2D (which limit raycasts to their rectangle), Shadow and Outline (holders).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class Mask : UIBehaviour, ICanvasRaycastFilter
	{
		[SerializeField]
		private bool m_ShowMaskGraphic = true;

		protected Mask()
		{
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public bool showMaskGraphic
		{
			get { return m_ShowMaskGraphic; }
			set
			{
				if (m_ShowMaskGraphic == value)
				{
					return;
				}
				m_ShowMaskGraphic = value;
				if (graphic != null)
				{
					graphic.SetMaterialDirty();
				}
			}
		}

		public Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		public virtual bool MaskEnabled()
		{
			return IsActive() && graphic != null;
		}

		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
			{
				return true;
			}
			return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class RectMask2D : UIBehaviour, ICanvasRaycastFilter
	{
		protected RectMask2D()
		{
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Rect canvasRect
		{
			get { return rectTransform.rect; }
		}

		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
			{
				return true;
			}
			return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected BaseMeshEffect()
		{
		}

		protected Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		protected override void OnDisable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
			base.OnDisable();
		}
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		protected Shadow()
		{
		}

		public Color effectColor
		{
			get { return m_EffectColor; }
			set
			{
				m_EffectColor = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set
			{
				const float kMaxEffectDistance = 600f;
				value.x = Mathf.Clamp(value.x, -kMaxEffectDistance, kMaxEffectDistance);
				value.y = Mathf.Clamp(value.y, -kMaxEffectDistance, kMaxEffectDistance);
				if (m_EffectDistance == value)
				{
					return;
				}
				m_EffectDistance = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set
			{
				m_UseGraphicAlpha = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}
	}

	public class Outline : Shadow
	{
		protected Outline()
		{
		}
	}
}
