/*
 * Manually stepped fixed-update objects with an active check and an animator toggle.
 */
using UnityEngine;

public interface IMobaFixupdate
{
    void ManualFixupdate();
	bool IsActive();
    void EnableAnimator(bool val);
}
