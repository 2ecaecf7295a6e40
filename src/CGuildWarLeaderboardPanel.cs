/*
 * Builds the guild-war star leaderboard tab as a scrolling list of rows. When shown, it requests
 * the guild's leaderboard from the server, stores the records, then asks the vcard manager for the
 * listed users so their cards are cached. The shared counter mCountMemberLoaded drives a per-frame
 * state machine: -1 starts the vcard query, 0 is idle, and a positive value is the 1-based next
 * row to fill. Rows come from a pool, are reused across refreshes, and are filled a few per frame
 * so a long board does not stall one frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CGuildWarLeaderboardPanel : System.Object
{
    private CGuildWarPanel mParentPanel;
    private GameObject mRoot;

    /// <summary>
    /// Scroll view found lazily in OnInit; every row object is added to it.
    /// </summary>
    private CUGUIScrollView mBoard;
	/// <summary>
	/// Row components in display order, kept across reloads; entries past the current board length
	/// are hidden rather than removed.
	/// </summary>
	private List<CUGUIGuildWarMiniHistory> mListMiniHistory = new List<CUGUIGuildWarMiniHistory>();

    private List<JUserVCard> mListUserVCard = new List<JUserVCard>();
    /// <summary>
    /// Filled by QueryUserVCards; the completion handler decodes only these IDs from the response.
    /// </summary>
    private string[] mNewVCardIDs;

    /// <summary>
    /// True until the first OnInit, which makes the scroll lookup happen once.
    /// </summary>
    private bool mIsInit = true;
    private bool mIsRefresh;
	private List<JLeaderboard.Record> mListRank = new List<JLeaderboard.Record>();
    /// <summary>
    /// 0 = idle, -1 = records loaded and vcard query pending, above 0 = 1-based index of the next
    /// row to fill.
    /// </summary>
    private int mCountMemberLoaded;

    public CGuildWarLeaderboardPanel(CGuildWarPanel parentPanel, GameObject root)
    {
        mParentPanel = parentPanel;
        mRoot = root;
    }

    public void OnInit()
    {
        if (mIsInit)
        {
            mBoard = CGameUtility.FindObjectChild(mRoot, "Scroll").GetComponent<CUGUIScrollView>();

            mIsInit = false;
            mIsRefresh = true;
        }
    }

    public void OnVisible()
    {
        // While mIsRefresh is set, every show reloads from the server, not only the first one.
        if (mListRank.Count == 0 || mIsRefresh)
        {
            _OnGuildWarLeaderboardLoad();
        }
    }

    public void OnInvisible()
    {

    }

    public void OnUpdateUGUI()
    {
        // The reset to 0 comes before the query so this branch cannot run again on the next frame
        // while the query is in flight.
        if (mCountMemberLoaded == -1)
        {
            mCountMemberLoaded = 0;
            _OnQuerryUsers();
        }

        if (mCountMemberLoaded > 0)
        {
            int leaderboardCount = mListRank.Count;

            // Five rows per frame while more than five remain, otherwise three. With 12 records it
            // fills rows 0–4 and then 5–9. On the last pass it fills rows 10–11, and the third
            // step only advances the counter to 14.
            int loopCount = leaderboardCount - mCountMemberLoaded <=5? 3: 5;

            for (int i = 0; i < loopCount; i++)
            {
                int current = mCountMemberLoaded - 1;
                // Skips the extra steps of the last pass so that the counter can run past the
                // board length.
                if (current < leaderboardCount)
                {
                    if (current >= mListMiniHistory.Count)
                    {
						GameObject obj = CPoolerManager.Instance.UseUGUI("GuildWarMiniHistory");
                        mBoard.AddItem(obj);
                        mListMiniHistory.Add(obj.GetComponent<CUGUIGuildWarMiniHistory>());
                    }

                    CUGUIGuildWarMiniHistory history = mListMiniHistory[current];
                    JLeaderboard.Record data = mListRank[current];

                    if (history != null)
                    {
                        history.Init();
                        // Looks the card up in the cache that _OnQuerryUsersComplete filled, so
                        // rows must not be built before that query ends.
                        history.SetData(data.Score, JServerManager.Instance.VcardManager.GetExistedUserVCard(data.ID));
                    }
                }

                mCountMemberLoaded++;
            }

            // A count past the board length means every record is drawn. With an empty board the
            // first pass jumps from 1 to 4 and ends at once, hiding all pooled rows.
            if (mCountMemberLoaded > leaderboardCount)
            {
                mCountMemberLoaded = 0;

                for (int i = leaderboardCount; i < mListMiniHistory.Count; i++)
                {
                    mListMiniHistory[i].gameObject.SetActive(false);
                }

                mBoard.Reposition(true);
                mBoard.MoveToStartInstance();

                CUGUIManager.Instance.HideLoading();
            }
        }
    }

    private void _OnGuildWarLeaderboardLoad()
    {
        // The loading popup stays up across the server call, the vcard query and the row filling.
        // It is hidden only on an error or when the last row is done.
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.GetLeaderboard;

        // The guild ID plus a fixed suffix names this guild's star board. One page of up to 999
        // records is fetched.
        action.Data["name"] = JUserProfile.Instance.Guild._ID + ":gwarstar";
        action.Data["pageNo"] = 0;
        action.Data["pageSize"] = 999;

        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(_OnGuildWarLeaderboardLoadComplete);
    }

    private void _OnQuerryUsers()
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

        mListUserVCard.Clear();

        string[] ids = new string[mListRank.Count];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = mListRank[i].ID;
        }

        JServerManager.Instance.VcardManager.QueryUserVCards(ids, mListUserVCard, out mNewVCardIDs, _OnQuerryUsersComplete);
    }

    private void _OnGuildWarLeaderboardLoadComplete(bool res)
    {
        // The bool argument is ignored; success is judged from the last flushed response.
        JClientV2.JResponse response = JAccount.Instance.LastFlushActionResponse;

        if (response == null || response.Error > 0)
        {
            CUGUIManager.Instance.HideLoading();
            return;
        }

        Dictionary<string, object> dic = response.DecodeDataAsDic();

        if (dic.ContainsKey("profile"))
        {
            Dictionary<string, object> profile = (Dictionary<string, object>)dic["profile"];

            if (profile.ContainsKey("m_Data"))
            {
                Dictionary<string, object> mData = (Dictionary<string, object>)profile["m_Data"];

                if (mData.ContainsKey("Leaderboard"))
                {
                    Dictionary<string, object> leaderboard = (Dictionary<string, object>)mData["Leaderboard"];

                    if (leaderboard.ContainsKey("data"))
                    {
                        List<object> leaderboardList = (List<object>)leaderboard["data"];

                        mListRank.Clear();

                        for (int i = 0, count = leaderboardList.Count; i < count; i ++)
                        {
                            mListRank.Add(new JLeaderboard.Record((Dictionary<string, object>)leaderboardList[i]));
                        }

                        // Returning without hiding the loading popup hands off to OnUpdateUGUI,
                        // which starts the vcard query on the next frame.
                        mCountMemberLoaded = -1;
                        return;
                    }
                }
            }
        }

        CUGUIManager.Instance.HideLoading();
    }

    private void _OnQuerryUsersComplete(JClientV2.JResponse response)
    {
        if (response == null || response.Error > 0)
        {
            // On a failed query, rows are still built if the query call had already put cards in
            // mListUserVCard. Otherwise loading is dismissed and no rows are drawn.
            if (mListUserVCard.Count > 0)
            {
                mCountMemberLoaded = 1;
            }
            else
            {
                CUGUIManager.Instance.HideLoading();
            }
            return;
        }

        Dictionary<string, object> data = response.DecodeDataAsDic();

        if (data != null && mNewVCardIDs != null)
        {
            mListUserVCard.Clear();

            for (int i = 0; i < mNewVCardIDs.Length; i++)
            {
                string id = mNewVCardIDs[i];

                if (id != null && data.ContainsKey(id))
                {
                    Dictionary<string, object> playerData = (Dictionary<string, object>)data[id];

                    if (playerData != null)
                    {
                        mListUserVCard.Add(new JUserVCard(id, playerData));
                    }
                }
            }

            // Caching lets GetExistedUserVCard find these users while the rows are filled.
            JServerManager.Instance.VcardManager.CacheUserVCards(mListUserVCard);
            mCountMemberLoaded = 1;
        }
    }

    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            OnInit();
            OnVisible();
        }
        else if (mRoot.activeSelf)
        {
            OnInvisible();
        }

        mRoot.SetActive(isActive);
    }

    public bool IsActive()
    {
        return mRoot.activeSelf;
    }
	
}
