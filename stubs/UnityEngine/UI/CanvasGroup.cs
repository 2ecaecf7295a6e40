// Part of the plain stand-in of the Unity engine: CanvasGroup and CanvasRenderer, holders of their values.
namespace UnityEngine
{
	// A group that is not interactable makes the Selectables under it not interactable (see Selectable.IsInteractable).
	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		[SerializeField]
		private float m_Alpha = 1f;

		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private bool m_BlocksRaycasts = true;

		[SerializeField]
		private bool m_IgnoreParentGroups;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		public bool ignoreParentGroups
		{
			get { return m_IgnoreParentGroups; }
			set { m_IgnoreParentGroups = value; }
		}

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return m_BlocksRaycasts;
		}
	}

	// What a Graphic shows over its own colour: the tint of a button's state, the fade of a toggle's checkmark.
	public sealed class CanvasRenderer : Component
	{
		private Color m_Color = Color.white;

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public Color GetColor()
		{
			return m_Color;
		}

		public void SetAlpha(float alpha)
		{
			m_Color.a = alpha;
		}

		public float GetAlpha()
		{
			return m_Color.a;
		}

		public bool cull { get; set; }

		public void Clear()
		{
		}
	}
}
