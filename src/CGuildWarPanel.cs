/*
 * Runs the guild-war screen: one host panel holding battlefield, war-report, history and
 * leaderboard sub-panels, of which one is shown at a time. OnInit finds the scene objects and
 * builds the sub-panels. OnEnter starts music, pushes itself on the UI flow, wires the tab and
 * back buttons and picks the first tab. OnExit unwires them and hides every sub-panel. Each frame
 * it forwards the update to the active sub-panel and treats Escape as Back. Tab switching goes
 * through SetTab, which also lights the matching tab button or hides the tab bar.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class CGuildWarPanel : CUGUIBase
{
	public enum ETab
	{
		BattleField = 0,
		WarReport,
		Defense,
		History,
		Leaderboard
	}

    private CGuildWarBattleFieldPanel mBattleFieldPanel;
    private CGuildWarReportPanel mWarReportPanel;
    private CGuildWarHistoryPanel mHistoryPanel;
    private CGuildWarLeaderboardPanel mLeaderboardPanel;

    private GameObject mGroupTabs;
    private CUGUIButton mBack;

    private CUGUIButton mTabWarReport;
	private CUGUIButton mTabHistory;
	private CUGUIButton mTabLeaderboard;

	/// <summary>
	/// Tab buttons in highlight-index order: war report 0, history 1, leaderboard 2.
	/// _SetActiveTabEffect relies on this order.
	/// </summary>
	private List<CUGUIButton> mListTab = new List<CUGUIButton>();

    public CGuildWarPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
    {

    }

    public CGuildWarBattleFieldPanel BattleFieldPanel
    {
        get { return mBattleFieldPanel; }
    }

    public CGuildWarReportPanel WarReportPanel
    {
        get { return mWarReportPanel; }
    }

    public CGuildWarHistoryPanel HistoryPanel
    {
        get { return mHistoryPanel; }
    }

    public CGuildWarLeaderboardPanel LeaderboardPanel
    {
        get { return mLeaderboardPanel; }
    }

    public override void OnInit()
    {
        base.OnInit();

        Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        ParentPanel = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), PrefabName);

		mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

		// Only the battlefield and war-report panels are initialised here. History and leaderboard
		// are only constructed, and the leaderboard initialises itself on its first
		// SetActive(true).
		mBattleFieldPanel = new CGuildWarBattleFieldPanel(this, CGameUtility.FindObjectChild(ParentPanel, "BattleField"));
		mBattleFieldPanel.OnInit();

		mGroupTabs = CGameUtility.FindObjectChild(ParentPanel, "Tabs");
		// The three tab buttons sit under the tab group's BG_Left child.
		GameObject bg_left = CGameUtility.FindObjectChild(mGroupTabs, "BG_Left");

		mTabWarReport = CGameUtility.FindObjectChild(bg_left, "WarReport").GetComponent<CUGUIButton>();
		mTabHistory = CGameUtility.FindObjectChild(bg_left, "History").GetComponent<CUGUIButton>();
		mTabLeaderboard = CGameUtility.FindObjectChild(bg_left, "Leaderboard").GetComponent<CUGUIButton>();

		mWarReportPanel = new CGuildWarReportPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabWarReport"));
		mWarReportPanel.OnInit();

		mHistoryPanel = new CGuildWarHistoryPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabHistory"));
		mLeaderboardPanel = new CGuildWarLeaderboardPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabLeaderboard"));

		mListTab.Clear();
		mListTab.Add(mTabWarReport);
		mListTab.Add(mTabHistory);
		mListTab.Add(mTabLeaderboard);
    }

    public override void OnEnter()
    {
		// Starts track A, which leads into B, and then queues B to loop, so the select music
		// continues after the intro.
		CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_GUILDWAR_A, 1, 0, false, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_GUILDWAR_B);
		CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_GUILDWAR_B, 0, 1, true, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_GUILDWAR_A);

        ParentPanel.SetActive(true);

        CUGUIManager.Instance.PushFlow(this);
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, false, false, false, false, false, false, false, false, false, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");
        SetProjectionCamera(true);

		// Listeners are added on every enter and cleared in OnExit, so each click fires one
		// handler however often the panel is re-entered.
		mTabWarReport.OnButtonClick.AddListener(OnClickTabBattleField);
		mTabHistory.OnButtonClick.AddListener(OnClickTabHistory);
		mTabLeaderboard.OnButtonClick.AddListener(OnClickTabLeaderboard);

		mBack.OnButtonClick.AddListener(OnClickBack);

        // While a match exists and its deadline is still ahead on server time, the battlefield
        // opens. Otherwise the war report is forced open, even if it was already active.
        if (JUserProfile.Instance.GuildWar.MatchData != null && JTimeManager.GetServerTimeNow() < JUserProfile.Instance.GuildWar.MatchData.Deadline)
        {
            SetTab(ETab.BattleField, false);
        }
        else
        {
            SetTab(ETab.WarReport, true);
        }
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override void OnExit()
    {
		mTabWarReport.OnButtonClick.RemoveAllListeners();
		mTabHistory.OnButtonClick.RemoveAllListeners();
		mTabLeaderboard.OnButtonClick.RemoveAllListeners();
		mBack.OnButtonClick.RemoveAllListeners();

        mBattleFieldPanel.SetActive(false);
        mWarReportPanel.SetActive(false);
		mHistoryPanel.SetActive(false);
		mLeaderboardPanel.SetActive(false);
    }

    /// <summary>
    /// Only the first active sub-panel in this order gets the update, which assumes SetTab keeps a
    /// single panel active.
    /// </summary>
    public override void OnUpdateUGUI(float dt)
    {
        if (mBattleFieldPanel.IsActive())
        {
            mBattleFieldPanel.OnUpdateUGUI(dt);
        }
        else if (mWarReportPanel.IsActive())
        {
            mWarReportPanel.OnUpdateUGUI(dt);
        }
		else if (mHistoryPanel.IsActive())
		{
			mHistoryPanel.OnUpdateUGUI();
		}
		else if (mLeaderboardPanel.IsActive())
		{
			mLeaderboardPanel.OnUpdateUGUI();
		}

        // Escape acts as Back only when no popup is on screen and the tutorial is not running.
        if (Input.GetKeyDown(KeyCode.Escape) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial())
        {
            OnClickBack(null);
        }
    }

    public void OnClickBack(PointerEventData arg0)
    {
        // Each GetPopFlow call takes one entry off the UI flow. A guild screen on top is popped
        // once more. If a guild screen is still found, the player goes to the main menu instead of
        // back into the guild screens.
        string targetScene = CUGUIManager.Instance.GetPopFlow();

        if (targetScene == "GuildPanel" || targetScene == "GuildsPanel")
        {
            targetScene = CUGUIManager.Instance.GetPopFlow();
        }

        if (targetScene == "GuildPanel" || targetScene == "GuildsPanel")
        {
            targetScene = "MainMenuPanel";
        }

		if (targetScene.Equals("NodeInfoPanel"))
		{
			// The node is read before the scene switch; the callback applies it once NodeInfoPanel
			// has been shown.
			JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());

			CUGUIManager.Instance.ShowPanelOfScene(targetScene, delegate()
			{ 
				CNodeInfoPanel panel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
				
				panel.SetNodeInfo(node.Info);
				panel.SetStars(node.Star);
				panel.InitTabStatus();
			}, true);
		}
		else
        {
            CUGUIManager.Instance.ShowPanelOfScene(targetScene, true);
        }
    }

    /// <summary>
    /// Bound to the war-report tab button; it opens ETab.WarReport.
    /// </summary>
    private void OnClickTabBattleField(PointerEventData arg0)
    {
        SetTab(ETab.WarReport);
    }

    private void OnClickTabHistory(PointerEventData arg0)
    {
        SetTab(ETab.History);
    }

    private void OnClickTabLeaderboard(PointerEventData arg0)
    {
        SetTab(ETab.Leaderboard);
    }

    /// <summary>
    /// isMandatory forces a re-show of a tab that is already active. Without it, a repeat click
    /// leaves the panel alone, which matters for the leaderboard because it reloads from the server
    /// on each show.
    /// </summary>
    public void SetTab(ETab tab, bool isMandatory = false)
    {
        switch (tab)
        {
            case ETab.BattleField:
                mBattleFieldPanel.SetActive(true);
                mWarReportPanel.SetActive(false);
				mHistoryPanel.SetActive(false);
				mLeaderboardPanel.SetActive(false);

				// The battlefield has no tab button, so -1 hides the whole tab bar.
				_SetActiveTabEffect(-1);
                break;
            case ETab.WarReport:
                if (isMandatory || !mWarReportPanel.IsActive())
                {
                    mBattleFieldPanel.SetActive(false);
                    mWarReportPanel.SetActive(true);
					mHistoryPanel.SetActive(false);
					mLeaderboardPanel.SetActive(false);
                }

				_SetActiveTabEffect(0);
                break;
			case ETab.History:
				if (isMandatory || !mHistoryPanel.IsActive())
				{
					mBattleFieldPanel.SetActive(false);
					mWarReportPanel.SetActive(false);
					mHistoryPanel.SetActive(true);
					mLeaderboardPanel.SetActive(false);
				}

				_SetActiveTabEffect(1);
				break;
			case ETab.Leaderboard:
				if (isMandatory || !mLeaderboardPanel.IsActive())
				{
					mBattleFieldPanel.SetActive(false);
					mWarReportPanel.SetActive(false);
					mHistoryPanel.SetActive(false);
					mLeaderboardPanel.SetActive(true);
				}

				_SetActiveTabEffect(2);
				break;
        }
    }

	/// <summary>
	/// A negative index hides the tab group. Otherwise it shows the group and lights only the
	/// button at that index; buttons without a CUGUIButtonSpriteActive are skipped.
	/// </summary>
	private void _SetActiveTabEffect(int index)
	{
		if (index < 0)
		{
			mGroupTabs.SetActive(false);
			return;
		}

		mGroupTabs.SetActive(true);

		for (int i = 0; i < mListTab.Count; i++)
		{
			CUGUIButtonSpriteActive sprite = mListTab[i].GetComponent<CUGUIButtonSpriteActive>();
			
			if (sprite != null)
			{
				sprite.SetActive(index == i);
			}
		}
	}
}
