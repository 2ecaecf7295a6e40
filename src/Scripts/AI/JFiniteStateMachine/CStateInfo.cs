using System.Collections.Generic;

/// <summary>
/// A state of a finite state machine config (CJsonStateTransitionInfo): its name, which CCharacterFSM maps to a
/// CCharacter_* state, and the transitions that leave it, in the order they are tried.
/// </summary>
public class CStateInfo
{
	private string m_sStateName;
	private List<CTransitionInfo> m_lsTransitions = new List<CTransitionInfo>();

	public CStateInfo(string stateName)
	{
		m_sStateName = stateName;
	}

	public string StateName
	{
		get { return m_sStateName; }
	}

	public List<CTransitionInfo> Transitions
	{
		get { return m_lsTransitions; }
	}
}
