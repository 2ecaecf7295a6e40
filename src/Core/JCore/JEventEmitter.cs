using System;
using System.Collections.Generic;

namespace JCore
{
	/// <summary>
	/// Calls the callbacks registered on an event id, either at once (Emit) or at the next FlushEmitDelay
	/// (EmitDelay: a property that changes several times before the flush is raised once, with its last value).
	/// </summary>
	public class JEventEmitter
	{
		#region Data Member
		private Dictionary<int, List<Action<object>>> m_Listeners = new Dictionary<int, List<Action<object>>>();

		private List<int> m_DelayedEvents = new List<int>();
		private Dictionary<int, object> m_DelayedValues = new Dictionary<int, object>();
		#endregion

		#region Public Methods
		public void Register(int eventID, Action<object> callback)
		{
			if (callback == null)
			{
				return;
			}

			List<Action<object>> listeners;
			if (!m_Listeners.TryGetValue(eventID, out listeners))
			{
				listeners = new List<Action<object>>();
				m_Listeners[eventID] = listeners;
			}
			listeners.Add(callback);
		}

		public void UnRegister(int eventID, Action<object> callback)
		{
			List<Action<object>> listeners;
			if (m_Listeners.TryGetValue(eventID, out listeners))
			{
				listeners.Remove(callback);
			}
		}

		/// <summary>
		/// Call the listeners of eventID now.
		/// </summary>
		public void Emit(int eventID, object value)
		{
			List<Action<object>> listeners;
			if (!m_Listeners.TryGetValue(eventID, out listeners) || listeners.Count == 0)
			{
				return;
			}

			// A listener may register or unregister while it is called.
			Action<object>[] callbacks = listeners.ToArray();
			for (int i = 0; i < callbacks.Length; i++)
			{
				callbacks[i](value);
			}
		}

		/// <summary>
		/// Keep the event until FlushEmitDelay.
		/// </summary>
		public void EmitDelay(int eventID, object value)
		{
			if (!m_DelayedValues.ContainsKey(eventID))
			{
				m_DelayedEvents.Add(eventID);
			}
			m_DelayedValues[eventID] = value;
		}

		/// <summary>
		/// Raise the kept events, in the order they were first kept.
		/// </summary>
		public void FlushEmitDelay()
		{
			if (m_DelayedEvents.Count == 0)
			{
				return;
			}

			int[] events = m_DelayedEvents.ToArray();
			object[] values = new object[events.Length];
			for (int i = 0; i < events.Length; i++)
			{
				values[i] = m_DelayedValues[events[i]];
			}
			m_DelayedEvents.Clear();
			m_DelayedValues.Clear();

			for (int i = 0; i < events.Length; i++)
			{
				Emit(events[i], values[i]);
			}
		}
		#endregion
	}
}
