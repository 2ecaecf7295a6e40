/*
 * Runs the guild screen. On entry it shows its parent object, sets the HUD bars and wires the tab
 * and back buttons. It also hides the tabs the player's role may not use, then opens the Lobby
 * tab. Five sub-panels share that parent, and _SetTab switches to one of them while highlighting
 * the matching button in mListTab. Each frame the active Lobby, History or Approval sub-panel is
 * updated, and Escape acts as Back. OnInit must run before OnEnter, which uses the buttons and
 * sub-panels it finds; OnExit removes the listeners OnEnter added and hides every sub-panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CGuildPanel : CUGUIBase
{
    /// <summary>
    /// Values run in the same order as mListTab, so Lobby to Setting map to highlight indices 0 to
    /// 5 in _SetTab.
    /// </summary>
    public enum ETab
    {
        Lobby,
        History,
        Mission,
        Shop,
        Approval,
        Setting
    }

    private CGuildLobbyPanel mLobbyPanel;
    public CGuildLobbyPanel LobbyPanel { get { return mLobbyPanel; } }

    private CGuildHistoryPanel mHistoryPanel;
    public CGuildHistoryPanel HistoryPanel { get { return mHistoryPanel; } }

    private CGuildMissionPanel mMissionPanel;
    public CGuildMissionPanel MissionPanel { get { return mMissionPanel; } }

    private CGuildApprovalPanel mApprovalPanel;

    private CGuildSettingPanel mSettingPanel;
    public CGuildSettingPanel SettingPanel { get { return mSettingPanel; } }

    private CUGUIButton mBack;

    private CUGUIButton mTabLobby;
    private CUGUIButton mTabHistory;
    private CUGUIButton mTabMission;
    private CUGUIButton mTabShop;
    private CUGUIButton mTabApproval;
    private CUGUIButton mTabSetting;

    /// <summary>
    /// False only until the first OnEnter ends, then true. It is passed on to the Lobby sub-panel's
    /// SetIgnoreRefresh, so the first entry opens the lobby with false and every later entry opens
    /// it with true.
    /// </summary>
    private bool mIsIgnoreRefresh;

    /// <summary>
    /// Holds the tab buttons in highlight order; _SetActiveTabEffect compares its loop index
    /// against positions in this list.
    /// </summary>
    private List<CUGUIButton> mListTab = new List<CUGUIButton>();

    public CGuildPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        // The camera and parent object both come from the scene object named Canvas; the parent is
        // the Canvas child whose name matches PrefabName.
        Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        ParentPanel = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), PrefabName);

        mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

        GameObject tabs = CGameUtility.FindObjectChild(ParentPanel, "Tabs");
        tabs = CGameUtility.FindObjectChild(tabs, "BG_Left");

        mTabLobby = CGameUtility.FindObjectChild(tabs, "Lobby").GetComponent<CUGUIButton>();
        mTabHistory = CGameUtility.FindObjectChild(tabs, "History").GetComponent<CUGUIButton>();
        mTabMission = CGameUtility.FindObjectChild(tabs, "Mission").GetComponent<CUGUIButton>();
        mTabShop = CGameUtility.FindObjectChild(tabs, "Shop").GetComponent<CUGUIButton>();
        mTabSetting = CGameUtility.FindObjectChild(tabs, "Setting").GetComponent<CUGUIButton>();
        mTabApproval = CGameUtility.FindObjectChild(tabs, "Approval").GetComponent<CUGUIButton>();

        // Only the Lobby sub-panel is initialised here; the other four are only constructed.
        mLobbyPanel = new CGuildLobbyPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabLobby"));
        mLobbyPanel.OnInit();

        mHistoryPanel = new CGuildHistoryPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabHistory"));
        mMissionPanel = new CGuildMissionPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabMission"));
        mApprovalPanel = new CGuildApprovalPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabApproval"));
        mSettingPanel = new CGuildSettingPanel(this, CGameUtility.FindObjectChild(ParentPanel, "TabSetting"));

        // Cleared first so that a repeated OnInit does not append the buttons twice. The add order
        // fixes the indices _SetTab passes to _SetActiveTabEffect.
        mListTab.Clear();
        mListTab.Add(mTabLobby);
        mListTab.Add(mTabHistory);
        mListTab.Add(mTabMission);
        mListTab.Add(mTabShop);
        mListTab.Add(mTabApproval);
        mListTab.Add(mTabSetting);

        mIsIgnoreRefresh = false;
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        CUGUIManager.Instance.PushFlow(this);

        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, false, false, false, false, true, true, false, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

        SetProjectionCamera(true);

        // Listeners are added on every entry and cleared with RemoveAllListeners in OnExit, so
        // entering again does not stack duplicate handlers.
        mTabLobby.OnButtonClick.AddListener(OnClickTabLobby);
        mTabHistory.OnButtonClick.AddListener(OnClickTabHistory);
        mTabMission.OnButtonClick.AddListener(OnClickTabMission);
        mTabApproval.OnButtonClick.AddListener(OnClickTabApproval);
        mTabSetting.OnButtonClick.AddListener(OnClickTabSetting);

        mBack.OnButtonClick.AddListener(OnClickBack);

        // The role check runs before a tab is chosen, so the Approval and Setting buttons match
        // the current role each time the screen opens.
        _LoadFeature();
        // Mandatory, so the Lobby sub-panel is reactivated even if it was left active.
        _SetTab(ETab.Lobby, true, mIsIgnoreRefresh);

        mIsIgnoreRefresh = true;
    }

    public override bool OnVisible()
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
            // Saved only while progress is below 80000, so a checkpoint already past that value is
            // never lowered.
            if (JUserProfile.Instance.Tutorial < 80000)
            {
                CTutorialManager.Instance.SaveTutorialCheckPoint(80000, false);
            }
        }
        return true;
    }

    public override void OnExit()
    {
        mTabLobby.OnButtonClick.RemoveAllListeners();
        mTabHistory.OnButtonClick.RemoveAllListeners();
        mTabMission.OnButtonClick.RemoveAllListeners();
        mTabApproval.OnButtonClick.RemoveAllListeners();
        mTabSetting.OnButtonClick.RemoveAllListeners();

        mBack.OnButtonClick.RemoveAllListeners();

        // Hiding every sub-panel lets each run its own hide logic; the Setting sub-panel, for
        // example, only restores the top bar and drops its listeners if its root was active.
        mLobbyPanel.SetActive(false);
        mHistoryPanel.SetActive(false);
        mMissionPanel.SetActive(false);
        mApprovalPanel.SetActive(false);
        mSettingPanel.SetActive(false);
    }

    public override void OnUpdateUGUI(float dt)
    {
        // Only these three sub-panels get per-frame updates; Mission and Setting are not updated
        // here.
        if (mLobbyPanel.IsActive())
        {
            mLobbyPanel.OnUpdateUGUI();
        }
        
        if (mHistoryPanel.IsActive())
        {
            mHistoryPanel.OnUpdateUGUI();
        }
        
        if (mApprovalPanel.IsActive())
        {
            mApprovalPanel.OnUpdateUGUI();
        }

        // Escape acts like the Back button, but only when no popup is showing and no tutorial is
        // running.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!CUGUIManager.Instance.IsPopupOnScene())
            {
                if (!JUserProfile.Instance.IsTutorial())
                {
                    OnClickBack(null);
                }
            }
        }
    }

    public void OnClickBack(PointerEventData arg0)
    {
        // Takes at most two flow entries, skipping one that names this screen or the guild list.
        // If both entries are guild screens, it falls back to the main menu. For example,
        // GuildPanel then GuildsPanel gives MainMenuPanel, while GuildPanel then NodeInfoPanel
        // gives NodeInfoPanel.
        string flowPanel = CUGUIManager.Instance.GetPopFlow();
        if (flowPanel == "GuildPanel" || flowPanel == "GuildsPanel")
        {
            flowPanel = CUGUIManager.Instance.GetPopFlow();
        }

        if (flowPanel == "GuildPanel" || flowPanel == "GuildsPanel")
        {
            flowPanel = "MainMenuPanel";
        }
        
        if (flowPanel.Equals("NodeInfoPanel"))
        {
            // The node is looked up before the switch. Its info and stars are applied in the
            // callback passed to ShowPanelOfScene.
            JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());
            CUGUIManager.Instance.ShowPanelOfScene(flowPanel, delegate
                {
                    CNodeInfoPanel panel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                    panel.SetNodeInfo(node.Info);
                    panel.SetStars(node.Star);
                    panel.InitTabStatus();
                }, true);
        }
        else
        {
            CUGUIManager.Instance.ShowPanelOfScene(flowPanel, true);
        }
    }

    /// <summary>
    /// Tab clicks are not mandatory, so clicking the tab that is already open leaves its sub-panel
    /// alone and only re-applies the highlight.
    /// </summary>
    private void OnClickTabLobby(PointerEventData arg0)
    {
        _SetTab(ETab.Lobby, false, true);
    }

    private void OnClickTabHistory(PointerEventData arg0)
    {
        _SetTab(ETab.History, false, true);
    }

    private void OnClickTabMission(PointerEventData arg0)
    {
        _SetTab(ETab.Mission, false, true);
    }

    private void OnClickTabApproval(PointerEventData arg0)
    {
        _SetTab(ETab.Approval, false, true);
    }

    private void OnClickTabSetting(PointerEventData arg0)
    {
        _SetTab(ETab.Setting, false, true);
    }

    public void OutGuild()
    {
        // Uses the same checkpoint guard as OnVisible, but passes true as the second argument.
        if (JUserProfile.Instance.IsTutorial())
        {
            if (JUserProfile.Instance.Tutorial < 80000)
            {
                CTutorialManager.Instance.SaveTutorialCheckPoint(80000, true);
            }
        }

        // The room name is built from the guild id, so leaving the chat room must come before
        // ResetID clears that id.
        string chatRoom = "guild_" + JUserProfile.Instance.Guild._ID;
        JServerManager.Instance.ChatManager.LeaveRoom(chatRoom);

        JUserProfile.Instance.Guild.ResetID();
        CUGUIManager.Instance.ShowPanelOfScene("GuildsPanel", true);
    }

    private void _LoadFeature()
    {
        // Approval is shown to senior and admin roles, and Setting to admin only; any other role
        // string hides both.
        mTabApproval.gameObject.SetActive(JUserProfile.Instance.Guild.MyInfo.Role == "senior" || JUserProfile.Instance.Guild.MyInfo.Role == "admin");
        mTabSetting.gameObject.SetActive(JUserProfile.Instance.Guild.MyInfo.Role == "admin");
    }

    /// <summary>
    /// isMandatory forces the chosen sub-panel to be reactivated even when it is already active;
    /// otherwise the activation block is skipped. isIgnoreRefresh only reaches the Lobby sub-panel.
    /// </summary>
    private void _SetTab(ETab tab, bool isMandatory = false, bool isIgnoreRefresh = true)
    {
        switch (tab)
        {
            case ETab.Lobby:
                if (isMandatory || !mLobbyPanel.IsActive())
                {
                    mLobbyPanel.SetIgnoreRefresh(isIgnoreRefresh);
                    mLobbyPanel.SetActive(true);
                    mHistoryPanel.SetActive(false);
                    mMissionPanel.SetActive(false);
                    mApprovalPanel.SetActive(false);
                    mSettingPanel.SetActive(false);
                }

                _SetActiveTabEffect(0);
                break;

            case ETab.History:
                if (isMandatory || !mHistoryPanel.IsActive())
                {
                    mLobbyPanel.SetActive(false);
                    mHistoryPanel.SetActive(true);
                    mMissionPanel.SetActive(false);
                    mApprovalPanel.SetActive(false);
                    mSettingPanel.SetActive(false);
                }

                _SetActiveTabEffect(1);
                break;

            case ETab.Mission:
                if (isMandatory || !mMissionPanel.IsActive())
                {
                    mLobbyPanel.SetActive(false);
                    mHistoryPanel.SetActive(false);
                    mMissionPanel.SetActive(true);
                    mApprovalPanel.SetActive(false);
                    mSettingPanel.SetActive(false);
                }

                _SetActiveTabEffect(2);
                break;

            // Shop has no sub-panel here. Choosing it only moves the highlight and leaves
            // whichever sub-panel was open.
            case ETab.Shop:
                _SetActiveTabEffect(3);
                break;

            case ETab.Approval:
                if (isMandatory || !mApprovalPanel.IsActive())
                {
                    mLobbyPanel.SetActive(false);
                    mHistoryPanel.SetActive(false);
                    mMissionPanel.SetActive(false);
                    mSettingPanel.SetActive(false);
                    mApprovalPanel.SetActive(true);
                }

                _SetActiveTabEffect(4);
                break;

            case ETab.Setting:
                if (isMandatory || !mSettingPanel.IsActive())
                {
                    mLobbyPanel.SetActive(false);
                    mHistoryPanel.SetActive(false);
                    mMissionPanel.SetActive(false);
                    mSettingPanel.SetActive(true);
                    mApprovalPanel.SetActive(false);
                }
                
                _SetActiveTabEffect(5);
                break;
        }
    }

    /// <summary>
    /// Lights the button at index and clears all the others; buttons without a
    /// CUGUIButtonSpriteActive component are skipped. An index outside 0 to 5 clears every
    /// highlight.
    /// </summary>
    private void _SetActiveTabEffect(int index)
    {
        int activeIndex = index;
        for (int i = 0; i < mListTab.Count; ++i)
        {
            CUGUIButtonSpriteActive spriteActive = mListTab[i].GetComponent<CUGUIButtonSpriteActive>();
            if (spriteActive != null)
            {
                spriteActive.SetActive(activeIndex == i);
            }
        }
    }
}
