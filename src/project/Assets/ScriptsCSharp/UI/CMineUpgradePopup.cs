/*
 * Shows the cost and gain of upgrading the mine one level and sends the upgrade to the server.
 * OnInit finds the widgets once. OnEnter wires the buttons and calls Refresh, which looks up the
 * next level's data, compares its star and gold cost with the profile, and fills the gold, exp and
 * gem rows with current and next values. Confirm checks the cost again, posts a MineUpgrade online
 * action and flushes it. On success the mine panel, if one was given through SetMinePanel,
 * reloads, and the popup hides by setting its state to OnExit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CMineUpgradePopup : CUGUIBase
{
    #region PROPRTIES
    /// <summary>
    /// Set only through SetMinePanel; while it is null, a successful upgrade still closes the popup
    /// but no panel is reloaded.
    /// </summary>
    private CMinePanel MinePanel;

    private CUGUIButtonBasic LayerBackgroundPanelBtn;
    private GameObject PopupUpMine;

    // Upgrade
    private GameObject UpgradePanel;
    private Text Title;

    // requirement
    private Text RequiredStars;
    private Text RequiredGold;

    // gain: current -> next level of each mine
    private Text GoldCurrent;
    private Text GoldNext;
    private Text ExpCurrent;
    private Text ExpNext;
    private Text GemCurrent;
    private Text GemNext;

    private CUGUIButtonBasic ConfirmBtn;
    private CUGUIButtonBasic CancelBtn;

    /// <summary>
    /// The level row for mine level + 1, found by Refresh; it stays null when no row has that
    /// level, which means the mine is at its maximum. OnClickConfirm tests it before
    /// IsAbleToUpgrade reads its fields.
    /// </summary>
    private CMineLevelData mNextLevelData;

    private Color mColorEnough = Color.white;
    private Color mColorNotEnough = Color.red;
    private Color mColorGain = Color.green;
    #endregion

    #region INHERITED_FUNCTIONALITY

    public CMineUpgradePopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty) { }

    public override void OnInit()
    {
        base.OnInit();

        // The popup object is looked up under PopupPanel first and created through OnCreate only
        // when missing, so a second OnInit reuses the existing object.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupUpMine");
        if (ParentPanel == null)
        {
            OnCreate("PopupUpMine");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupUpMine");
        }
        PopupUpMine = ParentPanel;

        // The dimmed layer behind the popup is a button, so a click outside the panel closes it
        // just as Cancel does.
        LayerBackgroundPanelBtn = CGameUtility.FindObject(PopupUpMine, "layerImage").GetComponent<CUGUIButtonBasic>();

        UpgradePanel = CGameUtility.FindObject(PopupUpMine, "UpgradePanel");
        Title = CGameUtility.FindObject(UpgradePanel, "Title").GetComponent<Text>();

        GameObject requirement = CGameUtility.FindObject(UpgradePanel, "Requirement");
        RequiredStars = CGameUtility.FindObject(requirement, "Stars").GetComponent<Text>();
        RequiredGold = CGameUtility.FindObject(requirement, "Gold").GetComponent<Text>();

        GameObject gold = CGameUtility.FindObject(UpgradePanel, "UpgradeGold");
        GoldCurrent = CGameUtility.FindObject(gold, "Current").GetComponent<Text>();
        GoldNext = CGameUtility.FindObject(gold, "Next").GetComponent<Text>();

        GameObject exp = CGameUtility.FindObject(UpgradePanel, "UpgradeExp");
        ExpCurrent = CGameUtility.FindObject(exp, "Current").GetComponent<Text>();
        ExpNext = CGameUtility.FindObject(exp, "Next").GetComponent<Text>();

        GameObject gem = CGameUtility.FindObject(UpgradePanel, "UpgradeGem");
        GemCurrent = CGameUtility.FindObject(gem, "Current").GetComponent<Text>();
        GemNext = CGameUtility.FindObject(gem, "Next").GetComponent<Text>();

        ConfirmBtn = CGameUtility.FindObject(UpgradePanel, "ConfirmBtn").GetComponent<CUGUIButtonBasic>();
        CancelBtn = CGameUtility.FindObject(UpgradePanel, "CancelBtn").GetComponent<CUGUIButtonBasic>();
    }

    public override void OnEnter()
    {
        PopupUpMine.SetActive(true);
        // Handlers are added on every entry and removed in OnExit; without that removal, each
        // reopening would add another handler and one click would run several times.
        LayerBackgroundPanelBtn.OnButtonClick.AddListener(OnClickCancelPanel);
        CancelBtn.OnButtonClick.AddListener(OnClickCancelPanel);
        ConfirmBtn.OnButtonClick.AddListener(OnClickConfirm);

        // Refresh runs on each entry, so the texts and the Confirm state follow the profile as it
        // is when the popup opens.
        Refresh();
    }

    public override void OnExit()
    {
        LayerBackgroundPanelBtn.OnButtonClick.RemoveAllListeners();
        CancelBtn.OnButtonClick.RemoveAllListeners();
        ConfirmBtn.OnButtonClick.RemoveAllListeners();
    }

    private void OnClickConfirm(PointerEventData arg0)
    {
        // Refresh already disables Confirm, but the cost is checked again against the profile at
        // click time, and a null row (maximum level) never reaches IsAbleToUpgrade.
        if (mNextLevelData == null || !IsAbleToUpgrade())
        {
            return;
        }

        RequestUpgradeMine();
    }

    private void OnClickCancelPanel(PointerEventData arg0)
    {
        HideMineUpgradePanel();
    }

    #endregion

    public void SetMinePanel(CMinePanel minePanel)
    {
        MinePanel = minePanel;
    }

    #region UpgradeFunction

    void Refresh()
    {
        List<CMineLevelData> mineLevelDataList = CDataManager.Instance.MineConfig.MineLevelDataList;
        int mineLevel = JUserProfile.Instance.Mine.MineLevel;
        // Rows are matched by their Level field, not by list index: with MineLevel 3, the loop
        // looks for the row whose Level is 4.
        int nextMineLevel = mineLevel + 1;

        mNextLevelData = null;
        for (int i = 0; i < mineLevelDataList.Count; i++)
        {
            if (mineLevelDataList[i].Level == nextMineLevel)
            {
                mNextLevelData = mineLevelDataList[i];
                break;
            }
        }

        CMineConfig mineConfig = CDataManager.Instance.MineConfig;
        if (mNextLevelData == null)
        {
            // Mine reached its maximum level: only the current gain is left to show
            Title.text = CLanguageManager.LoadKey("_mine_txtMineLevel") + " " + mineLevel;
            RequiredStars.text = "-";
            RequiredGold.text = "-";
            // At maximum level the current and next levels passed are the same, so each row shows
            // one value twice, with Next in the normal colour.
            FillMineGain(GoldCurrent, GoldNext, mineConfig.GoldDataList, JUserProfile.Instance.Mine.GoldLevel, JUserProfile.Instance.Mine.GoldLevel, true);
            FillMineGain(ExpCurrent, ExpNext, mineConfig.ExpDataList, JUserProfile.Instance.Mine.ExpLevel, JUserProfile.Instance.Mine.ExpLevel, false);
            FillMineGain(GemCurrent, GemNext, mineConfig.GemDataList, JUserProfile.Instance.Mine.GemLevel, JUserProfile.Instance.Mine.GemLevel, false);
            ConfirmBtn.SetEnable(false);
            ConfirmBtn.SetGray(true);
            return;
        }

        Title.text = CLanguageManager.LoadKey("_mine_txtMineLevel") + " " + mineLevel + " > " + nextMineLevel;

        // Cost of the next level
        int profileStars = GetProfileStars();
        int profileGold = JUserProfile.Instance.Gold;
        // For example, 12 stars against a requirement of 15 shows "12/15" in red; 15 or more turns
        // it white.
        RequiredStars.text = profileStars + "/" + mNextLevelData.RequiredStars;
        RequiredStars.color = profileStars >= mNextLevelData.RequiredStars ? mColorEnough : mColorNotEnough;
        RequiredGold.text = profileGold + "/" + mNextLevelData.RequiredGold;
        RequiredGold.color = profileGold >= mNextLevelData.RequiredGold ? mColorEnough : mColorNotEnough;

        // Gain of the next level
        FillMineGain(GoldCurrent, GoldNext, mineConfig.GoldDataList, JUserProfile.Instance.Mine.GoldLevel, mNextLevelData.GoldLevel, true);
        FillMineGain(ExpCurrent, ExpNext, mineConfig.ExpDataList, JUserProfile.Instance.Mine.ExpLevel, mNextLevelData.EXPLevel, false);
        FillMineGain(GemCurrent, GemNext, mineConfig.GemDataList, JUserProfile.Instance.Mine.GemLevel, mNextLevelData.GemLevel, false);

        bool isAbleToUpgrade = IsAbleToUpgrade();
        ConfirmBtn.SetEnable(isAbleToUpgrade);
        ConfirmBtn.SetGray(!isAbleToUpgrade);
    }

    void FillMineGain(Text current, Text next, List<CMineData> mineDataList, int currentLevel, int nextLevel, bool isShowAmount)
    {
        current.text = GetMineGainText(mineDataList, currentLevel, isShowAmount);
        next.text = GetMineGainText(mineDataList, nextLevel, isShowAmount);
        // Next turns green only when the upgrade raises that mine's level; an unchanged level
        // keeps the normal colour.
        next.color = nextLevel > currentLevel ? mColorGain : mColorEnough;
    }

    // Capacity of the mine at that level (and for gold the amount earned each turn); "-" while it is locked
    string GetMineGainText(List<CMineData> mineDataList, int level, bool isShowAmount)
    {
        // Levels are 1-based: level 1 reads index 0, and level 0 or a level above the list's count
        // gives "-". For example, GemLevel 0 with three rows shows "-".
        if (level - 1 < 0 || level - 1 >= mineDataList.Count)
        {
            return "-";
        }

        CMineData mineData = mineDataList[level - 1];
        if (isShowAmount)
        {
            // Only the gold row passes true, showing for example "+5 / 100"; the exp and gem rows
            // show the capacity alone.
            return "+" + mineData.Amount + " / " + mineData.Capacity;
        }
        return mineData.Capacity.ToString();
    }

    int GetProfileStars()
    {
        // The stars of all available campaign nodes are added up; a node with zero or negative
        // stars adds nothing.
        int profileStars = 0;
        List<JCampaignNode> nodeList = JUserProfile.Instance.Campaign.ListAvailableNode;
        for (int i = 0; i < nodeList.Count; i++)
        {
            if (nodeList[i].Star <= 0)
            {
                continue;
            }

            profileStars += nodeList[i].Star;
        }
        return profileStars;
    }

    bool IsAbleToUpgrade()
    {
        // The stars are summed again on each call, and the row must not be null.
        return GetProfileStars() >= mNextLevelData.RequiredStars && JUserProfile.Instance.Gold >= mNextLevelData.RequiredGold;
    }

    void RequestUpgradeMine()
    {
        // The loading popup stays up until OnProcessUpgradeMineComplete, which hides it first on
        // success and on failure alike.
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", string.Empty);

        JOnlineAction onlineAction = new JOnlineAction();
        onlineAction.Action = EOnlineAction.MineUpgrade;
        // The action carries the target level, not the current one.
        onlineAction.Data["MineLevel"] = mNextLevelData.Level;
        JAccount.Instance.AddOnlineAction(onlineAction);
        JAccount.Instance.FlushAction(OnProcessUpgradeMineComplete);
    }

    void OnProcessUpgradeMineComplete(bool isSuccessful)
    {
        CUGUIManager.Instance.HideLoading();

        if (!isSuccessful)
        {
            // A failure with no response or no error message returns silently, leaving the popup
            // open and Confirm as it was.
            if (JAccount.Instance.LastFlushActionResponse != null && JAccount.Instance.LastFlushActionResponse.ErrorMessage != null)
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
                popup.SetContent("Error", JAccount.Instance.LastFlushActionResponse.ErrorMessage, CLanguageManager.LoadKey("_main_btnClose"));
            }
            return;
        }

        // The profile of the answer holds the new mine levels: show them on the mine panel
        if (MinePanel != null)
        {
            // The server's answer is expected to have updated the profile's mine levels already,
            // so the panel reads the new values.
            MinePanel.ProcessMineInfo();
        }

        HideMineUpgradePanel();
    }

    void HideMineUpgradePanel()
    {
        PopupUpMine.SetActive(false);
        // Hiding the object is not enough to end the popup; its state is also set to OnExit.
        State = CUGUIManager.UGUIState.OnExit;
    }
    #endregion
}
