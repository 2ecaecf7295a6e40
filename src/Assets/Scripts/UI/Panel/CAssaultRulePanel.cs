/*
 * Shows the Assault league rules: a scrollable list of league buttons and a reward board listing
 * rank ranges for the selected league. SetActive(true) initialises the panel once, then loads
 * rewards for the player's current league and scrolls the league list toward it. Clicking a league
 * button reloads the board for that league. Reward rows come from pooled objects, and the board is
 * emptied before each reload.
 */
using System.Collections.Generic;
using UnityEngine;
using JCore;

public class CAssaultRulePanel
{
    private CAssaultPanel mParentPanel = null;

    private GameObject mRoot = null;

    private CUGUIScrollView mBoardLeague = null;
    private CUGUIScrollView mBoardReward = null;
    private GameObject mGroupLeague = null;

    private GameObject mActiveEffect = null;

    private List<CUGUIButton> mListLeague = new List<CUGUIButton>();

    /// <summary>
    /// True until OnInit has run; OnInit clears it so lookups and listener setup happen only on the
    /// first activation.
    /// </summary>
    private bool mIsInit = true;

    public CAssaultRulePanel(CAssaultPanel parentPanel, GameObject root)
    {
        mParentPanel = parentPanel;
        mRoot = root;
    }

    public void OnInit()
    {
        if (mIsInit == true)
        {
            GameObject leagueRoot = CGameUtility.FindObjectChild(mRoot, "Leagues");
            mActiveEffect = CGameUtility.FindObjectChild(leagueRoot, "ActiveEffect");
            mGroupLeague = CGameUtility.FindObject(leagueRoot, "List");
            mBoardLeague = CGameUtility.FindObjectChild(leagueRoot, "Scroll").GetComponent<CUGUIScrollView>();
            Transform tLeague = CGameUtility.FindObject(leagueRoot, "List").transform;
            // Each child of List is a league button whose GameObject name is the league ID that
            // OnClickLeague parses; listeners are cleared first so only this handler remains.
            for (int i = 0, count = tLeague.childCount; i < count; ++i)
            {
                CUGUIButton btn = tLeague.GetChild(i).GetComponent<CUGUIButton>();
                btn.OnButtonClick.RemoveAllListeners();
                btn.OnButtonClick.AddListener(OnClickLeague);
            }

            GameObject rewardRoot = CGameUtility.FindObjectChild(mRoot, "Rewards");
            mBoardReward = CGameUtility.FindObjectChild(rewardRoot, "Scroll").GetComponent<CUGUIScrollView>();

            mIsInit = false;
        }
    }

    public void OnVisible()
    {
        mBoardLeague.Reposition(true);
        _LoadReward(JUserProfile.Instance.Assault.LeagueID, true);
    }

    public void OnInvisible()
    {
        mBoardReward.RemoveAllItem();
    }

    public void OnClickLeague(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // The clicked button's name must be an integer league ID or int.Parse throws; a click does
        // not auto-scroll the league list.
        _LoadReward(int.Parse(arg0.pointerPress.gameObject.name));
    }

    public void SetActive(bool isActive)
    {
        mRoot.SetActive(isActive);

        if (isActive == true)
        {
            OnInit();
            OnVisible();
        }
        else if (mRoot.activeSelf == true)
        {
            OnInvisible();
        }
    }

    public bool IsActive()
    {
        return mRoot.activeSelf;
    }

    private void _LoadReward(int leagueID, bool isAutoMove = false)
    {
        JAssaultLeagueInfo data = CDataManager.Instance.GetAssaultLeagueInfo(leagueID);

        if (data != null)
        {
            if (mActiveEffect != null)
            {
                mActiveEffect.SetActive(false);
            }
            // The marker found here replaces the ActiveEffect object from OnInit and must exist
            // under List as Active_ followed by the league ID.
            mActiveEffect = CGameUtility.FindObject(mGroupLeague, "Active_" + leagueID);
            mActiveEffect.SetActive(true);

            mBoardReward.RemoveAllItem();

            int top = data.TopEntry;
            // bottom is the first rank of the bottom zone: with MaxEntry 30 and BotEntry 5 it is
            // 26, covering ranks 26 to 30.
            int bottom = data.MaxEntry - data.BotEntry + 1;

            JAssaultLeagueRewardInfo.RankReward rankReward = null;
            int count = data.RewardInfo.ListReward.Count;
            int from, to;
            int boardIndex = 0;
            for (int i = 0; i < count; ++i)
            {
                rankReward = data.RewardInfo.ListReward[i];
                if (rankReward != null)
                {
                    from = rankReward.From;
                    to = rankReward.To;
                    // Ranges are clipped to MaxEntry, and a range starting past MaxEntry is
                    // dropped.
                    if (to > data.MaxEntry)
                    {
                        to = data.MaxEntry;
                    }

                    if (from <= data.MaxEntry)
                    {
                        // A range crossing the top boundary is split there, so TopEntry 3 and
                        // range 1 to 10 give rows 1-3 and 4-10. A range crossing the bottom
                        // boundary is split just before bottom. Each range is split at most once,
                        // with the top boundary checked first.
                        if (from == to)
                        {
                            mBoardReward.AddItem(_CreateEntry(data, from, from, boardIndex++));
                        }
                        else if (from <= top && top < to)
                        {
                            mBoardReward.AddItem(_CreateEntry(data, from, top, boardIndex++));
                            mBoardReward.AddItem(_CreateEntry(data, top + 1, to, boardIndex++));
                        }
                        else if (from < bottom && bottom <= to)
                        {
                            mBoardReward.AddItem(_CreateEntry(data, from, bottom - 1, boardIndex++));
                            mBoardReward.AddItem(_CreateEntry(data, bottom, to, boardIndex++));
                        }
                        else
                        {
                            mBoardReward.AddItem(_CreateEntry(data, from, to, boardIndex++));
                        }
                    }
                }
            }

            mBoardReward.Reposition(true);
            mBoardReward.MoveToStartInstance();

            if (isAutoMove == true)
            {
                // League IDs 10 and up scroll to the end of the league list, 5 to 9 to the middle,
                // and lower IDs to the start.
                if (leagueID >= 10)
                {
                    mBoardLeague.MoveToEndInstance();
                }
                else if (leagueID >= 5)
                {
                    mBoardLeague.MoveToMidInstance();
                }
                else
                {
                    mBoardLeague.MoveToStartInstance();
                }
            }
        }
    }

    private GameObject _CreateEntry(JAssaultLeagueInfo leagueInfo, int from, int to, int index)
    {
        // Rows come from the UI pool; a missing CUGUIAssaultLeagueReward component is added before
        // Init and SetData run.
        GameObject obj = CPoolerManager.Instance.UseUGUI("AssaultLeagueReward");
        if (obj != null)
        {
            CUGUIAssaultLeagueReward reward = obj.GetComponent<CUGUIAssaultLeagueReward>();

            if (reward == null)
            {
                reward = obj.AddComponent<CUGUIAssaultLeagueReward>();
            }
            reward.Init();
            reward.SetData(leagueInfo, from, to, index);
        }

        return obj;
    }
}
