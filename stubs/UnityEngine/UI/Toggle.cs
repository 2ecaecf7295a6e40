// Part of the plain stand-in of the Unity engine: Toggle and ToggleGroup, where at most one toggle of a group is on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition
		{
			None,
			Fade
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		private bool m_IsOn;

		[SerializeField]
		private ToggleGroup m_Group;

		[SerializeField]
		private Graphic m_Graphic;

		[SerializeField]
		private ToggleTransition m_ToggleTransition = ToggleTransition.Fade;

		[SerializeField]
		private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public Graphic graphic
		{
			get { return m_Graphic; }
			set { m_Graphic = value; ShowState(); }
		}

		public ToggleTransition toggleTransition
		{
			get { return m_ToggleTransition; }
			set { m_ToggleTransition = value; }
		}

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
				{
					m_Group.UnregisterToggle(this);
				}
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn)
					{
						m_Group.NotifyToggleOn(this);
					}
				}
			}
		}

		// Setting it raises onValueChanged when it changes. In a group, turning one on turns the others off, and the
		// last one on stays on unless the group allows none.
		public bool isOn
		{
			get { return m_IsOn; }
			set { Change(value, true); }
		}

		internal void Change(bool value, bool notify)
		{
			if (!value && m_IsOn && m_Group != null && IsActive() && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this))
			{
				return;
			}
			if (m_IsOn == value)
			{
				return;
			}
			m_IsOn = value;
			if (value && m_Group != null && IsActive())
			{
				m_Group.NotifyToggleOn(this);
			}
			ShowState();
			if (notify)
			{
				m_OnValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Flip();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Flip();
		}

		private void Flip()
		{
			if (IsActive() && IsInteractable())
			{
				isOn = !isOn;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
				if (m_IsOn)
				{
					m_Group.NotifyToggleOn(this);
				}
			}
			ShowState();
		}

		protected override void OnDisable()
		{
			if (m_Group != null)
			{
				m_Group.UnregisterToggle(this);
			}
			base.OnDisable();
		}

		// The checkmark shows while the toggle is on.
		private void ShowState()
		{
			if (m_Graphic != null && m_Graphic.gameObject != null)
			{
				// In this stub the fade is always instant, whatever toggleTransition holds; Unity
				// fades over a short time with Fade, and changes at once only with None or on
				// enable.
				m_Graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff;

		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
			{
				m_Toggles.Add(toggle);
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		// toggle was turned on: the others go off.
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in m_Toggles.ToArray())
			{
				if (other != toggle && other.isOn)
				{
					other.Change(false, true);
				}
			}
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Exists(t => t.isOn);
		}

		internal bool AnyOtherOn(Toggle toggle)
		{
			return m_Toggles.Exists(t => t != toggle && t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return m_Toggles.FindAll(t => t.isOn);
		}

		public void SetAllTogglesOff()
		{
			bool allow = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle toggle in m_Toggles.ToArray())
			{
				toggle.isOn = false;
			}
			m_AllowSwitchOff = allow;
		}
	}
}
