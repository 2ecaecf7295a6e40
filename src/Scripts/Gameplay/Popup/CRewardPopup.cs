/*
 * Shows a reward popup by filling a fixed pool of icon-and-amount slots from a JReward. A caller
 * sets the reward with SetReward and may override the title, description, button and close action
 * before the popup becomes visible. OnInit gathers the slots from the "Rewards" and "Rewards_2"
 * children. OnEnter lays the slots out through _Refresh and queues an analytics report, and
 * OnVisible applies default texts for anything not already set. _CountReward and _Refresh test the
 * same reward fields in the same way, so the count used for layout matches the entries _Refresh
 * tries to place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CRewardPopup : CUGUIBase
{
    /// <summary>
    /// Wraps one reward slot: the slot object itself must carry a Text for the amount, and its
    /// first child must carry an Image for the icon.
    /// </summary>
    public class Reward
    {
        private GameObject mObject     = null;
        private Text       mAmount     = null;
        private Image      mIcon       = null;

        public Reward(GameObject obj)
        {
            mObject = obj;
            mAmount = obj.GetComponent<Text>();
            mIcon = obj.transform.GetChild(0).GetComponent<Image>();
        }

        /// <summary>
        /// Toggles the container that holds this slot, not the slot itself; _AdjustIndex uses it to
        /// reveal the container of slot 4.
        /// </summary>
        public void ShowParent()
        {
            mObject.transform.parent.gameObject.SetActive(true);
        }

        public void HideParent()
        {
            mObject.transform.parent.gameObject.SetActive(false);
        }

        public void Show()
        {
            mObject.SetActive(true);
        }

        public void Hide()
        {
            mObject.SetActive(false);
        }

        /// <summary>
        /// The amount gets an "x " prefix, so 250 is shown as "x 250".
        /// </summary>
        public void Load(Sprite sprite, int amount)
        {
            mIcon.sprite   = sprite;
            mAmount.text = "x " + amount;
        }
    }

    private Text                mPopupName      = null;
    private Text                mButtonName     = null;
    private Text                mDescription    = null;
    /// <summary>
    /// Slots in scene order, those under "Rewards" first and then those under "Rewards_2"; _Refresh
    /// fills them by position.
    /// </summary>
    private List<Reward>        mListReward     = new List<Reward>();

    private Image[]             mRewardIcons    = null;

    private CUGUIButton         mConfirm        = null;

    /// <summary>
    /// Reward being displayed; it must be set through SetReward before OnEnter, because _Refresh
    /// and the analytics report read its fields directly.
    /// </summary>
    private JReward             mReward         = null;
    /// <summary>
    /// Optional close handler; when set, OnClickClose runs it instead of switching to OnExit.
    /// </summary>
    private Action              mAction         = null;

    /// <summary>
    /// mIndex is the next slot to fill, mQuantity the number of rewards counted before filling
    /// (used by _AdjustIndex), and mMaxQuantity the number of slots.
    /// </summary>
    private int                 mIndex          = 0;
    private int                 mQuantity       = 0;
    private int                 mMaxQuantity    = 0;

    /// <summary>
    /// Each flag stays true until its Set method runs once, and later calls do nothing until OnInit
    /// resets it. A caller can therefore set a custom title, description or button before
    /// OnVisible, and OnVisible's default-argument calls leave those values in place.
    /// </summary>
    private bool mIsSetTitle       = true;
    private bool mIsSetDescription = true;
    private bool mIsSetButton      = true;

    public CRewardPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state)
    { }

    public override void OnInit()
    {
        base.OnInit();

        // Reuses an existing "PopupReward" under the popup panel; otherwise it creates one through
        // OnCreate and searches again.
        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupReward");

        if (ParentPanel == null) 
        { 
            OnCreate("PopupReward"); 
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupReward"); 
        }

        GameObject board = CGameUtility.FindObjectChild(ParentPanel, "Board");

        mConfirm = CGameUtility.FindObjectChild(board, "Confirm").GetComponent<CUGUIButton>();
        mButtonName = CGameUtility.FindObjectChild(mConfirm.gameObject, "Text").GetComponent<Text>();

        mPopupName = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(board, "Title"), "Text").GetComponent<Text>();

        GameObject rewardPanel = CGameUtility.FindObjectChild(board, "Reward");

        mDescription = CGameUtility.FindObjectChild(rewardPanel, "Description").GetComponent<Text>();

        // Cleared first so that running OnInit again does not append a second set of slot
        // wrappers.
        mListReward.Clear();

        GameObject rewards = CGameUtility.FindObjectChild(rewardPanel, "Rewards");

        for (int i = 0; i < rewards.transform.childCount; i++)
        {
            mListReward.Add(new Reward(rewards.transform.GetChild(i).gameObject));
        }

        rewards = CGameUtility.FindObjectChild(rewardPanel, "Rewards_2");

        for (int i = 0; i < rewards.transform.childCount; i++)
        {
            mListReward.Add(new Reward(rewards.transform.GetChild(i).gameObject));
        }

        // The "Rewards_2" container starts hidden; the only code here that activates a slot's
        // container is ShowParent, called from _AdjustIndex.
        rewards.gameObject.SetActive(false);
        
        mAction = null;

        mIsSetTitle = true;
        mIsSetDescription = true;
        mIsSetButton = true;
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        // Paired with RemoveAllListeners in OnExit, so reopening the popup does not stack
        // duplicate click handlers.
        mConfirm.OnButtonClick.AddListener(OnClickClose);

        _Refresh();

        // Send coin in report
        SendCoinInRewardAnalyticReport();
    }

    /// <summary>
    /// Loads the tutorial menu for this popup during the tutorial, then applies the default title,
    /// description and button; any of these already set by the caller is kept because its flag is
    /// already cleared.
    /// </summary>
    public override bool OnVisible()
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }

        SetTitle();
        SetDescription();
        SetButton();

        return true;
    }

    public override void OnExit()
    {
        mConfirm.OnButtonClick.RemoveAllListeners();
    }

    public override void OnUpdateUGUI(float dt)
    {
        // Escape acts like pressing Confirm, but only outside the tutorial.
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            if (JUserProfile.Instance.IsTutorial() == false)
            {
                OnClickClose(null);
            }
        }
    }

    void OnClickClose(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }

        // A custom action replaces the close, so it must change the state itself if the popup is
        // meant to close.
        if (mAction != null)
        {
            mAction();
        }
        else
        {
            State = CUGUIManager.UGUIState.OnExit;
        }
    }

    public void SetTitle(string titleKey = "_main_titleReward")
    {
        if (mIsSetTitle == true)
        {
            mIsSetTitle = false;
            mPopupName.text = CLanguageManager.LoadKey(titleKey);
        }
    }

    /// <summary>
    /// A null or empty key hides the description, so the default argument passed by OnVisible hides
    /// it unless a caller already set one.
    /// </summary>
    public void SetDescription(string desKey="")
    {
        if (mIsSetDescription == true)
        {
            mIsSetDescription = false;

            if (desKey != null && 0 < desKey.Length)
            {
                mDescription.gameObject.SetActive(true);
                mDescription.text = CLanguageManager.LoadKey(desKey);
            }
            else
            {
                mDescription.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Loads the button sprite by name from the general atlas, sets whether the button can be
    /// pressed, and localizes its label.
    /// </summary>
    public void SetButton(string texture="N_BTT_yellow_a", string buttonKey= "_main_btnConfirm", bool isEnable = true)
    {
        if (mIsSetButton == true)
        {
            mIsSetButton = false;
            mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General(texture));
            mConfirm.SetEnable(isEnable);
            mButtonName.text = CLanguageManager.LoadKey(buttonKey);
        }
    }

    public void SetAction(Action action = null)
    {
        mAction = action;
    }

    /// <summary>
    /// A null reward is not stored; OnClickClose runs at once instead, which calls mAction if one
    /// is set.
    /// </summary>
    public void SetReward(JReward reward)
    {
        if (reward != null)
        {
            mReward = reward;
        }
        else
        {
            OnClickClose(null);
        }
    }

    /// <summary>
    /// Loads into the existing JReward when there is one, so whether earlier values survive depends
    /// on how LoadJSON treats fields missing from rewardData.
    /// </summary>
    public void SetReward(Dictionary<string, object> rewardData)
    {
        if (mReward == null)
        {
            mReward = new JReward();
        }

        mReward.LoadJSON(rewardData);
    }


    /// <summary>
    /// Hides every slot, then fills slots in a fixed order: currencies, account experience and
    /// tickets first, then items, graduated items and characters. Each entry with a nonzero amount
    /// takes the next slot, and entries beyond the last slot are dropped.
    /// </summary>
    private void _Refresh()
    {
        mIndex = 0;

        mQuantity = _CountReward();

        mMaxQuantity = mListReward.Count;

        for (int i = 0; i < mMaxQuantity; ++i)
        {
            mListReward[i].Hide();
        }

        if (mReward.AGold != 0)
        {
            _LoadCurrency("AGold", mReward.AGold);
        }

        if (mReward.MGold != 0)
        {
            _LoadCurrency("MGold", mReward.MGold);
        }

        if (mReward.Diamond != 0)
        {
            _LoadCurrency("Diamond", mReward.Diamond);
        }

        if (mReward.Gold != 0)
        {
            _LoadCurrency("Gold", mReward.Gold);
        }

        if (mReward.Energy != 0)
        {
            _LoadCurrency("Energy", mReward.Energy);
        }

        if (mReward.GuildPoint != 0)
        {
            _LoadCurrency("GuildPoint", mReward.GuildPoint);
        }

        if (mReward.GuildCoin != 0)
        {
            _LoadCurrency("GuildCoin", mReward.GuildCoin);
        }

        if (mReward.AccountExp != null && mReward.AccountExp.IncExp != 0)
        {
            _LoadCurrency("AccountExp", mReward.AccountExp.IncExp);
        }

        if (mReward.RaidTicket != 0)
        {
            _LoadCurrency("RaidTicket", mReward.RaidTicket);
        }

        // AssaultTicket is shown with the "ArenaTicket" image.
        if (mReward.AssaultTicket != 0)
        {
            _LoadCurrency("ArenaTicket", mReward.AssaultTicket);
        }

        if (mReward.CrusadeTicket != 0)
        {
            _LoadCurrency("CrusadeTicket", mReward.CrusadeTicket);
        }

        if (mReward.CrusadeSpecialTicket != 0)
        {
            _LoadCurrency("CrusadeSpecialTicket", mReward.CrusadeSpecialTicket);
        }

        if (mReward.ListItemInfo != null)
        {
            // Items are grouped by ID through GetItemStatistical, so each distinct ID takes one
            // slot showing its combined count.
            Dictionary<string, int> itemInfos = new Dictionary<string, int>();
            mReward.GetItemStatistical(itemInfos);

            foreach(var item in itemInfos)
            {
                _LoadItem(item.Key, item.Value);
            }
        }

        if (mReward.ListGraduatedItemInfo != null)
        {
            Dictionary<string, int> itemInfos = new Dictionary<string, int>();
            mReward.GetGraduatedItemStatistical(itemInfos);

            foreach (var item in itemInfos)
            {
                _LoadItem(item.Key, item.Value);
            }
        }

        if (mReward.ListCharacter != null)
        {
            // Each character takes its own slot with amount 1, even when the same ID appears more
            // than once.
            for (int j = 0; j < mReward.ListCharacter.Count; ++j)
            {
                _LoadCharacter(mReward.ListCharacter[j], 1);
            }
        }
    }

    /// <summary>
    /// Mirrors the conditions in _Refresh without loading anything. The count therefore includes
    /// items and characters whose info lookup later fails and which never take a slot.
    /// </summary>
    private int _CountReward()
    {
        int quantity = 0;

        if (mReward.AGold != 0)
        {
            quantity++;
        }

        if (mReward.MGold != 0)
        {
            quantity++;
        }

        if (mReward.Diamond != 0)
        {
            quantity++;
        }

        if (mReward.Gold != 0)
        {
            quantity++;
        }

        if (mReward.Energy != 0)
        {
            quantity++;
        }

        if (mReward.GuildPoint != 0)
        {
            quantity++;
        }

        if (mReward.GuildCoin != 0)
        {
            quantity++;
        }

        if (mReward.AccountExp != null && mReward.AccountExp.IncExp != 0)
        {
            quantity++;
        }

        if (mReward.RaidTicket != 0)
        {
            quantity++;
        }

        if (mReward.AssaultTicket != 0)
        {
            quantity++;
        }

        if (mReward.CrusadeTicket != 0)
        {
            quantity++;
        }

        if (mReward.CrusadeSpecialTicket != 0)
        {
            quantity++;
        }

        if (mReward.ListItemInfo != null)
        {
            Dictionary<string, int> itemInfos = new Dictionary<string, int>();
            mReward.GetItemStatistical(itemInfos);
            foreach (var item in itemInfos)
            {
                quantity++;
            }
        }

        if (mReward.ListGraduatedItemInfo != null)
        {
            Dictionary<string, int> itemInfos = new Dictionary<string, int>();
            mReward.GetGraduatedItemStatistical(itemInfos);
            foreach (var item in itemInfos)
            {
                quantity++;
            }
        }

        if (mReward.ListCharacter != null)
        {
            quantity += mReward.ListCharacter.Count;
        }

        return quantity;
    }

    /// <summary>
    /// The icon is the general avatar image keyed by the currency name; the index advances only
    /// after the slot has been loaded.
    /// </summary>
    private void _LoadCurrency(string type, int amount)
    {
        _AdjustIndex();

        if (mIndex < mListReward.Count)
        {
            mListReward[mIndex].Load(CDataManager.Instance.GeneralInfo.Avatar.GetImage(type), amount);
            mListReward[mIndex++].Show();
        }
    }

    private void _LoadItem(string id, int amount)
    {
        _AdjustIndex();

        if (mIndex < mListReward.Count)
        {
            // When the info is missing, nothing is shown and mIndex stays put, so the next reward
            // takes this slot.
            JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(id);

            if (itemInfo != null)
            {
                mListReward[mIndex].Load(itemInfo.Avatar, amount);
                mListReward[mIndex++].Show();
            }
        }
    }

    private void _LoadCharacter(string id, int amount)
    {
        _AdjustIndex();

        if (mIndex < mListReward.Count)
        {
            JCharacterInfo characterInfo = CDataManager.Instance.GetCharacterInfo(id);

            if (characterInfo != null)
            {
                mListReward[mIndex].Load(characterInfo.Avatar, amount);
                mListReward[mIndex++].Show();
            }
        }
    }

    /// <summary>
    /// With 5 or 6 rewards, slot 3 is skipped: after slots 0, 1 and 2 are filled, the index jumps
    /// to 4. Five rewards therefore fill slots 0, 1, 2, 4 and 5, and slot 3 stays hidden; with 4 or
    /// 7 rewards no slot is skipped. Whenever the next slot is 4, its container is activated before
    /// it is filled.
    /// </summary>
    private void _AdjustIndex()
    {
        if (mQuantity == 5 || mQuantity == 6)
        {
            if (mIndex == 3)
            {
                mIndex = 4;
            }
        }

        if (mIndex == 4)
        {
            mListReward[4].ShowParent();
        }
    }

    /// <summary>
    /// Queues a coin-in analytics entry only when the reward contains Gold, adding the report rule
    /// and its data to the manager's two lists together.
    /// </summary>
    void SendCoinInRewardAnalyticReport()
    {
        if (mReward.Gold > 0)
        {
            string actionType       = "Currency_CoinIn";
            string currencyType     = "Reward";
            string spentArea        = "Quest";
            long amount             = mReward.Gold;
            // The level is zero-padded to three digits: 7 gives "007", 42 gives "042", and 150
            // stays "150". The VIP level is padded to two digits, so 3 gives "03".
            string playerLevel      = (JUserProfile.Instance.Level < 10)                                           ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
            playerLevel             = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100)     ? "0" + JUserProfile.Instance.Level.ToString() : playerLevel;
            string playerVipLevel   = (JUserProfile.Instance.VIP._VIP < 10)                                        ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
            string rewardType       = mReward.TrackingID;

            CCoinInRewardReportData reportData = new CCoinInRewardReportData(actionType, currencyType, spentArea, amount, playerLevel, playerVipLevel, rewardType);

            CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinInReward);
            CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportData);
        }
    }
}
