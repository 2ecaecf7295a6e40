// Stand-in for the Unity engine: UnityEngine.Audio's AudioMixer, AudioMixerGroup and AudioMixerSnapshot, plain holders of their values (nothing is mixed).
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

		private readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

		private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

		/// <summary>A placeholder (Resources' blank art): a mixer with its Master group and its default snapshot.</summary>
		public AudioMixer()
		{
			AddGroup("Master");
			m_Snapshots.Add(new AudioMixerSnapshot(this, "Snapshot"));
		}

		private AudioMixerGroup AddGroup(string name)
		{
			AudioMixerGroup group = new AudioMixerGroup();
			group.name = name;
			group.m_AudioMixer = this;
			m_Groups.Add(group);
			return group;
		}

		/// <summary>The groups whose path holds subPath ("Master/Music" or "Music"). The mixer's groups are not authored
		/// (its asset is missing), so a group asked for by name that is not there yet is made under Master.</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (string.IsNullOrEmpty(subPath))
			{
				return m_Groups.ToArray();
			}
			List<AudioMixerGroup> result = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup group in m_Groups)
			{
				string path = group.name == "Master" ? "Master" : "Master/" + group.name;
				if (path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					result.Add(group);
				}
			}
			if (result.Count == 0)
			{
				string name = subPath.StartsWith("Master/") ? subPath.Substring(7) : subPath;
				result.Add(AddGroup(name));
			}
			return result.ToArray();
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			foreach (AudioMixerSnapshot snapshot in m_Snapshots)
			{
				if (snapshot.name == name)
				{
					return snapshot;
				}
			}
			return null;
		}

		/// <summary>Sets an exposed parameter (kept by name: every name is taken as exposed).</summary>
		public bool SetFloat(string name, float value)
		{
			m_Parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return m_Parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		internal AudioMixer m_AudioMixer;

		public AudioMixerGroup()
		{
		}

		public AudioMixer audioMixer
		{
			get { return m_AudioMixer; }
		}
	}

	public class AudioMixerSnapshot : Object
	{
		private readonly AudioMixer m_AudioMixer;

		public AudioMixerSnapshot()
		{
		}

		internal AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			m_AudioMixer = mixer;
			this.name = name;
		}

		public AudioMixer audioMixer
		{
			get { return m_AudioMixer; }
		}

		public void TransitionTo(float timeToReach)
		{
		}
	}
}
