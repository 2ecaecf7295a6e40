/*
 * Shows a shop item's details in a popup and runs its purchase. Refresh stores the chosen item and
 * picks a display object, which fills in the name, the icon and a price tinted by whether the
 * player can pay. Confirm checks the balance, charges the local profile, grants the reward, and
 * queues a buy action that is flushed to the server. When the flush reports success, the shop row
 * is disabled and up to three analytics reports are queued, each gated by the item's currency.
 * OnInit must run before Refresh because the displays are built on ParentPanel, and Refresh must
 * run before OnExit, which hides the current display.
 */
using JCore;
using UnityEngine;
using UnityEngine.UI;

public class CShopItemInfoPopupV2 : CUGUIBase
{
    /// <summary>
    /// Item currently shown; set by Refresh and read by OnConfirmClick for its currency, price,
    /// reward and ID.
    /// </summary>
    private JShopItemInfo mShopItemInfo;
    private CShopMainPanel.ShopItem mShopItem;
    /// <summary>
    /// Display built by Refresh for the current item; OnExit calls its Hide, so it must be set
    /// before the popup exits.
    /// </summary>
    private BaseItemShopDisplay mCurrentItemInfoDisplay;
    private CUGUIButton mHideLayer;
    private CUGUIButton mExit;
    private CUGUIButton mConfirm;
    /// <summary>
    /// Shop pack name passed to Refresh; sent with the buy action and used as the item type in the
    /// two currency reports.
    /// </summary>
    private string mShopPack;
    /// <summary>
    /// Copy of the item taken at confirm time and read by the analytics methods in the buy
    /// callback, so the reports describe the confirmed item even if Refresh replaces mShopItemInfo
    /// in the meantime; cleared after the reports are queued.
    /// </summary>
    private JShopItemInfo trackingShopItemInfo;
    public CShopMainPanel ShopMainPanel;

    public CShopItemInfoPopupV2(
        int id,
        string name,
        CUGUIManager.UGUIState state)
      : base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        // Reuses the panel if it already exists under PopupPanel; otherwise OnCreate builds it
        // from the name and the lookup is repeated.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopItemInfo");
        if (ParentPanel == null)
        {
            OnCreate("PopupShopItemInfo");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopItemInfo");
        }

