// Stand-in for the Unity engine: coroutines and the things they wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float m_WaitUntil;

		public WaitForSecondsRealtime(float time)
		{
			m_WaitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_WaitUntil; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_Predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private bool m_IsDone;

		private float m_Progress;

		/// <summary>
		/// Nothing in this class reads this flag. In Unity, setting it to false holds a scene load
		/// at 0.9 progress until it is set back to true.
		/// </summary>
		public bool allowSceneActivation { get; set; }

		public int priority { get; set; }

		/// <summary>
		/// A handler added after Complete has run is never called here. Unity calls a handler added
		/// to an already finished operation at once.
		/// </summary>
		public event Action<AsyncOperation> completed;

		public AsyncOperation()
		{
			allowSceneActivation = true;
		}

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			get { return m_Progress; }
			internal set { m_Progress = value; }
		}

		internal void Complete()
		{
			m_Progress = 1f;
			m_IsDone = true;
			if (completed != null)
			{
				completed(this);
			}
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		private enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Other
		}

		internal readonly MonoBehaviour m_Owner;

		internal readonly IEnumerator m_Routine;

		internal string m_MethodName;

		private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();

		private Wait m_Wait;

		private int m_ResumeFrame;

		private float m_ResumeTime;

		private object m_WaitFor;

		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Stack.Clear();
		}

		internal bool WaitsForEndOfFrame
		{
			get { return !m_Done && m_Wait == Wait.EndOfFrame; }
		}

		internal bool WaitsForFixedUpdate
		{
			get { return !m_Done && m_Wait == Wait.FixedUpdate; }
		}

		internal bool IsReady
		{
			get
			{
				if (m_Done)
				{
					return false;
				}
				switch (m_Wait)
				{
				case Wait.NextFrame:
					return Time.frameCount >= m_ResumeFrame;
				case Wait.Seconds:
					return Time.time >= m_ResumeTime;
				case Wait.Other:
					Coroutine c = m_WaitFor as Coroutine;
					if (c != null)
					{
						return c.m_Done;
					}
					AsyncOperation op = m_WaitFor as AsyncOperation;
					return op == null || op.isDone;
				default:
					return false;
				}
			}
		}

		internal void Advance()
		{
			while (!m_Done)
			{
				if (m_Owner == null)
				{
					Stop();
					return;
				}
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Stop();
					Debug.LogException(e);
					return;
				}
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
					{
						m_Done = true;
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					m_Stack.Push(nested);
					continue;
				}
				m_WaitFor = current;
				if (current is WaitForSeconds)
				{
					m_Wait = Wait.Seconds;
					m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
				}
				else if (current is WaitForEndOfFrame)
				{
					m_Wait = Wait.EndOfFrame;
				}
				else if (current is WaitForFixedUpdate)
				{
					m_Wait = Wait.FixedUpdate;
				}
				else if (current is Coroutine || current is AsyncOperation)
				{
					m_Wait = Wait.Other;
				}
				else
				{
					m_Wait = Wait.NextFrame;
					m_ResumeFrame = Time.frameCount + 1;
				}
				return;
			}
		}
	}
}
