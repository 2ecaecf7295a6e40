/// <summary>
/// The controller of a character in the multiplayer mode (CEntityManager.CreateObject with MpController 1).
/// On the match server the character is simulated like in single player: its FSM acts on the actions that
/// CInputControllerMP makes from the input commands received from the network (CInput.OnMPInputCommand).
/// On a client the server streams the states of the match (CMultiMode keyframes), so the character follows
/// them as in the replay viewer; CMultiMode sets ReplayInterpolation through the replay controller type.
/// </summary>
public class CCharacterControllerMP : CReplayViewerCharacterController
{
	protected override bool IsFollowingRecord()
	{
		return CMatchManager.Instance.IsMPClient();
	}
}
