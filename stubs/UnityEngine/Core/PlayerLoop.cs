// Stand-in for the Unity engine: the frame loop. The host calls PlayerLoop.RunFrame(deltaTime) once per frame;
// it advances Time and calls Start, FixedUpdate, Update, coroutines, Invoke, the Animators' animation events,
// LateUpdate and the end-of-frame work, then destroys what Destroy marked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		private struct PendingDestroy
		{
			public Object Target;

			public float Time;
		}

		private class InvokeEntry
		{
			public MonoBehaviour Owner;

			public string Method;

			public float Due;

			public float Rate;

			public bool Cancelled;
		}

		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

		private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

		private static readonly List<Action> s_FrameStartActions = new List<Action>();

		private static readonly List<Animator> s_Animators = new List<Animator>();

		private static float s_FixedAccumulator;

		private static int s_Suspended;

		internal static bool Suspended
		{
			get { return s_Suspended > 0; }
		}

		internal static void Suspend(bool suspend)
		{
			s_Suspended += suspend ? 1 : -1;
		}

		internal static void Register(MonoBehaviour behaviour)
		{
			s_Behaviours.Add(behaviour);
		}

		internal static void Unregister(MonoBehaviour behaviour)
		{
			s_Behaviours.Remove(behaviour);
		}

		internal static void AddCoroutine(Coroutine coroutine)
		{
			s_Coroutines.Add(coroutine);
		}

		internal static List<Coroutine> CoroutinesOf(MonoBehaviour owner)
		{
			List<Coroutine> result = new List<Coroutine>();
			foreach (Coroutine c in s_Coroutines)
			{
				if (ReferenceEquals(c.m_Owner, owner) && !c.m_Done)
				{
					result.Add(c);
				}
			}
			return result;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
			{
				if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method))
				{
					e.Cancelled = true;
				}
			}
			s_Invokes.RemoveAll(e => e.Cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Exists(e => !e.Cancelled && ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			s_Destroys.Add(new PendingDestroy { Target = target, Time = Time.time + delay });
		}

		// An Animator that plays a state of its controller: its clip's events are sent each frame
		internal static void AddAnimator(Animator animator)
		{
			if (!s_Animators.Contains(animator))
			{
				s_Animators.Add(animator);
			}
		}

		internal static void AtFrameStart(Action action)
		{
			s_FrameStartActions.Add(action);
		}

		/// <summary>Runs one frame of the game with the given delta time in seconds.</summary>
		public static void RunFrame(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			Action[] starts = s_FrameStartActions.ToArray();
			s_FrameStartActions.Clear();
			foreach (Action action in starts)
			{
				action();
			}

			// The frame's delta is not capped by Time.maximumDeltaTime, as Unity caps it, so a
			// long frame runs every fixed step it accumulated, e.g. a 0.5 s frame runs 25 steps of
			// 0.02 s.
			s_FixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				CallStarts();
				Time.s_InFixedUpdate = true;
				try
				{
					CallAll("FixedUpdate");
				}
				finally
				{
					Time.s_InFixedUpdate = false;
				}
				foreach (Coroutine c in s_Coroutines.ToArray())
				{
					if (c.WaitsForFixedUpdate && c.m_Owner != null)
					{
						c.Advance();
					}
				}
			}

			CallStarts();
			CallAll("Update");
			RunInvokes();
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.IsReady && c.m_Owner != null)
				{
					c.Advance();
				}
			}
			foreach (Animator animator in s_Animators.ToArray())
			{
				if (!animator.UpdateEvents())
				{
					s_Animators.Remove(animator);
				}
			}
			CallAll("LateUpdate");
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.WaitsForEndOfFrame && c.m_Owner != null)
				{
					c.Advance();
				}
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
			RunDestroys();
		}

		private static void CallStarts()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started && mb.isActiveAndEnabled)
				{
					mb.m_Started = true;
					LifeCycle.Call(mb, "Start");
				}
			}
		}

		private static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started && mb.isActiveAndEnabled)
				{
					LifeCycle.Call(mb, message);
				}
			}
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.Cancelled || Time.time < e.Due)
				{
					continue;
				}
				if (e.Owner == null)
				{
					e.Cancelled = true;
					continue;
				}
				if (e.Rate > 0f)
				{
					e.Due += e.Rate;
				}
				else
				{
					e.Cancelled = true;
				}
				if (e.Owner.isActiveAndEnabled || e.Rate <= 0f)
				{
					LifeCycle.InvokeByName(e.Owner, e.Method, null);
				}
			}
			s_Invokes.RemoveAll(e => e.Cancelled);
		}

		private static void RunDestroys()
		{
			List<PendingDestroy> due = s_Destroys.FindAll(d => d.Time <= Time.time);
			s_Destroys.RemoveAll(d => d.Time <= Time.time);
			foreach (PendingDestroy d in due)
			{
				d.Target.DestroyNow();
			}
		}
	}
}
