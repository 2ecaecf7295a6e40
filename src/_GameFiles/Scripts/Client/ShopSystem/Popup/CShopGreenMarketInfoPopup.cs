/*
 * Runs a popup that buys one shop pack entry by trading inventory items for their green material
 * value. OnInit finds the popup's widgets, and OnEnter wires the buttons, rebuilds the scrollable
 * grid of owned items and shows the current entry. Picking a grid tile opens the sell-info panel,
 * where increase and decrease change that item's count in mSubItemQuantity. RefreshMain then sums
 * GreenMaterial times count against the entry's Price and turns Buy on once the price is reached.
 * Buying sends an online action with the shop ID, pack ID and item counts. SetParent, SetShopInfo
 * and SetShopItem supply the fields that Refresh, the navigation buttons and OnBuyItemComplete
 * read, so they are expected to run before OnEnter.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MOBA;

public class CShopGreenMarketInfoPopup : CUGUIBase
{
    private CUGUIButton mBack;
    private CUGUIButton mBuy;
    private Image mItemAvatar;
    private Text mItemAmount;
    private Text mItemName;
    private Text mItemDescriptionLarge;
    /// <summary>
    /// Main progress bar and its "total/price" label, both written by RefreshMain.
    /// </summary>
    public Image mFill;
    public Text mProgress;
    private CUGUIButton mNext;
    private CUGUIButton mPrevious;
    private JShopItemInfo mShopInfo;
    private CShopMainPanel mShopMainPanel;
    private String mShopPackID;
    private List<CItemSmall> m_pItemCollection = new List<CItemSmall>();
    private JItem m_pSelectedItem;
    private CUGUIScrollView m_crvItem;
    /// <summary>
    /// Units of each owned item offered toward the price, keyed by the JItem reference. Decreasing
    /// never removes an entry, so an item can stay in the map with a count of zero.
    /// </summary>
    private Dictionary<JItem, int> mSubItemQuantity = new Dictionary<JItem, int>();
    private UnityEngine.GameObject mSellInfo;
    private Image mSubItemAvatar;
    private Text mSubItemAmount;
    private Text mSubItemName;
    private Text mGreenMaterialAmount;
    private CUGUIButton mSellInfoExit;
    private Text mSubQuantity;
    private Image mSubFill;
    private CUGUIButton mIncrease;
    private CUGUIButton mDecrease;
    /// <summary>
    /// Recomputed from scratch by each RefreshMain; OnIncreaseClick reads it to stop adding once
    /// the price is met.
    /// </summary>
    private int totalGreenMaterial = 0;
    /// <summary>
    /// Set by RefreshMain when the total reaches the price. While it is true, increases are blocked
    /// and Buy is active.
    /// </summary>
    private bool isCanBuy = false;
    public CShopGreenMarketInfoPopup(int id, String name, CUGUIManager.UGUIState state)
        : base(id, name, state, String.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        // Reuses an existing popup object under PopupPanel; otherwise it creates one with OnCreate
        // and looks it up again, so every widget lookup below has a parent.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopGreenMarketInfo");
        if (ParentPanel == null)
        {
            OnCreate("PopupShopGreenMarketInfo");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopGreenMarketInfo");
        }

        mBack = CGameUtility.FindObject(ParentPanel, "Back").GetComponent<CUGUIButton>();
        mBuy = CGameUtility.FindObject(ParentPanel, "btnBuy").GetComponent<CUGUIButton>();

        mItemAvatar = CGameUtility.FindObject(ParentPanel, "ItemAvatar").GetComponent<Image>();
        mItemAmount = CGameUtility.FindObject(ParentPanel, "ItemAmount").GetComponent<Text>();
        mItemName = CGameUtility.FindObject(ParentPanel, "ItemName").GetComponent<Text>();
        mItemDescriptionLarge = CGameUtility.FindObject(ParentPanel, "ItemDescriptionLarge").GetComponent<Text>();

        mFill = CGameUtility.FindObject(ParentPanel, "Fill").GetComponent<Image>();
        mProgress = CGameUtility.FindObject(ParentPanel, "propress").GetComponent<Text>();

        mNext = CGameUtility.FindObject(ParentPanel, "Next").GetComponent<CUGUIButton>();
        mPrevious = CGameUtility.FindObject(ParentPanel, "Previous").GetComponent<CUGUIButton>();
        m_crvItem = CGameUtility.FindObject(ParentPanel, "Scroll").GetComponent<CUGUIScrollView>();

        mSellInfo = CGameUtility.FindObject(ParentPanel, "SellInfo");
        mSubItemAvatar = CGameUtility.FindObject(ParentPanel, "SubItemAvatar").GetComponent<Image>();
        mSubItemAmount = CGameUtility.FindObject(ParentPanel, "SubItemAmount").GetComponent<Text>();
        mSubItemName = CGameUtility.FindObject(ParentPanel, "SubItemName").GetComponent<Text>();
        mGreenMaterialAmount = CGameUtility.FindObject(ParentPanel, "GreenMaterialAmount").GetComponent<Text>();

        mSellInfoExit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        mSubQuantity = CGameUtility.FindObject(ParentPanel, "Quantity").GetComponent<Text>();
        mSubFill = CGameUtility.FindObject(ParentPanel, "SubFill").GetComponent<Image>();

        mIncrease = CGameUtility.FindObject(ParentPanel, "In").GetComponent<CUGUIButton>();
        mDecrease = CGameUtility.FindObject(ParentPanel, "De").GetComponent<CUGUIButton>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mBack.OnButtonClick.AddListener(OnHidePopupClick);
        mBuy.OnButtonClick.AddListener(OnBuyButtonClick);
        mNext.OnButtonClick.AddListener(OnNextButtonClick);
        mPrevious.OnButtonClick.AddListener(OnPreviousButtonClick);
        mSellInfoExit.OnButtonClick.AddListener(OnSellInfoExitClick);
        mIncrease.OnButtonClick.AddListener(OnIncreaseClick);
        mDecrease.OnButtonClick.AddListener(OnDecreaseClick);

        // Hold events on In/De go to the same handlers as clicks, with delayHold set to 0.5f on
        // each button.
        mIncrease.delayHold = 0.5f;
        mIncrease.OnButtonHold.AddListener(OnIncreaseClick);
        mDecrease.delayHold = 0.5f;
        mDecrease.OnButtonHold.AddListener(OnDecreaseClick);

        // Returns the previous session's pooled tiles before RefreshGridView loads new ones, and
        // clears the chosen quantities so every visit starts at zero.
        ClearItemCollection();
        mSubItemQuantity.Clear();
        Refresh();
        RefreshGridView();

        // Leaves Buy logic disabled after entry, whatever RefreshMain computed a moment earlier.
        isCanBuy = false;
    }

    /// <summary>
    /// An item that was never added only shows "0/owned". For an existing entry the count stops at
    /// zero and never goes negative. Decrease is not blocked by isCanBuy, so it can bring the total
    /// back under the price and allow increases again.
    /// </summary>
    void OnDecreaseClick(PointerEventData arg0)
    {
        if (m_pSelectedItem == null)
        {
            return;
        }

        if (mSubItemQuantity.ContainsKey(m_pSelectedItem))
        {
            if (mSubItemQuantity[m_pSelectedItem] > 0)
            {
                mSubItemQuantity[m_pSelectedItem]--;
            }
        }
        else
        {
            mSubQuantity.text = "0/" + m_pSelectedItem.Quantity;
            mSubFill.fillAmount = 0f;
            return;
        }

        ReloadItemState();
        mSubQuantity.text = mSubItemQuantity[m_pSelectedItem] + "/" + m_pSelectedItem.Quantity;
        mSubFill.fillAmount = (float)mSubItemQuantity[m_pSelectedItem] / m_pSelectedItem.Quantity;
        RefreshMain();
    }

    void OnIncreaseClick(PointerEventData arg0)
    {
        // Once the price is met, no more units can be added until a decrease lowers the total.
        if (m_pSelectedItem == null || isCanBuy) return;

        if (mSubItemQuantity.ContainsKey(m_pSelectedItem))
        {
            // The test uses the total from before this step, so one step can pass the price. For
            // example, with price 100, total 90 and an item worth 30, the step is allowed and the
            // total becomes 120.
            if (mSubItemQuantity[m_pSelectedItem] < m_pSelectedItem.Quantity && totalGreenMaterial < mShopInfo.Price)
            {
                mSubItemQuantity[m_pSelectedItem]++;
            }
        }
        else
        {
            // An item with no owned units is never put into the map.
            if (m_pSelectedItem.Quantity > 0)
            {
                mSubItemQuantity.Add(m_pSelectedItem, 1);
            }
            else
            {
                return;
            }
        }

        ReloadItemState();

        mSubQuantity.text = mSubItemQuantity[m_pSelectedItem] + "/" + m_pSelectedItem.Quantity;
        mSubFill.fillAmount = (float)mSubItemQuantity[m_pSelectedItem] / m_pSelectedItem.Quantity;
        RefreshMain();
    }

    /// <summary>
    /// Example: items worth 5 and 10 with counts 3 and 2 give 15 + 20 = 35. At price 40 the label
    /// reads "35/40", the fill is 0.875 and Buy stays grey and disabled.
    /// </summary>
    void RefreshMain()
    {
        totalGreenMaterial = 0;
        foreach (var item in mSubItemQuantity)
        {
            totalGreenMaterial += item.Key.Info.GreenMaterial * item.Value;
        }
        mProgress.text = totalGreenMaterial + "/" + mShopInfo.Price;
        mFill.fillAmount = (float)totalGreenMaterial / mShopInfo.Price;
        if (totalGreenMaterial >= mShopInfo.Price)
        {
            mBuy.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a"));
            mBuy.interactable = true;
            mBuy.SetEnable(true);
            isCanBuy = true;
        }
        else
        {
            mBuy.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
            mBuy.interactable = false;
            mBuy.SetEnable(false);
            isCanBuy = false;
        }
    }

    /// <summary>
    /// Clears the selection and re-renders the tiles, so chosen items keep their tick while no tile
    /// shows as selected.
    /// </summary>
    void OnSellInfoExitClick(PointerEventData arg0)
    {
        mSellInfo.SetActive(false);
        m_pSelectedItem = null;
        ReloadItemState();
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape closes the popup, except during the tutorial.
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
        {
            if (!JUserProfile.Instance.IsTutorial())
            {
                OnHidePopupClick(null);
            }
        }
    }

    private void Refresh()
    {
        // DisplayItem holds two parts separated by '@'. The first is the item info ID for the
        // avatar, name and description, and the second is the amount text.
        JItemInfo iteminfo = CDataManager.Instance.GetItemInfo(mShopInfo.DisplayItem.Split(new char[] { '@' })[0]);
        mItemAvatar.sprite = CUGUIAssetManager.LoadAvatar(iteminfo.AvatarID);
        mItemName.text = iteminfo.Name;
        mItemAmount.text = mShopInfo.DisplayItem.Split(new char[] { '@' })[1];
        mItemDescriptionLarge.text = CLanguageManager.LoadKey(iteminfo.Description);

        // Switching entries drops every chosen quantity, hides the sell panel and resets progress
        // to "0/price".
        mSubItemQuantity.Clear();
        OnSellInfoExitClick(null);
        RefreshMain();
    }
    /// <summary>
    /// Finds the current entry by reference; if it is not found, the index stays 0 and moves to 1.
    /// The index wraps past the end, so with 3 entries, index 2 becomes 0. Entries that
    /// CanBuyItemAtIndex rejects are skipped by calling again from the new position.
    /// </summary>
    void OnNextButtonClick(PointerEventData arg0)
    {
        int index = 0;
        for (int i = 0; i < mShopMainPanel.mShopPackInfo.ListItems.Count; i++)
        {
            if (mShopMainPanel.mShopPackInfo.ListItems[i] == mShopInfo)
            {
                index = i;
                break;
            }
        }
        index += 1;
        if (index >= mShopMainPanel.mShopPackInfo.ListItems.Count)
            index = 0;

        mShopInfo = mShopMainPanel.mShopPackInfo.ListItems[index];
        if (!mShopMainPanel.mShopPackInfo.CanBuyItemAtIndex(index))
        {
            OnNextButtonClick(null);
        }
        else
        {
            Refresh();
        }
    }

    /// <summary>
    /// Mirrors OnNextButtonClick going backwards. From index 0 it wraps to Count - 1 and skips
    /// entries that cannot be bought.
    /// </summary>
    void OnPreviousButtonClick(PointerEventData arg0)
    {
        int index = 0;
        for (int i = 0; i < mShopMainPanel.mShopPackInfo.ListItems.Count; i++)
        {
            if (mShopMainPanel.mShopPackInfo.ListItems[i] == mShopInfo)
            {
                index = i;
                break;
            }
        }
        index -= 1;
        if (index < 0)
            index = mShopMainPanel.mShopPackInfo.ListItems.Count - 1;

        mShopInfo = mShopMainPanel.mShopPackInfo.ListItems[index];
        if (!mShopMainPanel.mShopPackInfo.CanBuyItemAtIndex(index))
        {
            OnPreviousButtonClick(null);
        }
        else
        {
            Refresh();
        }
    }

    /// <summary>
    /// Builds one tile for each usable inventory item. Items are skipped when null, without Info,
    /// with no quantity, or when they are equipped gems. Unequipped gems use the pooled "GemSmall"
    /// object with CGemSmall, and everything else uses "ItemSmall". Each tile reports clicks to
    /// ActionSelectItem.
    /// </summary>
    private void LoadItem()
    {
        if (m_pItemCollection == null)
        {
            m_pItemCollection = new List<CItemSmall>();
        }

        // Only drops references; the pooled objects are returned by ClearItemCollection, which
        // OnEnter calls before this runs.
        m_pItemCollection.Clear();

        UnityEngine.GameObject obj = null;
        CItemSmall itemSmall = null;

        List<JItem> items = new List<JItem>();
        JUserProfile.Instance.FilterItemByType(items, MOBA.EItemType.all);
        for (int i = 0; i < items.Count; i++)
        {
            JItem item = items[i];
            if (item == null)
                continue;

            if (item.Info == null)
                continue;

            if (item.Quantity <= 0)
                continue;

            JGem gem = item as JGem;
            if (gem != null && gem.isEquiped)
                continue;
            if (gem != null && !gem.isEquiped)
            {
                obj = CPoolerManager.Instance.UseUGUI("GemSmall");
                itemSmall = new CGemSmall(obj, gem);
                itemSmall.AddListener();
                itemSmall.OnSelectItem += ActionSelectItem;

                m_pItemCollection.Add(itemSmall);
            }
            else
            {
                obj = CPoolerManager.Instance.UseUGUI("ItemSmall");
                itemSmall = new CItemSmall(obj, item);
                itemSmall.AddListener();
                itemSmall.OnSelectItem += ActionSelectItem;

                m_pItemCollection.Add(itemSmall);
            }
        }
    }

    /// <summary>
    /// Sets the selection before ReloadItemState, so the clicked tile gets a selected state, and
    /// then fills the sell panel.
    /// </summary>
    public void ActionSelectItem(JItem item)
    {
        if (item == null)
            return;

        if (item.Info == null)
            return;

        m_pSelectedItem = item;
        ReloadItemState();
        RefreshSub(m_pSelectedItem);
    }

    /// <summary>
    /// Reads everything from m_pSelectedItem. The quantity text shows "chosen/owned", and the fill
    /// is their ratio, or zero when the item is not in the map.
    /// </summary>
    private void RefreshSub(JItem item)
    {
        mSellInfo.SetActive(true);
        mSubItemAvatar.sprite = CUGUIAssetManager.LoadAvatar(m_pSelectedItem.Info.AvatarID);
        mSubItemName.text = m_pSelectedItem.Info.Name;
        mSubItemAmount.text = m_pSelectedItem.Quantity.ToString();
        mGreenMaterialAmount.text = m_pSelectedItem.Info.GreenMaterial.ToString();

        if (mSubItemQuantity.ContainsKey(m_pSelectedItem))
        {
            mSubQuantity.text = mSubItemQuantity[m_pSelectedItem] + "/" + m_pSelectedItem.Quantity;
            mSubFill.fillAmount = (float)mSubItemQuantity[m_pSelectedItem] / m_pSelectedItem.Quantity;
        }
        else
        {
            mSubQuantity.text = "0/" + m_pSelectedItem.Quantity;
            mSubFill.fillAmount = 0f;
        }
    }

    /// <summary>
    /// Loads new tiles, empties the scroll view and adds each tile's Root in inventory order. It
    /// repositions and scrolls to the start only when there is at least one tile.
    /// </summary>
    public void RefreshGridView()
    {
        LoadItem();
        m_crvItem.RemoveAllItem();

        if (m_pItemCollection == null)
            return;

        for (int i = 0; i < m_pItemCollection.Count; i++)
        {
            m_pItemCollection[i].Refresh();
            m_crvItem.AddItem(m_pItemCollection[i].Root);
        }

        if (m_pItemCollection.Count > 0)
        {
            m_crvItem.Reposition(true);
            m_crvItem.MoveToStartInstance();
        }
        RefreshMain();
    }

    /// <summary>
    /// Tile states: the selected item shows EnableSelectedTick if its count is above zero and
    /// Selected otherwise. Any other item shows SelectedTick if its count is above zero and Enable
    /// if its count is zero or it has no entry. Items are matched by reference.
    /// </summary>
    public void ReloadItemState()
    {
        for (int i = 0; i < m_pItemCollection.Count; i++)
        {
            if (m_pItemCollection[i].Item == m_pSelectedItem)
            {
                if (mSubItemQuantity.ContainsKey(m_pItemCollection[i].Item) && mSubItemQuantity[m_pItemCollection[i].Item] > 0)
                    m_pItemCollection[i].SetState(CItemSmall.EButtonState.EnableSelectedTick);
                else
                    m_pItemCollection[i].SetState(CItemSmall.EButtonState.Selected);
            }
            else
            {
                if (mSubItemQuantity.ContainsKey(m_pItemCollection[i].Item))
                {
                    if (mSubItemQuantity[m_pItemCollection[i].Item] > 0)
                        m_pItemCollection[i].SetState(CItemSmall.EButtonState.SelectedTick);
                    else
                        m_pItemCollection[i].SetState(CItemSmall.EButtonState.Enable);
                }
                else
                {
                    m_pItemCollection[i].SetState(CItemSmall.EButtonState.Enable);
                }
            }
        }
    }

    /// <summary>
    /// Hands every tile's Root back to CPoolerManager and then forgets the tiles.
    /// </summary>
    private void ClearItemCollection()
    {
        if (m_pItemCollection == null)
            return;

        for (int i = 0; i < m_pItemCollection.Count; i++)
        {
            CPoolerManager.Instance.Return(m_pItemCollection[i].Root);
        }

        m_pItemCollection.Clear();
    }

    /// <summary>
    /// Maps each item's _ID to its count, including zero entries; for example {"a":3,"b":0}. The
    /// map is serialized with MiniJSON into the "items" field. FlushAction calls OnBuyItemComplete,
    /// and the loading popup stays up until then.
    /// </summary>
    void OnBuyButtonClick(PointerEventData arg0)
    {
        if (isCanBuy)
        {
            var _data = new Dictionary<string, int>();
            foreach (var item in mSubItemQuantity)
            {
                _data[item.Key._ID] = item.Value;
            }

            JOnlineAction onlineAction = new JOnlineAction();
            onlineAction.Action = EOnlineAction.UserBuyItemInShopPack;
            onlineAction.Data["shopID"] = mShopInfo._ID;
            onlineAction.Data["shopPack"] = mShopPackID;
            onlineAction.Data["items"] = JCore.MiniJSON.Json.Serialize(_data);
            JAccount.Instance.AddOnlineAction(onlineAction);
            JAccount.Instance.FlushAction(OnBuyItemComplete);
            CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", String.Empty);
        }
        else
        {
            CDialog1ButtonPopup pop = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", String.Empty);
            pop.SetContent("Error", "Not enough green material", CLanguageManager.LoadKey("Close"));
            return;
        }
    }

    /// <summary>
    /// Hides loading first. On success it disables the shop item tile passed in through SetShopItem
    /// and exits the popup. On failure it shows a notice and keeps the popup open with its
    /// quantities unchanged.
    /// </summary>
    void OnBuyItemComplete(bool obj)
    {
        CUGUIManager.Instance.HideLoading();
        if (obj)
        {
            mShopItem.SetEnable(false, false);
            HidePopup();
        }
        else
        {
            CDialog1ButtonPopup pop = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", String.Empty);
            pop.SetContent("Notification", "Buy failed", "Ok");
            pop.SetAction(null);
        }
    }

    /// <summary>
    /// Removes every listener that OnEnter added, so the next visit does not register handlers
    /// twice. Pooled tiles are returned as well.
    /// </summary>
    public override bool OnInvisible()
    {
        mBack.OnButtonClick.RemoveAllListeners();
        mBuy.OnButtonClick.RemoveAllListeners();
        mNext.OnButtonClick.RemoveAllListeners();
        mPrevious.OnButtonClick.RemoveAllListeners();
        mSellInfoExit.OnButtonClick.RemoveAllListeners();
        mIncrease.OnButtonClick.RemoveAllListeners();
        mDecrease.OnButtonClick.RemoveAllListeners();
        mIncrease.OnButtonHold.RemoveAllListeners();
        mDecrease.OnButtonHold.RemoveAllListeners();

        ClearItemCollection();

        return true;
    }

    void OnHidePopupClick(PointerEventData arg)
    {
        HidePopup();
    }

    public void HidePopup()
    {
        // Closing only changes State to OnExit.
        State = CUGUIManager.UGUIState.OnExit;
    }

    internal void SetParent(CShopMainPanel cShopMainPanel)
    {
        mShopMainPanel = cShopMainPanel;
    }

    /// <summary>
    /// The shop pack ID is sent with the purchase as "shopPack", and shopinfo becomes the entry
    /// that Refresh shows.
    /// </summary>
    internal void SetShopInfo(JShopItemInfo shopinfo, String shopPackID)
    {
        mShopInfo = shopinfo;
        mShopPackID = shopPackID;
    }

    #region NEW
    /// <summary>
    /// Tile in the shop panel that OnBuyItemComplete disables after a successful purchase.
    /// </summary>
    private CShopMainPanel.ShopItem mShopItem;
    public void SetShopItem(CShopMainPanel.ShopItem _shopItem)
    {
        mShopItem = _shopItem;
    }
    #endregion
}
