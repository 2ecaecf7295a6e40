using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace JCore
{
	/// <summary>
	/// Runs a job on a worker thread, then its completion callback on the main thread:
	/// the JThread object (made on first use, under JCore's root node) runs the finished
	/// jobs' callbacks in its Update.
	/// </summary>
	public class JThread : MonoBehaviour
	{
		private static JThread s_Instance = null;
		private static GameObject s_SingletonGameObject = null;
		private static object s_SingletonLock = new object();

		// Callbacks of the finished jobs, waiting for the main thread
		private static Queue<Action> s_CompleteQueue = new Queue<Action>();
		private List<Action> m_RunList = new List<Action>();

		/// <summary>
		/// Runs job on a worker thread; onComplete (may be null) runs on the main thread once the
		/// job is over, even when the job failed (the failure is logged). Call from the main thread.
		/// </summary>
		public static void DoJob(Action job, Action onComplete)
		{
			if (onComplete != null)
			{
				Init();
			}

			ThreadPool.QueueUserWorkItem(delegate(object state)
			{
				_RunJob(job, onComplete);
			});
		}

		private static void Init()
		{
			if (s_Instance != null)
			{
				return;
			}

			lock (s_SingletonLock)
			{
				if (s_Instance != null)
				{
					return;
				}

				s_SingletonGameObject = new GameObject();
				s_Instance = s_SingletonGameObject.AddComponent<JThread>();
				s_SingletonGameObject.name = "JThread";
				s_SingletonGameObject.transform.parent = JCore.Utilities.Common.GetRootNode().transform;
			}
		}

		private static void _RunJob(Action job, Action onComplete)
		{
			try
			{
				if (job != null)
				{
					job();
				}
			}
			catch (Exception ex)
			{
				JLog.Log(-1, "[JThread] Job failed: " + ex);
			}

			if (onComplete != null)
			{
				lock (s_CompleteQueue)
				{
					s_CompleteQueue.Enqueue(onComplete);
				}
			}
		}

		void Update()
		{
			lock (s_CompleteQueue)
			{
				while (s_CompleteQueue.Count > 0)
				{
					m_RunList.Add(s_CompleteQueue.Dequeue());
				}
			}

			for (int i = 0; i < m_RunList.Count; ++i)
			{
				try
				{
					m_RunList[i]();
				}
				catch (Exception ex)
				{
					JLog.Log(-1, "[JThread] Complete callback failed: " + ex);
				}
			}
			m_RunList.Clear();
		}
	}
}
