/*
 * Lists per-member guild-war results for one battle side, pairing each row with the member's
 * cached user card. SetData supplies the list before the popup enters. OnEnter then shows loading
 * and queries cards for every member ID, and the completion handler caches the received cards and
 * sets mCountLoaded to 1. OnUpdateUGUI builds rows from that cursor a few per frame, returns
 * surplus rows to the pool and hides loading.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

public class CGuildWarHistoryPopup : CUGUIBase
{
	public CGuildWarHistoryPopup (int id, string name, CUGUIManager.UGUIState state) : base (id, name, state, string.Empty) 
	{
	}

	public override void OnInit()
	{
		base.OnInit ();

		ParentPanel = CGameUtility.FindObjectChild (PopupPanel, "PopupGuildWarHistory");
		if (ParentPanel == null)
		{
			OnCreate ("PopupGuildWarHistory");
			ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupGuildWarHistory");
		}

		mDim = CGameUtility.FindObjectChild (ParentPanel, "Dim").GetComponent<CUGUIButton>();
		GameObject board = CGameUtility.FindObjectChild (ParentPanel, "Board");

		mBoard = CGameUtility.FindObjectChild (board, "Scroll").GetComponent<CUGUIScrollView> ();
		mExit = CGameUtility.FindObjectChild (board, "Exit").GetComponent<CUGUIButton>();
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive (true);
		mDim.OnButtonClick.AddListener (OnClickClose);
		mExit.OnButtonClick.AddListener (OnClickClose);

		// Without data no query runs and the list stays empty.
		if (mListData != null)
		{
			_OnQuerryMembers ();
		}
	}

	public override void OnExit()
	{
		mDim.OnButtonClick.RemoveAllListeners ();
		mExit.OnButtonClick.RemoveAllListeners ();

		// Every row is returned to the pool and removed from the scroll view on exit, so each
		// opening builds its rows afresh.
		for (int i = 0, len = mListMiniHistory.Count; i < len; i++)
		{
			CPoolerManager.Instance.ReturnUGUI (mListMiniHistory[i].gameObject);
			mBoard.RemoveItem (mListMiniHistory[i].gameObject);
		}
		mListMiniHistory.Clear ();
	}

	public override void OnUpdateUGUI (float deltaTime)
	{
		if (mCountLoaded > 0)
		{
			int len = mListData.Count;
			// Four rows per frame while more than three remain, otherwise one: with 5 members the
			// cursor goes 1, 5, 6, filling indices 0-3 and then 4.
			int count = len - mCountLoaded <= 3 ? 1 : 4;
			for (int i = 0; i < count; i++)
			{
				int idx = mCountLoaded - 1;
				if (idx < len)
				{
					if (idx >= mListMiniHistory.Count)
					{
						GameObject item = CPoolerManager.Instance.UseUGUI ("GuildWarMiniHistory");
						mBoard.AddItem (item);
						mListMiniHistory.Add (item.GetComponent<CUGUIGuildWarMiniHistory> ());
					}

					CUGUIGuildWarMiniHistory slot = mListMiniHistory[idx];
					JGuildWar.MemberAchivement item2 = mListData[idx];
					if (slot != null)
					{
						slot.Init ();
						// The card is looked up in the user-card cache by member ID, which is why
						// the completion handler caches cards before the build starts.
						slot.SetData (item2, JServerManager.Instance.VcardManager.GetExistedUserVCard(item2.ID));
					}
				}
				mCountLoaded++;
			}

			if (mCountLoaded > len)
			{
				mCountLoaded = 0;
				// Rows beyond the data count go back to the pool and are dropped from the list,
				// keeping its length equal to the data count.
				for (int i = len; i < mListMiniHistory.Count; i++)
				{
					CPoolerManager.Instance.ReturnUGUI (mListMiniHistory[i].gameObject);
					mBoard.RemoveItem (mListMiniHistory[i].gameObject);
				}
				mListMiniHistory.RemoveRange (len, mListMiniHistory.Count - len);
				mBoard.Reposition (true);
				mBoard.MoveToStartInstance ();
				CUGUIManager.Instance.HideLoading ();
			}
		}

		if (Input.GetKeyDown (KeyCode.Escape) && !JUserProfile.Instance.IsTutorial ())
		{
			OnClickClose (null);
		}
	}

	private CUGUIScrollView mBoard;
	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private List<JGuildWar.MemberAchivement> mListData;
	private int mCountLoaded;
	private string[] mNewVCardIDs;
	private List<CUGUIGuildWarMiniHistory> mListMiniHistory = new List<CUGUIGuildWarMiniHistory>();
	private List<JUserVCard> mListVCard = new List<JUserVCard>();

	private void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}

	private void _OnQuerryMembers()
	{
		CUGUIManager.Instance.ShowPopup ("LoadingPopup", string.Empty);

		// mListVCard is cleared before the query, which receives it with the member IDs and hands
		// back mNewVCardIDs for the completion handler.
		mListVCard.Clear ();

		string[] list = new string[mListData.Count];
		for (int i = 0; i < list.Length; i++)
		{
			list[i] = mListData[i].ID;
		}

		JServerManager.Instance.VcardManager.QueryUserVCards (list, mListVCard, out mNewVCardIDs, _OnQuerryMemberComplete);
	}

	private void _OnQuerryMemberComplete(JClientV2.JResponse response)
	{
		if (response != null && response.Error <= 0)
		{
			Dictionary<string, object> dict = response.DecodeDataAsDic ();
			// Cards are built only for IDs in mNewVCardIDs found in the response; missing or null
			// entries are skipped.
			if (dict != null && mNewVCardIDs != null)
			{
				mListVCard.Clear ();
				for (int i = 0; i < mNewVCardIDs.Length; i++)
				{
					string id = mNewVCardIDs[i];
					if (id != null && dict.ContainsKey (id))
					{
						Dictionary<string, object> info = (Dictionary<string, object>)dict [id];
						if (info != null)
						{
							mListVCard.Add (new JUserVCard (id, info));
						}
					}
				}

				JServerManager.Instance.VcardManager.CacheUserVCards (mListVCard);
				mCountLoaded = 1;
			}
			else
			{
				// With no decoded data or no new IDs, the list is only repositioned and loading
				// hidden; no rows are built.
				mBoard.Reposition (true);
				mBoard.MoveToStartInstance ();
				CUGUIManager.Instance.HideLoading ();
			}
		}
		else
		{
			// After a failed request the build still starts if mListVCard already holds cards.
			if (mListVCard.Count > 0)
			{
				mCountLoaded = 1;
			}
			else
			{
				mBoard.Reposition (true);
				mBoard.MoveToStartInstance ();
				CUGUIManager.Instance.HideLoading ();
			}
		}
	}

	/// <summary>
	/// OnEnter queries and lists members only when this list has been set.
	/// </summary>
	public void SetData(List<JGuildWar.MemberAchivement> list)
	{
		mListData = list;
	}
}
