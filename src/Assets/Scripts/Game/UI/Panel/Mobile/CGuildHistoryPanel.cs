/*
 * Shows the guild's history as a scrolling list of events grouped under day headers, loaded from
 * the server one page at a time. Each page's entries are parsed, and only those older than the
 * last entry already stored are kept. The user IDs these entries mention are collected and their
 * vcards queried; when that query returns, _LoadInfo lays out rows for the entries not yet shown.
 * OnUpdateUGUI asks for the next page when the list is pulled past its bottom after a cooldown,
 * until mMaxPage is reached or a page comes back empty. SetRefresh marks the list to reload from
 * page 0 the next time it becomes visible.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class CGuildHistoryPanel
{
    private CGuildPanel mParentPanel;
    private GameObject mRoot;
    private CUGUIScrollView mBoard;
    /// <summary>
    /// Out value of QueryUserVCards, holding the IDs whose vcard data the member callback looks up
    /// in the response.
    /// </summary>
    private string[] mMemberIDs;
    private List<JUserVCard> mListVCard = new List<JUserVCard>();
    private List<JUserVCard> mListNewVCard = new List<JUserVCard>();
    /// <summary>
    /// All history entries loaded so far, in server order; _LoadInfo reads from index mCountLoaded
    /// onward.
    /// </summary>
    private List<JHistory> mListHistory = new List<JHistory>();
    /// <summary>
    /// Row components for both day headers and events, in display order; they are reused across
    /// refreshes and the list only grows.
    /// </summary>
    private List<CUGUIGuildHistory> mListGuildHistory = new List<CUGUIGuildHistory>();
    /// <summary>
    /// User IDs named by loaded entries, without duplicates. The list is never cleared in this
    /// class, so each member query asks for every ID seen so far.
    /// </summary>
    private List<string> mListUserID = new List<string>();
    /// <summary>
    /// When true, the next OnVisible reloads from page 0; set on first init and by SetRefresh.
    /// </summary>
    private bool mIsRefresh;
    private bool mIsInit = true;
    /// <summary>
    /// Time of the entry that started the current day header.
    /// </summary>
    private DateTime mLastDay = new DateTime();
    private int mPage;
    /// <summary>
    /// Page requests stop once mPage reaches this value; an empty page also sets mPage to it.
    /// </summary>
    private int mMaxPage = 4;
    /// <summary>
    /// Number of day headers placed so far; each one shifts later events one row down.
    /// </summary>
    private int mCountDay;
    /// <summary>
    /// Count of entries already laid out, so that _LoadInfo handles only new ones.
    /// </summary>
    private int mCountLoaded;
    /// <summary>
    /// Counts down once per OnUpdateUGUI call; no page is requested while it is above zero.
    /// </summary>
    private int mCooldownLoad;

    public CGuildHistoryPanel(CGuildPanel parentPanel, GameObject root)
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
        // Resets the paging and layout counters so that _LoadInfo overwrites rows from the top.
        if (mIsRefresh)
        {
            mIsRefresh = false;
            mCountDay = 0;
            mCountLoaded = 0;
            mPage = 0;
            _OnGuildHistory(mPage);
        }
    }

    public void OnInvisible()
    {

    }

    public void OnUpdateUGUI()
    {
        if (mCooldownLoad > 0)
        {
            mCooldownLoad--;
        }
        else
        {
            // A negative normalized position means the content is pulled past its bottom. The
            // first pages need a deeper pull (0.10, then 0.02, then 0.01), and from page 3 onward
            // any overscroll loads the next page.
            if (mPage == 0 && mBoard.scroll.verticalNormalizedPosition < -0.10f)
            {
                _OnGuildHistory(++mPage);
            }
            else if (mPage == 1 && mBoard.scroll.verticalNormalizedPosition < -0.02f)
            {
                _OnGuildHistory(++mPage);
            }
            else if (mPage == 2 && mBoard.scroll.verticalNormalizedPosition < -0.01f)
            {
                _OnGuildHistory(++mPage);
            }
            else if (mPage > 2 && mBoard.scroll.verticalNormalizedPosition < 0.00f)
            {
                _OnGuildHistory(++mPage);
            }
        }
    }

    private void _OnGuildHistory(int page = 0)
    {
        // Callers increment mPage before calling, so once it reaches 4 the request is skipped.
        if (mPage >= mMaxPage) return;
        // The loading popup is shown only if it is not already up, because the history and member
        // requests run back to back.
        if(!CUGUIManager.Instance.IsShowLoading())
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        }
        // Blocks further page requests for 120 update calls while this one is in flight.
        mCooldownLoad = 120;
        JServerManager.Instance.GuildManager.GuildHistory(page, _OnGuildHistoryComplete);
    }

    private void _OnQuerryMembers()
    {
        if(!CUGUIManager.Instance.IsShowLoading())
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        }
        mListVCard.Clear();
        JServerManager.Instance.VcardManager.QueryUserVCards(mListUserID.ToArray(), mListVCard, out mMemberIDs, _OnQuerryMemberComplete);
    }

    private void _OnGuildHistoryComplete(JClientV2.JResponse response)
    {
        if (response == null)
            return;
        // A 404 makes the parent panel leave the guild view; any other error makes it go back.
        if (response.Error == 404)
        {
            mParentPanel.OutGuild();
            return;
        }

        if (response.Error > 0)
        {
            mParentPanel.OnClickBack(null); 
        }
        else
        {
            Dictionary<string, object> dic = response.DecodeDataAsDic();

            // Entries sit under profile, then m_Data, then ghistory; if any key is missing,
            // nothing is added and the loading popup is hidden.
            if (dic.ContainsKey("profile"))
            {
                dic = (Dictionary<string, object>)dic["profile"];
                if (dic.ContainsKey("m_Data"))
                {
                    dic = (Dictionary<string, object>)dic["m_Data"];
                    if (dic.ContainsKey("ghistory"))
                    {
                        List<object> list = (List<object>)dic["ghistory"];

                        // Page 0 starts a fresh list.
                        if (mPage == 0)  mListHistory.Clear();

                        // An entry is kept only if the list was empty before this page or the
                        // entry is strictly older than the last entry stored before this page, so
                        // entries that a later page repeats are dropped. lastTime is fixed before
                        // the loop.
                        int lastIndex = mListHistory.Count;
                        DateTime lastTime = new DateTime();
                        if (lastIndex > 0) lastTime = mListHistory[lastIndex - 1].Time;
                        JHistory history;
                        int len = list.Count;
                        for (int i = 0; i < len; i++)
                        {
                            history = new JHistory((Dictionary<string, object>)list[i]);
                            if (lastIndex == 0 || history.Time < lastTime)
                            {
                                mListHistory.Add(history);
                                if (history.ID != null && history.ID != string.Empty && !mListUserID.Contains(history.ID))
                                {
                                    mListUserID.Add(history.ID);
                                }
                                if (history.TargetID != null && history.TargetID != string.Empty && !mListUserID.Contains(history.TargetID))
                                {
                                    mListUserID.Add(history.TargetID);
                                }
                            }
                        }

                        // An empty page stops further paging. Otherwise the member query runs and
                        // its callback hides the loading popup, hence the early return.
                        if (len == 0)
                        {
                            mPage = mMaxPage;
                        }
                        else
                        {
                            _OnQuerryMembers();
                            return;
                        }
                    }
                }
            }
        }
        CUGUIManager.Instance.HideLoading();
    }

    private void _OnQuerryMemberComplete(JClientV2.JResponse response)
    {
        // With no response, rows are laid out only when there were no IDs to query.
        if (response == null)
        {
            if(mMemberIDs == null || mMemberIDs.Length == 0)
            {
                _LoadInfo();
            }
        }
        else
        {
            Dictionary<string, object> json = response.DecodeDataAsDic();
            if (json != null && mMemberIDs != null)
            {
                mListNewVCard.Clear();
                Dictionary<string, object> data;
                string id;
                for (int i = 0; i < mMemberIDs.Length; i++)
                {
                    id = mMemberIDs[i];
                    if (json.ContainsKey(id))
                    {
                        data = (Dictionary<string, object>)json[id];
                        if (data != null)
                        {
                            mListNewVCard.Add(new JUserVCard(id, data));
                        }
                    }
                }

                JServerManager.Instance.VcardManager.CacheUserVCards(mListNewVCard);
                mListVCard.AddRange(mListNewVCard);
            }
            
            // Rows are laid out even when the response could not be decoded.
            _LoadInfo();
        }
        CUGUIManager.Instance.HideLoading();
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

    public void SetRefresh(bool isRefresh)
    {
        mIsRefresh = isRefresh;
    }

    /// <summary>
    /// Each day header takes a row before that day's events, so entry i goes to row i + mCountDay.
    /// Starting fresh, entry 0 makes row 0 a header and goes to row 1, and a same-day entry 1 goes
    /// to row 2. Entry 2 on another day then makes row 3 a header and goes to row 4. Days are
    /// compared by local day of week only.
    /// </summary>
    private void _LoadInfo()
    {
        CUGUIGuildHistory row = null;
        CUGUIGuildHistory rowPrev = null;
        int rowLen = mListGuildHistory.Count;
        int historyLen = mListHistory.Count;
        int index;
        for (int i = mCountLoaded; i < historyLen; i++)
        {
            index = i + mCountDay;
            // Rows past the existing ones come from the pool; the others are reused.
            if (index >= rowLen)
            {
                row = _CreateNewRow();
                mListGuildHistory.Add(row);
            }
            else
            {
                row = mListGuildHistory[index];
            }
            // mCountDay == 0 forces a header for the first entry, whatever mLastDay holds.
            if (mCountDay == 0 || mLastDay.ToLocalTime().DayOfWeek != mListHistory[i].Time.ToLocalTime().DayOfWeek)
            {
                mCountDay++;
                index++;
                mLastDay = mListHistory[i].Time;
                rowPrev = row;
                row.SetTime(mLastDay);

                if (index >= rowLen)
                {
                    row = _CreateNewRow();
                    mListGuildHistory.Add(row);
                }
                else
                {
                    row = mListGuildHistory[index];
                }
            }

            // Entries that SetEvent rejects keep their row, but the row is hidden.
            if (row.SetEvent(mListHistory[i]))
            {
                row.gameObject.SetActive(true);
                rowPrev = row;
            }
            else
            {
                row.gameObject.SetActive(false);
            }
        }
        // If the last row recorded is a day header, no visible event followed it, so that header
        // is hidden.
        if(rowPrev != null && rowPrev.IsTimeRow)
        {
            rowPrev.gameObject.SetActive(false);
        }

        mBoard.Reposition(true);
        // Only the first page jumps to the top; later pages keep the scroll position. A finished
        // load is followed by a shorter cooldown of 30 calls.
        if (mPage == 0) mBoard.MoveToStartInstance();
        mCooldownLoad = 30;
        mCountLoaded = historyLen;
    }

    private CUGUIGuildHistory _CreateNewRow()
    {
        // Adds the component if the pooled object lacks it, then initializes the row and appends
        // it to the board.
        GameObject obj = CPoolerManager.Instance.UseUGUI("GuildHistory");
        CUGUIGuildHistory history = obj.GetComponent<CUGUIGuildHistory>();
        if (history == null)
        {
            history = obj.AddComponent<CUGUIGuildHistory>();
        }
        history.Init();
        mBoard.AddItem(obj);
        return history;
    }
}
