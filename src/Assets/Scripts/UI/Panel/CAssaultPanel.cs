/*
 * Runs the Assault mode screen: it owns one sub-panel per area (main arena view, upgrades, enemy
 * info, battlefield, history, leaderboard, rules) and a strip of five tab buttons, and switches
 * which sub-panel is shown. OnInit finds the scene objects and builds the sub-panels once. OnEnter
 * starts the music, hooks the buttons and opens the Arena tab; OnExit unhooks them and hides the
 * tabbed sub-panels. OnVisible picks the battlefield or the main view from the cached match data,
 * first fetching that data from the server when an arena is set but its match is not loaded.
 * Per-frame updates go to the visible sub-panel, Escape goes to the back handling, and
 * ShowArenaReward turns a server reward payload into a popup plus a coin-in analytics entry.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MOBA;
using JClientV2;
using JCore;
public class CAssaultPanel : CUGUIBase
{
    /// <summary>
    /// Tab identifiers; each value is also the index into mListTabEffect, because OnInit adds the
    /// tab buttons there in the same order.
    /// </summary>
    public enum ETab
    {
        Arena = 0,
        History,
        Shop,
        Leaderboard,
        Rule,
    }

    private CAssaultMainPanel mMainPanel = null;
    public CAssaultMainPanel MainPanel
    {
        get
        {
            return mMainPanel;
        }
    }

    private CAssaultUpgradePanel mUpgradePanel = null;
    public CAssaultUpgradePanel UpgradePanel
    {
        get
        {
            return mUpgradePanel;
        }
    }

    private CAssaultEnemyInfoPanel mEnemyInfoPanel = null;
    public CAssaultEnemyInfoPanel EnemyInfoPanel
    {
        get
        {
            return mEnemyInfoPanel;
        }
    }

    private CAssaultBattleFieldPanel mBattleFieldPanel = null;
    public CAssaultBattleFieldPanel BattleFieldPanel
    {
        get
        {
            return mBattleFieldPanel;
        }
    }

    private CAssaultHistoryPanel mHistoryPanel = null;
    private CAssaultLeaderboardPanel mLeaderboardPanel = null;
    private CAssaultRulePanel mRulePanel = null;
    public CAssaultRulePanel RulePanel
    {
        get
        {
            return mRulePanel;
        }
    }

    private GameObject mGroupTab = null;
    private CUGUIButton mBack = null;
    private CUGUIButton mTabArena = null;
    private CUGUIButton mTabHistory = null;
    private CUGUIButton mTabShop = null;
    private CUGUIButton mTabLadder = null;
    private CUGUIButton mTabRule = null;

    /// <summary>
    /// Highlight components of the five tab buttons in ETab order; an entry is null when a button
    /// has no CUGUIButtonSpriteActive, and _SetActiveTabEffect skips such entries.
    /// </summary>
    private List<CUGUIButtonSpriteActive> mListTabEffect = new List<CUGUIButtonSpriteActive>();

    /// <summary>
    /// When true, the next OnVisible that shows the main view passes true as its second argument;
    /// OnVisible then clears it, so only the first showing after OnInit or SetRefresh(true) carries
    /// it.
    /// </summary>
    private bool mIsRefresh = true;
    /// <summary>
    /// Set while a GetArenaV2 request is pending so repeated OnVisible calls do not send another
    /// request.
    /// </summary>
    private bool mIsLoadingMatchData = false;
    private bool mIsGoToBattleFieldDirectly = false;

    public CAssaultPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        // Sub-panels are looked up under the child of the scene's Canvas whose name equals this
        // panel's prefab name.
        ParentPanel = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), PrefabName);
        mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

        // Only the main and battlefield sub-panels are initialised here; the upgrade and rule
        // panels run their own OnInit later from SetActive(true).
        mMainPanel = new CAssaultMainPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabMain"));
        mMainPanel.OnInit();
        mUpgradePanel = new CAssaultUpgradePanel(this, CGameUtility.FindObjectChild(ParentPanel, "UpgradeInfo"));
        mEnemyInfoPanel = new CAssaultEnemyInfoPanel(this, CGameUtility.FindObjectChild(ParentPanel, "EnemyInfo"));
        mBattleFieldPanel = new CAssaultBattleFieldPanel(this, CGameUtility.FindObjectChild(ParentPanel, "BattleField"));
        mBattleFieldPanel.OnInit();
        mHistoryPanel = new CAssaultHistoryPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabHistory"));
        mLeaderboardPanel = new CAssaultLeaderboardPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabLeaderboard"));
        mRulePanel = new CAssaultRulePanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabRule"));

        mGroupTab = CGameUtility.FindObjectChild(ParentPanel, "Tabs");
        GameObject bg = CGameUtility.FindObjectChild(mGroupTab, "BG");
        mTabArena = CGameUtility.FindObjectChild(bg, "Assault").GetComponent<CUGUIButton>();
        mTabHistory = CGameUtility.FindObjectChild(bg, "History").GetComponent<CUGUIButton>();
        mTabShop = CGameUtility.FindObjectChild(bg, "Shop").GetComponent<CUGUIButton>();
        mTabLadder = CGameUtility.FindObjectChild(bg, "Ladder").GetComponent<CUGUIButton>();
        mTabRule = CGameUtility.FindObjectChild(bg, "Rule").GetComponent<CUGUIButton>();

        // Cleared first so a repeated OnInit does not leave stale entries ahead of the five
        // buttons and shift the ETab indices.
        mListTabEffect.Clear();
        mListTabEffect.Add(mTabArena.gameObject.GetComponent<CUGUIButtonSpriteActive>());
        mListTabEffect.Add(mTabHistory.gameObject.GetComponent<CUGUIButtonSpriteActive>());
        mListTabEffect.Add(mTabShop.gameObject.GetComponent<CUGUIButtonSpriteActive>());
        mListTabEffect.Add(mTabLadder.gameObject.GetComponent<CUGUIButtonSpriteActive>());
        mListTabEffect.Add(mTabRule.gameObject.GetComponent<CUGUIButtonSpriteActive>());

        mIsRefresh = true;
    }

    public override void OnEnter()
    {
        // Starts the first select-character track and queues the second to follow it.
        CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_ASSAULT_A, 1.0f, 0.0f, false, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_ASSAULT_B);
        CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_ASSAULT_B, 0.0f, 1.0f, true, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_ASSAULT_A);

        ParentPanel.SetActive(true);
        // Listeners are added on every OnEnter and removed in OnExit; without that removal each
        // visit would stack another handler on each button.
        mTabArena.OnButtonClick.AddListener(OnClickArena);
        mTabHistory.OnButtonClick.AddListener(OnClickHistory);
        mTabShop.OnButtonClick.AddListener(OnClickShop);
        mTabLadder.OnButtonClick.AddListener(OnClickLeaderboard);
        mTabRule.OnButtonClick.AddListener(OnClickRule);
        mBack.OnButtonClick.AddListener(OnClickBack);
        
        // Registers this panel in the UI manager's flow, which OnClickBack later reads back
        // through GetPopFlow to return to the previous panel.
        CUGUIManager.Instance.PushFlow(this);
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, true, true, true, false, false, false, false, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

        SetProjectionCamera(true);
        CUserCache.SetGameMode(EGameMode.Assault);

        // Opens the Arena tab; _SetTab does nothing for Arena if the main view is already active.
        _SetTab(ETab.Arena);
    }

    public override bool OnVisible()
    {
        // Right after a map starts, the battlefield is shown without further checks, and the
        // one-shot flag is cleared so later calls fall through to the normal checks.
        if (CUserCache.IsAssaultJustStartMap() == true)
        {
            CUserCache.SetAssaultJustStartMap(false);
            mBattleFieldPanel.SetActive(true);
            mMainPanel.SetActive(false, false);

            SetRefresh(false);

            return true;
        }
        // An arena is set but its match data is not cached yet: the main view is shown and the
        // match is fetched; the completion handler calls OnVisible again to make the real choice.
        if (JUserProfile.Instance.Assault.CurrentArenaID != string.Empty && !JUserProfile.Instance.AssaultMatch.CheckDataLoaded())
        {
            // Guards against a second request while the first is still pending; the method still
            // returns true.
            if (!mIsLoadingMatchData)
            {
                mIsLoadingMatchData = true;

                mBattleFieldPanel.SetActive(false);
                mMainPanel.SetActive(true, false);

                _OnAssaultLoadCampaign();
            }

            return true;
        }
        
        // The battlefield is shown only while an arena is set, its deadline has not passed by
        // server time, and not every attacker is dead; otherwise the main view is shown.
        bool showBattleField = true;
        if (JUserProfile.Instance.Assault.CurrentArenaID == string.Empty || 
            JUserProfile.Instance.AssaultMatch.Deadline - JTimeManager.GetServerTimeNow() <= 0 || 
            JUserProfile.Instance.AssaultMatch.Attacker.CheckAllDie())
        {
            showBattleField = false;
        }
        
        mBattleFieldPanel.SetActive(showBattleField);
        // mIsRefresh reaches the main view only here, and is cleared right after.
        mMainPanel.SetActive(!showBattleField, mIsRefresh);

        SetRefresh(false);

        return true;
    }

    public override void OnExit()
    {
        // RemoveAllListeners drops every handler on these buttons, including any added outside
        // OnEnter.
        mTabArena.OnButtonClick.RemoveAllListeners();
        mTabHistory.OnButtonClick.RemoveAllListeners();
        mTabShop.OnButtonClick.RemoveAllListeners();
        mTabLadder.OnButtonClick.RemoveAllListeners();
        mTabRule.OnButtonClick.RemoveAllListeners();
        mBack.OnButtonClick.RemoveAllListeners();

        mMainPanel.SetActive(false, false);
        mHistoryPanel.SetActive(false);
        mLeaderboardPanel.SetActive(false);
        mRulePanel.SetActive(false);
    }
    
    public override void OnUpdateUGUI(float dt)
    {
        // Only one sub-panel is updated per frame, checked in this order, so while the main view
        // is active the battlefield and leaderboard are not updated even if they are active too.
        if (mMainPanel.IsActive() == true)
        {
            mMainPanel.OnUpdateUGUI(dt);
        }
        else if (mBattleFieldPanel.IsActive() == true)
        {
            mBattleFieldPanel.OnUpdateUGUI(dt);
        }
        else if (mLeaderboardPanel.IsActive() == true)
        {
            mLeaderboardPanel.OnUpdateUGUI(dt);
        }

        // back button
        if (Input.GetKeyDown(KeyCode.Escape) && CUGUIManager.Instance.IsPopupOnScene() == false && (JUserProfile.Instance.IsTutorial() == false))
        {
            // Escape acts like the Back button, except while a popup is open or during the
            // tutorial; passing null is fine because OnClickBack never reads its argument.
            OnClickBack(null);
        }
    }

    #region	Event
    
    private void _OnAssaultLoadCampaign()
    {
        // A loading popup is shown before the request; the server answer arrives in
        // _OnAssaultLoadCampaignComplete.
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        JServerManager.Instance.ArenaV2Manager.GetArenaV2(JUserProfile.Instance.Assault.CurrentArenaID, _OnAssaultLoadCampaignComplete);
    }

    private void _OnAssaultLoadCampaignComplete(JResponse response)
    {
        // A null response only logs an error; the code below still runs, so a failed load leaves
        // the match data unloaded.
        if (response == null)
        {
            JLog.Log(ELogType.Error, "_OnAssaultLoadCampaignComplete Failed");
        }
        else
        {
            // Match data is only replaced when the response decodes to a dictionary.
            Dictionary<string, object> data = response.DecodeDataAsDic();
            if (data != null)
            {
                JUserProfile.Instance.AssaultMatch.LoadJSON(data);
            }
        }

        // OnVisible runs while mIsLoadingMatchData is still true, so if the data is still not
        // loaded it returns without starting another request; the flag is cleared only afterwards.
        OnVisible();
        mIsLoadingMatchData = false;
    }

    public void OnClickBack(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // Back first closes an open upgrade panel and returns to the main view, then an open
        // enemy-info panel. Only when neither is open does it leave this screen for the previous
        // panel in the flow.
        if (mUpgradePanel.IsActive() == true)
        {
            mUpgradePanel.SetActive(false);
            mMainPanel.SetActive(true, false);
        }
        else if (mEnemyInfoPanel.IsActive() == true)
        {
            mEnemyInfoPanel.SetActive(false);
        }
        else
        {
            CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.GetPopFlow(), true);
        }
    }

    private void OnClickArena(UnityEngine.EventSystems.PointerEventData arg0)
    {
        _SetTab(ETab.Arena);
    }

    private void OnClickHistory(UnityEngine.EventSystems.PointerEventData arg0)
    {
        _SetTab(ETab.History);
    }
    
    private void OnClickShop(UnityEngine.EventSystems.PointerEventData arg0)
    {
        _SetTab(ETab.Shop);
    }

    private void OnClickLeaderboard(UnityEngine.EventSystems.PointerEventData arg0)
    {
        _SetTab(ETab.Leaderboard);
    }
    
    private void OnClickRule(UnityEngine.EventSystems.PointerEventData arg0)
    {
        _SetTab(ETab.Rule);
    }
    
    #endregion Event
    public void GoToBattleFieldDirectly()
    {
        mIsGoToBattleFieldDirectly = true;
    }

    public void SetRefresh(bool isRefresh)
    {
        mIsRefresh = isRefresh;
    }

    public void SetActiveTab(bool isActive)
    {
        mGroupTab.SetActive(isActive);
    }

    private void _SetTab(ETab tab)
    {
        switch (tab)
        {
            // Arena, History and Leaderboard only switch when their panel is not already showing,
            // so a repeated click does not reload it; Shop and Rule always run their steps.
            case ETab.Arena:
                if (mMainPanel.IsActive() == false)
                {
                    _SetActiveTabEffect(0);
                    mMainPanel.SetActive(true, false);
                    mHistoryPanel.SetActive(false);
                    mLeaderboardPanel.SetActive(false);
                    mRulePanel.SetActive(false);
                }
                break;
            case ETab.History:
                if (mHistoryPanel.IsActive() == false)
                {
                    _SetActiveTabEffect(1);
                    mMainPanel.SetActive(false, false);
                    mHistoryPanel.SetActive(true);
                    mLeaderboardPanel.SetActive(false);
                    mRulePanel.SetActive(false);
                }
                break;
            // Shop has no sub-panel here: all tabbed panels are hidden and the shop screen is
            // opened, with a callback that selects the arena board in the shop's left panel.
            case ETab.Shop:
                _SetActiveTabEffect(2);
                mMainPanel.SetActive(false, false);
                mHistoryPanel.SetActive(false);
                mLeaderboardPanel.SetActive(false);
                mRulePanel.SetActive(false);
                CUGUIManager.Instance.ShowPanelOfScene("ShopPanel", ()=>
                    {
                        CShopPanel shopPanel = (CShopPanel)CUGUIManager.Instance.GetPanel("ShopPanel");
                        shopPanel.mShopLeftPanel.SetDefaultBoard(CShopLeftPanel.EBoardType.Arena);
                    }, true);
                break;
            case ETab.Leaderboard:
                if (mLeaderboardPanel.IsActive() == false)
                {
                    _SetActiveTabEffect(3);
                    mMainPanel.SetActive(false, false);
                    mHistoryPanel.SetActive(false);
                    mLeaderboardPanel.SetActive(true);
                    mRulePanel.SetActive(false);
                }
                break;
            case ETab.Rule:
                _SetActiveTabEffect(4);
                mMainPanel.SetActive(false, false);
                mHistoryPanel.SetActive(false);
                mLeaderboardPanel.SetActive(false);
                mRulePanel.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Turns on the highlight at index and turns off every other one; index is an ETab value, so 3
    /// lights only the Ladder button.
    /// </summary>
    private void _SetActiveTabEffect(int index)
    {
        for (int i = 0; i < mListTabEffect.Count; ++i)
        {
            if (mListTabEffect[i] != null)
            {
                mListTabEffect[i].SetActive(index == i);
            }
        }
    }

    /// <summary>
    /// 競技場後端發放獎勵之後, 回傳獎勵訊息, 前端給玩家顯示獎勵通知
    /// </summary>
    /// <param name="data">競技場前端發獎勵會回傳獎勵明細, 在這裡會一併顯示</param>
    internal void ShowArenaReward(Dictionary<string, object> data)
    {
        // 判斷是否有 _ArenaRewardInfo 跟 RewardInfo 兩個字典, 得到獎勵品項
        Dictionary<string, object> arenaRewardInfo = data["_ArenaRewardInfo"] as Dictionary<string, object>;
        // Without a rank the reward is ignored entirely, analytics included.
        if (arenaRewardInfo == null || !arenaRewardInfo.ContainsKey("rank"))
        {
            return;
        }

        Dictionary<string, object> rewardInfo = data["RewardInfo"] as Dictionary<string, object>;
        if (rewardInfo == null)
        {
            return;
        }

        // 抓出內容	
        string rankstr = arenaRewardInfo["rank"].ToString();

        StringBuilder rewardListSb = new StringBuilder();
        rewardListSb.AppendLine("Reward For Rank: " + rankstr);
        // After a header naming the rank, one line is written per reward entry as key:value.
        foreach (KeyValuePair<string, object> pair in rewardInfo)
        {
            rewardListSb.AppendLine(pair.Key + ":" + pair.Value.ToString());
            
        }

        // 顯示給玩家知道
        CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
        popup.SetContent("Congratulations", rewardListSb.ToString(), "Ok");

        SendCoinInRewardAnalyticReport(rewardInfo, arenaRewardInfo);
    }

    private void SendCoinInRewardAnalyticReport(Dictionary<string, object> rewardInfo, Dictionary<string, object> arenaRewardInfo)
    {
        // A report is sent only when the reward has a positive Gold amount, parsed from its string
        // form as a long.
        if (rewardInfo.ContainsKey("Gold"))
        {
            long coinAmount = long.Parse(rewardInfo["Gold"].ToString());
            
            if (coinAmount > 0)
            {
                string reportRule = "Currency_CoinIn";
                string inflowType = "Reward";
                string systemType = "ArenaV2";
                long cionAmount = coinAmount;
                // Player level is zero-padded to three digits over two steps: 7 becomes 007, 42
                // becomes 042 on the next line, and 150 stays 150.
                string currLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
                currLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : currLevel;
                // VIP level is padded to two digits, so 3 becomes 03.
                string vipLevel = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
                // rewardID stays empty when the arena reward info has no rewardID key.
                string rewardID = string.Empty;
                if (arenaRewardInfo.ContainsKey("rewardID"))
                {
                    rewardID = arenaRewardInfo["rewardID"].ToString();
                }
                CCoinInRewardReportData analyticData = new CCoinInRewardReportData(reportRule, inflowType, systemType, cionAmount, currLevel, vipLevel, rewardID);

                // The report rule and its data are appended together, one to each of the manager's
                // two lists.
                CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinInReward);
                CAnalyticReportManager.Instance.AnalyticReportDataList.Add(analyticData); 
            }
        }
    }
}
