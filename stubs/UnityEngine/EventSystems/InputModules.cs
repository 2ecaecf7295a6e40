// Part of the plain stand-in of the Unity engine: the input module, through which the host's fingers reach the UI.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem
		{
			get { return GetComponent<EventSystem>(); }
		}

		public abstract void Process();

		public virtual bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}
	}

	// The stand-in reads no touches from Input: the host names the object a finger goes down on (TouchDown, Tap),
	// moves it (TouchMove) and lifts it (TouchUp); the events are those a touch sends on a phone.
	public class StandaloneInputModule : BaseInputModule
	{
		private readonly List<PointerEventData> m_Fingers = new List<PointerEventData>();

		public override void Process()
		{
		}

		public override bool IsPointerOverGameObject(int pointerId)
		{
			foreach (PointerEventData finger in m_Fingers)
			{
				if ((pointerId < 0 || finger.pointerId == pointerId) && finger.pointerEnter != null)
				{
					return true;
				}
			}
			return false;
		}

		// A finger goes down on target: enter, then pointer down to the first handler up from target.
		public PointerEventData TouchDown(GameObject target)
		{
			PointerEventData finger = new PointerEventData(eventSystem);
			finger.pointerId = FreeFingerId();
			finger.button = PointerEventData.InputButton.Left;
			finger.position = ScreenPointOf(target);
			finger.pressPosition = finger.position;
			finger.eligibleForClick = true;
			finger.useDragThreshold = true;
			finger.clickCount = 1;
			finger.clickTime = Time.unscaledTime;
			m_Fingers.Add(finger);

			EventSystem system = eventSystem;
			if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
			{
				system.SetSelectedGameObject(null, finger);
			}
			Enter(finger, target);
			GameObject pressed = ExecuteEvents.GetEventHandler<IPointerDownHandler>(target);
			finger.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			finger.rawPointerPress = target;
			ExecuteEvents.Execute(pressed, finger, ExecuteEvents.pointerDownHandler);
			finger.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
			ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.initializePotentialDrag);
			return finger;
		}

		// The finger moves by delta (screen pixels): past the drag threshold the drag begins and the press is
		// given up, unless the pressed object is the dragged one.
		public void TouchMove(PointerEventData finger, Vector2 delta)
		{
			if (finger == null || !m_Fingers.Contains(finger))
			{
				return;
			}
			finger.delta = delta;
			finger.position += delta;
			if (finger.pointerDrag == null)
			{
				return;
			}
			if (!finger.dragging)
			{
				float threshold = eventSystem == null ? 0f : eventSystem.pixelDragThreshold;
				if (finger.useDragThreshold && (finger.position - finger.pressPosition).magnitude < threshold)
				{
					return;
				}
				ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.beginDragHandler);
				finger.dragging = true;
				if (finger.pointerPress != finger.pointerDrag)
				{
					ExecuteEvents.Execute(finger.pointerPress, finger, ExecuteEvents.pointerUpHandler);
					finger.eligibleForClick = false;
					finger.pointerPress = null;
					finger.rawPointerPress = null;
				}
			}
			ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.dragHandler);
		}

		// The finger lifts: pointer up to what it pressed, a click when that is still the click handler under the
		// finger, the end of a drag, then exit.
		public void TouchUp(PointerEventData finger)
		{
			if (finger == null || !m_Fingers.Contains(finger))
			{
				return;
			}
			GameObject under = finger.pointerEnter;
			ExecuteEvents.Execute(finger.pointerPress, finger, ExecuteEvents.pointerUpHandler);
			if (finger.eligibleForClick && finger.pointerPress != null && finger.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(under))
			{
				ExecuteEvents.Execute(finger.pointerPress, finger, ExecuteEvents.pointerClickHandler);
			}
			if (finger.dragging)
			{
				ExecuteEvents.ExecuteHierarchy(under, finger, ExecuteEvents.dropHandler);
				ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.endDragHandler);
			}
			finger.lastPress = finger.pointerPress;
			finger.pointerPress = null;
			finger.rawPointerPress = null;
			finger.pointerDrag = null;
			finger.dragging = false;
			finger.eligibleForClick = false;
			Exit(finger);
			m_Fingers.Remove(finger);
		}

		// A finger down and up on target; true when something took the click. A graphic that takes no rays lets the
		// finger through to nothing.
		public bool Tap(GameObject target)
		{
			Graphic graphic = target == null ? null : target.GetComponent<Graphic>();
			if (target == null || (graphic != null && !graphic.raycastTarget))
			{
				return false;
			}
			PointerEventData finger = TouchDown(target);
			bool clicked = finger.pointerPress != null && finger.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			TouchUp(finger);
			return clicked;
		}

		// Taps the InputField at target, types value into it and ends the edit (the keyboard's Done): the field gets
		// onValueChanged and onEndEdit. False when the field could not be focused. On a Slider, the finger drags its
		// handle to value (a number): the slider gets onValueChanged.
		public bool Type(GameObject target, string value)
		{
			InputField field = target == null ? null : target.GetComponentInParent<InputField>();
			if (field == null)
			{
				Slider slider = target == null ? null : target.GetComponentInParent<Slider>();
				float number;
				if (slider == null || !slider.IsInteractable() || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					return false;
				}
				slider.value = number;
				return true;
			}
			Tap(field.gameObject);
			if (!field.isFocused)
			{
				return false;
			}
			field.text = value;
			field.DeactivateInputField();
			return true;
		}

		private int FreeFingerId()
		{
			int id = 0;
			while (m_Fingers.Exists(f => f.pointerId == id))
			{
				id++;
			}
			return id;
		}

		// Every object from target up to its root is entered, as the finger is over all of them.
		private static void Enter(PointerEventData finger, GameObject target)
		{
			finger.pointerEnter = target;
			for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
			{
				finger.hovered.Add(t.gameObject);
				ExecuteEvents.Execute(t.gameObject, finger, ExecuteEvents.pointerEnterHandler);
			}
		}

		private static void Exit(PointerEventData finger)
		{
			foreach (GameObject go in finger.hovered)
			{
				ExecuteEvents.Execute(go, finger, ExecuteEvents.pointerExitHandler);
			}
			finger.hovered.Clear();
			finger.pointerEnter = null;
		}

		private static Vector2 ScreenPointOf(GameObject target)
		{
			if (target == null)
			{
				return Vector2.zero;
			}
			Canvas canvas = target.GetComponentInParent<Canvas>();
			Camera camera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
			return RectTransformUtility.WorldToScreenPoint(camera, target.transform.position);
		}
	}
}
