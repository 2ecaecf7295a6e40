using System;
using System.Collections.Generic;
using EB.Math;
using JCore.MiniJSON;
using UnityEngine;

/// <summary>
/// A finite state machine config (Configs/FSM/&lt;name&gt;), loaded once and shared by every machine that runs it.
/// Format (JSON):
/// {
///   "Default": "Idle",                                  // first state (the first of "States" when left out)
///   "States": [ "Idle", "Move", "NormalAttack", ... ],  // their order gives the indexes of CFSMSystem.SetStateIndex
///   "Transitions": [                                    // tried in this order, the first true one is taken
///     { "From": "*", "To": "Die", "Condition": "IsOnDie()" },            // "*": from every other state
///     { "From": [ "Idle", "Move" ], "To": "Stun", "Condition": "IsStun()" },
///     { "From": "Stun", "To": "Idle", "Condition": "IsCancelStun()" }
///   ]
/// }
/// A condition is an EB.Math expression (see ExpressionParser) over the context's functions and variables.
/// </summary>
public class CJsonStateTransitionInfo
{
	private const string ANY_STATE = "*";

	private static Dictionary<string, CJsonStateTransitionInfo> s_Cache = new Dictionary<string, CJsonStateTransitionInfo>();

	private string m_sPath;
	private List<CStateInfo> m_lsStates = new List<CStateInfo>();
	private List<CTransitionInfo> m_lsTransitions = new List<CTransitionInfo>();
	private CStateInfo m_pDefaultState;

	private CJsonStateTransitionInfo(string path)
	{
		m_sPath = path;
	}

	#region Properties
	public List<CStateInfo> States
	{
		get { return m_lsStates; }
	}

	public List<CTransitionInfo> Transitions
	{
		get { return m_lsTransitions; }
	}

	public CStateInfo DefaultState
	{
		get { return m_pDefaultState; }
	}
	#endregion

	#region Load
	/// <summary>
	/// The config at path (a resource or DLC config path), read and parsed on the first call and kept;
	/// null when it cannot be read.
	/// </summary>
	public static CJsonStateTransitionInfo LoadFromResource(string path)
	{
		CJsonStateTransitionInfo info;
		if (s_Cache.TryGetValue(path, out info))
		{
			return info;
		}

		string content = CDlcUtility.GetConfig(path);
		if (content == null)
		{
			Debug.LogError("[CJsonStateTransitionInfo] LoadFromResource(): could not find " + path + ".");
			return null;
		}

		info = new CJsonStateTransitionInfo(path);
		try
		{
			info.Parse(content);
		}
		catch (Exception e)
		{
			Debug.LogError("[CJsonStateTransitionInfo] LoadFromResource(): " + path + " is not a valid state machine.\n" + e);
			return null;
		}

		s_Cache[path] = info;
		return info;
	}

	private void Parse(string content)
	{
		Dictionary<string, object> root = Json.Deserialize(content) as Dictionary<string, object>;
		if (root == null)
		{
			throw new FormatException("the content is not a JSON object");
		}

		List<object> states = root.ContainsKey("States") ? root["States"] as List<object> : null;
		if (states == null || states.Count == 0)
		{
			throw new FormatException("\"States\" lists no state");
		}
		if (states.Count > byte.MaxValue + 1)
		{
			throw new FormatException("more than " + (byte.MaxValue + 1) + " states");
		}

		for (int i = 0; i < states.Count; i++)
		{
			string name = states[i].ToString();
			if (FindState(name) != null)
			{
				throw new FormatException("the state " + name + " is listed twice");
			}
			m_lsStates.Add(new CStateInfo(name));
		}

		m_pDefaultState = m_lsStates[0];
		if (root.ContainsKey("Default"))
		{
			m_pDefaultState = FindState(root["Default"].ToString());
			if (m_pDefaultState == null)
			{
				throw new FormatException("the default state " + root["Default"] + " is not listed");
			}
		}

		List<object> transitions = root.ContainsKey("Transitions") ? root["Transitions"] as List<object> : null;
		if (transitions == null)
		{
			return;
		}

		for (int i = 0; i < transitions.Count; i++)
		{
			Dictionary<string, object> data = transitions[i] as Dictionary<string, object>;
			if (data == null || !data.ContainsKey("From") || !data.ContainsKey("To") || !data.ContainsKey("Condition"))
			{
				throw new FormatException("transition " + i + " needs From, To and Condition");
			}

			CStateInfo toState = FindState(data["To"].ToString());
			if (toState == null)
			{
				throw new FormatException("transition " + i + " leads to " + data["To"] + ", which is not listed");
			}

			string condition = data["Condition"].ToString();
			List<Symbol> byteCode;
			try
			{
				byteCode = ExpressionParser.Parse(condition);
			}
			catch (FormatException e)
			{
				throw new FormatException("transition " + i + ": " + e.Message);
			}

			CTransitionInfo transition = new CTransitionInfo(toState, byteCode);
			m_lsTransitions.Add(transition);

			foreach (CStateInfo fromState in GetFromStates(data["From"], toState, i))
			{
				fromState.Transitions.Add(transition);
			}
		}
	}

	/// <summary>
	/// The states a transition leaves: one name, a list of names, or "*" for every state but the one it leads to.
	/// </summary>
	private List<CStateInfo> GetFromStates(object from, CStateInfo toState, int transitionIndex)
	{
		List<CStateInfo> result = new List<CStateInfo>();
		List<object> names = from as List<object>;
		if (names == null)
		{
			names = new List<object>() { from };
		}

		for (int i = 0; i < names.Count; i++)
		{
			string name = names[i].ToString();
			if (name == ANY_STATE)
			{
				for (int j = 0; j < m_lsStates.Count; j++)
				{
					if (m_lsStates[j] != toState && !result.Contains(m_lsStates[j]))
					{
						result.Add(m_lsStates[j]);
					}
				}
				continue;
			}

			CStateInfo state = FindState(name);
			if (state == null)
			{
				throw new FormatException("transition " + transitionIndex + " leaves " + name + ", which is not listed");
			}
			if (!result.Contains(state))
			{
				result.Add(state);
			}
		}
		return result;
	}

	private CStateInfo FindState(string name)
	{
		for (int i = 0; i < m_lsStates.Count; i++)
		{
			if (m_lsStates[i].StateName == name)
			{
				return m_lsStates[i];
			}
		}
		return null;
	}
	#endregion

	public override string ToString()
	{
		return m_sPath;
	}
}
