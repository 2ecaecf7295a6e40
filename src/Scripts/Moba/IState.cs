/// <summary>
/// State contract: enter given the prior state, update by time step, exit.
/// </summary>
public interface IState
{
	void EnterState (IState PreviousState);
	void UpdateState (float dt);
	void ExitState ();
}
