// Part of the plain stand-in of the Unity engine: Slider, a value between a minimum and a maximum.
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
		private float m_Value;

		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform fillRect
		{
			get { return m_FillRect; }
			set { m_FillRect = value; ShowValue(); }
		}

		public RectTransform handleRect
		{
			get { return m_HandleRect; }
			set { m_HandleRect = value; ShowValue(); }
		}

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; ShowValue(); }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Change(m_Value, true); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Change(m_Value, true); }
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set { m_WholeNumbers = value; Change(m_Value, true); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		// Kept between minValue and maxValue (rounded with wholeNumbers); onValueChanged when it changes.
		public virtual float value
		{
			get { return m_Value; }
			set { Change(value, true); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		private void Change(float input, bool sendCallback)
		{
			float low = Mathf.Min(m_MinValue, m_MaxValue);
			float high = Mathf.Max(m_MinValue, m_MaxValue);
			float next = Mathf.Clamp(input, low, high);
			if (m_WholeNumbers)
			{
				next = Mathf.Round(next);
			}
			if (next == m_Value)
			{
				return;
			}
			m_Value = next;
			ShowValue();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Change(m_Value, false);
			ShowValue();
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			eventData.useDragThreshold = false;
		}

		// A drag moves the value by the part of the slider's length the finger moved.
		public virtual void OnDrag(PointerEventData eventData)
		{
			// In this stub the value moves by the drag's delta over the slider's length, and a
			// press does not move it; Unity sets the value from the pointer's position inside the
			// rect on both press and drag.
			RectTransform rect = transform as RectTransform;
			if (!IsActive() || !IsInteractable() || rect == null)
			{
				return;
			}
			bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
			float length = horizontal ? rect.rect.width : rect.rect.height;
			float moved = horizontal ? eventData.delta.x : eventData.delta.y;
			if (m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom)
			{
				moved = -moved;
			}
			if (length > 0f)
			{
				normalizedValue += moved / length;
			}
		}

		// The fill spans from the start to the value; the handle sits at the value.
		private void ShowValue()
		{
			float t = normalizedValue;
			bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
			bool reversed = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
			if (m_FillRect != null)
			{
				Vector2 min = Vector2.zero;
				Vector2 max = Vector2.one;
				if (horizontal && reversed)
				{
					min.x = 1f - t;
				}
				else if (horizontal)
				{
					max.x = t;
				}
				else if (reversed)
				{
					min.y = 1f - t;
				}
				else
				{
					max.y = t;
				}
				m_FillRect.anchorMin = min;
				m_FillRect.anchorMax = max;
			}
			if (m_HandleRect != null)
			{
				float at = reversed ? 1f - t : t;
				Vector2 min = horizontal ? new Vector2(at, 0f) : new Vector2(0f, at);
				Vector2 max = horizontal ? new Vector2(at, 1f) : new Vector2(1f, at);
				m_HandleRect.anchorMin = min;
				m_HandleRect.anchorMax = max;
			}
		}
	}
}
