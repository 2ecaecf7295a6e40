using System;
using System.Collections.Generic;
using System.Text;
using EB.Math;
using JCore.MiniJSON;
using JFSM;
using UnityEngine;

//---------------------------------------
//--Class CSkillFSM
//--Content: runs the script of a skill for its CSkillController. The script (Configs/Skills/Scripts/<skill name>)
//--         is a small state machine whose states call the Func* primitives that the controller registers
//--         (RegisterStateFunction), under conditions over the functions it registers (RegisterEvalFunction)
//--         and the skill's macros. A run starts in the state of an entry (OnActivate, OnExit, OnTriggerEnter,
//--         OnTriggerExit, OnTriggerStay) and lasts until a transition leads to "End" or a state without
//--         transitions has run; the machine is ready for the next entry only then.
//--Format (JSON):
//--{
//--    "OnActivate": {                                   // a state: its name, then
//--        "Enter":  [ call, ... ],                      //   calls made once when it is entered
//--        "Update": [ call, ... ],                      //   calls made at every update while in it
//--        "Transitions": [                              //   tried after the Update calls, the first true one is taken
//--            { "To": "Hit", "Condition": "WaitTimeDone()" },
//--            { "To": "End", "Condition": "!IsOwnerAlive()" }
//--        ]
//--    },
//--    "Hit": { ... },                                   // states reached by transitions only
//--    "OnTriggerEnter": [ call, ... ]                   // shorthand: a state made of Enter calls only
//--}
//--call = { "Func": "FuncApplyDamage", "Condition": "IsTargetAlive() && !IsMyTeam()",   // Condition may be left out
//--         "Params": { "Caster": "{mc}", "Target": "{udid}", "PhysicDamage": "{damage}" } }
//--A condition is an EB.Math expression; its variables are the skill's macros ("damage" reads {damage}).
//--In a parameter, each {macro} is replaced with the macro's value when the call is made.
//---------------------------------------
namespace JNetwork
{
	public class CSkillFSM
	{
		public const string SKILL_SCRIPT_DIR = "Configs/Skills/Scripts/";
		private const string END_STATE = "End";

		#region Script data

		/// <summary>
		/// A condition parsed into postfix symbols, and its program once compiled (shared by every skill of the script).
		/// </summary>
		private class CCondition
		{
			public string Text;
			public List<Symbol> ByteCode;
			public ExpressionExecution.Instruction[] CompiledByteCode;
		}

		private class CCall
		{
			public string Func;
			public CCondition Condition;
			public Dictionary<string, string> Params = new Dictionary<string, string>();
		}

		private class CTransition
		{
			public string To;
			public CState ToState;
			public CCondition Condition;
		}

		private class CState
		{
			public string Name;
			public List<CCall> Enter = new List<CCall>();
			public List<CCall> Update = new List<CCall>();
			public List<CTransition> Transitions = new List<CTransition>();
		}

		private class CSkillScript
		{
			public string Name;
			public Dictionary<string, CState> States = new Dictionary<string, CState>();
		}

		private static Dictionary<string, CSkillScript> s_ScriptCache = new Dictionary<string, CSkillScript>();

		#endregion

		private CSkillController m_pController;
		private ExpressionExecution m_Exe = new ExpressionExecution();
		private Dictionary<string, Func<double>> m_EvalulationFunc = new Dictionary<string, Func<double>>();
		private Dictionary<string, Action<Dictionary<string, string>>> m_StateFunction = new Dictionary<string, Action<Dictionary<string, string>>>();

		private CSkillScript m_pScript;
		private CState m_pCurrentState;
		private Dictionary<string, string> m_pMacroData;
		private StringBuilder m_pBuilder = new StringBuilder();

		public CSkillFSM(CSkillController controller)
		{
			m_pController = controller;
			m_pController.RegisterEvalFunction(m_EvalulationFunc);
			m_pController.RegisterStateFunction(m_StateFunction);

			m_Exe.VariableEvalHandler = new ExpressionExecution.EvaluateVariableDelegate(EvaluateVariable);
			m_Exe.FunctionEvalHandler = new ExpressionExecution.EvaluateFunctionDelegate(EvaluateFunction);
		}

		#region Public methods

		/// <summary>
		/// Takes the script of the skill named skillName; a run still going is dropped.
		/// </summary>
		public void LoadData(string skillName)
		{
			m_pCurrentState = null;
			m_pScript = LoadScript(skillName);
		}

		/// <summary>
		/// True when no run is going: the next entry can be performed.
		/// </summary>
		public bool IsReady()
		{
			return m_pCurrentState == null;
		}

		/// <summary>
		/// True when the script has a state for the entry.
		/// </summary>
		public bool IsEntryActive(MOBA.ESkillEntry entry)
		{
			return m_pScript != null && m_pScript.States.ContainsKey(entry.ToString());
		}

