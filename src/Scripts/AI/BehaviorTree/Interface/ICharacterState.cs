/*
 * State contract: enter given the prior state, update by time step, exit.
 */
using JBehaviorTree;

public interface ICharacterState
{
	void EnterState (ICharacterState PreviousState);
	void UpdateState (float dt);
	void ExitState ();
}
