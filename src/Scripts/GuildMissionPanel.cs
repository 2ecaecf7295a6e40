/*
 * Shows the guild's current and next missions in two child widgets of a root object.
 * SetActive(true) looks the widgets up once, initializes them, wires the current mission's add
 * button to open the donate popup and refreshes both from the profile. SetActive(false) unwires
 * that button only if the root was active, then hides the root.
 */
using JCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CGuildMissionPanel
{
	private CGuildPanel mParentPanel;
	private GameObject mRoot;
	private CUGUIGuildMission mCurrentMission;
	private CUGUIGuildMission mNextMission;
	/// <summary>
	/// True until the first OnInit has looked up the two mission widgets.
	/// </summary>
	private bool mIsInit = true;
	
	public CGuildMissionPanel(CGuildPanel parentPanel, GameObject root)
	{
		mParentPanel = parentPanel;
		mRoot = root;
	}
	public void OnInit()
	{
		if(mIsInit)
		{
			mCurrentMission = CGameUtility.FindObjectChild(mRoot, "Current").GetComponent<CUGUIGuildMission>();
			mNextMission = CGameUtility.FindObjectChild(mRoot, "Next").GetComponent<CUGUIGuildMission>();
			mIsInit = false;
		}
	}
	public void OnVisible()
	{
		mCurrentMission.Init();
		mNextMission.Init();
		mCurrentMission.Add.OnButtonClick.AddListener(OnClickDonate);		
		Refresh();
	}
	public void OnInvisible()
	{
		mCurrentMission.Add.OnButtonClick.RemoveAllListeners();		
	}
	public void OnUpdateUGUI()
	{
	}
	
	public void OnClickDonate(PointerEventData arg0)
	{	
		CGuildDonatePopup donatePopup = CUGUIManager.Instance.ShowPopup("GuildDonatePopup", string.Empty) as CGuildDonatePopup;
		// The donate popup is given the current mission's icon sprite.
		donatePopup.SetTypeIcon(mCurrentMission.TypeIcon.sprite);
	}
	
	public void SetActive(bool isActive)
	{
		if(isActive)
		{
			OnInit();
			OnVisible();
		}
		else if(mRoot.activeSelf)
		{
			OnInvisible();
		}
		mRoot.SetActive(isActive);
	}
	public bool IsActive()
	{
		return mRoot.activeSelf;
	}	
	
	public void Refresh()
	{
		mCurrentMission.SetInfo(JUserProfile.Instance.Guild.CurrentMission);
		// The current mission refreshes with true and the next mission with false.
		mCurrentMission.Refresh(true);
		mNextMission.SetInfo(JUserProfile.Instance.Guild.NextMission);
		mNextMission.Refresh(false);
	}
}
