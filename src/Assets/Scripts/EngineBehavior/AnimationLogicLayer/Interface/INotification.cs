/*
 * Callbacks a state machine state receives on enter, per-frame update, function execution, exit,
 * and begin/end events.
 */
using UnityEngine;

using JFSM;

public interface INotification
{
	void DoEnter (CStateInfo stateInfo, CStateInfo previousStateInfo);
	void DoUpdate (CStateInfo stateInfo, float dt);
	void DoExcuteFunction (CStateInfo stateInfo, float dt);
	void DoExit (CStateInfo stateInfo);
	
	void DoBeginEvent ();
	void DoEndEvent ();
}
