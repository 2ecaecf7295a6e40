using UnityEngine;

/// <summary>
/// The controller of a projectile in the replay viewer and of a multiplayer client (CEntityManager.CreateObject
/// with replayViewer 1). The projectile does not fly by itself: CReplayViewerMode and CMultiMode write the
/// recorded activity, position and rotation into the entity, and this controller moves the projectile
/// towards the recorded position at the speed they set in ReplayInterpolation.
/// </summary>
public class CReplayViewerProjectileController : CProjectileController
{
	#region Property
	/// <summary>
	/// Distance the projectile may cover in one fixed step to reach the recorded position
	/// </summary>
	public float ReplayInterpolation { get; set; }
	#endregion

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
		CEntity projectile = GetEntity();
		if (projectile == null)
		{
			return;
		}

		transform.position = Vector3.MoveTowards(transform.position, projectile.GetPosition(), ReplayInterpolation);
		transform.rotation = projectile.GetRotation();
	}
	#endregion
}