		/// <summary>
		/// Starts a run in the state of the entry, with the skill's macros (read again at every call: they change).
		/// </summary>
		public void PerformScript(MOBA.ESkillEntry entry, Dictionary<string, string> macroData)
		{
			m_pMacroData = macroData;

			CState state;
			if (m_pScript == null || !m_pScript.States.TryGetValue(entry.ToString(), out state))
			{
				m_pCurrentState = null;
				return;
			}

			EnterState(state);
		}

		/// <summary>
		/// Makes the Update calls of the current state, then takes its first transition whose condition is true.
		/// </summary>
		public void Update(float dt)
		{
			if (m_pCurrentState == null)
			{
				return;
			}

			CState state = m_pCurrentState;
			RunCalls(state.Update);

			// A call can have dropped the run (a new script loaded).
			if (m_pCurrentState != state)
			{
				return;
			}

			for (int i = 0; i < state.Transitions.Count; i++)
			{
				CTransition transition = state.Transitions[i];
				if (!Eval(transition.Condition))
				{
					continue;
				}

				if (transition.ToState == null)
				{
					m_pCurrentState = null;
				}
				else
				{
					EnterState(transition.ToState);
				}
				break;
			}
		}

		#endregion

		#region Run

		private void EnterState(CState state)
		{
			m_pCurrentState = state;
			RunCalls(state.Enter);

			// A state that leads nowhere ends the run once entered.
			if (m_pCurrentState == state && state.Transitions.Count == 0)
			{
				m_pCurrentState = null;
			}
		}

		private void RunCalls(List<CCall> calls)
		{
			for (int i = 0; i < calls.Count; i++)
			{
				CCall call = calls[i];
				if (!Eval(call.Condition))
				{
					continue;
				}

				Action<Dictionary<string, string>> func;
				if (!m_StateFunction.TryGetValue(call.Func, out func))
				{
					Debug.LogError("[CSkillFSM] RunCalls(): " + m_pScript.Name + " calls " + call.Func + ", which the skill controller does not have.");
					continue;
				}

				Dictionary<string, string> args = new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> pair in call.Params)
				{
					args[pair.Key] = ExpandMacro(pair.Value);
				}
				func(args);
			}
		}

		private bool Eval(CCondition condition)
		{
			if (condition == null)
			{
				return true;
			}

			try
			{
				if (condition.CompiledByteCode == null)
				{
					m_Exe.LoadExpression(condition.ByteCode);
					condition.CompiledByteCode = m_Exe.GetCompileData();
				}
				else
				{
					m_Exe.LoadExpression(condition.CompiledByteCode);
				}
				m_Exe.Eval();
			}
			catch (Exception e)
			{
				Debug.LogError("[CSkillFSM] Eval(): " + m_pScript.Name + ", condition \"" + condition.Text + "\".\n" + e);
				return false;
			}
			return m_Exe.Result != 0d;
		}

		private double EvaluateFunction(string name, params object[] args)
		{
			Func<double> func;
			if (!m_EvalulationFunc.TryGetValue(name, out func))
			{
				Debug.LogError("[CSkillFSM] Could not find function " + name + " (" + m_pScript.Name + ").");
				return 0d;
			}
			return func();
		}

		private double EvaluateVariable(string name)
		{
			return m_pController.EvaluateVariable(name);
		}

		/// <summary>
		/// The value with each {macro} replaced by the macro's value; an unknown macro is left as it is.
		/// </summary>
		private string ExpandMacro(string value)
		{
			int open = value.IndexOf('{');
			if (open < 0 || m_pMacroData == null)
			{
				return value;
			}

			m_pBuilder.Length = 0;
			int start = 0;
			while (open >= 0)
			{
				int close = value.IndexOf('}', open);
				if (close < 0)
				{
					break;
				}

				m_pBuilder.Append(value, start, open - start);
				string key = value.Substring(open, close - open + 1);
				string macro;
				if (m_pMacroData.TryGetValue(key, out macro))
				{
					m_pBuilder.Append(macro);
				}
				else
				{
					m_pBuilder.Append(key);
				}
				start = close + 1;
				open = value.IndexOf('{', start);
			}
			m_pBuilder.Append(value, start, value.Length - start);
			return m_pBuilder.ToString();
		}

		#endregion

		#region Load

