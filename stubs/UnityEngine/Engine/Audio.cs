// Stand-in for the Unity engine: AudioClip, AudioSource and AudioListener, plain holders of their values (nothing is played).
// An AudioSource plays by the clock: isPlaying holds from Play until Stop, or until the clip's length has passed by Time.time.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_Samples;

		private int m_Channels = 1;

		private int m_Frequency = 44100;

		/// <summary>A placeholder (Resources' blank art): a clip of no samples, so its length is 0.</summary>
		public AudioClip()
		{
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Channels = Math.Max(1, channels);
			clip.m_Frequency = Math.Max(1, frequency);
			return clip;
		}

		public float length
		{
			get { return (float)m_Samples / m_Frequency; }
		}

		public int samples
		{
			get { return m_Samples; }
		}

		public int channels
		{
			get { return m_Channels; }
		}

		public int frequency
		{
			get { return m_Frequency; }
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized]
		private bool m_Playing;

		[NonSerialized]
		private bool m_Paused;

		// The clip time at m_StartTime (Time.time); while paused or stopped, the clip time itself.
		[NonSerialized]
		private float m_ClipTime;

		[NonSerialized]
		private float m_StartTime;

		[NonSerialized]
		private float m_OneShotEnd;

		private float m_Volume = 1f;

		private float m_Pitch = 1f;

		public AudioClip clip { get; set; }

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set
			{
				float now = time;
				m_Pitch = value;
				Rebase(now);
			}
		}

		public bool loop { get; set; }

		public bool mute { get; set; }

		public bool playOnAwake { get; set; } = true;

		public float spatialBlend { get; set; }

		public float minDistance { get; set; } = 1f;

		public float maxDistance { get; set; } = 500f;

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		private float Length
		{
			get { return clip == null ? 0f : clip.length; }
		}

		private void Rebase(float clipTime)
		{
			m_ClipTime = clipTime;
			m_StartTime = Time.time;
		}

		private void Advance()
		{
			if (m_Playing && !m_Paused && !loop && (Time.time - m_StartTime) * m_Pitch + m_ClipTime >= Length)
			{
				m_Playing = false;
				m_Paused = false;
				m_ClipTime = 0f;
			}
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				return (m_Playing && !m_Paused) || Time.time < m_OneShotEnd;
			}
		}

		/// <summary>The playback position in seconds: 0 once the clip has ended or was stopped.</summary>
		public float time
		{
			get
			{
				Advance();
				if (!m_Playing || m_Paused)
				{
					return m_ClipTime;
				}
				float t = Mathf.Max(0f, (Time.time - m_StartTime) * m_Pitch + m_ClipTime);
				float length = Length;
				return loop && length > 0f ? t % length : t;
			}
			set { Rebase(Mathf.Max(0f, value)); }
		}

		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			m_Playing = true;
			m_Paused = false;
			Rebase(0f);
		}

		/// <summary>Plays from delay seconds on: the time runs from minus the delay.</summary>
		public void PlayDelayed(float delay)
		{
			Play();
			if (m_Playing)
			{
				Rebase(-delay * m_Pitch);
			}
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>Plays over the source's own clip: the source is playing until the shot's length has passed.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				return;
			}
			m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length / Mathf.Max(0.01f, Mathf.Abs(m_Pitch)));
		}

		public void Stop()
		{
			m_OneShotEnd = 0f;
			m_Playing = false;
			m_Paused = false;
			m_ClipTime = 0f;
		}

		public void Pause()
		{
			if (m_Playing && !m_Paused)
			{
				m_ClipTime = time;
				m_Paused = true;
			}
		}

		public void UnPause()
		{
			if (m_Playing && m_Paused)
			{
				m_Paused = false;
				Rebase(m_ClipTime);
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		private static float s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = Mathf.Clamp01(value); }
		}

		public static bool pause { get; set; }
	}
}
