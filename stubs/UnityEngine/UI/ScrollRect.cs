// Part of the plain stand-in of the Unity engine: ScrollRect, whose content moves inside its viewport as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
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
		private RectTransform m_Viewport;

		[SerializeField]
		private Scrollbar m_HorizontalScrollbar;

		[SerializeField]
		private Scrollbar m_VerticalScrollbar;

		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		[NonSerialized]
		private Vector2 m_PointerStartLocalCursor = Vector2.zero;

		[NonSerialized]
		private Vector2 m_ContentStartPosition = Vector2.zero;

		[NonSerialized]
		private Bounds m_ContentBounds;

		[NonSerialized]
		private Bounds m_ViewBounds;

		[NonSerialized]
		private Vector2 m_Velocity;

		[NonSerialized]
		private bool m_Dragging;

		[NonSerialized]
		private Vector2 m_PrevPosition = Vector2.zero;

		[NonSerialized]
		private Bounds m_PrevContentBounds;

		[NonSerialized]
		private Bounds m_PrevViewBounds;

		[NonSerialized]
		private bool m_HasRebuiltLayout;

		private readonly Vector3[] m_Corners = new Vector3[4];

		protected ScrollRect()
		{
		}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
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

		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set
			{
				if (m_HorizontalScrollbar != null)
				{
					m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
				}
				m_HorizontalScrollbar = value;
				if (m_HorizontalScrollbar != null)
				{
					m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
				}
			}
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				if (m_VerticalScrollbar != null)
				{
					m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				}
				m_VerticalScrollbar = value;
				if (m_VerticalScrollbar != null)
				{
					m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
				}
			}
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		// In the editor Unity's default scroll view comes with its Viewport and Content wired; the stand-in's views
		// are built without the editor, so the scroll rect finds the children of those names here.
		protected override void Awake()
		{
			base.Awake();
			foreach (RectTransform rect in GetComponentsInChildren<RectTransform>(true))
			{
				if (m_Viewport == null && rect.name == "Viewport" && rect.parent == transform)
				{
					m_Viewport = rect;
				}
				else if (m_Content == null && rect.name == "Content")
				{
					m_Content = rect;
				}
			}
			if (m_Content == null && m_Viewport != null && m_Viewport.childCount > 0)
			{
				m_Content = m_Viewport.GetChild(0) as RectTransform;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_HorizontalScrollbar != null)
			{
				m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			}
			if (m_VerticalScrollbar != null)
			{
				m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
			m_HasRebuiltLayout = false;
		}

		protected override void OnDisable()
		{
			if (m_HorizontalScrollbar != null)
			{
				m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
			}
			if (m_VerticalScrollbar != null)
			{
				m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			}
			m_HasRebuiltLayout = false;
			m_Velocity = Vector2.zero;
			m_Dragging = false;
			base.OnDisable();
		}

		public override bool IsActive()
		{
			return base.IsActive() && m_Content != null;
		}

		private void EnsureLayoutHasRebuilt()
		{
			if (!m_HasRebuiltLayout && !CanvasUpdateRegistry.IsRebuildingLayout())
			{
				m_HasRebuiltLayout = true;
				Canvas.ForceUpdateCanvases();
			}
		}

		public virtual void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive())
			{
				return;
			}
			EnsureLayoutHasRebuilt();
			UpdateBounds();
			Vector2 delta = data.scrollDelta;
			delta.y *= -1f;
			if (vertical && !horizontal)
			{
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
				{
					delta.y = delta.x;
				}
				delta.x = 0f;
			}
			if (horizontal && !vertical)
			{
				if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
				{
					delta.x = delta.y;
				}
				delta.y = 0f;
			}
			Vector2 position = m_Content.anchoredPosition;
			position += delta * m_ScrollSensitivity;
			if (m_MovementType == MovementType.Clamped)
			{
				position += CalculateOffset(position - m_Content.anchoredPosition);
			}
			SetContentAnchoredPosition(position);
			UpdateBounds();
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
			{
				return;
			}
			UpdateBounds();
			m_PointerStartLocalCursor = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_Dragging = false;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
			{
				return;
			}
			Vector2 localCursor;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
			{
				return;
			}
			UpdateBounds();
			Vector2 position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
			Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
			position += offset;
			if (m_MovementType == MovementType.Elastic)
			{
				if (offset.x != 0f)
				{
					position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
				}
				if (offset.y != 0f)
				{
					position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
				}
			}
			SetContentAnchoredPosition(position);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!m_Horizontal)
			{
				position.x = m_Content.anchoredPosition.x;
			}
			if (!m_Vertical)
			{
				position.y = m_Content.anchoredPosition.y;
			}
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		protected virtual void LateUpdate()
		{
			if (m_Content == null)
			{
				return;
			}
			EnsureLayoutHasRebuilt();
			UpdateBounds();
			float deltaTime = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero) && deltaTime > 0f)
			{
				Vector2 position = m_Content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					float axisOffset = AxisUtility.Get(offset, axis);
					float speed = AxisUtility.Get(m_Velocity, axis);
					float current = AxisUtility.Get(m_Content.anchoredPosition, axis);
					if (m_MovementType == MovementType.Elastic && axisOffset != 0f)
					{
						position = AxisUtility.With(position, axis, SmoothDamp(current, current + axisOffset, ref speed, m_Elasticity, float.PositiveInfinity, deltaTime));
						if (Mathf.Abs(speed) < 1f)
						{
							speed = 0f;
						}
					}
					else if (m_Inertia)
					{
						speed *= Mathf.Pow(m_DecelerationRate, deltaTime);
						if (Mathf.Abs(speed) < 1f)
						{
							speed = 0f;
						}
						position = AxisUtility.With(position, axis, AxisUtility.Get(position, axis) + speed * deltaTime);
					}
					else
					{
						speed = 0f;
					}
					m_Velocity = AxisUtility.With(m_Velocity, axis, speed);
				}
				if (m_MovementType == MovementType.Clamped)
				{
					offset = CalculateOffset(position - m_Content.anchoredPosition);
					position += offset;
				}
				SetContentAnchoredPosition(position);
			}
			if (m_Dragging && m_Inertia && deltaTime > 0f)
			{
				Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
				m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10f);
			}
			if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
			{
				UpdateScrollbars(offset);
				m_OnValueChanged.Invoke(normalizedPosition);
				UpdatePrevData();
			}
		}

		private static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float originalTo = target;
			float maxChange = maxSpeed * smoothTime;
			change = Mathf.Clamp(change, -maxChange, maxChange);
			target = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (originalTo - current > 0f == output > originalTo)
			{
				output = originalTo;
				currentVelocity = (output - originalTo) / deltaTime;
			}
			return output;
		}

		private void UpdatePrevData()
		{
			m_PrevPosition = m_Content == null ? Vector2.zero : m_Content.anchoredPosition;
			m_PrevViewBounds = m_ViewBounds;
			m_PrevContentBounds = m_ContentBounds;
		}

		private void UpdateScrollbars(Vector2 offset)
		{
			if (m_HorizontalScrollbar != null)
			{
				m_HorizontalScrollbar.size = m_ContentBounds.size.x > 0f ? Mathf.Clamp01((m_ViewBounds.size.x - Mathf.Abs(offset.x)) / m_ContentBounds.size.x) : 1f;
				m_HorizontalScrollbar.value = horizontalNormalizedPosition;
			}
			if (m_VerticalScrollbar != null)
			{
				m_VerticalScrollbar.size = m_ContentBounds.size.y > 0f ? Mathf.Clamp01((m_ViewBounds.size.y - Mathf.Abs(offset.y)) / m_ContentBounds.size.y) : 1f;
				m_VerticalScrollbar.value = verticalNormalizedPosition;
			}
		}

		private void SetHorizontalNormalizedPosition(float value)
		{
			SetNormalizedPosition(value, 0);
		}

		private void SetVerticalNormalizedPosition(float value)
		{
			SetNormalizedPosition(value, 1);
		}

		private float GetNormalizedPosition(int axis)
		{
			UpdateBounds();
			float contentSize = AxisUtility.Get(m_ContentBounds.size, axis);
			float viewSize = AxisUtility.Get(m_ViewBounds.size, axis);
			float contentMin = AxisUtility.Get(m_ContentBounds.min, axis);
			float viewMin = AxisUtility.Get(m_ViewBounds.min, axis);
			if (contentSize <= viewSize)
			{
				return viewMin > contentMin ? 1f : 0f;
			}
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null)
			{
				return;
			}
			EnsureLayoutHasRebuilt();
			UpdateBounds();
			float hiddenLength = AxisUtility.Get(m_ContentBounds.size, axis) - AxisUtility.Get(m_ViewBounds.size, axis);
			float contentBoundsMinPosition = AxisUtility.Get(m_ViewBounds.min, axis) - value * hiddenLength;
			Vector3 localPosition = m_Content.localPosition;
			float newLocalPosition = AxisUtility.Get(localPosition, axis) + contentBoundsMinPosition - AxisUtility.Get(m_ContentBounds.min, axis);
			if (Mathf.Abs(AxisUtility.Get(localPosition, axis) - newLocalPosition) > 0.01f)
			{
				m_Content.localPosition = AxisUtility.With(localPosition, axis, newLocalPosition);
				m_Velocity = AxisUtility.With(m_Velocity, axis, 0f);
				UpdateBounds();
			}
		}

		private static float RubberDelta(float overStretching, float viewSize)
		{
			return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
		}

		protected void UpdateBounds()
		{
			Rect view = viewRect.rect;
			m_ViewBounds = new Bounds(view.center, view.size);
			m_ContentBounds = GetBounds();
			if (m_Content == null)
			{
				return;
			}
			Vector3 contentSize = m_ContentBounds.size;
			Vector3 contentPos = m_ContentBounds.center;
			Vector3 excess = m_ViewBounds.size - contentSize;
			if (excess.x > 0f)
			{
				contentPos.x -= excess.x * (m_Content.pivot.x - 0.5f);
				contentSize.x = m_ViewBounds.size.x;
			}
			if (excess.y > 0f)
			{
				contentPos.y -= excess.y * (m_Content.pivot.y - 0.5f);
				contentSize.y = m_ViewBounds.size.y;
			}
			m_ContentBounds.size = contentSize;
			m_ContentBounds.center = contentPos;
		}

		// The content's corners in the viewport's space.
		private Bounds GetBounds()
		{
			if (m_Content == null)
			{
				return new Bounds();
			}
			m_Content.GetWorldCorners(m_Corners);
			RectTransform view = viewRect;
			Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int j = 0; j < 4; j++)
			{
				Vector3 v = view.InverseTransformPoint(m_Corners[j]);
				vMin = Vector3.Min(v, vMin);
				vMax = Vector3.Max(v, vMax);
			}
			Bounds bounds = new Bounds(vMin, Vector3.zero);
			bounds.Encapsulate(vMax);
			return bounds;
		}

		private Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted)
			{
				return offset;
			}
			Vector2 min = m_ContentBounds.min;
			Vector2 max = m_ContentBounds.max;
			if (m_Horizontal)
			{
				min.x += delta.x;
				max.x += delta.x;
				if (min.x > m_ViewBounds.min.x)
				{
					offset.x = m_ViewBounds.min.x - min.x;
				}
				else if (max.x < m_ViewBounds.max.x)
				{
					offset.x = m_ViewBounds.max.x - max.x;
				}
			}
			if (m_Vertical)
			{
				min.y += delta.y;
				max.y += delta.y;
				if (max.y < m_ViewBounds.max.y)
				{
					offset.y = m_ViewBounds.max.y - max.y;
				}
				else if (min.y > m_ViewBounds.min.y)
				{
					offset.y = m_ViewBounds.min.y - min.y;
				}
			}
			return offset;
		}
	}
}
