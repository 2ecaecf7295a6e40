/*
 * Lets the player pick an account or guild avatar from a scroll board and saves a changed choice
 * to the server. SetType picks the avatar list; OnEnter arms a counter and OnUpdateUGUI fills
 * pooled AvatarItem entries five per frame, marking the one matching the current avatar. Once all
 * are filled, extras are trimmed and the board is repositioned and scrolled near the selection.
 * Closing saves only when the selection differs, then exits once the server replies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JClientV2;

public class CChangeAvatarPopup : CUGUIBase
{
	public enum EType
	{
		Account,
		Guild
	};

	private CUGUIScrollView mBoard;
	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private CUGUIAvatarItem mCurrentAvatar;
	private List<CUGUIAvatarItem> mListAvatar = new List<CUGUIAvatarItem>();

	private EType mType;

	/// <summary>
	/// One more than the next avatar index to load; 0 means loading is finished or not started.
	/// </summary>
	private int mCountLoaded;

	public CChangeAvatarPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupChangeAvatar");
        if (ParentPanel == null)
        {
            OnCreate("PopupChangeAvatar");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupChangeAvatar");
        }

		mDim = ParentPanel.FindObject("Dim").GetComponent<CUGUIButton>();

		var board = ParentPanel.FindObjectChild("Board");
		mBoard = board.FindObject("Scroll").GetComponent<CUGUIScrollView>();
		mExit = board.FindObject("Exit").GetComponent<CUGUIButton>();
    }

    public override void OnEnter()
    {
		ParentPanel.SetActive(true);

		mDim.OnButtonClick.AddListener(OnClickSave);
		mExit.OnButtonClick.AddListener(OnClickSave);
		// Starting at 1 begins incremental loading on the next update.
		mCountLoaded = 1;
    }

    public override void OnExit()
    {
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();

		// All pooled items are handed back on exit, so each entry rebuilds the list from scratch.
		for (int i = 0; i < mListAvatar.Count; i++)
		{
			CPoolerManager.Instance.ReturnUGUI(mListAvatar[i].gameObject);
			mBoard.RemoveItem(mListAvatar[i].gameObject);
		}
		mListAvatar.Clear();
    }

	public override void OnUpdateUGUI(float dt)
    {
		if (mCountLoaded > 0)
		{
			// Example: 12 avatars load indices 0-4, 5-9, then 10-11 over three frames; the counter
			// reaches 16, passing 12, and loading stops.
			int numberAvatar = mType == EType.Account ? CDataManager.Instance.ListAccountAvatarInfo.Count : CDataManager.Instance.ListGuildAvatarInfo.Count;
			int maxLoad = 5;
			for (int i = 0; i < maxLoad; i++)
			{
				int index = mCountLoaded - 1;
				if (index < numberAvatar)
				{
					// Reuses an entry already present at this index, otherwise takes a new one
					// from the pool.
					if (index >= mListAvatar.Count)
					{
						var item = CPoolerManager.Instance.UseUGUI("AvatarItem");
						mBoard.AddItem(item);
						mListAvatar.Add(item.GetComponent<CUGUIAvatarItem>());
					}

					var avatar = mListAvatar[index];
					avatar.Init();
					avatar.SetData(mType == EType.Account ? CDataManager.Instance.ListAccountAvatarInfo[index] : CDataManager.Instance.ListGuildAvatarInfo[index]);
					// Clearing before adding keeps one OnClickChoose per button even when an entry
					// is reused.
					avatar.BG.OnButtonClick.RemoveAllListeners();
					avatar.BG.OnButtonClick.AddListener(OnClickChoose);
					if (mType == EType.Account)
					{
						if (avatar.Info._Index == JUserProfile.Instance.AvatarInfo._Index)
						{
							mCurrentAvatar = avatar;
							avatar.SetSelect(true);
						}
						else
						{
							avatar.SetSelect(false);
						}
					}
					else if (mType == EType.Guild)
					{
						if (avatar.Info._Index == JUserProfile.Instance.Guild.AvatarInfo._Index)
						{
							mCurrentAvatar = avatar;
							avatar.SetSelect(true);
						}
						else
						{
							avatar.SetSelect(false);
						}
					}
				}

				mCountLoaded++;
			}

			if (mCountLoaded > numberAvatar)
			{
				mCountLoaded = 0;

				for (int i = numberAvatar; i < mListAvatar.Count; ++i)
				{
					CPoolerManager.Instance.ReturnUGUI(mListAvatar[i].gameObject);
					mBoard.RemoveItem(mListAvatar[i].gameObject);
				}
				mListAvatar.RemoveRange(numberAvatar, mListAvatar.Count - numberAvatar);

				mBoard.Reposition();

				// Thresholds use integer division: with 12 avatars 12 / 5 = 2, so index 8 and up
				// scrolls to the end, 4 to 7 to the middle, lower to the start.
				if (mCurrentAvatar.Info._Index >= (numberAvatar / 5) * 4)
				{
					mBoard.MoveToEndInstance();
				}
				else if (mCurrentAvatar.Info._Index >= (numberAvatar / 5) * 2)
				{
					mBoard.MoveToMidInstance();
				}
				else
				{
					mBoard.MoveToStartInstance();
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial()) 
        {
            OnClickSave(null);
        }
    }
	
	/// <summary>
	/// Sends a request only when a selection exists and differs from the saved avatar; otherwise
	/// the popup just exits. The completion callbacks set the exit state after the reply.
	/// </summary>
	private void OnClickSave(PointerEventData arg0)
    {
		if (mType == EType.Account)
		{
			if (mCurrentAvatar != null && mCurrentAvatar.Info._Index != JUserProfile.Instance.AvatarInfo._Index)
			{
				_OnChangeAccountAvatar();
				return;
			}
		}
		else if (mType == EType.Guild)
		{
			if (mCurrentAvatar != null && mCurrentAvatar.Info._Index != JUserProfile.Instance.Guild.AvatarInfo._Index)
			{
				_OnChangeGuildAvatar();
				return;
			}
		}

		State = CUGUIManager.UGUIState.OnExit;
    }

	private void OnClickChoose(PointerEventData arg0)
	{
		// The pressed object must carry the CUGUIAvatarItem; if not, the selection is left
		// unchanged.
		var avatar = arg0.pointerPress.gameObject.GetComponent<CUGUIAvatarItem>();
		if (avatar != null)
		{
			if (mCurrentAvatar != null)
			{
				mCurrentAvatar.SetSelect(false);
			}

			mCurrentAvatar = avatar;
			mCurrentAvatar.SetSelect(true);
		}
	}
	
	private void _OnChangeAccountAvatar()
	{
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		var action = new JOnlineAction();
		action.Action = EOnlineAction.SetAvatar;
		// Sends 0 when the chosen item has no Info.
		action.Data["avatarID"] = mCurrentAvatar.Info == null ? 0 : mCurrentAvatar.Info._Index;
		JAccount.Instance.AddOnlineAction(action);
		JAccount.Instance.FlushAction(_OnChangeAccountAvatarComplete);
	}

	private void _OnChangeGuildAvatar()
	{
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		JServerManager.Instance.GuildManager.ChangeAvatarGuild(mCurrentAvatar.Info == null ? 0 : mCurrentAvatar.Info._Index, _OnChangeGuildAvatarComplete);
	}

    /// <summary>
    /// Hides loading and refreshes the account popup and HUD avatar, whatever res holds, before
    /// exiting.
    /// </summary>
    private void _OnChangeAccountAvatarComplete(bool res)
    {
		CUGUIManager.Instance.HideLoading();
        
		var popup = (CAccountPopup)CUGUIManager.Instance.GetPopup("AccountPopup");
		if (popup != null)
		{
			popup.Refresh();
		}

		var panel = (CHUDPanel)CUGUIManager.Instance.GetPanel("HUDPanel");
		if (panel != null)
		{
			panel.LoadAvatar();
		}

		State = CUGUIManager.UGUIState.OnExit;
	}

	private void _OnChangeGuildAvatarComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();

		var popup = (CGuildPanel)CUGUIManager.Instance.GetPanel("GuildPanel");
		if (popup != null)
		{
			popup.LobbyPanel.Refresh(false);
		}

		State = CUGUIManager.UGUIState.OnExit;
	}

	/// <summary>
	/// mType is read only in the update loop and save handler, so it takes effect if set before the
	/// first update after entering.
	/// </summary>
	public void SetType(EType type)
	{
		mType = type;
	}
}
