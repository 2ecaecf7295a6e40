// Part of the plain stand-in of the Unity engine: Slider and Scrollbar, whose clamped value raises onValueChanged and moves the fill and handle.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		[SerializeField]
		private RectTransform m_FillRect;

		[SerializeField]
		private RectTransform m_HandleRect;

		[SerializeField]
		private Direction m_Direction = Direction.LeftToRight;

		[SerializeField]
		private float m_MinValue;

		[SerializeField]
		private float m_MaxValue = 1f;

		[SerializeField]
		private bool m_WholeNumbers;

		[SerializeField]
		protected float m_Value;

		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		[NonSerialized]
		private Image m_FillImage;

		[NonSerialized]
		private RectTransform m_FillContainerRect;

		[NonSerialized]
		private RectTransform m_HandleContainerRect;

		[NonSerialized]
		private Vector2 m_Offset = Vector2.zero;

		protected Slider()
		{
		}

		public RectTransform fillRect
		{
			get { return m_FillRect; }
			set
			{
				m_FillRect = value;
				UpdateCachedReferences();
				UpdateVisuals();
			}
		}

		public RectTransform handleRect
		{
			get { return m_HandleRect; }
			set
			{
				m_HandleRect = value;
				UpdateCachedReferences();
				UpdateVisuals();
			}
		}

		public Direction direction
		{
			get { return m_Direction; }
			set
			{
				m_Direction = value;
				UpdateVisuals();
			}
		}

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_MinValue == value)
				{
					return;
				}
				m_MinValue = value;
				Set(m_Value);
				UpdateVisuals();
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_MaxValue == value)
				{
					return;
				}
				m_MaxValue = value;
				Set(m_Value);
				UpdateVisuals();
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				if (m_WholeNumbers == value)
				{
					return;
				}
				m_WholeNumbers = value;
				Set(m_Value);
				UpdateVisuals();
			}
		}

		public virtual float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue))
				{
					return 0f;
				}
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private Axis axis
		{
			get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? Axis.Horizontal : Axis.Vertical; }
		}

		private bool reverseValue
		{
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		// In the editor Unity's default slider comes with its Fill and Handle wired; the stand-in's views are built
		// without the editor, so the slider finds the children of those names here.
		protected override void Awake()
		{
			base.Awake();
			if (m_FillRect == null)
			{
				m_FillRect = FindChildRect("Fill");
			}
			if (m_HandleRect == null)
			{
				m_HandleRect = FindChildRect("Handle");
			}
		}

		private RectTransform FindChildRect(string childName)
		{
			foreach (RectTransform rect in GetComponentsInChildren<RectTransform>(true))
			{
				if (rect != transform && rect.name == childName)
				{
					return rect;
				}
			}
			return null;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateCachedReferences();
			Set(m_Value, false);
			UpdateVisuals();
		}

		private void UpdateCachedReferences()
		{
			if (m_FillRect != null && m_FillRect != transform)
			{
				m_FillImage = m_FillRect.GetComponent<Image>();
				m_FillContainerRect = m_FillRect.parent as RectTransform;
			}
			else
			{
				m_FillRect = null;
				m_FillContainerRect = null;
				m_FillImage = null;
			}
			if (m_HandleRect != null && m_HandleRect != transform)
			{
				m_HandleContainerRect = m_HandleRect.parent as RectTransform;
			}
			else
			{
				m_HandleRect = null;
				m_HandleContainerRect = null;
			}
		}

		private float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers)
			{
				newValue = Mathf.Round(newValue);
			}
			return newValue;
		}

		private void Set(float input)
		{
			Set(input, true);
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			UpdateVisuals();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(newValue);
			}
		}

		private void UpdateVisuals()
		{
			int a = (int)axis;
			if (m_FillContainerRect != null)
			{
				Vector2 anchorMin = Vector2.zero;
				Vector2 anchorMax = Vector2.one;
				if (m_FillImage != null && m_FillImage.type == Image.Type.Filled)
				{
					m_FillImage.fillAmount = normalizedValue;
				}
				else if (reverseValue)
				{
					anchorMin = AxisUtility.With(anchorMin, a, 1f - normalizedValue);
				}
				else
				{
					anchorMax = AxisUtility.With(anchorMax, a, normalizedValue);
				}
				m_FillRect.anchorMin = anchorMin;
				m_FillRect.anchorMax = anchorMax;
			}
			if (m_HandleContainerRect != null)
			{
				float position = reverseValue ? 1f - normalizedValue : normalizedValue;
				m_HandleRect.anchorMin = AxisUtility.With(Vector2.zero, a, position);
				m_HandleRect.anchorMax = AxisUtility.With(Vector2.one, a, position);
			}
		}

		private void UpdateDrag(PointerEventData eventData, Camera cam)
		{
			RectTransform clickRect = m_HandleContainerRect != null ? m_HandleContainerRect : m_FillContainerRect;
			int a = (int)axis;
			if (clickRect == null || AxisUtility.Get(clickRect.rect.size, a) <= 0f)
			{
				return;
			}
			Vector2 localCursor;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out localCursor))
			{
				return;
			}
			localCursor -= clickRect.rect.position;
			float val = Mathf.Clamp01(AxisUtility.Get(localCursor - m_Offset, a) / AxisUtility.Get(clickRect.rect.size, a));
			normalizedValue = reverseValue ? 1f - val : val;
		}

		private bool MayDrag(PointerEventData eventData)
		{
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
			{
				return;
			}
			base.OnPointerDown(eventData);
			m_Offset = Vector2.zero;
			Vector2 localMousePos;
			if (m_HandleContainerRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera)
				&& RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, eventData.pressEventCamera, out localMousePos))
			{
				m_Offset = localMousePos;
			}
			else
			{
				UpdateDrag(eventData, eventData.pressEventCamera);
			}
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
			{
				return;
			}
			UpdateDrag(eventData, eventData.pressEventCamera);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			eventData.useDragThreshold = false;
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private RectTransform m_HandleRect;

		[SerializeField]
		private Direction m_Direction = Direction.LeftToRight;

		[SerializeField]
		private float m_Value;

		[SerializeField]
		private float m_Size = 0.2f;

		[SerializeField]
		private int m_NumberOfSteps;

		[SerializeField]
		private ScrollEvent m_OnValueChanged = new ScrollEvent();

		protected Scrollbar()
		{
		}

		public RectTransform handleRect
		{
			get { return m_HandleRect; }
			set
			{
				m_HandleRect = value;
				UpdateVisuals();
			}
		}

		public Direction direction
		{
			get { return m_Direction; }
			set
			{
				m_Direction = value;
				UpdateVisuals();
			}
		}

		public float value
		{
			get
			{
				float val = m_Value;
				if (m_NumberOfSteps > 1)
				{
					val = Mathf.Round(val * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				}
				return val;
			}
			set { Set(value); }
		}

		public float size
		{
			get { return m_Size; }
			set
			{
				m_Size = Mathf.Clamp01(value);
				UpdateVisuals();
			}
		}

		public int numberOfSteps
		{
			get { return m_NumberOfSteps; }
			set
			{
				m_NumberOfSteps = value;
				Set(m_Value);
				UpdateVisuals();
			}
		}

		public ScrollEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private int axis
		{
			get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; }
		}

		private bool reverseValue
		{
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Set(m_Value, false);
			UpdateVisuals();
		}

		private void Set(float input)
		{
			Set(input, true);
		}

		private void Set(float input, bool sendCallback)
		{
			float currentValue = m_Value;
			m_Value = Mathf.Clamp01(input);
			if (currentValue == value)
			{
				return;
			}
			UpdateVisuals();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(value);
			}
		}

		private void UpdateVisuals()
		{
			if (m_HandleRect == null || !(m_HandleRect.parent is RectTransform))
			{
				return;
			}
			float movement = value * (1f - size);
			float start = reverseValue ? 1f - movement - size : movement;
			m_HandleRect.anchorMin = AxisUtility.With(Vector2.zero, axis, start);
			m_HandleRect.anchorMax = AxisUtility.With(Vector2.one, axis, start + size);
		}
	}
}
