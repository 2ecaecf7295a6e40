/*
 * Drives the detail panel for one campaign node. OnInit looks up the UI children once and pools
 * the hero, enemy and item slots. OnEnter wires the buttons, and OnInvisible unwires them.
 * SetNodeInfo, SetStars, CheckRaidStatus and InitTabStatus fill the shared widgets from mNodeInfo,
 * and the normal and elite tab handlers swap that node and refill them. Go checks energy and
 * constraints, then requests a match whose reply loads match data and switches scene. Raid and
 * Reset queue an online action and flush it with a callback. Refresh, run from OnEnter, reads
 * mNodeInfo, and the tabs read mNormalCampaignNodeInfo, so both must be set before use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


using MOBA;

using JCore;

/// <summary>
/// A UI panel built on CUGUIBase. It holds only references and per-node state; profile data, the
/// user cache and config are read from singletons on each call.
/// </summary>
public class CNodeInfoPanel : CUGUIBase {

    public CNodeInfoPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName) { }

    /// <summary>
    /// The Go button starts a match; its Disable child is shown by _LoadTeamParty when the first
    /// party slot is empty.
    /// </summary>
    private CUGUIButton mGo;
    private GameObject mGoDisable;
    private CUGUIButtonBasic mReset;
    private CUGUIButton mBack;
    /// <summary>
    /// The single raid button; its Enable and Disable children are swapped by CheckRaidStatus,
    /// which also picks the click handler.
    /// </summary>
    private CUGUIButton mRaid;
    private Text mRaidText;
    private GameObject mRaidEnable;
    private GameObject mRaidDisable;
    /// <summary>
    /// The multi-raid button; it raids 3 times on elite nodes and 10 times otherwise, and
    /// SetNodeInfo sets its label to match.
    /// </summary>
    private CUGUIButton mRaid10;
    private Text mRaid10Text;
    private GameObject mRaid10Enable;
    private GameObject mRaid10Disable;

    //Name and description of the node which this panel isgoing to load
    private Text mTitle;
    private Text mDescription;
    private Text mRaidTicket;
    private Text mRequiredEnergy;
    private GameObject mRaidTicketPanel;
    private Text mRaidTicketCondition;
    private Text mRaidTicketDes;
    /// <summary>
    /// The node currently displayed; SetNodeInfo replaces it whenever a tab is clicked, and every
    /// check and server call uses its _ID.
    /// </summary>
    private JNodeInfo mNodeInfo;
    /// <summary>
    /// The normal node whose EliteNodeIDList maps elite tab i to an elite node ID; it stays fixed
    /// while tabs switch mNodeInfo.
    /// </summary>
    private JNodeInfo mNormalCampaignNodeInfo;
    /// <summary>
    /// Set by the raid handlers before the server call and read again by
    /// SendEnergyOutUseAnalyticReport after the reply, so the analytics use the count of the raid
    /// in flight.
    /// </summary>
    private int mRaidNumber;

    //Star. Some level has no stars
    private List<Image> mStars = new List<Image>();
    /// <summary>
    /// Holds the Image child of each pooled item slot, not the slot root; _FillItems shows or hides
    /// the slot through transform.parent.
    /// </summary>
    private List<Image> mItems = new List<Image>();
    private Text mInfoViewTitle;
    private GameObject mInfoView;
    private GameObject mEnemyInfo;
    private GameObject mItemInfo;
    /// <summary>
    /// Seven pooled enemy slots; _LoadEnemies shows at most this many.
    /// </summary>
    private List<CUGUIButtonCharacter> mEnemies = new List<CUGUIButtonCharacter>();
    private CUGUIButtonBasic mInfoViewRightBtn;
    private CUGUIButtonBasic mInfoViewLeftBtn;

    //Party
    private GameObject mCharParty;
    private Text mCharPartyTitle;
    private GameObject mCharPartyView;
    /// <summary>
    /// Five pooled party slots, filled by _LoadTeamParty in cache order.
    /// </summary>
    private List<CUGUIButtonCharacter> mTeamParty = new List<CUGUIButtonCharacter>();
    private CUGUIButtonBasic mCharPartyChange;
    private CUGUIButtonBasic mCharPartyRightBtn;
    private CUGUIButtonBasic mCharPartyLeftBtn;
    private Text mEmptyParty;
    /// <summary>
    /// Energy captured when a raid starts; the end value is read later, in the analytics report.
    /// </summary>
    private int m_startEnergyQuantity;
    private int m_endEnergyQuantity;
    /// <summary>
    /// Zero-based party index; SetPartyData keeps it equal to the cached index, and the
    /// _GetSelected* methods read the party at this index.
    /// </summary>
    private int m_LastTeamPartyIndex;
    /// <summary>
    /// Player level padded to three digits for the raid analytics report.
    /// </summary>
    private string m_CDAccountLevel;

    private Animator m_nodeInfoAnimator;

    private GameObject mCampaignMap;
    private GameObject mFXCloud;
    /// <summary>
    /// Highest valid party index (config count minus one), used as the wrap bound in SetPartyData.
    /// </summary>
    private int mNumOfPartiesForAPByIndex;
    /// <summary>
    /// Sum of the shown party members' power, rebuilt by _LoadTeamParty and divided into the node's
    /// base power in _ShowNodeDifficulty.
    /// </summary>
    private int mCurPartyPower;
    /// <summary>
    /// Largest power value parsed from the node's enemy data by GetRatioB.
    /// </summary>
    private int mMaxEnemyPower;
    /// <summary>
    /// Largest single character power in the current party, computed by GetRatioB.
    /// </summary>
    private int mMaxPlayerHeroPower;
    private GameObject mMode;
    private Text mModeDes;
    private Text mModeDesDebug;
    private GameObject mPartyGrid;
    /// <summary>
    /// Parallel to mPartyGridOffList; entry i is the On marker for party index i.
    /// </summary>
    private List<GameObject> mPartyGridOnList;
    private List<GameObject> mPartyGridOffList;

    // Tab
    private GameObject mElite;
    // Normal campaign
    private GameObject mCampaignNormal;
    private CUGUIButtonBasic mCampaignNormalBtn;
    private GameObject mCampaignNormalDisable;
    private GameObject mCampaignNormalEnableActive;
    // Elite campaign
    private int mNumOfEliteTab = 3;
    private List<CUGUIButtonBasic> mEliteBtnList;
    private List<GameObject> mEliteDisableList;
    private List<GameObject> mEliteEnableList;
    private List<GameObject> mEliteEnableActiveList;
    private Text mEliteTurn;

    /// <summary>
    /// Runs the one-time lookups; every later method dereferences these fields, so OnInit must run
    /// before OnEnter or any setter.
    /// </summary>
    public override void OnInit() {
        base.OnInit();

        // The panel root is the child of Canvas named like the prefab.
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);

        m_nodeInfoAnimator = ParentPanel.GetComponent<Animator>();

        mGo = CGameUtility.FindObject(ParentPanel, "Go").GetComponent<CUGUIButton>();
        mGoDisable = CGameUtility.FindObject(mGo.gameObject, "Disable");
        mReset = CGameUtility.FindObject(ParentPanel, "Reset").GetComponent<CUGUIButtonBasic>();
        // The back button is found under HUDPanel rather than this prefab; OnInvisible removes all
        // its listeners.
        mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

        GameObject go = CGameUtility.FindObject(ParentPanel, "TextTitle");
        mTitle = go.GetComponent<Text>();
        mDescription = CGameUtility.FindObject(ParentPanel, "Info").GetComponent<Text>();

        mRaidTicketPanel = CGameUtility.FindObject(ParentPanel, "RaidTicketPanel");
        mRaidTicketCondition = CGameUtility.FindObject(mRaidTicketPanel, "txtTut_RaidTicket").GetComponent<Text>();
        mRaidTicketDes = CGameUtility.FindObject(mRaidTicketPanel, "RaidTicketDes").GetComponent<Text>();
        mRaidTicket = CGameUtility.FindObject(mRaidTicketPanel, "TicketAmount").GetComponent<Text>();
        mRaid = CGameUtility.FindObject(mRaidTicketPanel, "Raid").GetComponent<CUGUIButton>();
        mRaidText = CGameUtility.FindObject(mRaid.gameObject, "Text").GetComponent<Text>();
        mRaidEnable = CGameUtility.FindObject(mRaid.gameObject, "Enable");
        mRaidDisable = CGameUtility.FindObject(mRaid.gameObject, "Disable");
        mRaid10 = CGameUtility.FindObject(mRaidTicketPanel, "Raid10").GetComponent<CUGUIButton>();
        mRaid10Text = CGameUtility.FindObject(mRaid10.gameObject, "Text").GetComponent<Text>();
        mRaid10Enable = CGameUtility.FindObject(mRaid10.gameObject, "Enable");
        mRaid10Disable = CGameUtility.FindObject(mRaid10.gameObject, "Disable");

        go = CGameUtility.FindObject(ParentPanel, "NodeCondition");
        mEliteTurn = CGameUtility.FindObject(go, "Turn").GetComponent<Text>();
        mRequiredEnergy = CGameUtility.FindObject(go, "RequiredEnergy").GetComponent<Text>();

        // Init Effect Object
        mCampaignMap = CGameUtility.FindObject(GameObject.Find("Canvas"), "CampaignMap");
        mFXCloud = CGameUtility.FindObject(mCampaignMap, "FXCloud");

        mMode = CGameUtility.FindObject(ParentPanel, "Mode");
        mModeDes = CGameUtility.FindObject(mMode, "Text").GetComponent<Text>();
        mModeDesDebug = CGameUtility.FindObject(mMode, "Des").GetComponent<Text>();
        // The debug line under Mode is cleared once here; nothing else in this panel writes it.
        mModeDesDebug.text = string.Empty;

        mStars.Clear();
        // Three stars, Star_0 to Star_2, which SetStars walks in order.
        for (int i = 0; i < 3; ++i) {
            mStars.Add(CGameUtility.FindObject(ParentPanel, "Star_" + i).GetComponent<Image>());
        }

        mInfoView = CGameUtility.FindObject(ParentPanel, "InfoView");
        mInfoViewTitle = CGameUtility.FindObject(mInfoView, "txtInfo").GetComponent<Text>();
        mInfoViewLeftBtn = CGameUtility.FindObject(mInfoView, "Left").GetComponent<CUGUIButtonBasic>();
        mInfoViewRightBtn = CGameUtility.FindObject(mInfoView, "Right").GetComponent<CUGUIButtonBasic>();

        mCharParty = CGameUtility.FindObject(ParentPanel, "CharacterParty");
        mCharPartyTitle = CGameUtility.FindObject(mCharParty, "txtParty").GetComponent<Text>();
        mCharPartyChange = CGameUtility.FindObject(mCharParty, "Btn_SetupParty").GetComponent<CUGUIButtonBasic>();
        mCharPartyLeftBtn = CGameUtility.FindObject(mCharParty, "Left").GetComponent<CUGUIButtonBasic>();
        mCharPartyRightBtn = CGameUtility.FindObject(mCharParty, "Right").GetComponent<CUGUIButtonBasic>();
        mEmptyParty = CGameUtility.FindObject(mCharParty, "EmptyParty").GetComponent<Text>();

        mTeamParty.Clear();
        mCharPartyView = CGameUtility.FindObject(mCharParty, "Character");
        // Each pooled slot has its animation disabled and is hidden until data arrives; SetParent
        // with false keeps its local layout values under the new container.
        for (int i = 0; i < 5; ++i) {
            GameObject obj = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
            mTeamParty.Add(obj.GetComponent<CUGUIButtonCharacter>());
            obj.GetComponent<CUGUIAnimation>().enabled = false;
            obj.SetActive(false);
            obj.transform.SetParent(mCharPartyView.transform, false);
        }

        mEnemies.Clear();
        mEnemyInfo = CGameUtility.FindObject(mInfoView, "EnemyInfo");
        for (int i = 0; i < 7; ++i) {
            GameObject obj = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
            mEnemies.Add(obj.GetComponent<CUGUIButtonCharacter>());
            obj.GetComponent<CUGUIAnimation>().enabled = false;
            obj.SetActive(false);
            obj.transform.SetParent(mEnemyInfo.transform, false);
        }

        mItems.Clear();
        mItemInfo = CGameUtility.FindObject(mInfoView, "ItemInfo");
        // The stored reference is the slot's Image child, so visibility is toggled on its parent
        // later.
        for (int i = 0; i < 7; ++i) {
            GameObject obj = CPoolerManager.Instance.UseUGUI("SampleItemV2");
            mItems.Add(obj.transform.FindChild("Image").GetComponent<Image>());
            obj.GetComponent<CUGUIAnimation>().enabled = false;
            obj.SetActive(false);
            obj.transform.SetParent(mItemInfo.transform, false);
        }

        mElite = CGameUtility.FindObject(ParentPanel, "Elite");
        // Normal campaign
        mCampaignNormal = CGameUtility.FindObject(mElite, "Normal");
        mCampaignNormalBtn = mCampaignNormal.GetComponent<CUGUIButtonBasic>();
        mCampaignNormalDisable = CGameUtility.FindObject(mCampaignNormal, "Disable");
        // The Enable object is not stored; Localize recovers it as the parent of Active.
        var _mCampaignNormalEnable = CGameUtility.FindObject(mCampaignNormal, "Enable");
        mCampaignNormalEnableActive = CGameUtility.FindObject(_mCampaignNormalEnable, "Active");
        // Elite campaign
        mEliteBtnList = new List<CUGUIButtonBasic>();
        mEliteDisableList = new List<GameObject>();
        mEliteEnableList = new List<GameObject>();
        mEliteEnableActiveList = new List<GameObject>();
        // Loop runs 1 to 3 to match the one-based child names, while the lists stay zero-based.
        for (var i = 1; i <= mNumOfEliteTab; i++) {
            GameObject _mEliteGo = CGameUtility.FindObject(mElite, "Elite_" + i);
            GameObject _mEliteDisable = CGameUtility.FindObject(_mEliteGo, "Disable");
            GameObject _mEliteEnable = CGameUtility.FindObject(_mEliteGo, "Enable");
            GameObject _mEliteEnableActive = CGameUtility.FindObject(_mEliteEnable, "Active");
            CUGUIButtonBasic _mEliteBtn = _mEliteGo.GetComponent<CUGUIButtonBasic>();
            mEliteBtnList.Add(_mEliteBtn);
            mEliteDisableList.Add(_mEliteDisable);
            mEliteEnableList.Add(_mEliteEnable);
            mEliteEnableActiveList.Add(_mEliteEnableActive);
        }

        // Party Indicator
        mPartyGridOnList = new List<GameObject>();
        mPartyGridOffList = new List<GameObject>();
        mPartyGrid = CGameUtility.FindObject(mCharParty, "PartyGrid");
        // A child is added only if it has both On and Off, keeping the two lists the same length;
        // _LoadTeamPartyIndicator indexes them by party index.
        for (int i = 0; i < mPartyGrid.transform.childCount; ++i) {
            GameObject gotmp = mPartyGrid.transform.GetChild(i).gameObject;
            GameObject goOn = CGameUtility.FindObject(gotmp, "On");
            GameObject goOff = CGameUtility.FindObject(gotmp, "Off");
            if (goOn != null && goOff != null) {
                mPartyGridOnList.Add(goOn);
                mPartyGridOffList.Add(goOff);
            }
        }
    }

    /// <summary>
    /// Writes static labels from language keys; the party title uses the cached party index plus
    /// one, so index 0 reads as party 1.
    /// </summary>
    private void Localize() {
        // Normal text for tab 
        GameObject mCampaignNormalEnable = mCampaignNormalEnableActive.gameObject.transform.parent.gameObject;
        Text mCampaignNormalDisableText = CGameUtility.FindObject(mCampaignNormalDisable, "Text").GetComponent<Text>();
        Text mCampaignNormalEnableText = CGameUtility.FindObject(mCampaignNormalEnable, "Text").GetComponent<Text>();
        mCampaignNormalDisableText.text = CLanguageManager.LoadKey("_nodeinfo_normalTab");
        mCampaignNormalEnableText.text = CLanguageManager.LoadKey("_nodeinfo_normalTab");

        // Elite text for tab
        for (var i = 0; i < mNumOfEliteTab; i++) {
            GameObject _mEliteEnable = mEliteEnableActiveList[i].gameObject.transform.parent.gameObject;
            Text _mEliteDisableText = CGameUtility.FindObject(mEliteDisableList[i], "Text").GetComponent<Text>();
            Text _mEliteEnableText = CGameUtility.FindObject(_mEliteEnable, "Text").GetComponent<Text>();
            int tabIndex = i + 1;
            // Tab labels are the elite key plus a one-based number, e.g. i = 1 gives the key
            // followed by " 2".
            _mEliteDisableText.text = CLanguageManager.LoadKey("_nodeinfo_eliteTab") + " " + tabIndex;
            _mEliteEnableText.text = CLanguageManager.LoadKey("_nodeinfo_eliteTab") + " " + tabIndex;
        }

        Text mResetText = CGameUtility.FindObject(mReset.gameObject, "Text").GetComponent<Text>();
        mResetText.text = CLanguageManager.LoadKey("_nodeinfo_resetBtn");
        int teamIndex = CUserCache.GetCampaignTeamPartyIndex() + 1;
        mCharPartyTitle.text = CLanguageManager.LoadKey("_nodeinfo_partyTitle") + " " + teamIndex;
        mInfoViewTitle.text = CLanguageManager.LoadKey("_nodeinfo_txtItemInfo");
        mEmptyParty.text = CLanguageManager.LoadKey("_nodeinfo_txtPartyIsEmpty");
        mRaidTicketCondition.text = CLanguageManager.LoadKey("_nodeinfo_txtRaidTicketConditionTitle");
        mRaidTicketDes.text = CLanguageManager.LoadKey("_nodeinfo_txtRaidTicketContent");
        mRaid10Text.text = CLanguageManager.LoadKey("_nodeinfo_txtRaid") + " 10";
        mRaidText.text = CLanguageManager.LoadKey("_nodeinfo_txtRaid");
    }

    /// <summary>
    /// Adds one listener per button; OnInvisible clears them with RemoveAllListeners, so each entry
    /// starts from one handler per button. Elite tab listeners are added in InitTabStatus instead.
    /// </summary>
    public override void OnEnter() {
        ParentPanel.SetActive(true);

        mGo.OnButtonClick.AddListener(OnClickGo);
        mReset.OnButtonClick.AddListener(OnClickReset);
        mBack.OnButtonClick.AddListener(OnClickBack);
        mRaid.OnButtonClick.AddListener(OnClickRaid);
        mRaid10.OnButtonClick.AddListener(OnClickRaid10);
        mInfoViewLeftBtn.OnButtonClick.AddListener(OnClickInfoViewLeftOrRight);
        mInfoViewRightBtn.OnButtonClick.AddListener(OnClickInfoViewLeftOrRight);
        mCharPartyChange.OnButtonClick.AddListener(OnClickCharPartyChange);
        mCharPartyLeftBtn.OnButtonClick.AddListener(OnClickCharPartyLeft);
        mCharPartyRightBtn.OnButtonClick.AddListener(OnClickCharPartyRight);
        mCampaignNormalBtn.OnButtonClick.AddListener(OnClickNormalTab);

        // Registers this panel in the manager's flow; OnClickBack shows whatever GetPopFlow
        // returns.
        CUGUIManager.Instance.PushFlow(this);

        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false, false, false, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);

        // Refresh runs before Localize; both read the cached party index.
        Refresh();
        Localize();
    }

    /// <summary>
    /// In tutorial mode, loads this panel's tutorial menu before the base visibility handling.
    /// </summary>
    public override bool OnVisible() {
        if (JUserProfile.Instance.IsTutorial()) {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
        return base.OnVisible();
    }

    public override void OnExit() {
        if (JUserProfile.Instance.IsTutorial()) {
            CTutorialManager.Instance.HideTutorial();
        }
    }

    /// <summary>
    /// Removes listeners from every button this panel wires, including the elite tabs added by
    /// InitTabStatus and the raid handlers swapped by CheckRaidStatus.
    /// </summary>
    public override bool OnInvisible() {
        mGo.OnButtonClick.RemoveAllListeners();
        mBack.OnButtonClick.RemoveAllListeners();
        mRaid.OnButtonClick.RemoveAllListeners();
        mRaid10.OnButtonClick.RemoveAllListeners();
        mCharPartyLeftBtn.OnButtonClick.RemoveAllListeners();
        mCharPartyRightBtn.OnButtonClick.RemoveAllListeners();
        mInfoViewRightBtn.OnButtonClick.RemoveAllListeners();
        mInfoViewLeftBtn.OnButtonClick.RemoveAllListeners();
        mCampaignNormalBtn.OnButtonClick.RemoveAllListeners();
        mReset.OnButtonClick.RemoveAllListeners();
        mCharPartyChange.OnButtonClick.RemoveAllListeners();
        mCampaignNormalBtn.OnButtonClick.RemoveAllListeners();
        // RemoveListenner elite btn for tab
        for (var i = 0; i < mNumOfEliteTab; i++) {
            mEliteBtnList[i].OnButtonClick.RemoveAllListeners();
        }
        return true;
    }

    /// <summary>
    /// Escape acts as Back only when no popup is on the scene and the tutorial is not running;
    /// otherwise the key does nothing here.
    /// </summary>
    public override void OnUpdateUGUI(float dt) {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (CUGUIManager.Instance.IsPopupOnScene()) {
            } else {
                if (JUserProfile.Instance.IsTutorial() == false) {
                    OnClickBack(null);
                }
            }
        }
    }

    /// <summary>
    /// Action for the expired-package dialog: clears the crusade level to 0 and returns to
    /// CrusadePackagePanel.
    /// </summary>
    private void _OnClickReturnCrusade() {
        JUserProfile.Instance.Crusade.SetCurrentLevelID(0);
        CUGUIManager.Instance.ShowPanelOfScene("CrusadePackagePanel", true);
    }

    /// <summary>
    /// In Crusade mode a team is full at three or more IDs. Otherwise IDs containing "h" count as
    /// heroes and the rest, including empty strings, as pets. Heroes must reach 3 or the number
    /// owned, and pets 2 or the number owned. Example: owning 2 heroes and 5 pets and picking 2
    /// heroes plus 1 pet passes the hero test (2 is not below 2), but fails the pet test (1 &lt; 2
    /// and 1 &lt; 5), so it returns false.
    /// </summary>
    private bool _CheckFull(string[] selectedCharsID) {
        if (CUserCache.GetGameMode() == EGameMode.Crusade) {
            return selectedCharsID.Length >= 3;
        } else {
            int numOfHero = JUserProfile.Instance.ListHero.Count;
            int numOfPet = JUserProfile.Instance.ListPet.Count;
            int numOfSelectedHero = 0;
            int numOfSelectedPet = 0;

            for (int i = 0; i < selectedCharsID.Length; ++i) {
                if (selectedCharsID[i].Contains("h")) {
                    ++numOfSelectedHero;
                } else {
                    ++numOfSelectedPet;
                }
            }

            if (numOfSelectedHero < 3 && numOfSelectedHero < numOfHero) {
                return false;
            }

            if (numOfSelectedPet < 2 && numOfSelectedPet < numOfPet) {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Sends the match request for the current mode and shows LoadingPopup; the reply goes to
    /// _OnRequestMatchComplete. Crusade sends hero IDs only, campaign sends heroes and pets
    /// separately, and other modes send nothing.
    /// </summary>
    private void _OnClickYes() {
        if (JUserProfile.Instance.IsTutorial()) {
            CTutorialManager.Instance.HideTutorial();
        }

        EGameMode mode = CUserCache.GetGameMode();
        switch (mode) {
            case EGameMode.Crusade: {
                    JNodeInfo info = CDataManager.Instance.GetNodeInfo(CUserCache.GetCrusadeCurrentNodeID());
                    CCrusadeMode.Instance.OnCrusadeRequestMatch(info._ID, _GetSelectedHeroIDs(), _OnRequestMatchComplete);
                    CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
                } break;
            case EGameMode.Campaign: {
                    CCampaignMode.Instance.OnCampaignRequestMatch(
                        CUserCache.GetCampaignCurrentNodeID(), _GetSelectedHeroIDs(), _GetSelectedPetIDs(),
                        _OnRequestMatchComplete
                    );
                    CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
                } break;
        }
    }

    /// <summary>
    /// Energy is checked before node constraints, and &amp;&amp; stops at the first failure, so the
    /// player sees only one popup.
    /// </summary>
    private void OnClickGo(PointerEventData eventData) {
        if (CheckEnoughEnergy() && CheckNodeConstraint()) {
            int index = CUserCache.GetCampaignTeamPartyIndex();
            string[] teamParty = CUserCache.GetCampaignTeamParty(index);

            // A party counts as present when its first slot holds a non-empty ID.
            if (teamParty.Length > 0 && !teamParty[0].Equals(string.Empty)) {
                if (!_CheckFull(teamParty)) {
                    CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
                    popup.SetContent(CLanguageManager.LoadKey("_ch_titleTeamNotFull"), CLanguageManager.LoadKey("_ch_contentTeamNotFull"), CLanguageManager.LoadKey("txtNo"), CLanguageManager.LoadKey("txtYes"));
                    // Yes is the second action, so confirming an incomplete team still starts the
                    // match.
                    popup.SetAction(null, _OnClickYes);
                } else {
                    _OnClickYes();
                }
            } else {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
                string content_title = CLanguageManager.LoadKey("_nodeinfo_txtNoMemberTitle");
                string content = CLanguageManager.LoadKey("_nodeinfo_txtNoMemberContent");
                string confirmBtn = CLanguageManager.LoadKey("_nodeinfo_invalidTeamPartyConfirm");
                popup.SetContent(content_title, content, confirmBtn);
            }
        }
    }

    /// <summary>
    /// Reset is shown only by SetGoButtonStatus, which returns before showing it when the node has
    /// no elite entry, so an elite entry is expected here.
    /// </summary>
    private void OnClickReset(PointerEventData eventData) {
        JCampaignEliteNode eliteNode = JUserProfile.Instance.Campaign.GetEliteNode(mNodeInfo._ID);
        var resetTimes = eliteNode.ResetTimes;
        // Zero remaining resets shows an information popup and sends nothing.
        if (resetTimes <= 0) {
            CDialog1ButtonPopup popup1 = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
            string content_title = CLanguageManager.LoadKey("_nodeinfo_OuOfResetTimes");
            string content = CLanguageManager.LoadKey("_nodeinfo_OuOfResetTimesContent");
            string confirmBtn = CLanguageManager.LoadKey("_nodeinfo_OuOfResetTimesConfirm");
            popup1.SetContent(content_title, content, confirmBtn);
            return;
        }
        CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty);
        string reset_title = CLanguageManager.LoadKey("_nodeinfo_resetTitle");
        string reset_content_1 = CLanguageManager.LoadKey("_nodeinfo_resetContent_1");
        string reset_content_2 = CLanguageManager.LoadKey("_nodeinfo_resetContent_2");
        string reset_content_3 = CLanguageManager.LoadKey("_nodeinfo_resetContent_3");
        int resetCost = GetEliteResetCost();
        int resetTotalTimes = GetCurEliteResetTimes();
        string cancelBtn, yesBtn;
        // Builds "content_1 cost content_2", a newline, then "content_3: remaining/total"; e.g.
        // cost 50 with 2 of 3 left ends in ": 2/3".
        reset_content_1 += " " + resetCost.ToString() + " " + reset_content_2 + "\n";
        reset_content_1 += reset_content_3 + ": " + resetTimes + "/" + resetTotalTimes;
        cancelBtn = CLanguageManager.LoadKey("_nodeinfo_resetNoBtn");
        yesBtn = CLanguageManager.LoadKey("_nodeinfo_resetYesBtn");
        popup.SetContent(reset_title, reset_content_1, cancelBtn, yesBtn);
        popup.SetAction(null, OnClickYes);
    }

    /// <summary>
    /// Confirmed reset sends the request for the current node; OnEliteCampaignResetComplete then
    /// redraws the Go and Reset buttons.
    /// </summary>
    private void OnClickYes() {
        OnEliteCampaignReset(mNodeInfo._ID, OnEliteCampaignResetComplete);
    }

    private void OnClickBack(PointerEventData eventData) {
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.GetPopFlow(), true);
    }

    /// <summary>
    /// A single raid needs one raid's energy and one ticket, and on elite nodes one turn. Each
    /// failing check shows its own popup, and &amp;&amp; stops at the first failure.
    /// </summary>
    private void OnClickRaid(PointerEventData eventData) {
        if (mNodeInfo != null) {
            mRaidNumber = 1;
            if ((CheckEnoughEnergy(mRaidNumber))
                && (CheckEnoughRaidTicket(mRaidNumber))) {
                if (mNodeInfo.Type == ENodeType.Campaign_Elite) {
                    if (!CheckEnoughEliteTurn(mRaidNumber)) {
                        return;
                    }
                }
                OnCampaignRaid(mNodeInfo._ID, mRaidNumber);
            }
        }
    }

    private void OnClickRaid10(PointerEventData eventData) {
        if (mNodeInfo != null) {
            // Elite nodes raid 3 times, others 10. Energy is checked for the whole batch, e.g. a
            // cost of 6 with 10 raids needs 60.
            mRaidNumber = (mNodeInfo.Type == ENodeType.Campaign_Elite) ? 3 : 10;

            if ((CheckEnoughEnergy(mRaidNumber))
                && (CheckEnoughRaidTicket(mRaidNumber))) {
                if (mNodeInfo.Type == ENodeType.Campaign_Elite) {
                    if (!CheckEnoughEliteTurn(mRaidNumber)) {
                        return;
                    }
                }
                OnCampaignRaid(mNodeInfo._ID, mRaidNumber);
            }
        }
    }

    /// <summary>
    /// Bound by CheckRaidStatus when the node is not raidable; it explains why instead of raiding.
    /// </summary>
    private void OnClickRaidDisable(PointerEventData eventData) {
        CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty);
        popup.SetContent(CLanguageManager.LoadKey("_nodeinfo_txtRaidDisableContent"), false);
    }

    /// <summary>
    /// Switches back to the normal node. The cached current node ID is updated before the profile
    /// lookup, so it changes even when the profile has no entry for that node.
    /// </summary>
    private void OnClickNormalTab(PointerEventData eventData) {
        mCampaignNormalEnableActive.SetActive(true);
        mGo.gameObject.SetActive(true);
        mReset.gameObject.SetActive(false);

        CUserCache.SetCampaignCurrentNodeID(mNormalCampaignNodeInfo._ID);
        JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(mNormalCampaignNodeInfo._ID);

        // deactivate elite tab breg enable
        for (var i = 0; i < mNumOfEliteTab; i++) {
            mEliteEnableActiveList[i].SetActive(false);
        }

        if (node != null) {
            SetNodeInfo(mNormalCampaignNodeInfo);
            SetStars(node.Star);
            CheckRaidStatus();
        }

        mEliteTurn.gameObject.SetActive(false);
    }

    /// <summary>
    /// The tab index comes from the pressed object's name: "Elite_2" splits to "2", giving index 1.
    /// </summary>
    private void OnClickEliteTab(PointerEventData eventData) {
        int eliteTabIndex = int.Parse(eventData.pointerPress.name.Split('_')[1]) - 1;
        // Get elite campaign node id
        int listEliteNodeCount = mNormalCampaignNodeInfo.EliteNodeIDList.Count;
        // A tab beyond the elite list maps to -1. If no node info is found, nothing changes.
        int eliteNodeID = (eliteTabIndex < listEliteNodeCount) 
            ? mNormalCampaignNodeInfo.EliteNodeIDList[eliteTabIndex] : -1;

        // Set nodeInfo with new elite campaign node
        JNodeInfo nodeInfo = CDataManager.Instance.GetNodeInfo(eliteNodeID);
        if (nodeInfo != null) {
            CUserCache.SetCampaignCurrentNodeID(nodeInfo._ID);
            JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(nodeInfo._ID);
            // The cached current node ID is already updated when this return leaves the view
            // unchanged.
            if (node == null) {
                return;
            }
            SetNodeInfo(nodeInfo);
            SetStars(node.Star);
            CheckRaidStatus();

            mEliteTurn.gameObject.SetActive(true);
            mCampaignNormalEnableActive.SetActive(false);
            // Active elitetab active
            for (var i = 0; i < mNumOfEliteTab; i++) {
                if (eliteTabIndex == i) {
                    mEliteEnableActiveList[i].SetActive(true);
                } else {
                    mEliteEnableActiveList[i].SetActive(false);
                }
            }

            SetGoButtonStatus();
        }
    }

    /// <summary>
    /// Both arrows flip the same two views. Refresh starts with items shown and enemies hidden, so
    /// they stay opposite and the title follows the visible one.
    /// </summary>
    private void OnClickInfoViewLeftOrRight(PointerEventData eventData) {
        mItemInfo.SetActive(!mItemInfo.activeInHierarchy);
        mEnemyInfo.SetActive(!mEnemyInfo.activeInHierarchy);

        if (mItemInfo.activeInHierarchy) {
            mInfoViewTitle.text = CLanguageManager.LoadKey("_nodeinfo_txtItemInfo");
        } else {
            mInfoViewTitle.text = CLanguageManager.LoadKey("_nodeinfo_txtEnemyInfo");
        }
    }

    /// <summary>
    /// Opens team selection. In Crusade mode with the chapter-info action, it first starts the
    /// crusade level on CrusadeMapPanel and shows that panel, then still shows TeamSelectionPanel.
    /// </summary>
    private void OnClickCharPartyChange(PointerEventData eventData) {
        if (JUserProfile.Instance.IsTutorial()) {
            CTutorialManager.Instance.HideTutorial();
        }

        EGameMode mode = CUserCache.GetGameMode();
        switch (mode) {
            case EGameMode.Crusade: {
                    if (CUserCache.GetGameAction() == EGameAction.ShowMOBAChapterInfo) {
                        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

                        CCrusadeMapPanel panel = (CCrusadeMapPanel)CUGUIManager.Instance.GetPanel("CrusadeMapPanel");
                        panel.OnCrusadeStart(CUserCache.GetCrusadeCurrentLevelID());

                        CUGUIManager.Instance.ShowPanelOfScene("CrusadeMapPanel", true);
                    }
                    CUGUIManager.Instance.ShowPanelOfScene("TeamSelectionPanel", true);
                } break;
            default: {
                    CUGUIManager.Instance.ShowPanelOfScene("TeamSelectionPanel", true);
                } break;
        }
    }

    /// <summary>
    /// Moves the party index by changeValue and wraps it within 0 to mNumOfPartiesForAPByIndex.
    /// With a config count of 3, Left from 0 gives 2 and Right from 2 gives 0. The cache is written
    /// first because the loaders below read the index from it.
    /// </summary>
    void SetPartyData(int changeValue) {
        m_LastTeamPartyIndex += changeValue;
        if (m_LastTeamPartyIndex < 0) {
            m_LastTeamPartyIndex = mNumOfPartiesForAPByIndex;
        } else if (m_LastTeamPartyIndex > mNumOfPartiesForAPByIndex) {
            m_LastTeamPartyIndex = 0;
        }
        CUserCache.SetCampaignTeamPartyIndex(m_LastTeamPartyIndex);
        _LoadTeamParty();
        _LoadTeamPartyIndicator();
        _ShowNodeDifficulty();

        int teamIndex = m_LastTeamPartyIndex + 1;
        mCharPartyTitle.text = CLanguageManager.LoadKey("_nodeinfo_partyTitle") + " " + teamIndex;
    }

    private void OnClickCharPartyLeft(PointerEventData eventData) {
        SetPartyData(-1);
    }

    private void OnClickCharPartyRight(PointerEventData eventData) {
        SetPartyData(1);
    }

    //Call Server
    internal void OnCampaignRaid(int nodeID, int quantity) {
        m_startEnergyQuantity = JUserProfile.Instance.Energy.Quantity;
        // Get Cd Level Account
        m_CDAccountLevel = (JUserProfile.Instance.Level < 10) ? "00" + JUserProfile.Instance.Level.ToString() :
            JUserProfile.Instance.Level.ToString();
        // Levels are padded to three digits: 7 becomes "007", 42 becomes "042", and 150 stays
        // "150".
        if (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) {
            m_CDAccountLevel = "0" + JUserProfile.Instance.Level.ToString();
        }

        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.CampaignRaid;
        action.Data["nodeID"] = nodeID;
        action.Data["quantity"] = quantity;
        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(_OnSaveProfileComplete);
    }

    /// <summary>
    /// Queues an elite reset for nodeID and flushes it; the caller's callback receives the success
    /// flag.
    /// </summary>
    internal void OnEliteCampaignReset(int nodeID, System.Action<bool> callback) {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.CampaignEliteReset;
        action.Data["nodeID"] = nodeID;
        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(callback);
    }

    /// <summary>
    /// A non-zero errCode shows a dialog but does not end processing. Only a null res, a 412, a
    /// null decoded payload or a missing "seed" or "_id" returns early. A profile in the reply is
    /// merged before the scene switch.
    /// </summary>
    void _OnRequestMatchComplete(int errCode, JClientV2.JResponse res) {
        if (errCode == 408) {
            CDialog1ButtonPopup _dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            _dialog.SetContent("TIME OUT", "Request are taking too long\nPlease check your network", "Close");
        } else if (errCode == 409) {
            CDialog1ButtonPopup _dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            _dialog.SetContent("BUSY", "This opponent is fighting\nPlease go back later", "Close");
        } else if (errCode != 0) {
            CDialog1ButtonPopup _dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            _dialog.SetContent("ERROR", "Something wrong", "Close");
        }

        if (res == null) {
            CUGUIManager.Instance.HideLoading();
            Debug.LogError("OnMatchStart Failed (code=" + errCode + ")");
            return;
        }

        // 412 from either the transport code or the response shows the expired-package dialog,
        // whose close action returns to the crusade package panel.
        if (res.Error == 412 || errCode == 412) {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);

            popup.SetContent(CLanguageManager.LoadKey("_cs_titleExpiredPackage"),
            CLanguageManager.LoadKey("_cs_contentExpiredPackage"),
            CLanguageManager.LoadKey("_main_btnClose"));
            popup.SetAction(_OnClickReturnCrusade);
            return;
        }

        Dictionary<string, object> _d = res.DecodeDataAsDic();
        if (_d == null) {
            CUGUIManager.Instance.HideLoading();
            Debug.LogError(" OnMatchStart Failed! 1");
            return;
        }
        if (!_d.ContainsKey("seed") || !_d.ContainsKey("_id")) {
            CUGUIManager.Instance.HideLoading();
            Debug.LogError(" OnMatchStart Failed! 2");
            return;
        }
        if (_d.ContainsKey("profile")) {
            Dictionary<string, object> _demoProfile = _d["profile"] as Dictionary<string, object>;
            if (_demoProfile != null) {
                JUserProfile.Instance.UpdateProfile(_demoProfile);
            }
        }
        CAudioManager.Instance.StopMusic2D(true, 1.0f);

        EGameMode mode = CUserCache.GetGameMode();

        switch (mode) {
            // Crusade stores only the hero IDs as the attack team and loads crusade match data
            // before switching to the node's scene.
            case EGameMode.Crusade: {
                    int seed = int.Parse(_d["seed"].ToString());
                    string matchID = _d["_id"].ToString();
                    string[] matchResult = _GetSelectedHeroIDs();
                    Dictionary<string, object> extra = null;
                    if (_d.ContainsKey("extra")) {
                        extra = _d["extra"] as Dictionary<string, object>;
                    }
                    CUserCache.SetCrusadeTeamAttack(matchResult);
                    CDataManager.Instance.LoadCrusadeMatchInfo(matchID, seed, CUserCache.GetCrusadeCurrentNodeID(), matchResult, extra);
                    CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.CrusadeMatchInfo.NodeInfo.SceneID, string.Empty);
                } break;
            // Campaign stores the full party, heroes and pets, as the attack team and passes the
            // same IDs to the match data.
            case EGameMode.Campaign: {
                    int seed = int.Parse(_d["seed"].ToString());
                    string matchID = _d["_id"].ToString();
                    CUserCache.SetCampaignTeamAttack(_GetSelectedCharIDs());
                    Dictionary<string, object> extra = null;
                    if (_d.ContainsKey("extra")) {
                        extra = _d["extra"] as Dictionary<string, object>;
                    }
                    CDataManager.Instance.LoadCampaignMatchInfo(matchID, seed, CUserCache.GetCampaignCurrentNodeID(), _GetSelectedCharIDs(), new string[0], extra);
                    CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.CampaignMatchInfo.NodeInfo.SceneID, string.Empty);
                } break;
        }
    }

    /// <summary>
    /// Runs only after a successful flush. It reports energy use, refreshes the ticket count and
    /// titles the popup with the reward count, e.g. 10 rewards gives "10 BATTLE ".
    /// </summary>
    void _OnCampaignRaidComplete() {
        CUGUIManager.Instance.HideLoading();
        SendEnergyOutUseAnalyticReport();
        mRaidTicket.text = JUserProfile.Instance.RaidTicket.ToString();
        // Reset lai GoButton khi raid elite

        if (mNodeInfo.Type == ENodeType.Campaign_Elite) {
            SetGoButtonStatus();
        }

        CRaidPopup popup = (CRaidPopup)CUGUIManager.Instance.ShowPopup("RaidPopup", string.Empty);
        popup.SetTitle(JUserProfile.Instance.ListRewardJson.Count + " BATTLE ");
    }

    /// <summary>
    /// A failed flush only removes the loading popup; the view is left as it was.
    /// </summary>
    void _OnSaveProfileComplete(bool isSucces) {
        if (!isSucces) {
            CUGUIManager.Instance.HideLoading();
            return;
        }
        _OnCampaignRaidComplete();
    }

    /// <summary>
    /// Loading is hidden either way; only success redraws the turn label and the Go or Reset
    /// button.
    /// </summary>
    void OnEliteCampaignResetComplete(bool isSuccessful) {
        CUGUIManager.Instance.HideLoading();

        if (isSuccessful) {
            SetGoButtonStatus();
        }
    }

    /// <summary>
    /// Yes action of the out-of-energy dialog: opens the energy exchange catalog.
    /// </summary>
    void _OnClickEnergyYes() {
        CShopChangeCurrencyPopup popup = (CShopChangeCurrencyPopup)CUGUIManager.Instance.ShowPopup("ShopChangeCurrencyPopup", string.Empty);
        popup.SetCatelog("exchangeEnergy", null);
    }

    /// <summary>
    /// Opens the raid ticket exchange catalog.
    /// </summary>
    void _OnClickRaidTicketYes() {
        CShopChangeCurrencyPopup popup = (CShopChangeCurrencyPopup)CUGUIManager.Instance.ShowPopup("ShopChangeCurrencyPopup", string.Empty);
        popup.SetCatelog("exchangeRaidTicket", null);
    }

    /// <summary>
    /// Reads the party at m_LastTeamPartyIndex, which Refresh and SetPartyData keep equal to the
    /// cached index.
    /// </summary>
    private string[] _GetSelectedCharIDs() {
        string[] result = CUserCache.GetCampaignTeamParty(m_LastTeamPartyIndex);
        return result;
    }

    /// <summary>
    /// Heroes are non-empty IDs whose first character is 'h'; _GetSelectedPetIDs takes the other
    /// non-empty IDs, so the two never overlap.
    /// </summary>
    string[] _GetSelectedHeroIDs() {
        List<string> resultList = new List<string>();
        string[] result = CUserCache.GetCampaignTeamParty(m_LastTeamPartyIndex);
        for (int i = 0; i < result.Length; ++i) {
            if (result[i].Length > 0 && result[i][0] == 'h') {
                resultList.Add(result[i]);
            }
        }
        return resultList.ToArray();
    }

    string[] _GetSelectedPetIDs() {
        List<string> resultList = new List<string>();
        string[] result = CUserCache.GetCampaignTeamParty(m_LastTeamPartyIndex);
        for (int i = 0; i < result.Length; ++i) {
            if (result[i].Length > 0 && !(result[i][0] == 'h')) {
                resultList.Add(result[i]);
            }
        }
        return resultList.ToArray();
    }

    /// <summary>
    /// Nodes of type Campaign_Extra hide the ticket panel. Other nodes enable both raid buttons
    /// only when the node has 3 stars and the player meets MiniumLevelRaid. A node missing from the
    /// profile shows the panel with both buttons disabled. Listeners are cleared before adding, so
    /// each button keeps a single handler.
    /// </summary>
    public void CheckRaidStatus() {
        mRaidTicketPanel.SetActive(true);

        JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(mNodeInfo._ID);

        if (node == null || node.Info.Type != ENodeType.Campaign_Extra) {
            mRaidTicket.text = JUserProfile.Instance.RaidTicket.ToString();
            if (node != null && node.Star == 3
                && JUserProfile.Instance.Level >= CDataManager.Instance.GameplayConfig.MiniumLevelRaid) {
                mRaidDisable.SetActive(false);
                mRaidEnable.SetActive(true);
                mRaid.OnButtonClick.RemoveAllListeners();
                mRaid.OnButtonClick.AddListener(OnClickRaid);

                mRaid10Disable.SetActive(false);
                mRaid10Enable.SetActive(true);
                mRaid10.OnButtonClick.RemoveAllListeners();
                mRaid10.OnButtonClick.AddListener(OnClickRaid10);
            } else {
                mRaidDisable.SetActive(true);
                mRaidEnable.SetActive(false);
                mRaid.OnButtonClick.RemoveAllListeners();
                mRaid.OnButtonClick.AddListener(OnClickRaidDisable);

                mRaid10Disable.SetActive(true);
                mRaid10Enable.SetActive(false);
                mRaid10.OnButtonClick.RemoveAllListeners();
                mRaid10.OnButtonClick.AddListener(OnClickRaidDisable);
            }
        } else {
            mRaidTicketPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Reloads the party index and wrap bound, turns off the map's cloud effect, resets the info
    /// view to items, then lets CheckRaidStatus decide the raid buttons from mNodeInfo.
    /// </summary>
    void Refresh() {
        m_LastTeamPartyIndex = CUserCache.GetCampaignTeamPartyIndex();
        mNumOfPartiesForAPByIndex = CDataManager.Instance.GameplayConfig.NumOfPartiesForAP - 1;

        CCampaignMapPanel map = (CCampaignMapPanel)CUGUIManager.Instance.GetPanel("CampaignMapPanel");
        map.EnableCloudFX = false;

        mEnemyInfo.SetActive(false);
        mItemInfo.SetActive(true);
        mInfoViewRightBtn.SetActive(true);
        mInfoViewLeftBtn.SetActive(true);
        mCharPartyRightBtn.SetActive(true);
        mCharPartyLeftBtn.SetActive(true);

        // Default look is disabled; CheckRaidStatus below replaces both visuals and handlers.
        mRaidDisable.SetActive(true);
        mRaidEnable.SetActive(false);
        mRaid.OnButtonClick.RemoveAllListeners();
        mRaid.OnButtonClick.AddListener(OnClickRaid);

        mRaid10Disable.SetActive(true);
        mRaid10Enable.SetActive(false);
        mRaid10.OnButtonClick.RemoveAllListeners();
        mRaid10.OnButtonClick.AddListener(OnClickRaid10);

        CheckRaidStatus();
    }

    /// <summary>
    /// Shows the normal tab as active. Elite tabs are hidden for Campaign_Extra nodes; otherwise
    /// tab i is enabled when its elite node exists and the player's level reaches its
    /// RequiredLevel. Locked tabs lose the listener added just above.
    /// </summary>
    public void InitTabStatus() {
        // Init default tab view
        mCampaignNormalDisable.SetActive(false);
        mCampaignNormalEnableActive.SetActive(true);
        mEliteTurn.gameObject.SetActive(false);
        mGo.gameObject.SetActive(true);
        mReset.gameObject.SetActive(false);

        // init Eilte tab
        for (var i = 0; i < mNumOfEliteTab; i++) {
            mEliteBtnList[i].OnButtonClick.AddListener(OnClickEliteTab);
        }

        for (var i = 0; i < mNumOfEliteTab; i++) {
            mEliteEnableActiveList[i].SetActive(false);
            if (mNodeInfo.Type == ENodeType.Campaign_Extra) {
                mEliteBtnList[i].gameObject.SetActive(false);
            } else {
                // Get elite campaign node id
                int listEliteNodeCount = mNormalCampaignNodeInfo.EliteNodeIDList.Count;
                int eliteNodeID = (i < listEliteNodeCount) ?
                    mNormalCampaignNodeInfo.EliteNodeIDList[i] : -1;

                JCampaignEliteNode node = JUserProfile.Instance.Campaign.GetEliteNode(eliteNodeID);
                int pPlayerLevel = JUserProfile.Instance.Level;
                mEliteBtnList[i].gameObject.SetActive(true);

                if (node != null && pPlayerLevel >= node.Info.RequiredLevel) {
                    // Active tab
                    mEliteDisableList[i].SetActive(false);
                    mEliteEnableList[i].SetActive(true);
                } else {
                    // Disable tab
                    mEliteBtnList[i].OnButtonClick.RemoveAllListeners();
                    mEliteDisableList[i].SetActive(true);
                    mEliteEnableList[i].SetActive(false);
                }
            }
        }

        // set default if Init elite node info
        if (mNodeInfo.Type == ENodeType.Campaign_Elite) {
            // Example: ID 22003 gives (2002 / 1000) - 1 = 1, the second elite tab; IDs below 21001
            // go negative and stop after logging, leaving the normal tab active.
            int eliteTabIndex = ((mNodeInfo._ID - 20001) / 1000) - 1;
            if (eliteTabIndex < 0) {
                Debug.LogError("[CPackNodeInfoPanel] - eliteTabIndex is negative");
                return;
            }
            mCampaignNormalEnableActive.SetActive(false);
            mEliteEnableActiveList[eliteTabIndex].SetActive(true);
            mEliteTurn.gameObject.SetActive(true);
            SetGoButtonStatus();
        }
    }

    /// <summary>
    /// The elite node for mNodeInfo must exist. resetIndex is resets used: allowed minus remaining,
    /// e.g. 3 allowed with 2 left gives index 1, the second cost. An index above the cost list's
    /// count returns -1.
    /// </summary>
    int GetEliteResetCost() {
        JCampaignEliteNode node = JUserProfile.Instance.Campaign.GetEliteNode(mNodeInfo._ID);

        List<JVIPInfo> ListVIpInfo = CDataManager.Instance.ListVIPInfo;
        int ppcurVIP = JUserProfile.Instance.VIP._VIP;

        JVIPInfo Currentinfo = ListVIpInfo[ppcurVIP - 1]; // begin witdth 1-VIP

        int resetIndex = Currentinfo.EliteResetTimes - node.ResetTimes;
        if (resetIndex > Currentinfo.EliteResetCostList.Count) {
            // Exceed reset times
            return -1;
        }
        int resetCost = Currentinfo.EliteResetCostList[resetIndex];
        return resetCost;
    }

    /// <summary>
    /// Total resets allowed at the player's VIP level, shown as the denominator in the reset
    /// dialog.
    /// </summary>
    int GetCurEliteResetTimes() {
        List<JVIPInfo> ListVIpInfo = CDataManager.Instance.ListVIPInfo;
        int ppcurVIP = JUserProfile.Instance.VIP._VIP;

        JVIPInfo Currentinfo = ListVIpInfo[ppcurVIP - 1]; // begin witdth 1-VIP

        return Currentinfo.EliteResetTimes;
    }

    /// <summary>
    /// Stores the normal node that elite tabs map from; InitTabStatus and the tab handlers read it.
    /// </summary>
    public void SetNornalCampaignNodeInfo(JNodeInfo nodeInfo) {
        mNormalCampaignNodeInfo = nodeInfo;
    }

    /// <summary>
    /// Shows "turn (current/default)", e.g. "(2/5)". Zero or fewer turns replace Go with Reset. A
    /// node without an elite entry leaves the buttons unchanged.
    /// </summary>
    void SetGoButtonStatus() {
        JCampaignEliteNode eliteNode = JUserProfile.Instance.Campaign.GetEliteNode(mNodeInfo._ID);
        if (eliteNode == null) {
            return;
        }
        int eliteDefaultTurn = CDataManager.Instance.GeneralInfo.Campaign.EliteDefaultTurn;
        int curEliteTurn = eliteNode.Turn;

        mEliteTurn.text = CLanguageManager.LoadKey("_nodeinfo_turnValue") + " (" + curEliteTurn +
                    "/" + eliteDefaultTurn + ")";

        if (eliteNode.Turn <= 0) {
            mGo.gameObject.SetActive(false);
            mReset.gameObject.SetActive(true);
        } else {
            mGo.gameObject.SetActive(true);
            mReset.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// mNodeInfo is assigned first because the loaders below read it. _LoadTeamParty runs before
    /// _ShowNodeDifficulty because it sets mCurPartyPower.
    /// </summary>
    public void SetNodeInfo(JNodeInfo nodeInfo) {
        mNodeInfo = nodeInfo;

        mTitle.text = nodeInfo.Name;
        mDescription.text = nodeInfo.Description;
        mRequiredEnergy.text = nodeInfo.RequiredEnergy.ToString();
        mRaid10Text.text = CLanguageManager.LoadKey("_nodeinfo_txtRaid") + ((mNodeInfo.Type == ENodeType.Campaign_Elite) ? " 3" : " 10");
        _LoadTeamParty();
        _LoadTeamPartyIndicator();
        _ShowNodeDifficulty();
        _LoadEnemies(nodeInfo);
        _FillItems(nodeInfo.ListDescriptionItemID);
    }

    /// <summary>
    /// Fills up to five slots from the cached party and sums member power. An empty ID hides its
    /// slot.
    /// </summary>
    void _LoadTeamParty() {
        int teamIndex = CUserCache.GetCampaignTeamPartyIndex();
        string[] teamParty = CUserCache.GetCampaignTeamParty(teamIndex);
        mCurPartyPower = 0;
        for (int i = 0; i < mTeamParty.Count; ++i) {
            if (i < teamParty.Length) {
                if (teamParty[i].Equals(string.Empty)) {
                    mTeamParty[i].gameObject.SetActive(false);
                } else {
                    JCharacter ch = JUserProfile.Instance.GetCharacter(teamParty[i]);
                    if (ch != null) {
                        mTeamParty[i].gameObject.SetActive(true);
                        mTeamParty[i].Init(false);
                        mTeamParty[i].SetInfo(ch.Info);
                    } else {
                        if ((teamParty.Length - 1) < 0) {
                            CUserCache.SetCampaignTeamParty(null, teamIndex);
                        } else {
                            List<string> result = new List<string>();
                            for (int j = 0; j < teamParty.Length; ++j) {
                                if (j != i) {
                                    result.Add(teamParty[j]);
                                }
                            }
                            CUserCache.SetCampaignTeamParty(result.ToArray(), teamIndex);
                        }
                        return;
                    }

                    mCurPartyPower += ch.Power;

                    mTeamParty[i].SetData(null);
                    mTeamParty[i].SetEnable(true);
                    mTeamParty[i].SetLevel(0);
                    string avatarName = "ava_" + teamParty[i];
                    mTeamParty[i].SetAvatar(avatarName);
                    
                    mTeamParty[i].SetGrade(ch.Grade);
                    mTeamParty[i].SetStar(ch.Star);
                    mTeamParty[i].SetQuality(ch.Quality);
                    mTeamParty[i].SetLevel(ch.Level);
                    mTeamParty[i].SetElement(CUGUIAssetManager.LoadAvatarElement(ch.LevelData._elemental));
                }
            } else {
                mTeamParty[i].gameObject.SetActive(false);
            }
        }
        // The first slot decides the Go overlay and empty message; a zero-length party shows the
        // message without touching the Go overlay.
        if (teamParty.Length > 0) {
            if (!teamParty[0].Equals(string.Empty)) {
                mGoDisable.SetActive(false);
                mEmptyParty.gameObject.SetActive(false);
            } else {
                mGoDisable.SetActive(true);
                mEmptyParty.gameObject.SetActive(true);
            }
        } else {
            mEmptyParty.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Turns every marker off, then lights the cached index; that index must be below the list
    /// count.
    /// </summary>
    void _LoadTeamPartyIndicator() {
        int teamIndex = CUserCache.GetCampaignTeamPartyIndex();
        for (int i = 0; i < mPartyGridOnList.Count; ++i) {
            mPartyGridOnList[i].SetActive(false);
            mPartyGridOffList[i].SetActive(true);
        }
        mPartyGridOnList[teamIndex].SetActive(true);
        mPartyGridOffList[teamIndex].SetActive(false);
    }

    /// <summary>
    /// Only nodes listed in NodePower get a label; others keep the previous text. A party with zero
    /// power reads as hard.
    /// </summary>
    void _ShowNodeDifficulty() {
        CNodeDifficultyConfig nodeDifficultyConfig = CDataManager.Instance.NodeDifficultyConfig;
        string nodeID = mNodeInfo._ID.ToString();

        if (nodeDifficultyConfig.NodePower.ContainsKey(nodeID)) {
            int nodeBasePower = nodeDifficultyConfig.NodePower[nodeID];
            Vector2 nodeDifficulty = CDataManager.Instance.GameplayConfig.NodeDifficulty;

            if (mCurPartyPower == 0) {
                mModeDes.text = "<color=#FF2F00FF>" + CLanguageManager.LoadKey("_nodeinfo_nodeDifficultyHard") + "</color>";
                return;
            }

            // Difficulty is the mean of base power over party power and GetRatioB. Example: 9000
            // over 10000 is 0.9; with ratioB 1.1 the mean is 1.0, which is normal when
            // NodeDifficulty is (0.8, 1.2). Below x reads easy and above y reads hard.
            float ratioA = ((float)nodeBasePower / (float)mCurPartyPower);
            float ratioB = GetRatioB(nodeID);
            float difficultRatio = (ratioA + ratioB) / 2f;

            if (difficultRatio < nodeDifficulty.x) {
                mModeDes.text = "<color=#FFF5E6FF>" + CLanguageManager.LoadKey("_nodeinfo_nodeDifficultyEasy") + "</color>";
            } else if (nodeDifficulty.x <= difficultRatio && difficultRatio <= nodeDifficulty.y) {
                mModeDes.text = "<color=#FFF700FF>" + CLanguageManager.LoadKey("_nodeinfo_nodeDifficultyNormal") + "</color>";
            } else {
                mModeDes.text = "<color=#FF2F00FF>" + CLanguageManager.LoadKey("_nodeinfo_nodeDifficultyHard") + "</color>";
            }
        }
    }

    /// <summary>
    /// Return ratio between enemy team power and player team power
    /// </summary>
    float GetRatioB(string nodeID) {
        // Campaign mode looks up the key with a "camp_" prefix. A missing key returns 0, which
        // halves ratioA in the average.
        CNodeDifficultyConfig nodeDifficultyConfig = CDataManager.Instance.NodeDifficultyConfig;

        float ratioB = 0;
        EGameMode gameMode = CUserCache.GetGameMode();
        switch (gameMode) {
            case EGameMode.Campaign: {
                    nodeID = "camp_" + nodeID;
                } break;
        }

        if (!nodeDifficultyConfig.NodeEnemyPowerDic.ContainsKey(nodeID)) {
            return ratioB;
        }

        string enemyTeamData = nodeDifficultyConfig.NodeEnemyPowerDic[nodeID];

        mMaxEnemyPower = 0;
        // Entries are '|'-separated and the second '-'-separated field is parsed as power; e.g.
        // "a-1200|b-1500|" gives 1500, and the trailing empty entry is skipped.
        var enemyInfoArray = enemyTeamData.Split('|');
        for (var i = 0; i < enemyInfoArray.Length; ++i) {
            if (!enemyInfoArray[i].Equals(string.Empty)) {
                var partyIndex = int.Parse(enemyInfoArray[i].Split('-')[1]);
                if (mMaxEnemyPower < partyIndex) {
                    mMaxEnemyPower = partyIndex;
                }
            }
        }

        var playerTeamIndex = CUserCache.GetCampaignTeamPartyIndex();
        var playerParty = CUserCache.GetCampaignTeamParty(playerTeamIndex);

        mMaxPlayerHeroPower = 0;
        // loop to get the max power of this team
        for (var i = 0; i < playerParty.Length; ++i) {
            if (!playerParty[i].Equals(string.Empty)) {
                var player = JUserProfile.Instance.GetCharacter(playerParty[i]);
                if (player != null) {
                    if (mMaxPlayerHeroPower < player.Power) {
                        mMaxPlayerHeroPower = player.Power;
                    }
                }
            }
        }

        // Enemy max over the strongest single party member; an empty or unknown party keeps the
        // ratio at 0.
        if (mMaxPlayerHeroPower != 0) {
            ratioB = ((float)mMaxEnemyPower / (float)mMaxPlayerHeroPower);
        }

        return ratioB;
    }

    /// <summary>
    /// Shows up to seven enemies. Unknown character IDs fall back to a default look with an avatar
    /// from QuickLookupAvatar and an element from the character data. Grade, star and quality lists
    /// are applied separately, each clamped to its own length, so shorter lists leave later slots
    /// unset. Slots past the ID count are hidden.
    /// </summary>
    void _LoadEnemies(JNodeInfo nodeInfo) {
        int count = nodeInfo.ListDescriptionCharacterID.Count;
        if (count > mEnemies.Count) {
            count = mEnemies.Count;
        }
        for (int i = 0; i < count; ++i) {
            JCharacterInfo info = CDataManager.Instance.GetCharacterInfo(nodeInfo.ListDescriptionCharacterID[i]);
            mEnemies[i].gameObject.SetActive(true);
            if (info != null) {
                mEnemies[i].Init(false);
                mEnemies[i].SetInfo(info);
            } else {
                mEnemies[i].Init(false);
                mEnemies[i].LoadDefeault();
                mEnemies[i].SetAvatar(CDataManager.Instance.QuickLookupAvatar(
                    nodeInfo.ListDescriptionCharacterID[i]));
                mEnemies[i].SetElement(CUGUIAssetManager.LoadAvatarElement(CDataManager.Instance.GetCharacterData(nodeInfo.ListDescriptionCharacterID[i], true)._elemental));
            }
        }
        count = nodeInfo.ListDescriptionCharacterGrade.Count;
        if (count > mEnemies.Count) {
            count = mEnemies.Count;
        }
        for (int i = 0; i < count; ++i) {
            mEnemies[i].SetGrade(nodeInfo.ListDescriptionCharacterGrade[i]);
        }
        count = nodeInfo.ListDescriptionCharacterStar.Count;
        if (count > mEnemies.Count) {
            count = mEnemies.Count;
        }
        for (int i = 0; i < count; ++i) {
            mEnemies[i].SetStar(nodeInfo.ListDescriptionCharacterStar[i]);
        }
        count = nodeInfo.ListDescriptionCharacterQuality.Count;
        if (count > mEnemies.Count) {
            count = mEnemies.Count;
        }
        for (int i = 0; i < count; ++i) {
            mEnemies[i].SetQuality(nodeInfo.ListDescriptionCharacterQuality[i]);
        }
        count = nodeInfo.ListDescriptionCharacterID.Count;
        if (count > mEnemies.Count) {
            count = mEnemies.Count;
        }
        for (int i = count; i < mEnemies.Count; ++i) {
            mEnemies[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows up to seven item icons; IDs with no item info hide their slot, as do slots past the
    /// list's end.
    /// </summary>
    void _FillItems(List<string> listItemID) {
        int count = listItemID.Count;
        if (count > mItems.Count) {
            count = mItems.Count;
        }
        for (int i = 0; i < count; ++i) {
            JItemInfo info = CDataManager.Instance.GetItemInfo(listItemID[i]);
            if (info != null) {
                mItems[i].transform.parent.gameObject.SetActive(true);
                mItems[i].sprite = CUGUIAssetManager.LoadAvatar(info.AvatarID);
            } else {
                mItems[i].transform.parent.gameObject.SetActive(false);
            }
        }
        for (int i = count; i < mItems.Count; ++i) {
            mItems[i].transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A negative star count hides all stars. Otherwise star i is lit when i &lt; star, so 2 lights
    /// the first two. Elite nodes use the elite sprite set for their tab number.
    /// </summary>
    public void SetStars(int star) {
        if (star < 0) {
            for (int i = 0; i < mStars.Count; ++i) {
                mStars[i].gameObject.SetActive(false);
            }
            return;
        }

        for (int i = 0; i < mStars.Count; ++i) {
            mStars[i].gameObject.SetActive(true);
            // Elite Campaign has differrence status star
            if (mNodeInfo.Type == ENodeType.Campaign_Elite) {
                int eliteTabIndex = ((mNodeInfo._ID - 20001) / 1000) - 1;
                if (eliteTabIndex < 0) {
                    JLog.Log(-1, "[CPackNodeInfoPanel] - eliteTabIndex is negative");
                    return;
                }
                mStars[i].sprite = CUGUIAssetManager.LoadEliteStarStatus((i < star), eliteTabIndex + 1);
            } else {
                mStars[i].sprite = CUGUIAssetManager.LoadStarStatus((i < star));
            }
        }
    }

    // Return true if player have enough energy for this nodeInfo
    bool CheckEnoughEnergy(int number = 1) {
        if (JUserProfile.Instance.Energy.Quantity < (mNodeInfo.RequiredEnergy * number)) {
            CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_nodeinfo_txtOutOfEnergyTitle"),
                              CLanguageManager.LoadKey("_nodeinfo_txtOutOfEnergyContent"), CLanguageManager.LoadKey("txtNo"),
                          CLanguageManager.LoadKey("txtYes"));

            popup.SetAction(null, _OnClickEnergyYes);
            return false;
        }
        return true;
    }

    // Return true if node dont have constraint with Normal campaign 
    // or Normal campaign star >= constraint star
    bool CheckNodeConstraint() {
        // return true for tutorial campaign beacause fist Campaign has no constraint star
        if (mNodeInfo.Constraint == null) {
            return true;
        }
        foreach (KeyValuePair<int, int> c in mNodeInfo.Constraint) {
            int constrainCampaignNodeID = c.Key;
            int constrainCampaignRequireStar = c.Value;
            // Check Star for Normal campaign
            JCampaignNode limitNode = JUserProfile.Instance.Campaign.GetNode(constrainCampaignNodeID);
            if (limitNode == null) {
                return false;
            }
            if (limitNode.Star < constrainCampaignRequireStar) {
                int eliteTabIndex = ((mNodeInfo._ID - 20001) / 1000) - 1;
                // Constraint Dialog box
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
                string constraint_title = CLanguageManager.LoadKey("_nodeinfo_nodeConstraintTitle");
                string constraint_content_1 = CLanguageManager.LoadKey("_nodeinfo_nodeConstraintContent_1");
               switch (eliteTabIndex) {
                    case 0:
                        constraint_content_1 += CLanguageManager.LoadKey("_nodeinfo_nodeConstraintNormalType") + " " + CLanguageManager.LoadKey("_nodeinfo_nodeConstraintContent_2");
                        break;
                    case 1:
                        constraint_content_1 += CLanguageManager.LoadKey("_nodeinfo_nodeConstraintEliteType") + " 1 " + CLanguageManager.LoadKey("_nodeinfo_nodeConstraintContent_2");
                        break;
                    case 2:
                        constraint_content_1 += CLanguageManager.LoadKey("_nodeinfo_nodeConstraintEliteType") + " 2 " + CLanguageManager.LoadKey("_nodeinfo_nodeConstraintContent_2");
                        break;
                    default:
                        constraint_content_1 += CLanguageManager.LoadKey("_nodeinfo_nodeConstraintNormalType") + " " + CLanguageManager.LoadKey("_nodeinfo_nodeConstraintContent_2");
                        break;
                }
                string constraint_confirm = CLanguageManager.LoadKey("_nodeinfo_nodeConstraintConfirm");
                popup.SetContent(constraint_title, constraint_content_1, constraint_confirm);
                return false;
            }
        }
        return true;
    }

    // Return true if Player has enough raid ticket
    bool CheckEnoughRaidTicket(int number = 1) {
        if (JUserProfile.Instance.RaidTicket < (number)) {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_nodeinfo_txtNotEnoughRaidTicketTitle"),
                             CLanguageManager.LoadKey("_nodeinfo_txtNotEnoughRaidTicketContent"),
                             CLanguageManager.LoadKey("txtCONFIRM"));
            return false;
        }
        return true;
    }

    // Return true if Player enough elite turn to play for this elite node
    bool CheckEnoughEliteTurn(int number = 1) {
        JCampaignEliteNode eliteNode = JUserProfile.Instance.Campaign.GetEliteNode(mNodeInfo._ID);
        if (eliteNode == null) {
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_nodeinfo_txtNotEnoughEliteTurn"), false);
            return false;
        }
        if (eliteNode.Turn < number) {
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_nodeinfo_txtNotEnoughEliteTurn"), false);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Value is raids times energy cost, e.g. 10 raids at 6 gives 60; VIP is padded to two digits,
    /// so 3 becomes "03". The rule and its data are appended to two parallel lists in the same
    /// order.
    /// </summary>
    void SendEnergyOutUseAnalyticReport() {
        // Send action to analytic
        m_endEnergyQuantity = JUserProfile.Instance.Energy.Quantity;
        // EnergyOut, Use, Campaign, endEnergyQuantity, Id_Avatar, Id_Level, Cd_AccountLevel, Cd_VIP, Node_ID, NodeTracking_ID,
        string eventName = "EnergyOut";
        string eventSpecific = "Use";
        string eventParameter = "Campaign";
        long eventValue = mRaidNumber * mNodeInfo.RequiredEnergy;
        string CD_AccountLevel = m_CDAccountLevel;
        string CD_VIP = (JUserProfile.Instance.VIP._VIP < 10) ? "0" + JUserProfile.Instance.VIP._VIP.ToString() :
            JUserProfile.Instance.VIP._VIP.ToString();
        string Node_ID = mNodeInfo._ID.ToString();
        string NodeTracking_ID = mNodeInfo.TrackingID;

        CEnergyOutUseReportData data = new CEnergyOutUseReportData(eventName, eventSpecific, eventParameter, eventValue, CD_AccountLevel, 
            CD_VIP, Node_ID, NodeTracking_ID);
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.
            ReportEnergyOutUse);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(data);
    }
}
