// Stands in for the DOTween library: Tweener (one tween of a value from its current state to an end), its settings and controls.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum LoopType
	{
		/// <summary>Each loop starts again from the start value.</summary>
		Restart,
		/// <summary>Every second loop goes back from the end value to the start value.</summary>
		Yoyo
	}

	public sealed class Tweener
	{
		internal readonly object m_Target;

		internal readonly int m_CreatedFrame;

		internal bool m_Alive = true;

		internal bool m_Unscaled;

		private readonly float m_Duration;

		// Reads the target's value when the tween starts (after its delay) and returns what sets it at a progress 0..1.
		private readonly Func<Action<float>> m_Setup;

		private Action<float> m_Apply;

		private float m_Delay;

		private float m_DelayLeft;

		private float m_Elapsed;

		private int m_Loops = 1;

		private LoopType m_LoopType;

		private bool m_Playing = true;

		private TweenCallback m_OnComplete;

		internal Tweener(object target, float duration, Func<Action<float>> setup)
		{
			m_Target = target;
			m_Duration = duration;
			m_Setup = setup;
			m_CreatedFrame = Time.frameCount;
			DOTween.Add(this);
		}

		/// <summary>Waits this many seconds before starting (again after a Restart).</summary>
		public Tweener SetDelay(float delay)
		{
			m_Delay = delay;
			m_DelayLeft = delay;
			return this;
		}

		/// <summary>Plays this many times in all (-1: forever), each loop restarting.</summary>
		public Tweener SetLoops(int loops)
		{
			return SetLoops(loops, LoopType.Restart);
		}

		public Tweener SetLoops(int loops, LoopType loopType)
		{
			m_Loops = loops == 0 ? 1 : loops;
			m_LoopType = loopType;
			return this;
		}

		/// <summary>True: the tween runs on unscaled time, so it goes on while Time.timeScale is 0.</summary>
		public Tweener SetUpdate(bool isIndependentUpdate)
		{
			m_Unscaled = isIndependentUpdate;
			return this;
		}

		/// <summary>Called once, when the last loop ends (not when the tween is killed).</summary>
		public Tweener OnComplete(TweenCallback action)
		{
			m_OnComplete = action;
			return this;
		}

		public void Play()
		{
			m_Playing = true;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		public bool IsPlaying()
		{
			return m_Alive && m_Playing;
		}

		/// <summary>Back to the start value and playing from the beginning, delay included.</summary>
		public void Restart()
		{
			if (!m_Alive)
			{
				return;
			}
			m_Elapsed = 0f;
			m_DelayLeft = m_Delay;
			if (m_Apply != null)
			{
				m_Apply(0f);
			}
			m_Playing = true;
		}

		internal void Kill(bool complete)
		{
			if (!m_Alive)
			{
				return;
			}
			if (complete && m_Loops > 0)
			{
				Complete();
			}
			m_Alive = false;
		}

		internal void Advance(float delta)
		{
			if (!m_Playing || !m_Alive)
			{
				return;
			}
			UnityEngine.Object unityTarget = m_Target as UnityEngine.Object;
			if (m_Target is UnityEngine.Object && unityTarget == null)
			{
				m_Alive = false;
				return;
			}
			if (m_DelayLeft > 0f)
			{
				m_DelayLeft -= delta;
				if (m_DelayLeft > 0f)
				{
					return;
				}
				delta = -m_DelayLeft;
				m_DelayLeft = 0f;
			}
			if (m_Apply == null)
			{
				m_Apply = m_Setup();
			}
			m_Elapsed += delta;
			if (m_Loops < 0 && m_Duration > 0f && m_Elapsed >= 2f * m_Duration)
			{
				// Endless: keep the time small, and even, so a yoyo keeps its direction.
				m_Elapsed %= 2f * m_Duration;
			}

			float loopsDone = m_Duration > 0f ? m_Elapsed / m_Duration : float.MaxValue;
			if (m_Loops > 0 && loopsDone >= m_Loops)
			{
				Complete();
				return;
			}
			if (m_Duration <= 0f)
			{
				// An endless loop of no length sits on its end value.
				m_Apply(1f);
				return;
			}
			int loop = (int)Math.Floor(loopsDone);
			float t = (m_Elapsed - loop * m_Duration) / m_Duration;
			if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
			{
				t = 1f - t;
			}
			m_Apply(EaseOutQuad(t));
		}

		// The last loop ends on the end value, or on the start value after an even number of yoyo loops;
		// then the tween dies and OnComplete runs.
		private void Complete()
		{
			if (m_Apply == null)
			{
				m_Apply = m_Setup();
			}
			bool backwards = m_LoopType == LoopType.Yoyo && m_Loops % 2 == 0;
			m_Apply(backwards ? 0f : 1f);
			m_Alive = false;
			if (m_OnComplete != null)
			{
				m_OnComplete();
			}
		}

		// The library's default ease: fast at first, slowing to the end.
		private static float EaseOutQuad(float t)
		{
			return -t * (t - 2f);
		}
	}
}
