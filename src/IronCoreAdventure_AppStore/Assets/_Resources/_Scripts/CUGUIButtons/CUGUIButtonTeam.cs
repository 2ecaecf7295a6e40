/*
 * Team tab button with an active mark and a lock mark. Init must run first to find "Active" and
 * "Lock". IsLocked returns the value from the last SetLock call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CUGUIButtonTeam : CUGUIButton
{
	private GameObject mActive;
	private GameObject mLock;
    private bool mIsLocked = false;

    public bool IsLocked
    {
        get { return mIsLocked; }
    }

	public void Init()
	{
		mActive = CGameUtility.FindObject(gameObject, "Active");
		mLock = CGameUtility.FindObject(gameObject, "Lock");
	}

	public void SetActive(bool isActive)
	{
		mActive.SetActive(isActive);
	}

    public void SetLock(bool isLock)
    {
        mIsLocked = isLock;
        mLock.SetActive(isLock);
    }
}
