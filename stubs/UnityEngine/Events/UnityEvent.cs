// Part of the plain stand-in of the Unity engine: UnityEvent, a list of listeners added at run time and called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	// Only run-time listeners exist. Their list is not serialized, so the copy that Instantiate makes of a component
	// gets an event with no listeners.
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		private List<Delegate> m_Listeners;

		private List<Delegate> listeners
		{
			get { return m_Listeners ?? (m_Listeners = new List<Delegate>()); }
		}

		internal void Add(Delegate listener)
		{
			if (listener != null)
			{
				listeners.Add(listener);
			}
		}

		internal void Remove(Delegate listener)
		{
			listeners.RemoveAll(l => l.Equals(listener));
		}

		// A copy, so that a listener that adds or removes listeners changes the next call only.
		internal Delegate[] Current()
		{
			return m_Listeners == null ? new Delegate[0] : m_Listeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		public void Invoke()
		{
			foreach (Delegate d in Current())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Current())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Current())
			{
				((UnityAction<T0, T1>)d)(arg0, arg1);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate d in Current())
			{
				((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (Delegate d in Current())
			{
				((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
			}
		}
	}
}
