// Part of the plain stand-in of the Unity engine: the EventSystem: selection, raycasts, and its input module run once a frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	[DisallowMultipleComponent]
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		[SerializeField]
		private GameObject m_FirstSelected;

		[SerializeField]
		private bool m_sendNavigationEvents = true;

		[SerializeField]
		private int m_DragThreshold = 5;

		[System.NonSerialized]
		private GameObject m_CurrentSelected;

		[System.NonSerialized]
		private BaseInputModule m_CurrentInputModule;

		[System.NonSerialized]
		private bool m_SelectionGuard;

		[System.NonSerialized]
		private BaseEventData m_DummyData;

		private readonly List<BaseInputModule> m_SystemInputModules = new List<BaseInputModule>();

		protected EventSystem()
		{
		}

		public static EventSystem current
		{
			get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
			set
			{
				int index = s_EventSystems.IndexOf(value);
				if (index >= 0)
				{
					s_EventSystems.RemoveAt(index);
					s_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents
		{
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public BaseInputModule currentInputModule
		{
			get { return m_CurrentInputModule; }
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		public bool isFocused
		{
			get { return true; }
		}

		private BaseEventData baseEventDataCache
		{
			get
			{
				if (m_DummyData == null)
				{
					m_DummyData = new BaseEventData(this);
				}
				return m_DummyData;
			}
		}

		public void UpdateModules()
		{
			m_SystemInputModules.Clear();
			foreach (BaseInputModule module in GetComponents<BaseInputModule>())
			{
				if (module.IsActive())
				{
					m_SystemInputModules.Add(module);
				}
			}
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			try
			{
				if (selected == m_CurrentSelected)
				{
					return;
				}
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
				m_CurrentSelected = selected;
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			}
			finally
			{
				m_SelectionGuard = false;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, baseEventDataCache);
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster raycaster in BaseRaycaster.GetRaycasters().ToArray())
			{
				if (raycaster == null || !raycaster.IsActive())
				{
					continue;
				}
				raycaster.Raycast(eventData, raycastResults);
			}
			raycastResults.Sort(RaycastComparer);
		}

		private static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
		{
			if (lhs.module != rhs.module)
			{
				Camera lhsCamera = lhs.module.eventCamera;
				Camera rhsCamera = rhs.module.eventCamera;
				if (lhsCamera != null && rhsCamera != null && lhsCamera.depth != rhsCamera.depth)
				{
					return lhsCamera.depth < rhsCamera.depth ? 1 : -1;
				}
				if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
				{
					return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
				}
				if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
				{
					return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
				}
			}
			if (lhs.sortingLayer != rhs.sortingLayer)
			{
				return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
			}
			if (lhs.sortingOrder != rhs.sortingOrder)
			{
				return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
			}
			if (lhs.depth != rhs.depth)
			{
				return rhs.depth.CompareTo(lhs.depth);
			}
			if (lhs.distance != rhs.distance)
			{
				return lhs.distance.CompareTo(rhs.distance);
			}
			return lhs.index.CompareTo(rhs.index);
		}

		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(PointerInputModule.kMouseLeftId);
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_EventSystems.Contains(this))
			{
				s_EventSystems.Add(this);
			}
		}

		protected override void OnDisable()
		{
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = null;
			}
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		private void TickModules()
		{
			foreach (BaseInputModule module in m_SystemInputModules)
			{
				if (module != null)
				{
					module.UpdateModule();
				}
			}
		}

		// The input module that will process the pointers; the stand-in's touch entry (StandaloneInputModule.Tap)
		// calls it so that a tap works before the first Update has chosen one.
		internal BaseInputModule EnsureInputModule()
		{
			if (m_CurrentInputModule != null && m_CurrentInputModule.IsActive())
			{
				return m_CurrentInputModule;
			}
			UpdateModules();
			foreach (BaseInputModule module in m_SystemInputModules)
			{
				if (module.IsModuleSupported() && module.ShouldActivateModule())
				{
					ChangeEventModule(module);
					break;
				}
			}
			return m_CurrentInputModule;
		}

		protected virtual void Update()
		{
			if (current != this)
			{
				return;
			}
			UpdateModules();
			TickModules();
			bool changedModule = false;
			foreach (BaseInputModule module in m_SystemInputModules)
			{
				if (module.IsModuleSupported() && module.ShouldActivateModule())
				{
					if (m_CurrentInputModule != module)
					{
						ChangeEventModule(module);
						changedModule = true;
					}
					break;
				}
			}
			if (m_CurrentInputModule == null)
			{
				foreach (BaseInputModule module in m_SystemInputModules)
				{
					if (module.IsModuleSupported())
					{
						ChangeEventModule(module);
						changedModule = true;
						break;
					}
				}
			}
			if (!changedModule && m_CurrentInputModule != null)
			{
				m_CurrentInputModule.Process();
			}
		}

		private void ChangeEventModule(BaseInputModule module)
		{
			if (m_CurrentInputModule == module)
			{
				return;
			}
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.DeactivateModule();
			}
			if (module != null)
			{
				module.ActivateModule();
			}
			m_CurrentInputModule = module;
		}

		public override string ToString()
		{
			return "<b>Selected:</b>" + currentSelectedGameObject;
		}
	}
}
