using UnityEngine;

/// <summary>
/// The controller of a skill entity in the replay viewer and of a multiplayer client (CEntityManager.CreateObject
/// with replayViewer 1). The skill script does not run: its effects (particles, texts, damage shown on the
/// characters) are replayed from their own keyframes, and the recorded position and rotation that
/// CReplayViewerMode and CMultiMode write into the entity place this object.
/// </summary>
public class CReplayViewerSkillController : CSkillController
{
	#region Update
	/// <summary>
	/// Ticked by CMatchManager in the multiplayer mode
	/// </summary>
	public override void ManualFixupdate()
	{
		UpdateReplay();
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

		UpdateReplay();
	}

	private void UpdateReplay()
	{
		CEntity skill = GetEntity();
		if (skill == null)
		{
			return;
		}

		transform.position = skill.GetPosition();
		transform.rotation = skill.GetRotation();
	}
	#endregion
}
