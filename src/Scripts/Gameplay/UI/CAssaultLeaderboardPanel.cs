/*
 * Drives the leaderboard view inside the assault panel. It shows the current league with a
 * countdown to its end, the reward the current rank would earn, and a scrolling ranking list.
 * SetActive(true) runs the lookups once through OnInit, then OnVisible fills the league section
 * and asks the server for the leaderboard. The reply fills the scroll view. SetActive(false)
 * clears the list only if the view was showing. The owner must call OnUpdateUGUI every frame for
 * the countdown to tick once per second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JCore;
using JClientV2;

public class CAssaultLeaderboardPanel
{
    JArenaLeaderboard.LeaderboardInfo mLeaderboardInfo;

    CAssaultPanel mParentPanel;
    GameObject mRoot;
    CUGUIScrollView mBoard;
    Text mLeagueName;
    Text mLeagueTime;
    Text mRewardLeague;
    Text mRewardGold;
    Text mRewardAGold;
    Text mRewardDiamond;
    Image mRewardLeagueImage;

    /// <summary>
    /// Seconds since the countdown was last drawn; _LoadLeague sets it to 1 so the next update
    /// redraws at once.
    /// </summary>
    float mRefreshTime;

    /// <summary>
    /// Stays true until the first OnInit has resolved every widget.
    /// </summary>
    bool mIsInit = true;

    public CAssaultLeaderboardPanel(CAssaultPanel parentPanel, GameObject root)
    {
        mParentPanel = parentPanel;
        mRoot = root;
    }

    public void OnInit()
    {
        if (mIsInit)
        {
            GameObject leagueBoard;
            leagueBoard = CGameUtility.FindObjectChild(mRoot, "CurrentLeague");
            mLeagueName = CGameUtility.FindObjectChild(leagueBoard, "Name").GetComponent<Text>();
            mLeagueTime = CGameUtility.FindObjectChild(leagueBoard, "Time").GetComponent<Text>();

            GameObject rewardBoard;
            rewardBoard = CGameUtility.FindObjectChild(mRoot, "CurrentReward");
            GameObject rewardLeague;
            rewardLeague = CGameUtility.FindObject(rewardBoard, "League");
            mRewardLeague = CGameUtility.FindObjectChild(rewardLeague, "Value").GetComponent<Text>();
            mRewardLeagueImage = CGameUtility.FindObjectChild(rewardLeague, "Image").GetComponent<Image>();
            GameObject rewardGold;
            rewardGold = CGameUtility.FindObject(rewardBoard, "Gold");
            mRewardGold = CGameUtility.FindObjectChild(rewardGold, "Value").GetComponent<Text>();
            GameObject rewardAGold;
            rewardAGold = CGameUtility.FindObject(rewardBoard, "AGold");
            mRewardAGold = CGameUtility.FindObjectChild(rewardAGold, "Value").GetComponent<Text>();
            GameObject rewardDiamond;
            rewardDiamond = CGameUtility.FindObject(rewardBoard, "Diamond");
            mRewardDiamond = CGameUtility.FindObjectChild(rewardDiamond, "Value").GetComponent<Text>();

            

            GameObject board;
            board = CGameUtility.FindObjectChild(mRoot, "Leaderboard");

            mBoard = CGameUtility.FindObject(board, "Scroll").GetComponent<CUGUIScrollView>();

            mIsInit = false;
        }
    }

    public void OnVisible()
    {
        _LoadLeague();
        _OnAssaultGetLeaderboard();
    }

    public void OnInvisible()
    {
        mBoard.RemoveAllItem();
    }

    public void OnUpdateUGUI(float dt)
    {
        mRefreshTime += dt;
        if (mRefreshTime >= 1.0f)
        {
            // Milliseconds to the league end, clamped at 0 so an ended league shows zero rather
            // than a negative time.
            long lDiff = (JUserProfile.Instance.Assault.LeagueEndTime - JTimeManager.GetServerTimeNow());
            if (lDiff < 0)
            {
                lDiff = 0;
            }
            TimeSpan lTs = TimeSpan.FromMilliseconds(lDiff);

            mLeagueTime.text = JTextHelper.FormatDisplayTime(lTs, false);
            // Subtracting one second instead of zeroing keeps the remainder: 1.03 becomes 0.03.
            mRefreshTime--;
        }
    }

    void _OnAssaultGetLeaderboard()
    {
        JLog.Log(ELogChannel.Developer, "_OnAssaultGetLeaderboard");
        // The loading popup is shown only if one is not already up.
        if (!CUGUIManager.Instance.IsShowLoading())
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", String.Empty);
        }
        JServerManager.Instance.LeaderboardManager.QueryArena2Leaderboard(_OnAssaultGetLeaderboardComplete);
    }

    void _OnAssaultGetLeaderboardComplete(JArenaLeaderboard.LeaderboardInfo info)
    {
        // Loading is hidden even for a null result, which leaves the board unchanged.
        CUGUIManager.Instance.HideLoading();
        if(info == null)
        {
            return;
        }
        
        mLeaderboardInfo = info;
        _LoadLeaderboard();
    }

    public void SetActive(bool isActive)
    {
        if (isActive)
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

    void _LoadLeague()
    {
        JAssault lAssault = JUserProfile.Instance.Assault;
        JAssaultLeagueInfo lLeaguInfo = lAssault.LeagueInfo;
        if (lLeaguInfo != null)
        {
            // Predicts next league: a rank within TopEntry moves up unless _ID already equals the
            // league count. A rank in the last BotEntry places moves down unless this is league 1.
            // For example, MaxEntry 50 with BotEntry 10 demotes rank 41 and below.
            int level = lLeaguInfo._ID;
            if (lAssault.Rank <= lLeaguInfo.TopEntry)
            {
                if (lLeaguInfo._ID < CDataManager.Instance.ListAssaultLeagueInfo.Count)
                {
                    level++;
                }
            }
            else if (lAssault.Rank > (lLeaguInfo.MaxEntry - lLeaguInfo.BotEntry) && lLeaguInfo._ID > 1)
            {
                level--;
            }
            JAssaultLeagueInfo lRewardInfo = CDataManager.Instance.GetAssaultLeagueInfo(level);
            if (lRewardInfo != null)
            {
                // Gold, AGold and diamond amounts come from the current league's table by rank,
                // while the name and image come from the predicted league.
                JAssaultLeagueRewardInfo.RankReward lReward = lLeaguInfo.RewardInfo.GetReward(lAssault.Rank);
                if (lReward != null)
                {
                    mRewardGold.text = lReward.Gold.ToString();
                    mRewardAGold.text = lReward.AGold.ToString();
                    mRewardDiamond.text = lReward.Diamond.ToString();
                }

                mRewardLeague.text = CLanguageManager.LoadKey(lRewardInfo.Name);
                mRewardLeagueImage.sprite = CUGUIAssetManager.LoadAvatar("ava_League" + level);
            }
            mLeagueName.text = CLanguageManager.LoadKey(lLeaguInfo.Name);
        }

        mRefreshTime = 1f;
    }

    /// <summary>
    /// Adds every top entry, then a null separator entry if the first around entry is more than one
    /// rank below the top. For example, 10 top entries and an around list starting at rank 15 adds
    /// a separator. Then it adds around entries ranked past the top list, so overlaps are skipped.
    /// </summary>
    void _LoadLeaderboard()
    {
        int lTopCount = mLeaderboardInfo.Top.Count;
        int lAroundCount = mLeaderboardInfo.Around.Count;

        
        int lIndex = 0;
        for (int i = 0; i < mLeaderboardInfo.Top.Count; i++)
        {
            mBoard.AddItem(_CreateEntry(mLeaderboardInfo.Top[i], lIndex++));
        }

        // you rank is far from top
        if (lAroundCount > 0 && mLeaderboardInfo.Around[0].Rank > lTopCount + 1)
        {
            mBoard.AddItem(_CreateEntry(null, lIndex++));
        }

        for (int i = 0; i < mLeaderboardInfo.Around.Count; i++)
        {
            if (mLeaderboardInfo.Around[i].Rank > lTopCount)
            {
                mBoard.AddItem(_CreateEntry(mLeaderboardInfo.Around[i], lIndex++));
            }
        }

        // Repositions the items, then scrolls back to the start.
        mBoard.Reposition(true);
        mBoard.MoveToStartInstance();
    }

    /// <summary>
    /// A null data makes the separator row. The row is marked as the player's own when its ID
    /// equals MyID. A null pooled object is returned as is.
    /// </summary>
    GameObject _CreateEntry(JArenaLeaderboard.LeaderboardEntry data, int index)
    {
        GameObject lGameObject = CPoolerManager.Instance.UseUGUI("AssaultLeaderboardMember");
        if (lGameObject != null)
        {
            CUGUIAssaultLeaderboardMember lEntry = lGameObject.GetComponent<CUGUIAssaultLeaderboardMember>();
            if (lEntry == null)
            {
                lEntry = lGameObject.AddComponent<CUGUIAssaultLeaderboardMember>();
            }
            lEntry.Init();
            lEntry.SetData(data, index);
            lEntry.SetMine(data != null && data.ID == mLeaderboardInfo.MyID);
        }

        return lGameObject;
    }
}
