// Part of the plain stand-in of the Unity engine: the data that goes with a UI event.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public bool used { get; private set; }

		public void Use()
		{
			used = true;
		}

		public void Reset()
		{
			used = false;
		}

		public BaseInputModule currentInputModule
		{
			get { return m_EventSystem == null ? null : m_EventSystem.currentInputModule; }
		}

		public GameObject selectedObject
		{
			get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
			set
			{
				if (m_EventSystem != null)
				{
					m_EventSystem.SetSelectedGameObject(value, this);
				}
			}
		}
	}

	// One finger (or the mouse): where it is, what it pressed, entered and drags.
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		/// <summary>
		/// New ones start with pointerId 0 and useDragThreshold false here, while Unity's
		/// constructor sets -1 and true.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public int pointerId { get; set; }

		public InputButton button { get; set; }

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 pressPosition { get; set; }

		public Vector2 scrollDelta { get; set; }

		public GameObject pointerEnter { get; set; }

		public GameObject pointerPress { get; set; }

		public GameObject rawPointerPress { get; set; }

		public GameObject lastPress { get; set; }

		public GameObject pointerDrag { get; set; }

		public List<GameObject> hovered = new List<GameObject>();

		public bool eligibleForClick { get; set; }

		public int clickCount { get; set; }

		public float clickTime { get; set; }

		public bool dragging { get; set; }

		public bool useDragThreshold { get; set; }

		public bool IsPointerMoving()
		{
			return delta.sqrMagnitude > 0f;
		}

		/// <summary>
		/// One line here, while Unity's ToString lists many fields, one per line.
		/// </summary>
		public override string ToString()
		{
			return "pointer " + pointerId + " at " + position + ", press: " + (pointerPress == null ? "none" : pointerPress.name);
		}
	}
}
