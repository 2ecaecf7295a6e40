using UnityEngine;

/// <summary>
/// The controller of a character in the replay viewer and of a multiplayer client (CEntityManager.CreateObject
/// with replayViewer 1). Nothing is simulated: CReplayViewerMode and CMultiMode write the recorded states
/// (position, rotation, HP, fury, team, animation) into the character, and this controller moves the model
/// towards the recorded position at the speed they set in ReplayInterpolation.
/// </summary>
public class CReplayViewerCharacterController : CCharacterController
{
	#region Constant
	private const float REPLAY_TURN_SPEED = 720.0f;
	#endregion

	#region Property
	/// <summary>
	/// Distance the model may cover in one fixed step to reach the recorded position
	/// </summary>
	public float ReplayInterpolation { get; set; }
	#endregion

	#region Update
	/// <summary>
	/// Ticked by CMatchManager in the multiplayer mode
	/// </summary>
	public override void ManualFixupdate()
	{
		if (!IsFollowingRecord())
		{
			base.ManualFixupdate();
			return;
		}

		UpdateReplay(Time.fixedDeltaTime);
	}

	/// <summary>
	/// The replay viewer does not tick the controllers (CMatchManager.FixedUpdate), the engine does
	/// </summary>
	void FixedUpdate()
	{
		if (CMatchManager.Instance.GetMultiMode != null)
		{
			return;
		}

		if (IsFollowingRecord())
		{
			UpdateReplay(Time.fixedDeltaTime);
		}
	}

	/// <summary>
	/// True when the recorded states drive the character, false when it is simulated
	/// </summary>
	protected virtual bool IsFollowingRecord()
	{
		return true;
	}

	protected void UpdateReplay(float dt)
	{
		CCharacter character = GetCharacterEntity();
		if (character == null)
		{
			return;
		}

		Transform trans = character.UnityGameObject.transform;
		trans.position = Vector3.MoveTowards(trans.position, character.GetPosition(), ReplayInterpolation);
		trans.rotation = Quaternion.RotateTowards(trans.rotation, character.GetRotation(), REPLAY_TURN_SPEED * dt);

		character.UpdateLabelDisplay(dt);
	}
	#endregion
}