		/// <summary>
		/// The script of a skill, read and parsed on the first call and kept; null when it cannot be read.
		/// </summary>
		private static CSkillScript LoadScript(string skillName)
		{
			CSkillScript script;
			if (s_ScriptCache.TryGetValue(skillName, out script))
			{
				return script;
			}

			string path = SKILL_SCRIPT_DIR + skillName;
			string content = CDlcUtility.GetConfig(path);
			if (content == null)
			{
				Debug.LogError("[CSkillFSM] LoadScript(): could not find " + path + ".");
				return null;
			}

			try
			{
				script = ParseScript(skillName, content);
			}
			catch (Exception e)
			{
				Debug.LogError("[CSkillFSM] LoadScript(): " + path + " is not a valid skill script.\n" + e);
				return null;
			}

			s_ScriptCache[skillName] = script;
			return script;
		}

		private static CSkillScript ParseScript(string skillName, string content)
		{
			Dictionary<string, object> root = Json.Deserialize(content) as Dictionary<string, object>;
			if (root == null)
			{
				throw new FormatException("the content is not a JSON object");
			}

			CSkillScript script = new CSkillScript();
			script.Name = skillName;

			foreach (KeyValuePair<string, object> pair in root)
			{
				if (pair.Key == END_STATE)
				{
					throw new FormatException("a state cannot be named " + END_STATE);
				}

				CState state = new CState();
				state.Name = pair.Key;

				List<object> calls = pair.Value as List<object>;
				Dictionary<string, object> data = pair.Value as Dictionary<string, object>;
				if (calls != null)
				{
					ParseCalls(state, calls, state.Enter);
				}
				else if (data != null)
				{
					if (data.ContainsKey("Enter"))
					{
						ParseCalls(state, data["Enter"] as List<object>, state.Enter);
					}
					if (data.ContainsKey("Update"))
					{
						ParseCalls(state, data["Update"] as List<object>, state.Update);
					}
					if (data.ContainsKey("Transitions"))
					{
						ParseTransitions(state, data["Transitions"] as List<object>);
					}
				}
				else
				{
					throw new FormatException("the state " + pair.Key + " is neither an object nor a list of calls");
				}

				script.States.Add(state.Name, state);
			}

			foreach (CState state in script.States.Values)
			{
				for (int i = 0; i < state.Transitions.Count; i++)
				{
					CTransition transition = state.Transitions[i];
					if (transition.To == END_STATE)
					{
						continue;
					}
					if (!script.States.TryGetValue(transition.To, out transition.ToState))
					{
						throw new FormatException("the state " + state.Name + " leads to " + transition.To + ", which is not in the script");
					}
				}
			}

			return script;
		}

		private static void ParseCalls(CState state, List<object> list, List<CCall> calls)
		{
			if (list == null)
			{
				throw new FormatException("the calls of the state " + state.Name + " are not a list");
			}

			for (int i = 0; i < list.Count; i++)
			{
				Dictionary<string, object> data = list[i] as Dictionary<string, object>;
				if (data == null || !data.ContainsKey("Func"))
				{
					throw new FormatException("call " + i + " of the state " + state.Name + " names no Func");
				}

				CCall call = new CCall();
				call.Func = data["Func"].ToString();
				if (data.ContainsKey("Condition"))
				{
					call.Condition = ParseCondition(data["Condition"].ToString(), state.Name);
				}
				if (data.ContainsKey("Params"))
				{
					Dictionary<string, object> parameters = data["Params"] as Dictionary<string, object>;
					if (parameters == null)
					{
						throw new FormatException("the Params of call " + i + " of the state " + state.Name + " are not an object");
					}
					foreach (KeyValuePair<string, object> pair in parameters)
					{
						call.Params[pair.Key] = ToParam(pair.Value);
					}
				}
				calls.Add(call);
			}
		}

		private static void ParseTransitions(CState state, List<object> list)
		{
			if (list == null)
			{
				throw new FormatException("the transitions of the state " + state.Name + " are not a list");
			}

			for (int i = 0; i < list.Count; i++)
			{
				Dictionary<string, object> data = list[i] as Dictionary<string, object>;
				if (data == null || !data.ContainsKey("To") || !data.ContainsKey("Condition"))
				{
					throw new FormatException("transition " + i + " of the state " + state.Name + " needs To and Condition");
				}

				CTransition transition = new CTransition();
				transition.To = data["To"].ToString();
				transition.Condition = ParseCondition(data["Condition"].ToString(), state.Name);
				state.Transitions.Add(transition);
			}
		}

		private static CCondition ParseCondition(string text, string stateName)
		{
			CCondition condition = new CCondition();
			condition.Text = text;
			try
			{
				condition.ByteCode = ExpressionParser.Parse(text);
			}
			catch (FormatException e)
			{
				throw new FormatException("the state " + stateName + ": " + e.Message);
			}
			return condition;
		}

		/// <summary>
		/// A parameter as the Func* primitives parse it: numbers in the invariant culture, true and false as 1 and 0.
		/// </summary>
		private static string ToParam(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value is bool)
			{
				return (bool)value ? "1" : "0";
			}
			if (value is double)
			{
				return ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}

		#endregion
	}
}
