// Part of the plain stand-in of the Unity engine: UnityEvent, whose runtime listeners are called for real.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	// There are no persistent (inspector) listeners; the runtime list is not serialized, so the copy that Instantiate
	// makes of a component starts with a fresh event, as in Unity.
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		private List<Delegate> m_Calls = new List<Delegate>();

		private List<Delegate> calls
		{
			get
			{
				if (m_Calls == null)
				{
					m_Calls = new List<Delegate>();
				}
				return m_Calls;
			}
		}

		protected void AddCall(Delegate call)
		{
			if (call != null)
			{
				calls.Add(call);
			}
		}

		protected void RemoveCall(Delegate call)
		{
			if (call != null)
			{
				calls.RemoveAll(c => c.Equals(call));
			}
		}

		// The listeners as they are when the invocation starts: a listener that adds or removes listeners
		// changes the next invocation, not this one (Unity's InvokableCallList does the same).
		protected Delegate[] PrepareInvoke()
		{
			return calls.ToArray();
		}

		public void RemoveAllListeners()
		{
			calls.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			foreach (Delegate call in PrepareInvoke())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in PrepareInvoke())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate call in PrepareInvoke())
			{
				((UnityAction<T0, T1>)call)(arg0, arg1);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate call in PrepareInvoke())
			{
				((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (Delegate call in PrepareInvoke())
			{
				((UnityAction<T0, T1, T2, T3>)call)(arg0, arg1, arg2, arg3);
			}
		}
	}
}
