/*
 * Fills the shop's scrolling grid with the items of one catalog's shop pack. Refresh clears the
 * previous entries, fetches the pack from the user profile and builds a ShopItem for each pack
 * item on a pooled "S1" UI object. Items the pack says cannot be bought are marked sold out. Each
 * ShopItem keeps a reference back to this panel so its info popups get the pack ID and can refresh
 * the panel. Update redraws the reset countdown, and the refresh-button listener is bound in
 * Refresh and removed in ClearAll.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JCore;
using System;

public class CShopMainPanel
{
    /// <summary>
    /// root, shopInfo and parent must be set before Init, because Init searches under root and the
    /// click handler reads parent's pack.
    /// </summary>
    public class ShopItem
    {
        public GameObject root;
        public JShopItemInfo shopInfo;
        public CShopMainPanel parent;

        CUGUIButton mShopButton;
        Text mItemNameText;
        Image mItemAvatar;
        Image mIcon;
        Text mPriceText;
        GameObject mSoldOut;
        public Animator animator;

        public ShopItem()
        {

        }

        public void Init()
        {
            mItemNameText = CGameUtility.FindObject(root, "Itemname").GetComponent<Text>();
            mItemAvatar = CGameUtility.FindObject(root, "Itemimg").GetComponent<Image>();
            mIcon = CGameUtility.FindObject(root, "Icon").GetComponent<Image>();
            mPriceText = CGameUtility.FindObject(root, "txtPrice").GetComponent<Text>();
            mSoldOut = CGameUtility.FindObject(root, "SoldOut");
            animator = mSoldOut.GetComponent<Animator>();
            mShopButton = CGameUtility.FindObject(root, "BtnBuy").GetComponent<CUGUIButton>();
            // Init adds this listener every time. ClearAll calls SetEnable(false), which removes
            // it, so a root reused by a later Refresh does not keep a stale handler.
            mShopButton.OnButtonClick.AddListener(OnShowInfoButtonClick);
        }

        public void RefreshDisplay()
        {
            mSoldOut.SetActive(false);

            // TradeItem is compared with the literal text "null". Only such items show a currency
            // icon and price; trade items hide both.
            if (shopInfo.TradeItem == "null")
            {
                mIcon.sprite = CUGUIAssetManager.LoadItemIcon(shopInfo.Currency);
                mPriceText.text = shopInfo.DisplayPrice.ToString();
                mIcon.gameObject.SetActive(true);
                mPriceText.gameObject.SetActive(true);
            }
            else
            {
                mIcon.gameObject.SetActive(false);
                mPriceText.gameObject.SetActive(false);
            }

            JRewardInfo rewardInfo = shopInfo.GetRewardInfo();
            mItemNameText.text = rewardInfo.Name;

            // Only the part of AvatarID before the first '@' is used, so "a@b" loads "a". If that
            // gives no sprite, the avatar of the DisplayItem's item, cut at '@' the same way, is
            // tried when DisplayItem is non-empty.
            mItemAvatar.sprite = CUGUIAssetManager.LoadAvatar(shopInfo.AvatarID.Split('@')[0]);

            if (mItemAvatar.sprite == null && shopInfo.DisplayItem.Equals(string.Empty) == false)
                mItemAvatar.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GetItemInfo(shopInfo.DisplayItem.Split('@')[0]).AvatarID);

        }

        private void OnShowInfoButtonClick(PointerEventData args)
        {
            // The currency check comes first, so a GreenMaterial item opens the green-market popup
            // even if it is also a trade item.
            if (shopInfo.Currency == "GreenMaterial")
            {
                var popup = CUGUIManager.Instance.ShowPopup("ShopGreenMarketInfoPopup", string.Empty) as CShopGreenMarketInfoPopup;

                popup.SetParent(parent);
                popup.SetShopInfo(shopInfo, parent.mShopPackInfo.ID);
                popup.SetShopItem(this);
            }
            else if (shopInfo.TradeItem != "null")
            {
                var popup = CUGUIManager.Instance.ShowPopup("ShopBlackMarketInfoPopup", string.Empty) as CShopBlackMarketInfoPopup;

                popup.SetParent(parent);
                popup.SetShopInfo(shopInfo, parent.mShopPackInfo.ID);
                popup.SetShopItem(this);
            }
            else
            {
                var popup = CUGUIManager.Instance.ShowPopup("ShopItemInfo", string.Empty) as CShopItemInfoPopupV2;

                popup.Refresh(this, parent.mShopPackInfo.ID);
                popup.ShopMainPanel = parent;
            }
        }

        private void OnBuyButtonClick(PointerEventData args)
        {
            JShopItemInfo data = shopInfo;
            // The currency text must name a JUserProfile.EProperties member, and the price is
            // checked against that field.
            var enumName = Enum.Parse(typeof(JUserProfile.EProperties), data.Currency);

            if (enumName == null)
            {
                Debug.LogError("Not valid Currency " + data.Currency);
                return;
            }

            JUserProfile.EProperties eCurrency = (JUserProfile.EProperties)enumName;

            int current = (int)JUserProfile.Instance.GetField(eCurrency);
            Debug.Log(current);
            if (current < data.Price)
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
                popup.SetContent("Error", "Not enough money",
                    CLanguageManager.LoadKey("Close"));
                return;
            }

            // The balance is deducted and the reward granted locally before the server call. For
            // example, 500 with a price of 120 leaves 380.
            JUserProfile.Instance.SetField(eCurrency, current - data.Price);
            JUserProfile.Instance.AddReward(data.RewardID);

            JOnlineAction action = new JOnlineAction();
            action.Action = EOnlineAction.UserBuyItemInShopPack;
            action.Data["shopID"] = data._ID;
            action.Data["shopPack"] = parent.mShopPackInfo.ID;

            JAccount.Instance.AddOnlineAction(action);
            JAccount.Instance.FlushAction(OnBuyItemComplete);

            CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
        }

        private void OnBuyItemComplete(bool val)
        {
            CUGUIManager.Instance.HideLoading();
            if (val)
            {
                // The rebuild passes defaultSoldOut false, so an item that became unbuyable plays
                // the "On" sold-out animation instead of the default one.
                parent.Refresh(parent.mShopPackInfo.ID, false);
            }
            else
            {
                var popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
                popup.SetContent("Notification", "Buy failed"
                    , "Ok");
                popup.SetAction(null);
            }
        }

        /// <summary>
        /// Enabling only hides the overlay and leaves listeners alone. Disabling removes the click
        /// listeners and plays one of two sold-out animations.
        /// </summary>
        internal void SetEnable(bool p, bool defaultSoldOut = true)
        {
            mSoldOut.SetActive(!p);

            if (!p)
            {
                mShopButton.OnButtonClick.RemoveAllListeners();

                if (defaultSoldOut)
                    animator.Play("FxShopPanel_SoldOut_Default");
                else
                    animator.Play("FxShopPanel_SoldOut_On");
            }
        }
    }

    private GameObject ParentPanel;
    private CUGUIScrollView ScrollView;
    private GameObject ShopItemContainer;
    private GridLayoutGroup mGrid;
    private GameObject mComingSoon;
    private Text mRemainingTimeTxt;
    private CUGUIButton mRefresh;

    public string Catalog;
    int ItemCount;

    private List<ShopItem> ListShopItems = new List<ShopItem>();

    public JShopPack.JShopPackItem mShopPackInfo;

    public CShopMainPanel(GameObject parent)
    {
        ParentPanel = parent;
    }

    public void OnInit()
    {
        GameObject objBG = CGameUtility.FindObject(ParentPanel, "PanelShop");

        ScrollView = CGameUtility.FindObject(objBG, "Scroll").GetComponent<CUGUIScrollView>();
        ShopItemContainer = CGameUtility.FindObject(objBG, "Slotitem");
        mGrid = ShopItemContainer.GetComponent<GridLayoutGroup>();
        mComingSoon = CGameUtility.FindObject(objBG, "txtComingSoon");
        mRemainingTimeTxt = CGameUtility.FindObject(objBG, "Text").GetComponent<Text>();
        mRefresh = CGameUtility.FindObject(objBG, "BtnNewTrade").GetComponent<CUGUIButton>();
    }

    public void Update()
    {
        if (mShopPackInfo == null) return;

        DateTime currentTime = DateTime.Now;
        // The countdown is the pack's ResetTime minus local DateTime.Now, recomputed on every
        // Update call once a pack is loaded.
        TimeSpan remainingTime = mShopPackInfo.ResetTime - currentTime;
        mRemainingTimeTxt.text = "Reset Time: " + JTextHelper.FormatDisplayTime(remainingTime, true);
    }

    public void OnEnter(string catalog)
    {
        Refresh(catalog);
    }

    private void OnRefreshButtonClick(PointerEventData arg0)
    {
        if (mShopPackInfo == null) return;

        var popup = CUGUIManager.Instance.ShowPopup("ShopPackRefresh") as CShopRefreshPopup;

        popup.UpdateShopPackage(mShopPackInfo);
        popup.SetParent(this);
    }

    private void OnRefreshItemComplete(bool obj)
    {
        CUGUIManager.Instance.HideLoading();

        if (obj)
        {
            // The rebuild reuses the stored Catalog and passes false, so sold-out items animate
            // in.
            Refresh(Catalog, false);

            var popup = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
            popup.SetContent("Notification", "Refresh shop success", "Ok");
            popup.SetAction(null);
        }
        else
        {
            var popup = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
            popup.SetContent("Notification", "Refresh shop failed", "Ok");
            popup.SetAction(null);
        }
    }

    public void Refresh(string catalog, bool defaultSoldOut = true)
    {
        Catalog = catalog;
        ClearAll();

        List<JShopItemInfo> listShopItems = new List<JShopItemInfo>();

        mShopPackInfo = JUserProfile.Instance.GetShopPack(catalog);
        // The "coming soon" text is shown first. If there is no pack for the catalog, Refresh
        // returns here with an empty grid, that text visible and no refresh listener bound.
        mComingSoon.SetActive(true);

        if (mShopPackInfo == null)
            return;

        listShopItems = mShopPackInfo.ListItems;

        ItemCount = listShopItems.Count;

        for (int i = 0; i < listShopItems.Count; i++)
        {
            ShopItem item = new ShopItem();
            JShopItemInfo data = listShopItems[i];

            item.shopInfo = data;
            item.parent = this;
            item.root = CPoolerManager.Instance.UseUGUI("S1");
            item.Init();
            item.RefreshDisplay();

            // CanBuyItemAtIndex is given the item's index within ListItems, so the sold-out state
            // depends on the list order.
            item.SetEnable(mShopPackInfo.CanBuyItemAtIndex(i), defaultSoldOut);

            ListShopItems.Add(item);
            ScrollView.AddItem(item.root);
        }

        if (ListShopItems.Count > 0)
            mComingSoon.SetActive(false);
        else
            mComingSoon.SetActive(true);

        // The scroll view is repositioned after all items are added and then scrolled back to the
        // start.
        ScrollView.Reposition(true);
        ScrollView.MoveToStart();

        // Binding here and removing in ClearAll keeps exactly one listener per Refresh.
        mRefresh.OnButtonClick.AddListener(OnRefreshButtonClick);
    }

    private void ClearAll()
    {
        for (int i = 0; i < ListShopItems.Count; i++)
        {
            // Discarded items are disabled with the default animation, which also removes their
            // click listeners.
            ListShopItems[i].SetEnable(false);
        }

        ListShopItems.Clear();

        ScrollView.RemoveAllItem();
        mRefresh.OnButtonClick.RemoveAllListeners();
    }

    public void OnInvisible()
    {
        ClearAll();
    }
}
