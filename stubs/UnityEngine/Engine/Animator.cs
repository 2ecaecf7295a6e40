// Stand-in for the Unity engine: Animator and the animation assets, plain holders of their values (nothing is animated).
// Play sets the current state of a layer; a state lasts one second, so its normalizedTime is the seconds (times speed)
// of Time.time since Play while the Animator is enabled. The Base Layer starts in the default state that a view names
// (".Animator.m_DefaultState = <State>"), as Unity's controller asset starts it; without one it starts in no state.
// A controller asset (a ".controller" text under Resources, that a view's ".Animator.runtimeAnimatorController = <path>"
// points at) holds states that an int parameter's value enters, each playing a clip whose animation events are sent to
// the Animator's GameObject (SendMessage) as its time passes them, once per frame after Update. Its text, one state a line
// and its events indented below it:
//   <State> <clip length in seconds> <int parameter> <value>
//     <time in seconds> <function name>
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public sealed class AnimationEvent
	{
		public string functionName = string.Empty;

		public float time;

		public float floatParameter;

		public int intParameter;

		public string stringParameter = string.Empty;

		public Object objectReferenceParameter;

		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;

		public AnimationEvent()
		{
		}
	}

	public sealed class AnimationClip : Object
	{
		private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		/// <summary>A placeholder (Resources' blank art): one second long, like the Animator's states.</summary>
		public AnimationClip()
		{
		}

		public float length { get; set; } = 1f;

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set
			{
				m_Events.Clear();
				if (value != null)
				{
					m_Events.AddRange(value);
				}
				m_Events.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			if (evt == null)
			{
				throw new ArgumentNullException("evt");
			}
			m_Events.Add(evt);
			m_Events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public class RuntimeAnimatorController : Object
	{
		/// <summary>A state of the controller: the Animator enters it when the int parameter takes the value.</summary>
		internal sealed class State
		{
			public string Name;

			public int ParameterHash;

			public int Value;

			public AnimationClip Clip;
		}

		private AnimationClip[] m_AnimationClips = new AnimationClip[0];

		private readonly List<State> m_States = new List<State>();

		/// <summary>A placeholder (Resources' blank art): a controller of no clips.</summary>
		public RuntimeAnimatorController()
		{
		}

		/// <summary>A controller asset's text (see the top of this file).</summary>
		internal RuntimeAnimatorController(string[] lines)
		{
			List<AnimationClip> clips = new List<AnimationClip>();
			foreach (string raw in lines)
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("//"))
				{
					continue;
				}
				string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (raw.StartsWith(" ") || raw.StartsWith("\t"))
				{
					AnimationEvent evt = new AnimationEvent();
					evt.time = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
					evt.functionName = parts[1];
					m_States[m_States.Count - 1].Clip.AddEvent(evt);
					continue;
				}
				State state = new State();
				state.Name = parts[0];
				state.Clip = new AnimationClip();
				state.Clip.name = parts[0];
				state.Clip.length = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
				state.ParameterHash = Animator.StringToHash(parts[2]);
				state.Value = int.Parse(parts[3]);
				m_States.Add(state);
				clips.Add(state.Clip);
			}
			m_AnimationClips = clips.ToArray();
		}

		internal List<State> States
		{
			get { return m_States; }
		}

		public AnimationClip[] animationClips
		{
			get { return m_AnimationClips; }
			internal set { m_AnimationClips = value ?? new AnimationClip[0]; }
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_FullPathHash;

		internal int m_ShortNameHash;

		internal float m_NormalizedTime;

		internal float m_Length;

		public int fullPathHash
		{
			get { return m_FullPathHash; }
		}

		public int shortNameHash
		{
			get { return m_ShortNameHash; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float length
		{
			get { return m_Length; }
		}

		/// <summary>True for the state's name or its full path ("Base Layer.Name").</summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return m_ShortNameHash != 0 && (hash == m_FullPathHash || hash == m_ShortNameHash);
		}
	}

	public class Animator : Behaviour
	{
		private sealed class LayerState
		{
			public int FullPathHash;

			public int ShortNameHash;

			public float Time;
		}

		private readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();

		private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

		private readonly Dictionary<int, int> m_Integers = new Dictionary<int, int>();

		private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

		[NonSerialized]
		private float m_LastTime = float.NaN;

		private float m_Speed = 1f;

		// The Base Layer's default state, which Unity's controller asset holds
		[SerializeField]
		private string m_DefaultState;

		// The controller's state that the Base Layer plays, and its time up to which the clip's events were sent
		[NonSerialized]
		private RuntimeAnimatorController.State m_ControllerState;

		[NonSerialized]
		private float m_EventTime;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public AnimatorCullingMode cullingMode { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set
			{
				Advance();
				m_Speed = value;
			}
		}

		/// <summary>Unity's hash of a name: the CRC-32 of its UTF-8 bytes.</summary>
		public static int StringToHash(string name)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
			return (int)Crc32.Compute(bytes, 0, bytes.Length);
		}

		internal override void OnEnabledChanged()
		{
			// The time of a disabled Animator stands still: count up to now, or skip the time it was disabled.
			if (enabled)
			{
				m_LastTime = Time.time;
			}
			else
			{
				Advance(false);
			}
		}

		private void Advance()
		{
			Advance(!enabled);
		}

		private void Advance(bool wasDisabled)
		{
			float now = Time.time;
			if (!float.IsNaN(m_LastTime) && !wasDisabled)
			{
				Step((now - m_LastTime) * m_Speed);
			}
			m_LastTime = now;
		}

		private void Step(float seconds)
		{
			foreach (LayerState state in m_Layers.Values)
			{
				state.Time += seconds;
			}
		}

		private LayerState Layer(int layer)
		{
			LayerState state;
			if (layer < 0)
			{
				layer = 0;
			}
			if (!m_Layers.TryGetValue(layer, out state))
			{
				state = new LayerState();
				if (layer == 0 && !string.IsNullOrEmpty(m_DefaultState))
				{
					state.FullPathHash = StringToHash(LayerName(0) + "." + m_DefaultState);
					state.ShortNameHash = StringToHash(m_DefaultState);
				}
				m_Layers[layer] = state;
			}
			return state;
		}

		private static string LayerName(int layer)
		{
			return layer <= 0 ? "Base Layer" : "Layer " + layer;
		}

		#region States

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			int dot = stateName.LastIndexOf('.');
			string shortName = dot < 0 ? stateName : stateName.Substring(dot + 1);
			string fullPath = dot < 0 ? LayerName(layer) + "." + stateName : stateName;
			SetState(layer, StringToHash(fullPath), StringToHash(shortName), normalizedTime);
		}

		public void Play(int stateNameHash)
		{
			Play(stateNameHash, -1, float.NegativeInfinity);
		}

		public void Play(int stateNameHash, int layer)
		{
			Play(stateNameHash, layer, float.NegativeInfinity);
		}

		/// <summary>A hash names the state by its short name or by its full path: the state answers to both.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			SetState(layer, stateNameHash, stateNameHash, normalizedTime);
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void CrossFade(string stateName, float transitionDuration, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
		{
			Play(stateName, layer, normalizedTime);
		}

		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateNameHash, layer, normalizedTime);
		}

		public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f)
		{
			Play(stateName, layer, fixedTime);
		}

		public void CrossFadeInFixedTime(int stateNameHash, float transitionDuration, int layer = -1, float fixedTime = 0f)
		{
			Play(stateNameHash, layer, fixedTime);
		}

		// Without a normalizedTime the state that is playing goes on, and another one starts at 0.
		private void SetState(int layer, int fullPathHash, int shortNameHash, float normalizedTime)
		{
			Advance();
			LayerState state = Layer(layer);
			bool same = state.ShortNameHash == shortNameHash || state.FullPathHash == fullPathHash;
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (!same)
				{
					state.Time = 0f;
				}
			}
			else
			{
				state.Time = normalizedTime;
			}
			state.FullPathHash = fullPathHash;
			state.ShortNameHash = shortNameHash;
			if (layer <= 0)
			{
				m_ControllerState = null;
			}
		}

		// Enters the controller's state whose condition the parameters meet, when it is not the one playing
		private void Transit()
		{
			if (runtimeAnimatorController == null)
			{
				return;
			}
			foreach (RuntimeAnimatorController.State state in runtimeAnimatorController.States)
			{
				if (state != m_ControllerState && GetInteger(state.ParameterHash) == state.Value)
				{
					Play(state.Name, 0, 0f);
					m_ControllerState = state;
					m_EventTime = -1f;
					PlayerLoop.AddAnimator(this);
					return;
				}
			}
		}

		/// <summary>Sends the events of the clip playing that its time has passed since the last frame; false once
		/// the Animator is destroyed or plays no state of its controller.</summary>
		internal bool UpdateEvents()
		{
			if (this == null || m_ControllerState == null)
			{
				return false;
			}
			if (!isActiveAndEnabled)
			{
				return true;
			}
			Advance();
			RuntimeAnimatorController.State playing = m_ControllerState;
			float time = Layer(0).Time;
			foreach (AnimationEvent evt in playing.Clip.events)
			{
				if (evt.time > m_EventTime && evt.time <= time)
				{
					gameObject.SendMessage(evt.functionName, null, evt.messageOptions);
					if (m_ControllerState != playing)
					{
						return true;
					}
				}
			}
			m_EventTime = time;
			return true;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			LayerState state = Layer(layerIndex);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_FullPathHash = state.FullPathHash;
			info.m_ShortNameHash = state.ShortNameHash;
			info.m_Length = (layerIndex <= 0 && m_ControllerState != null) ? m_ControllerState.Clip.length : 1f;
			info.m_NormalizedTime = state.Time / info.m_Length;
			return info;
		}

		#endregion

		#region Parameters

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		/// <summary>A trigger stays set until ResetTrigger: no state machine consumes it.</summary>
		public void SetTrigger(int id)
		{
			m_Bools[id] = true;
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			m_Bools[id] = false;
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			m_Bools[id] = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			bool value;
			return m_Bools.TryGetValue(id, out value) && value;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value)
		{
			m_Floats[id] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float value;
			return m_Floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public void SetInteger(int id, int value)
		{
			m_Integers[id] = value;
			Transit();
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			int value;
			return m_Integers.TryGetValue(id, out value) ? value : 0;
		}

		#endregion
	}
}
