// Stand-in for the Unity engine: MonoBehaviour, whose messages (Awake, OnEnable, Start, Update, ...) the
// frame loop calls by reflection, with coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal bool m_Awoken;

		[NonSerialized]
		internal bool m_Started;

		[NonSerialized]
		internal bool m_EnableCalled;

		public bool useGUILayout { get; set; }

		internal void ActivateBehaviour()
		{
			if (m_Destroyed)
			{
				return;
			}
			if (!m_Awoken)
			{
				m_Awoken = true;
				PlayerLoop.Register(this);
				LifeCycle.Call(this, "Awake");
			}
			if (enabled && !m_EnableCalled && !m_Destroyed && gameObject.activeInHierarchy)
			{
				m_EnableCalled = true;
				LifeCycle.Call(this, "OnEnable");
			}
		}

		internal void DeactivateBehaviour(bool stopCoroutines)
		{
			if (stopCoroutines)
			{
				StopAllCoroutines();
			}
			if (m_EnableCalled)
			{
				m_EnableCalled = false;
				LifeCycle.Call(this, "OnDisable");
			}
		}

		internal void DestroyBehaviour()
		{
			StopAllCoroutines();
			CancelInvoke();
			if (m_EnableCalled)
			{
				m_EnableCalled = false;
				LifeCycle.Call(this, "OnDisable");
			}
			if (m_Awoken)
			{
				LifeCycle.Call(this, "OnDestroy");
			}
			m_Destroyed = true;
			PlayerLoop.Unregister(this);
		}

		internal override void OnEnabledChanged()
		{
			if (m_Destroyed || PlayerLoop.Suspended || !gameObject.activeInHierarchy)
			{
				return;
			}
			if (enabled)
			{
				ActivateBehaviour();
			}
			else
			{
				DeactivateBehaviour(false);
			}
		}

		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine, null);
			PlayerLoop.AddCoroutine(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = LifeCycle.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = method.Invoke(this, value == null ? null : new object[] { value }) as IEnumerator;
			if (routine == null)
			{
				return null;
			}
			Coroutine coroutine = StartCoroutine(routine);
			if (coroutine != null)
			{
				coroutine.m_MethodName = methodName;
			}
			return coroutine;
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.Stop();
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in PlayerLoop.CoroutinesOf(this))
			{
				if (c.m_Routine == routine)
				{
					c.Stop();
				}
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in PlayerLoop.CoroutinesOf(this))
			{
				if (c.m_MethodName == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.CoroutinesOf(this))
			{
				c.Stop();
			}
		}

		#endregion

		#region Invoke

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			PlayerLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return PlayerLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return PlayerLoop.IsInvoking(this, methodName);
		}

		#endregion

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	internal static class LifeCycle
	{
		private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			string key = type.FullName + ":" + name + ":" + parameterCount;
			MethodInfo found;
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out found))
				{
					return found;
				}
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			lock (s_Methods)
			{
				s_Methods[key] = found;
			}
			return found;
		}

		internal static bool HasMethod(MonoBehaviour behaviour, string name)
		{
			return FindMethod(behaviour.GetType(), name, 0) != null;
		}

		internal static void Call(MonoBehaviour behaviour, string name)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), name, 0);
			if (method == null)
			{
				return;
			}
			try
			{
				object result = method.Invoke(behaviour, null);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static bool InvokeByName(MonoBehaviour behaviour, string name, object value)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), name, 1);
			object[] args = new object[] { value };
			if (method == null || (value == null && method.GetParameters()[0].ParameterType.IsValueType))
			{
				method = FindMethod(behaviour.GetType(), name, 0);
				args = null;
			}
			if (method == null)
			{
				return false;
			}
			try
			{
				object result = method.Invoke(behaviour, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}
}
