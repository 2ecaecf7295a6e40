// Part of the plain stand-in of the Unity engine: Mask, RectMask2D, Shadow and Outline, holders of their settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Nothing here clips children or adds shadow vertices, unlike Unity's Mask, RectMask2D, Shadow
	/// and Outline.
	/// </summary>
	public class Mask : UIBehaviour
	{
		[SerializeField]
		private bool m_ShowMaskGraphic = true;

		public bool showMaskGraphic
		{
			get { return m_ShowMaskGraphic; }
			set { m_ShowMaskGraphic = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}
	}

	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public class Shadow : UIBehaviour
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; }
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set { m_EffectDistance = value; }
		}

		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set { m_UseGraphicAlpha = value; }
		}
	}

	public class Outline : Shadow
	{
	}
}
