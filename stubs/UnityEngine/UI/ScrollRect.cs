// Part of the plain stand-in of the Unity engine: ScrollRect, which moves its content inside its viewport.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// A drag moves the content by the finger's movement at once; there is no inertia over later frames, and an
	// elastic or clamped content is put back inside the viewport when the drag ends (clamped: while dragging too).
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private RectTransform m_Content;

		[SerializeField]
		private RectTransform m_Viewport;

		[SerializeField]
		private bool m_Horizontal = true;

		[SerializeField]
		private bool m_Vertical = true;

		[SerializeField]
		private MovementType m_MovementType = MovementType.Elastic;

		[SerializeField]
		private float m_Elasticity = 0.1f;

		[SerializeField]
		private bool m_Inertia = true;

		[SerializeField]
		private float m_DecelerationRate = 0.135f;

		[SerializeField]
		private float m_ScrollSensitivity = 1f;

		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		[NonSerialized]
		private Vector2 m_Velocity;

		[NonSerialized]
		private bool m_Dragging;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		// The ScrollRect's own rectangle when no viewport was set.
		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public MovementType movementType
		{
			get { return m_MovementType; }
			set { m_MovementType = value; }
		}

		public float elasticity
		{
			get { return m_Elasticity; }
			set { m_Elasticity = value; }
		}

		public bool inertia
		{
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		public float decelerationRate
		{
			get { return m_DecelerationRate; }
			set { m_DecelerationRate = value; }
		}

		public float scrollSensitivity
		{
			get { return m_ScrollSensitivity; }
			set { m_ScrollSensitivity = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		// 0 when the content's left (bottom) edge is at the viewport's, 1 when its right (top) edge is; a content
		// no larger than the viewport reads 0 and does not move.
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				MoveTo(0, value.x);
				MoveTo(1, value.y);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return PositionOn(0); }
			set { MoveTo(0, value); }
		}

		public float verticalNormalizedPosition
		{
			get { return PositionOn(1); }
			set { MoveTo(1, value); }
		}

		public void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (IsActive())
			{
				m_Dragging = true;
			}
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || !IsActive())
			{
				return;
			}
			Move(eventData.delta);
			if (m_Inertia && Time.unscaledDeltaTime > 0f)
			{
				m_Velocity = eventData.delta / Time.unscaledDeltaTime;
			}
			if (m_MovementType == MovementType.Clamped)
			{
				KeepInside();
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_Dragging = false;
			if (m_MovementType != MovementType.Unrestricted)
			{
				KeepInside();
			}
		}

		public virtual void OnScroll(PointerEventData eventData)
		{
			if (!IsActive())
			{
				return;
			}
			Move(eventData.scrollDelta * m_ScrollSensitivity);
			if (m_MovementType != MovementType.Unrestricted)
			{
				KeepInside();
			}
		}

		private RectTransform View
		{
			get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
		}

		// The content's rectangle in the viewport's space.
		private Rect ContentInView()
		{
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			Vector2 min = View.InverseTransformPoint(corners[0]);
			Vector2 max = View.InverseTransformPoint(corners[2]);
			return Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
		}

		private float PositionOn(int axis)
		{
			if (m_Content == null || View == null)
			{
				return 0f;
			}
			Rect view = View.rect;
			Rect content = ContentInView();
			float hidden = axis == 0 ? content.width - view.width : content.height - view.height;
			if (hidden <= 0f)
			{
				return 0f;
			}
			float scrolled = axis == 0 ? view.xMin - content.xMin : view.yMin - content.yMin;
			return scrolled / hidden;
		}

		private void MoveTo(int axis, float position)
		{
			if (m_Content == null || View == null)
			{
				return;
			}
			Rect view = View.rect;
			Rect content = ContentInView();
			float hidden = axis == 0 ? content.width - view.width : content.height - view.height;
			if (hidden <= 0f)
			{
				return;
			}
			float wantedMin = (axis == 0 ? view.xMin : view.yMin) - position * hidden;
			float shift = wantedMin - (axis == 0 ? content.xMin : content.yMin);
			Move(axis == 0 ? new Vector2(shift, 0f) : new Vector2(0f, shift), true);
		}

		private void Move(Vector2 delta)
		{
			Move(new Vector2(m_Horizontal ? delta.x : 0f, m_Vertical ? delta.y : 0f), true);
		}

		// Moves the content by delta (viewport space) and tells the listeners when it moved.
		private void Move(Vector2 delta, bool notify)
		{
			if (m_Content == null || delta == Vector2.zero)
			{
				return;
			}
			Vector3 from = View.TransformPoint(Vector3.zero);
			Vector3 to = View.TransformPoint(delta);
			Transform parent = m_Content.parent;
			Vector3 local = parent == null ? to - from : parent.InverseTransformPoint(to) - parent.InverseTransformPoint(from);
			m_Content.localPosition += new Vector3(local.x, local.y, 0f);
			if (notify)
			{
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}

		// Puts the content back so that it covers the viewport, or sits at its start when it is smaller.
		private void KeepInside()
		{
			if (m_Content == null)
			{
				return;
			}
			Rect view = View.rect;
			Rect content = ContentInView();
			Vector2 shift = new Vector2(Fit(view.xMin, view.xMax, content.xMin, content.xMax, false), Fit(view.yMin, view.yMax, content.yMin, content.yMax, true));
			Move(shift, true);
		}

		// How far the content's span must move to fill the view's span; a shorter content goes to the view's
		// start (the left, or the top for the vertical axis).
		private static float Fit(float viewMin, float viewMax, float contentMin, float contentMax, bool fromTop)
		{
			if (contentMax - contentMin <= viewMax - viewMin)
			{
				return fromTop ? viewMax - contentMax : viewMin - contentMin;
			}
			if (contentMin > viewMin)
			{
				return viewMin - contentMin;
			}
			if (contentMax < viewMax)
			{
				return viewMax - contentMax;
			}
			return 0f;
		}
	}
}
