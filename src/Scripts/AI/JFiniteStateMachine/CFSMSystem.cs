using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one finite state machine (a character's AI) on a shared config (CJsonStateTransitionInfo).
/// Each Update: the first transition of the current state whose condition the context finds true is taken
/// (exit the state, enter the next one), then the current state is updated. The notification (CCharacterFSM)
/// does the states' work; the context (the same CCharacterFSM) evaluates the conditions.
/// The first state is entered on the first Update after Load.
/// </summary>
public class CFSMSystem
{
	private static readonly List<CStateInfo> s_NoState = new List<CStateInfo>();
	private static readonly List<CTransitionInfo> s_NoTransition = new List<CTransitionInfo>();

	private IContext m_pContext;
	private INotification m_pNotification;

	private CJsonStateTransitionInfo m_pConfig;
	private CStateInfo m_pCurrentState;
	private bool m_bIsEntered;

	public CFSMSystem(IContext context, INotification notification)
	{
		m_pContext = context;
		m_pNotification = notification;
	}

	#region Properties
	public List<CStateInfo> GetStateList
	{
		get { return m_pConfig != null ? m_pConfig.States : s_NoState; }
	}

	public List<CTransitionInfo> GetTransitionList
	{
		get { return m_pConfig != null ? m_pConfig.Transitions : s_NoTransition; }
	}

	public CStateInfo GetCurrentState
	{
		get { return m_pCurrentState; }
	}
	#endregion

	#region Methods
	/// <summary>
	/// Loads the machine named fsmName (Configs/FSM/&lt;fsmName&gt;, preloaded by CPoolerManager.PreloadFSM or read now)
	/// and makes its default state the current one. The state left, if any, is exited.
	/// </summary>
	public void Load(string fsmName)
	{
		if (m_bIsEntered && m_pCurrentState != null)
		{
			m_pNotification.DoExit(m_pCurrentState);
		}
		m_bIsEntered = false;
		m_pCurrentState = null;

		if (string.IsNullOrEmpty(fsmName))
		{
			Debug.LogError("[CFSMSystem] Load(): no state machine is named.");
			m_pConfig = null;
			return;
		}

		m_pConfig = CJsonStateTransitionInfo.LoadFromResource(CDataManager.FSMCONFIGDIR + fsmName);
		if (m_pConfig == null)
		{
			Debug.LogError("[CFSMSystem] Load(): the state machine " + fsmName + " could not be loaded.");
			return;
		}

		m_pCurrentState = m_pConfig.DefaultState;
	}

	public void Update(float dt)
	{
		if (m_pCurrentState == null)
		{
			return;
		}

		m_pNotification.DoBeginEvent();

		if (!m_bIsEntered)
		{
			ChangeState(m_pCurrentState);
		}

		List<CTransitionInfo> transitions = m_pCurrentState.Transitions;
		for (int i = 0; i < transitions.Count; i++)
		{
			if (m_pContext.Eval(transitions[i]))
			{
				ChangeState(transitions[i].ToState);
				break;
			}
		}

		m_pNotification.DoUpdate(m_pCurrentState, dt);
		m_pNotification.DoExcuteFunction(m_pCurrentState, dt);

		m_pNotification.DoEndEvent();
	}

	/// <summary>
	/// Puts the machine in the state of the given index (a state received from a server or a replay).
	/// </summary>
	public void SetStateIndex(byte val)
	{
		if (m_pConfig == null)
		{
			return;
		}

		if (val >= m_pConfig.States.Count)
		{
			Debug.LogError("[CFSMSystem] SetStateIndex(): " + m_pConfig + " has no state " + val + ".");
			return;
		}

		CStateInfo state = m_pConfig.States[val];
		if (m_bIsEntered && state == m_pCurrentState)
		{
			return;
		}
		ChangeState(state);
	}

	/// <summary>
	/// Exits the current state (when it was entered) and enters state.
	/// </summary>
	private void ChangeState(CStateInfo state)
	{
		CStateInfo previousState = null;
		if (m_bIsEntered)
		{
			previousState = m_pCurrentState;
			m_pNotification.DoExit(previousState);
		}

		m_pCurrentState = state;
		m_bIsEntered = true;
		m_pNotification.DoEnter(state, previousState);
	}
	#endregion
}
