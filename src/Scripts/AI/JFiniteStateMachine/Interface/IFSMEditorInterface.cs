/*
 * Exposes a state machine's states, transitions and current state to an editor.
 */
using System.Collections.Generic;

using JFSM;

public interface IFSMEditorInterface
{
	List<CStateInfo> GetStateList ();
	List<CTransitionInfo> GetTransitionList ();
	CStateInfo GetCurrentState ();		
}
