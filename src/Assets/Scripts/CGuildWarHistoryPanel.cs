/*
 * Fills the guild-war battle history list inside a parent guild-war panel, asking the server for
 * the log only when a refresh is pending. SetActive(true) runs the one-time scroll-view lookup and
 * then OnVisible, which shows loading and sends the request. The response fills the profile's
 * history list and sets mCountLoaded to 1. OnUpdateUGUI then builds rows a few per frame and hides
 * loading when done. Clicking a row opens a popup listing our guild's side of that battle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

public class CGuildWarHistoryPanel
{
	public CGuildWarHistoryPanel (CGuildWarPanel parentPanel, GameObject root)
	{
		mParentPanel = parentPanel;
		mRoot = root;
	}

	public void OnInit()
	{
		// mIsInit starts true, so the scroll view is found only once; that first pass also marks a
		// refresh so the first OnVisible loads history.
		if (mIsInit)
		{
			mBoard = CGameUtility.FindObjectChild (mRoot, "Scroll").GetComponent<CUGUIScrollView> ();

			mIsInit = false;
			mIsRefresh = true;
		}
	}

	public void OnVisible()
	{
		if (mIsRefresh)
		{
			mIsRefresh = false;
			_OnGuildWarHistory ();
		}
	}

	public void OnInvisible()
	{
	}

	public void OnUpdateUGUI()
	{
		// mCountLoaded is a 1-based cursor; 0 means idle.
		if (mCountLoaded > 0)
		{
			int len = JUserProfile.Instance.GuildWar.ListHistory.Count;
			// Three rows per frame while more than two remain, otherwise one: with 10 entries the
			// cursor goes 1, 4, 7, 10, 11, filling indices 0-2, 3-5, 6-8 and then 9.
			int count = len - mCountLoaded <= 2 ? 1 : 3;
			for (int i = 0; i < count; i++)
			{
				int idx = mCountLoaded - 1;
				if (idx < len)
				{
					// Rows come from the pool only when the index is past the cached rows, so rows
					// are reused across refreshes.
					if (idx >= mListHistory.Count)
					{
						GameObject item = CPoolerManager.Instance.UseUGUI ("GuildWarHistory");
						mBoard.AddItem (item);
						mListHistory.Add (item.GetComponent<CUGUIGuildWarHistory> ());
					}

					CUGUIGuildWarHistory slot = mListHistory[idx];
					if (slot != null)
					{
						slot.Init ();
						slot.SetData (JUserProfile.Instance.GuildWar.ListHistory[idx]);
						slot.Refresh ();
						// Clearing before adding leaves a reused row with one click handler.
						slot.BG.OnButtonClick.RemoveAllListeners ();
						slot.BG.OnButtonClick.AddListener (OnClickHistory);
					}

				}
				mCountLoaded++;
			}

			// Past the last entry the cursor resets and surplus rows from a longer earlier list
			// are deactivated; with no history, the first frame finishes at once.
			if (mCountLoaded > len)
			{
				mCountLoaded = 0;
				for (int i = len; i < mListHistory.Count; i++)
				{
					mListHistory[i].gameObject.SetActive (false);
				}
				mBoard.Reposition (true);
				mBoard.MoveToStartInstance ();
				CUGUIManager.Instance.HideLoading ();
			}
		}
	}

	private void OnClickHistory(PointerEventData arg0)
	{
		// The clicked object's parent carries the history row component.
		CUGUIGuildWarHistory data = arg0.pointerPress.transform.parent.gameObject.GetComponent<CUGUIGuildWarHistory> ();
		if (data != null && data.Data != null)
		{
			CGuildWarHistoryPopup popup = CUGUIManager.Instance.ShowPopup ("GuildWarHistoryPopup", string.Empty) as CGuildWarHistoryPopup;
			// The popup gets the member list of whichever side our guild was on.
			if (data.Data.AttackerID == JUserProfile.Instance.Guild._ID)
			{
				popup.SetData (data.Data.Attackers);
			}
			else if (data.Data.DefenderID == JUserProfile.Instance.Guild._ID)
			{
				popup.SetData (data.Data.Defenders);
			}
		}
	}

	/// <summary>
	/// Disabling calls OnInvisible only when the root was active.
	/// </summary>
	public void SetActive (bool isActive)
	{
		if (isActive)
		{
			OnInit ();
			OnVisible ();
		}
		else if (mRoot.activeSelf)
		{
			OnInvisible ();
		}
		mRoot.SetActive (isActive);
	}

	public bool IsActive ()
	{
		return mRoot.activeSelf;
	}

	public void SetRefresh (bool isRefresh)
	{
		mIsRefresh = isRefresh;
	}

	private CGuildWarPanel mParentPanel;
	private GameObject mRoot;
	private CUGUIScrollView mBoard;
	private bool mIsInit = true;
	private bool mIsRefresh;
	private int mCountLoaded;
	private List<CUGUIGuildWarHistory> mListHistory = new List<CUGUIGuildWarHistory>();

	private void _OnGuildWarHistory()
	{
		if (!CUGUIManager.Instance.IsShowLoading ())
		{
			CUGUIManager.Instance.ShowPopup ("LoadingPopup", string.Empty);
		}
		JServerManager.Instance.GuildManager.GuildWarBattleHistory (_OnGuildWarHistoryComplete);
	}

	private void _OnGuildWarHistoryComplete(JClientV2.JResponse response)
	{
		// On error or a missing log only loading is hidden; the cursor stays 0.
		if (response == null || response.Error > 0)
		{
			CUGUIManager.Instance.HideLoading ();
			return;
		}

		Dictionary<string, object> dict = response.DecodeDataAsDic ();
		if (dict.ContainsKey ("profile"))
		{
			dict = (Dictionary<string, object>)dict ["profile"];
			if (dict.ContainsKey ("m_Data"))
			{
				dict = (Dictionary<string, object>)dict ["m_Data"];
				if (dict.ContainsKey ("GWBattleLog"))
				{
					JUserProfile.Instance.GuildWar.LoadBattleHistory ((List<object>)dict ["GWBattleLog"]);
					mCountLoaded = 1;
					return;
				}
			}
		}

		CUGUIManager.Instance.HideLoading ();
	}
}
