// Part of the plain stand-in of the Unity engine: EventSystem, which knows the selected object and the input module.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		// The enabled ones, the last enabled last: that one is current.
		private static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

		[SerializeField]
		private int m_DragThreshold = 10;

		[System.NonSerialized]
		private GameObject m_Selected;

		[System.NonSerialized]
		private bool m_Selecting;

		public static EventSystem current
		{
			get { return s_Enabled.Count == 0 ? null : s_Enabled[s_Enabled.Count - 1]; }
			set
			{
				if (value != null && s_Enabled.Remove(value))
				{
					s_Enabled.Add(value);
				}
			}
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public BaseInputModule currentInputModule
		{
			get
			{
				foreach (BaseInputModule module in GetComponents<BaseInputModule>())
				{
					if (module.isActiveAndEnabled)
					{
						return module;
					}
				}
				return null;
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_Selected; }
		}

		public bool alreadySelecting
		{
			get { return m_Selecting; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		// The old selection gets OnDeselect, the new one OnSelect.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_Selecting || selected == m_Selected)
			{
				return;
			}
			m_Selecting = true;
			try
			{
				GameObject old = m_Selected;
				m_Selected = selected;
				ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
				ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
			}
			finally
			{
				m_Selecting = false;
			}
		}

		// Whether a finger is down on a UI object (the stand-in has no mouse over the screen).
		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(-1);
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			BaseInputModule module = currentInputModule;
			return module != null && module.IsPointerOverGameObject(pointerId);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Enabled.Remove(this);
			s_Enabled.Add(this);
		}

		protected override void OnDisable()
		{
			s_Enabled.Remove(this);
			base.OnDisable();
		}
	}
}
