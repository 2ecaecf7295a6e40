// Stand-in for the Unity engine: ParticleSystem and ParticleSystemRenderer, plain holders of their values (nothing is emitted).
// isPlaying follows Play/Stop; a system that does not loop ends by itself once its duration and its particles' lifetime have passed.
using System;

namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		[NonSerialized]
		private bool m_Playing;

		[NonSerialized]
		private bool m_Paused;

		// The system's time at m_StartTime (Time.time); while paused or stopped, the time itself.
		[NonSerialized]
		private float m_Time;

		[NonSerialized]
		private float m_StartTime;

		// The system's time when Clear was called: the particles emitted before it are gone.
		[NonSerialized]
		private float m_ClearTime;

		public float duration { get; set; } = 5f;

		public bool loop { get; set; } = true;

		public bool playOnAwake { get; set; } = true;

		public float startDelay { get; set; }

		public float startLifetime { get; set; } = 5f;

		public float startSpeed { get; set; } = 5f;

		public float startSize { get; set; } = 1f;

		public Color startColor { get; set; } = Color.white;

		/// <summary>In radians, as in Unity.</summary>
		public float startRotation { get; set; }

		public float playbackSpeed { get; set; } = 1f;

		public int maxParticles { get; set; } = 1000;

		public bool enableEmission { get; set; } = true;

		public float emissionRate { get; set; } = 10f;

		private void Advance()
		{
			if (m_Playing && !m_Paused && !loop && Elapsed() >= startDelay + duration + startLifetime)
			{
				m_Playing = false;
				m_Time = 0f;
				m_ClearTime = 0f;
			}
		}

		private float Elapsed()
		{
			return m_Time + (Time.time - m_StartTime) * playbackSpeed;
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				return m_Playing && !m_Paused;
			}
		}

		public bool isPaused
		{
			get { return m_Playing && m_Paused; }
		}

		/// <summary>The playback position within the duration.</summary>
		public float time
		{
			get
			{
				Advance();
				float t = m_Playing && !m_Paused ? Elapsed() : m_Time;
				return duration > 0f ? Mathf.Min(t, loop ? t % duration : duration) : 0f;
			}
			set
			{
				m_Time = value;
				m_StartTime = Time.time;
			}
		}

		/// <summary>The particles alive now: those emitted at emissionRate in the last startLifetime seconds (and since Clear).</summary>
		public int particleCount
		{
			get
			{
				if (!enableEmission || !(isPlaying || isPaused))
				{
					return 0;
				}
				float now = m_Paused ? m_Time : Elapsed();
				float from = Mathf.Max(m_ClearTime, now - startLifetime) - startDelay;
				float to = loop ? now - startDelay : Mathf.Min(now - startDelay, duration);
				return Math.Min(maxParticles, (int)(Mathf.Max(0f, to - Mathf.Max(0f, from)) * emissionRate));
			}
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				if (ps.m_Paused)
				{
					ps.m_Paused = false;
					ps.m_StartTime = Time.time;
				}
				else if (!ps.m_Playing)
				{
					ps.m_Playing = true;
					ps.m_Time = 0f;
					ps.m_StartTime = Time.time;
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Playing = false;
				ps.m_Paused = false;
				ps.m_Time = 0f;
				ps.m_ClearTime = 0f;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.isPlaying)
				{
					ps.m_Time = ps.Elapsed();
					ps.m_Paused = true;
				}
			}
		}

		/// <summary>Removes the particles alive now; the system goes on emitting new ones.</summary>
		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_ClearTime = ps.m_Paused ? ps.m_Time : ps.Elapsed();
			}
		}

		/// <summary>Moves the systems on by t seconds and leaves them paused there, as Unity does.</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				float from = restart || !ps.m_Playing ? 0f : (ps.m_Paused ? ps.m_Time : ps.Elapsed());
				ps.m_Playing = true;
				ps.m_Paused = true;
				ps.m_Time = from + t;
				if (restart)
				{
					ps.m_ClearTime = 0f;
				}
			}
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
