// Stands in for the DOTween library: DOTween.Init and the list of live tweens, advanced by a hidden runner each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	/// <summary>How much the library logs. The stand-in only ever logs errors (an exception thrown by a callback).</summary>
	public enum LogBehaviour
	{
		ErrorsOnly
	}

	/// <summary>What DOTween.Init returns: the capacity setter, chained after it.</summary>
	public interface IDOTweenInit
	{
		IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
	}

	public static class DOTween
	{
		private sealed class Settings : IDOTweenInit
		{
			public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
			{
				if (s_Tweens.Capacity < tweenersCapacity)
				{
					s_Tweens.Capacity = tweenersCapacity;
				}
				return this;
			}
		}

		private static readonly List<Tweener> s_Tweens = new List<Tweener>();

		private static TweenRunner s_Runner;

		/// <summary>Creates the hidden runner. Recycling and safe mode are accepted and not needed: tweens are
		/// never pooled, and a tween whose target was destroyed is always killed.</summary>
		public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			EnsureRunner();
			return new Settings();
		}

		internal static void Add(Tweener tween)
		{
			EnsureRunner();
			s_Tweens.Add(tween);
		}

		/// <summary>The tweens whose target is the given object, not yet killed.</summary>
		internal static List<Tweener> WithTarget(object target)
		{
			List<Tweener> found = new List<Tweener>();
			foreach (Tweener t in s_Tweens)
			{
				if (t.m_Alive && ReferenceEquals(t.m_Target, target))
				{
					found.Add(t);
				}
			}
			return found;
		}

		/// <summary>Called by the runner once a frame: advances every tween made before this frame.</summary>
		internal static void Step(float scaledDelta, float unscaledDelta)
		{
			foreach (Tweener t in s_Tweens.ToArray())
			{
				if (t.m_Alive && t.m_CreatedFrame < Time.frameCount)
				{
					try
					{
						t.Advance(t.m_Unscaled ? unscaledDelta : scaledDelta);
					}
					catch (Exception e)
					{
						// As the library's safe mode does: a tween that fails (its target gone, or a callback
						// that throws) is killed and logged, and the others go on.
						t.m_Alive = false;
						Debug.LogError("DOTween: a tween failed and was killed: " + e);
					}
				}
			}
			s_Tweens.RemoveAll(t => !t.m_Alive);
		}

		private static void EnsureRunner()
		{
			if (s_Runner != null)
			{
				return;
			}
			GameObject host = new GameObject("[DOTween]");
			host.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(host);
			s_Runner = host.AddComponent<TweenRunner>();
		}
	}

	/// <summary>The hidden behaviour whose Update drives every tween.</summary>
	internal sealed class TweenRunner : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
		}
	}
}