        mHideLayer = CGameUtility.FindObject(ParentPanel, "layerImage").GetComponent<CUGUIButton>();
        mExit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        mConfirm = CGameUtility.FindObject(ParentPanel, "Confirm").GetComponent<CUGUIButton>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        // Listeners are added on each enter and all removed in OnExit, so enter and exit must
        // alternate or one click would run its handler twice.
        mHideLayer.OnButtonClick.AddListener(OnHidePopupClick);
        mExit.OnButtonClick.AddListener(OnHidePopupClick);
        mConfirm.OnButtonClick.AddListener(OnConfirmClick);
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape closes the popup the same way as the Exit button, except during the tutorial.
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnHidePopupClick(null);
        }
    }

    public override void OnExit()
    {
        mHideLayer.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        mConfirm.OnButtonClick.RemoveAllListeners();
        mCurrentItemInfoDisplay.Hide();
    }

    public override bool OnInvisible()
    {
        return true;
    }

    private void OnHidePopupClick(UnityEngine.EventSystems.PointerEventData arg)
    {
        HidePopup();
    }

    private void OnConfirmClick(UnityEngine.EventSystems.PointerEventData arg)
    {
        var shopInfo = mShopItemInfo;
        trackingShopItemInfo = shopInfo;
        // The currency string is parsed as an EProperties name to choose which profile field holds
        // the player's balance for this item.
        var enumResult = System.Enum.Parse(typeof(JUserProfile.EProperties), shopInfo.Currency);
        if (enumResult == null)
        {
            Debug.LogError("Not valid Currency " + shopInfo.Currency);
            return;
        }
        var property = (JUserProfile.EProperties)(int)enumResult;
        var playerMoney = (int)JUserProfile.Instance.GetField(property);
        // Example: a balance of 80 against a price of 100 shows the not-enough-money message and
        // stops before anything is charged; a balance of 100 passes, since only a strictly smaller
        // balance is refused.
        if (playerMoney < shopInfo.Price)
        {
            var popupMessage = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup");
            popupMessage.SetContent(CLanguageManager.LoadKey("_main_contentNotEnoughMoney"));
            return;
        }

        // The profile is charged and the reward granted locally before the server call; the online
        // action below carries only the shop ID and the pack.
        JUserProfile.Instance.SetField(property, playerMoney - shopInfo.Price);
        JUserProfile.Instance.AddReward(shopInfo.RewardID);

        var action = new JOnlineAction();
        action.Action = EOnlineAction.UserBuyItemInShopPack;
        action.Data["shopID"] = shopInfo._ID;
        action.Data["shopPack"] = mShopPack;
        JAccount.Instance.AddOnlineAction(action);
        // FlushAction sends the queued action and calls OnBuyItemComplete with the result; the
        // loading popup shown next is hidden in that callback.
        JAccount.Instance.FlushAction(OnBuyItemComplete);
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
    }

    /// <summary>
    /// Handles the server result. The popup closes either way; on success the shop row is disabled
    /// and analytics are queued, and on failure a dialog reports that the purchase failed.
    /// </summary>
    private void OnBuyItemComplete(bool val)
    {
        CUGUIManager.Instance.HideLoading();
        HidePopup();
        if (val == true)
        {
            mShopItem.SetEnable(false);
            // The reports run once per confirm, because trackingShopItemInfo is cleared right
            // after them.
            if (trackingShopItemInfo != null)
            {
                SendCharSoulStonePurchaseAnalyticReport();
                SendCoinOutPurchaseShopDetailAnalyticReport();
                SendCrusadeCoinOutPurchaseShopDetailAnalyticReport();
                trackingShopItemInfo = null;
            }
        }
        else
        {
            var popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            popup.SetContent("Notification", "Buy failed", "Ok");
            popup.SetAction(null);
        }
    }

    /// <summary>
    /// Queues a soul stone purchase report only when the tracking note, split on '|', has at least
    /// two parts and the second part contains "sou"; for example, the note "X|souY" gives the event
    /// "CharSoulStone_X" and the item name "souY".
    /// </summary>
    private void SendCharSoulStonePurchaseAnalyticReport()
    {
        var trackingNotes = trackingShopItemInfo.TrackingNote.Split('|');
        if (trackingNotes.Length < 2) return;
        if (!trackingNotes[1].Contains("sou")) return;

        var gameEvent = "CharSoulStone_" + trackingNotes[0];
        var action = "Purchase";
        var shopType = string.Empty;
        long quantity = 0;
        string item1Name = trackingNotes[1];
        // Level is padded to three digits: 7 becomes "007", 42 becomes "042", and 150 stays "150";
        // the second assignment overrides the first for levels 10 to 99.
        var userLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        userLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ?
            "0" + JUserProfile.Instance.Level.ToString() :
            userLevel;
        // VIP level is padded to two digits, so 3 becomes "03" and 12 stays "12".
        var vipLevel = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        var item2Name = trackingShopItemInfo.TrackingID;
        string coinOut;
        string gemsOut;
        string coinIn;

        var enumResult = System.Enum.Parse(typeof(JUserProfile.EProperties), trackingShopItemInfo.Currency);
        if (enumResult == null)
        {
            Debug.LogError("Not valid Currency " + trackingShopItemInfo.Currency);
            return;
        }
        var property = (JUserProfile.EProperties)(int)enumResult;
        // Shop type follows the currency: Gold, AGold and MGold map to the normal, arena and
        // crusade shops, and any other currency leaves it empty.
        if (property == JUserProfile.EProperties.Gold)
        {
            shopType = "NormalShop";
        }
        else if (property == JUserProfile.EProperties.AGold)
        {
            shopType = "ArenaShop";
        }
        else if (property == JUserProfile.EProperties.MGold)
        {
            shopType = "CrusadeShop";
        }

        quantity = trackingShopItemInfo.Quanity;
        // The price goes into exactly one of these three fields, chosen by currency (Gold to
        // coinIn, MGold to gemsOut, AGold to coinOut), and the other two get "0"; any other
        // currency leaves all three at "0".
        coinIn = property == JUserProfile.EProperties.Gold ? trackingShopItemInfo.Price.ToString() : "0";
        gemsOut = property == JUserProfile.EProperties.MGold ? trackingShopItemInfo.Price.ToString() : "0"; 
        coinOut = property == JUserProfile.EProperties.AGold ? trackingShopItemInfo.Price.ToString() : "0";
        var report = new CCharSoulStonePurchaseReportData(gameEvent, action, shopType, quantity,
            item1Name, userLevel, vipLevel, item2Name, coinOut, gemsOut, coinIn);

        // The rule and its data are added together, so the two manager lists grow in step.
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharSoulStonePurchase);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(report);
    }

    /// <summary>
    /// Queues a coin-spend report for Gold purchases only.
    /// </summary>
    private void SendCoinOutPurchaseShopDetailAnalyticReport()
    {
        var enumResult = System.Enum.Parse(typeof(JUserProfile.EProperties), trackingShopItemInfo.Currency);
        if (enumResult == null)
        {
            Debug.LogError("Not valid Currency " + trackingShopItemInfo.Currency);
            return;
        }
        var property = (JUserProfile.EProperties)(int)enumResult;
        if (property != JUserProfile.EProperties.Gold)
        {
            return;
        }

        var trackingNotes = trackingShopItemInfo.TrackingNote.Split('|');
        // A two-part note must contain "sou" in its second part or the report is refused with an
        // error; notes with one part, or with three or more parts, are accepted.
        if (trackingNotes.Length == 2 && !trackingNotes[1].Contains("sou"))
        {
            Debug.LogError("[CShopItemInfoPopupV2] GA error message - Invalid tracking note " +
                trackingShopItemInfo._ID + " " + trackingShopItemInfo.TrackingNote);
            return;
        }

        string gameEvent = "Currency_CoinOut";
        string action = "Purchase";
        string itemType = mShopPack;
        long item1Num = trackingShopItemInfo.Price;
        string userLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        userLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : userLevel;
        string vipLevel = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        // The item name is the second part of a two-part note and the first part otherwise, so
        // "A|souB" gives "souB" and "A|B|C" gives "A".
        string item2Name = trackingNotes.Length == 2 ? trackingNotes[1] : trackingNotes[0];
        string item2SubCategory = trackingShopItemInfo.TrackingID;
        var report = new CCoinOutPurchaseShopDetailReportData(gameEvent, action, itemType, item1Num, userLevel, vipLevel, item2Name, item2SubCategory);

        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinOutPurchaseShopDetail);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(report);
    }

    /// <summary>
    /// Applies the same checks and fields as the Gold report above, but only for MGold purchases,
    /// and adds the player name.
    /// </summary>
    private void SendCrusadeCoinOutPurchaseShopDetailAnalyticReport()
    {
        var enumResult = System.Enum.Parse(typeof(JUserProfile.EProperties), trackingShopItemInfo.Currency);
        if (enumResult == null)
        {
            Debug.LogError("Not valid Currency " + trackingShopItemInfo.Currency);
            return;
        }
        var property = (JUserProfile.EProperties)(int)enumResult;
        if (property != JUserProfile.EProperties.MGold)
        {
            return;
        }

        var trackingNotes = trackingShopItemInfo.TrackingNote.Split('|');
        if (trackingNotes.Length == 2 && !trackingNotes[1].Contains("sou"))
        {
            Debug.LogError("[CShopItemInfoPopupV2] GA error message - Invalid tracking note " +
                trackingShopItemInfo._ID + " " + trackingShopItemInfo.TrackingNote);
            return;
        }

        string gameEvent = "Currency_CrusadeCoinOut";
        string action = "Purchase";
        string itemType = mShopPack;
        long item1Num = trackingShopItemInfo.Price;
        string userLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        userLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : userLevel;
        string vipLevel = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string item2Name = trackingNotes.Length == 2 ? trackingNotes[1] : trackingNotes[0];
        string item2SubCategory = trackingShopItemInfo.TrackingID;
        // Player name with every "anonymous:" occurrence removed.
        string item3Name = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        var report = new CCrusadeCoinOutPurchaseShopDetailReportData(gameEvent, action, itemType, item1Num, 
            userLevel, vipLevel, item2Name, item2SubCategory, item3Name);

        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(
            CAnalyticReportManager.Instance.AnalyticReportRule.ReportCrusadeCoinOutPurchaseShopDetail);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(report);
    }

    public void HidePopup()
    {
        // Closes the popup by setting State to OnExit instead of deactivating the panel here.
        State = CUGUIManager.UGUIState.OnExit;
    }

    /// <summary>
    /// Must be called after OnInit because the displays search ParentPanel; a new display object is
    /// built on every call.
    /// </summary>
    public void Refresh(CShopMainPanel.ShopItem shopItem, string shopPack)
    {
        mShopItem = shopItem;
        mShopItemInfo = shopItem.shopInfo;
        // Exactly one reward entry gets the single-item layout; zero or several entries get the
        // package layout.
        if (shopItem.shopInfo.GetRewardInfo().ListItem.Count == 1)
        {
            mCurrentItemInfoDisplay = new CSingleItemShopDisplay(this, ParentPanel);
        }
        else
        {
            mCurrentItemInfoDisplay = new CPackageItemShopDisplay(this, ParentPanel);
        }
        // The item ID argument is passed empty; the base Show does not read it.
        mCurrentItemInfoDisplay.Show(mShopItemInfo, string.Empty);
        mShopPack = shopPack;
    }

    /// <summary>
    /// Shared part of the two display layouts: it finds the common widgets, hides both layout roots
    /// on Show so the subclass can enable its own, and sets the price text and colour.
    /// </summary>
    public class BaseItemShopDisplay
    {
        protected GameObject RootPanel;
        protected GameObject SingleRoot;
        protected GameObject MultipleRoot;

        protected GameObject mPromotion;
        protected Image mIcon;
        protected Text mPrice;
        protected JShopItemInfo mShopItemInfo;
        protected CShopItemInfoPopupV2 mPopup;

        /// <summary>
        /// The constructor does not call Init; each subclass constructor calls it, and Show needs
        /// the widgets Init finds.
        /// </summary>
        public BaseItemShopDisplay(CShopItemInfoPopupV2 popup, GameObject RootObject)
        {
            mPopup = popup;
            RootPanel = RootObject;
        }

        protected virtual void Init()
        {
            mPromotion = CGameUtility.FindObject(RootPanel, "Promotion");
            mIcon = CGameUtility.FindObject(RootPanel, "Icon").GetComponent<Image>();
            mPrice = CGameUtility.FindObject(RootPanel, "txtPrice").GetComponent<Text>();
            SingleRoot = CGameUtility.FindObject(RootPanel, "Single");
            MultipleRoot = CGameUtility.FindObject(RootPanel, "Multiple");
        }

        public virtual void Show(JShopItemInfo shopItemInfo, string itemID)
        {
            // Both roots are hidden first; subclasses call this base Show and then activate only
            // their own root.
            SingleRoot.SetActive(false);
            MultipleRoot.SetActive(false);
            mShopItemInfo = shopItemInfo;
            UpdatePromotion();
            UpdatePrice();
        }

        public virtual void Hide()
        {
        }

        protected void UpdatePromotion()
        {
			// The promotion marker is always hidden here.
			mPromotion.SetActive(false);
        }

        protected void UpdatePrice()
        {
            mIcon.sprite = CUGUIAssetManager.LoadItemIcon(mShopItemInfo.Currency);
            // The text shows DisplayPrice, while the colour test below uses Price.
            mPrice.text = mShopItemInfo.DisplayPrice.ToString();

            Color resultColor;
            var enumResult = System.Enum.Parse(typeof(JUserProfile.EProperties), mShopItemInfo.Currency);
            if (enumResult == null)
            {
                Debug.LogError("Not valid Currency " + mShopItemInfo.Currency);
                return;
            }
            var property = (JUserProfile.EProperties)(int)enumResult;
            var playerMoney = (int)JUserProfile.Instance.GetField(property);
            // Red when the price exceeds the balance, for example a price of 100 against 80; an
            // equal balance gets the pale yellow colour, matching the confirm check, which lets
            // that purchase go through.
            if (mShopItemInfo.Price > playerMoney)
            {
                resultColor = new Color(1f, 0f, 0f, 1f);
            }
            else
            {
                resultColor = new Color(1f, 0.99f, 0.75f, 1f);
            }

            mPrice.color = resultColor;
        }
    }
}
