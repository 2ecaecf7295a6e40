// Part of the plain stand-in of the Unity engine: the input modules, which turn Input's touches and mouse (or the host's taps) into UI events.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// The StandaloneInputModule processes touches and the mouse as Unity's does (raycast, then pointer down, up, click,
	// drag, enter and exit sent through ExecuteEvents); the host can also name the object a finger lands on (Tap,
	// TouchDown, TouchUp) instead of placing the finger on the screen.
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		[NonSerialized]
		protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

		[NonSerialized]
		private EventSystem m_EventSystem;

		[NonSerialized]
		private BaseEventData m_BaseEventData;

		protected EventSystem eventSystem
		{
			get
			{
				if (m_EventSystem == null)
				{
					m_EventSystem = GetComponent<EventSystem>();
				}
				return m_EventSystem;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_EventSystem = GetComponent<EventSystem>();
			if (m_EventSystem != null)
			{
				m_EventSystem.UpdateModules();
			}
		}

		protected override void OnDisable()
		{
			if (m_EventSystem != null)
			{
				m_EventSystem.UpdateModules();
			}
			base.OnDisable();
		}

		public abstract void Process();

		protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
		{
			foreach (RaycastResult candidate in candidates)
			{
				if (candidate.gameObject != null)
				{
					return candidate;
				}
			}
			return new RaycastResult();
		}

		protected virtual BaseEventData GetBaseEventData()
		{
			if (m_BaseEventData == null)
			{
				m_BaseEventData = new BaseEventData(eventSystem);
			}
			m_BaseEventData.Reset();
			return m_BaseEventData;
		}

		public virtual bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		public virtual bool ShouldActivateModule()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		public virtual void DeactivateModule()
		{
		}

		public virtual void ActivateModule()
		{
		}

		public virtual void UpdateModule()
		{
		}

		public virtual bool IsModuleSupported()
		{
			return true;
		}

		protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
		{
			if (g1 == null || g2 == null)
			{
				return null;
			}
			for (Transform t1 = g1.transform; t1 != null; t1 = t1.parent)
			{
				for (Transform t2 = g2.transform; t2 != null; t2 = t2.parent)
				{
					if (t1 == t2)
					{
						return t1.gameObject;
					}
				}
			}
			return null;
		}

		protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
		{
			if (newEnterTarget == null || currentPointerData.pointerEnter == null)
			{
				foreach (GameObject hovered in currentPointerData.hovered.ToArray())
				{
					ExecuteEvents.Execute(hovered, currentPointerData, ExecuteEvents.pointerExitHandler);
				}
				currentPointerData.hovered.Clear();
				if (newEnterTarget == null)
				{
					currentPointerData.pointerEnter = null;
					return;
				}
			}
			if (currentPointerData.pointerEnter == newEnterTarget && newEnterTarget != null)
			{
				return;
			}
			GameObject commonRoot = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);
			if (currentPointerData.pointerEnter != null)
			{
				for (Transform t = currentPointerData.pointerEnter.transform; t != null; t = t.parent)
				{
					if (commonRoot != null && commonRoot.transform == t)
					{
						break;
					}
					ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
					currentPointerData.hovered.Remove(t.gameObject);
				}
			}
			currentPointerData.pointerEnter = newEnterTarget;
			if (newEnterTarget != null)
			{
				for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
				{
					ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
					currentPointerData.hovered.Add(t.gameObject);
				}
			}
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;

		public const int kMouseRightId = -2;

		public const int kMouseMiddleId = -3;

		public const int kFakeTouchesId = -4;

		[NonSerialized]
		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		protected bool GetPointerData(int id, out PointerEventData data, bool create)
		{
			if (!m_PointerData.TryGetValue(id, out data) && create)
			{
				data = new PointerEventData(eventSystem);
				data.pointerId = id;
				m_PointerData.Add(id, data);
				return true;
			}
			return false;
		}

		protected void RemovePointerData(PointerEventData data)
		{
			m_PointerData.Remove(data.pointerId);
		}

		protected PointerEventData GetLastPointerEventData(int id)
		{
			PointerEventData data;
			GetPointerData(id, out data, false);
			return data;
		}

		public override bool IsPointerOverGameObject(int pointerId)
		{
			PointerEventData lastPointer = GetLastPointerEventData(pointerId);
			return lastPointer != null && lastPointer.pointerEnter != null;
		}

		protected void ClearSelection()
		{
			BaseEventData baseEventData = GetBaseEventData();
			foreach (PointerEventData pointer in new List<PointerEventData>(m_PointerData.Values))
			{
				HandlePointerExitAndEnter(pointer, null);
			}
			m_PointerData.Clear();
			eventSystem.SetSelectedGameObject(null, baseEventData);
		}

		protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
		{
			GameObject selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
			if (selectHandlerGO != eventSystem.currentSelectedGameObject)
			{
				eventSystem.SetSelectedGameObject(null, pointerEvent);
			}
		}

		public override string ToString()
		{
			string result = "<b>Pointer Input Module of type: </b>" + GetType();
			foreach (KeyValuePair<int, PointerEventData> pointer in m_PointerData)
			{
				result += "\n<B>Pointer:</b> " + pointer.Key + "\n" + pointer.Value;
			}
			return result;
		}
	}

	public class StandaloneInputModule : PointerInputModule
	{
		// The pointer id of the stand-in's touches (Unity gives a touch its finger id).
		public const int kStandInTouchId = 0;

		[SerializeField]
		private string m_HorizontalAxis = "Horizontal";

		[SerializeField]
		private string m_VerticalAxis = "Vertical";

		[SerializeField]
		private string m_SubmitButton = "Submit";

		[SerializeField]
		private string m_CancelButton = "Cancel";

		[SerializeField]
		private float m_InputActionsPerSecond = 10f;

		[SerializeField]
		private float m_RepeatDelay = 0.5f;

		[SerializeField]
		private bool m_ForceModuleActive;

		protected StandaloneInputModule()
		{
		}

		public bool forceModuleActive
		{
			get { return m_ForceModuleActive; }
			set { m_ForceModuleActive = value; }
		}

		public float inputActionsPerSecond
		{
			get { return m_InputActionsPerSecond; }
			set { m_InputActionsPerSecond = value; }
		}

		public float repeatDelay
		{
			get { return m_RepeatDelay; }
			set { m_RepeatDelay = value; }
		}

		public string horizontalAxis
		{
			get { return m_HorizontalAxis; }
			set { m_HorizontalAxis = value; }
		}

		public string verticalAxis
		{
			get { return m_VerticalAxis; }
			set { m_VerticalAxis = value; }
		}

		public string submitButton
		{
			get { return m_SubmitButton; }
			set { m_SubmitButton = value; }
		}

		public string cancelButton
		{
			get { return m_CancelButton; }
			set { m_CancelButton = value; }
		}

		public override void DeactivateModule()
		{
			base.DeactivateModule();
			ClearSelection();
		}

		public override void Process()
		{
			if (!eventSystem.isFocused)
			{
				return;
			}
			SendUpdateEventToSelectedObject();
			if (!ProcessTouchEvents() && Input.mousePresent && MouseInUse())
			{
				ProcessMouseEvent();
			}
		}

		protected bool SendUpdateEventToSelectedObject()
		{
			if (eventSystem.currentSelectedGameObject == null)
			{
				return false;
			}
			BaseEventData data = GetBaseEventData();
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
			return data.used;
		}

		// The stand-in's mouse sits at the origin until the host moves or presses it; until then it is not processed.
		private bool MouseInUse()
		{
			return Input.mousePosition != Vector3.zero || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0) || m_PointerData.ContainsKey(kMouseLeftId);
		}

		private bool ProcessTouchEvents()
		{
			int count = Input.touchCount;
			for (int i = 0; i < count; i++)
			{
				Touch touch = Input.GetTouch(i);
				bool pressed;
				bool released;
				PointerEventData pointer = GetTouchPointerEventData(touch, out pressed, out released);
				ProcessTouchPress(pointer, pressed, released);
				if (!released)
				{
					ProcessMove(pointer);
					ProcessDrag(pointer);
				}
				else
				{
					RemovePointerData(pointer);
				}
			}
			return count > 0;
		}

		protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
		{
			PointerEventData pointerData;
			bool created = GetPointerData(input.fingerId, out pointerData, true);
			pointerData.Reset();
			pressed = created || input.phase == TouchPhase.Began;
			released = input.phase == TouchPhase.Canceled || input.phase == TouchPhase.Ended;
			if (created)
			{
				pointerData.position = input.position;
			}
			pointerData.delta = pressed ? Vector2.zero : input.position - pointerData.position;
			pointerData.position = input.position;
			pointerData.button = PointerEventData.InputButton.Left;
			eventSystem.RaycastAll(pointerData, m_RaycastResultCache);
			pointerData.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
			m_RaycastResultCache.Clear();
			return pointerData;
		}

		private void ProcessMouseEvent()
		{
			PointerEventData leftData;
			bool created = GetPointerData(kMouseLeftId, out leftData, true);
			leftData.Reset();
			Vector2 position = Input.mousePosition;
			if (created)
			{
				leftData.position = position;
			}
			leftData.delta = position - leftData.position;
			leftData.position = position;
			leftData.scrollDelta = Input.mouseScrollDelta;
			leftData.button = PointerEventData.InputButton.Left;
			eventSystem.RaycastAll(leftData, m_RaycastResultCache);
			leftData.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
			m_RaycastResultCache.Clear();
			ProcessPress(leftData, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), false);
			ProcessMove(leftData);
			ProcessDrag(leftData);
			if (!Mathf.Approximately(leftData.scrollDelta.sqrMagnitude, 0f))
			{
				GameObject scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(leftData.pointerCurrentRaycast.gameObject);
				ExecuteEvents.ExecuteHierarchy(scrollHandler, leftData, ExecuteEvents.scrollHandler);
			}
		}

		protected virtual void ProcessMove(PointerEventData pointerEvent)
		{
			HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
		}

		private static bool ShouldStartDrag(Vector2 pressPos, Vector2 currentPos, float threshold, bool useDragThreshold)
		{
			return !useDragThreshold || (pressPos - currentPos).sqrMagnitude >= threshold * threshold;
		}

		protected virtual void ProcessDrag(PointerEventData pointerEvent)
		{
			if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null)
			{
				return;
			}
			if (!pointerEvent.dragging && ShouldStartDrag(pointerEvent.pressPosition, pointerEvent.position, eventSystem.pixelDragThreshold, pointerEvent.useDragThreshold))
			{
				ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
				pointerEvent.dragging = true;
			}
			if (pointerEvent.dragging)
			{
				if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
				{
					ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
					pointerEvent.eligibleForClick = false;
					pointerEvent.pointerPress = null;
					pointerEvent.rawPointerPress = null;
				}
				ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
			}
		}

		protected void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released)
		{
			ProcessPress(pointerEvent, pressed, released, true);
		}

		private void ProcessPress(PointerEventData pointerEvent, bool pressed, bool released, bool touch)
		{
			GameObject currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
			if (pressed)
			{
				pointerEvent.eligibleForClick = true;
				pointerEvent.delta = Vector2.zero;
				pointerEvent.dragging = false;
				pointerEvent.useDragThreshold = true;
				pointerEvent.pressPosition = pointerEvent.position;
				pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;
				DeselectIfSelectionChanged(currentOverGo, pointerEvent);
				if (touch && pointerEvent.pointerEnter != currentOverGo)
				{
					HandlePointerExitAndEnter(pointerEvent, currentOverGo);
					pointerEvent.pointerEnter = currentOverGo;
				}
				GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
				if (newPressed == null)
				{
					newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
				}
				float time = Time.unscaledTime;
				if (newPressed == pointerEvent.lastPress)
				{
					pointerEvent.clickCount = time - pointerEvent.clickTime < 0.3f ? pointerEvent.clickCount + 1 : 1;
				}
				else
				{
					pointerEvent.clickCount = 1;
				}
				pointerEvent.pointerPress = newPressed;
				pointerEvent.rawPointerPress = currentOverGo;
				pointerEvent.clickTime = time;
				pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
				if (pointerEvent.pointerDrag != null)
				{
					ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
				}
			}
			if (released)
			{
				ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
				GameObject pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
				if (pointerEvent.pointerPress == pointerUpHandler && pointerEvent.eligibleForClick)
				{
					ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
				}
				else if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
				{
					ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
				}
				pointerEvent.eligibleForClick = false;
				pointerEvent.pointerPress = null;
				pointerEvent.rawPointerPress = null;
				if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
				{
					ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
				}
				pointerEvent.dragging = false;
				pointerEvent.pointerDrag = null;
				if (touch)
				{
					HandlePointerExitAndEnter(pointerEvent, null);
				}
				else if (currentOverGo != pointerEvent.pointerEnter)
				{
					HandlePointerExitAndEnter(pointerEvent, null);
					HandlePointerExitAndEnter(pointerEvent, currentOverGo);
				}
			}
		}

		#region The stand-in's touch

		// A finger put down on target: the pointer data points at target as Unity's raycast would, at the screen
		// point of its pivot, and the press is processed as Unity processes a touch that began.
		public PointerEventData TouchDown(GameObject target)
		{
			PointerEventData pointerEvent;
			GetPointerData(kStandInTouchId, out pointerEvent, true);
			RaycastResult raycast = new RaycastResult();
			raycast.gameObject = target;
			raycast.module = target == null ? null : target.GetComponentInParent<BaseRaycaster>();
			Camera eventCamera = raycast.module == null ? null : raycast.module.eventCamera;
			Vector2 screenPosition = target == null ? Vector2.zero : RectTransformUtility.WorldToScreenPoint(eventCamera, target.transform.position);
			raycast.screenPosition = screenPosition;
			raycast.worldPosition = target == null ? Vector3.zero : target.transform.position;
			pointerEvent.delta = Vector2.zero;
			pointerEvent.position = screenPosition;
			pointerEvent.button = PointerEventData.InputButton.Left;
			pointerEvent.pointerCurrentRaycast = raycast;
			ProcessTouchPress(pointerEvent, true, false);
			return pointerEvent;
		}

		// The finger lifted where it was put down: pointer up, then click when the press and the release found the
		// same click handler, then pointer exit.
		public void TouchUp(PointerEventData pointerEvent)
		{
			if (pointerEvent == null)
			{
				return;
			}
			ProcessTouchPress(pointerEvent, false, true);
			RemovePointerData(pointerEvent);
		}

		// A touch that goes down and up on target in the same frame; true when a click handler took the click.
		public bool Tap(GameObject target)
		{
			if (eventSystem != null)
			{
				eventSystem.EnsureInputModule();
			}
			PointerEventData pointerEvent = TouchDown(target);
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			bool clicked = clickHandler != null && pointerEvent.pointerPress == clickHandler;
			TouchUp(pointerEvent);
			return clicked;
		}

		#endregion
	}
}
