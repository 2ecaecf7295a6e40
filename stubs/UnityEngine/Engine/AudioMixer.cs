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

		private readonly List<string> m_GroupPaths = new List<string>();

		/// <summary>A blank mixer: its Master group and its default snapshot.</summary>
		public AudioMixer()
		{
			AddGroup("Master");
			m_Snapshots.Add(new AudioMixerSnapshot(this, "Snapshot"));
		}

		/// <summary>The mixer asset's text form (a .mixer file of Resources): its groups, one a line, two spaces of
		/// indent per level under the first line's Master group.</summary>
		internal AudioMixer(string[] lines)
		{
			List<string> parents = new List<string>();
			foreach (string line in lines)
			{
				string name = line.Trim();
				if (name.Length == 0)
				{
					continue;
				}
				int depth = Math.Min((line.Length - line.TrimStart(' ').Length) / 2, parents.Count);
				parents.RemoveRange(depth, parents.Count - depth);
				parents.Add(name);
				AddGroup(string.Join("/", parents));
			}
			m_Snapshots.Add(new AudioMixerSnapshot(this, "Snapshot"));
		}

		private void AddGroup(string path)
		{
			AudioMixerGroup group = new AudioMixerGroup();
			group.name = path.Substring(path.LastIndexOf('/') + 1);
			group.m_AudioMixer = this;
			m_Groups.Add(group);
			m_GroupPaths.Add(path);
		}

		/// <summary>The groups whose path ("Master/Music") holds subPath ("Music").</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> result = new List<AudioMixerGroup>();
			for (int i = 0; i < m_Groups.Count; i++)
			{
				if (string.IsNullOrEmpty(subPath) || m_GroupPaths[i].IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					result.Add(m_Groups[i]);
				}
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
