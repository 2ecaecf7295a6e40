/*
 * Shows a shop package with several reward entries as a list of rows, one per entry, plus a detail
 * view for the row the user clicks. Show hides both layout roots through the base class, builds
 * the rows from a prefab under the grid, and wires each row's button to RefreshItemDetail and
 * SwitchMode; the Back button returns to the list. Hide removes the listeners and destroys the
 * rows, so each Show should be paired with a Hide before the next Show.
 */
using JCore;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CPackageItemShopDisplay : CShopItemInfoPopupV2.BaseItemShopDisplay
{
    private GameObject mPackageList;
    private GameObject mPackageDetail;
    private CUGUIGridLayoutGroup mGridLayout;
    private CUGUIButton mBackButton;
    /// <summary>
    /// Rows built by LoadList; kept so that Hide can unregister and destroy them.
    /// </summary>
    private List<PackageListItemInfo> mPackageListItem = new List<PackageListItemInfo>();
    /// <summary>
    /// Which of the two views is visible; SwitchMode keeps it in line with the active panel.
    /// </summary>
    private ELayoutMode mMode;

    private Text mName;
    private Text mShopItemDescription;
    private Text mItemDescription;
    private Text mStockNum;
    private Text mItemNum;
    private Image mIconImage;

    public CPackageItemShopDisplay(CShopItemInfoPopupV2 popup, GameObject root) : base(popup, root)
    {
        // Init runs here because the base constructor does not call it.
        Init();
        mMode = ELayoutMode.EPakageList;
    }

    protected override void Init()
    {
        base.Init();
        mPackageList = CGameUtility.FindObject(MultipleRoot, "PackageList");
        mPackageDetail = CGameUtility.FindObject(MultipleRoot, "PackageDetail");
        mGridLayout = CGameUtility.FindObject(mPackageList, "Grid").GetComponent<CUGUIGridLayoutGroup>();
        mBackButton = CGameUtility.FindObject(MultipleRoot, "Back").GetComponent<CUGUIButton>();
    }

    public override void Show(JShopItemInfo shopItemInfo, string itemID)
    {
        base.Show(shopItemInfo, itemID);
        MultipleRoot.SetActive(true);
        LoadList(shopItemInfo);
        SwitchMode(ELayoutMode.EPakageList);

        // One listener is added on each Show and all are removed in Hide.
        mBackButton.OnButtonClick.AddListener(OnPakageDetailBackClick);
    }

    public override void Hide()
    {
        base.Hide();
        mBackButton.OnButtonClick.RemoveAllListeners();
        // Rows are destroyed and the list cleared, so the next Show starts with an empty grid.
        for (int i = 0; i < mPackageListItem.Count; ++i)
        {
            mPackageListItem[i].UnRegister();
            GameObject.Destroy(mPackageListItem[i].root);
        }
        mPackageListItem.Clear();
    }

    private void OnPakageDetailBackClick(PointerEventData arg)
    {
        SwitchMode(ELayoutMode.EPakageList);
    }

    private void LoadList(JShopItemInfo shopItemInfo)
    {
        // Builds one row per reward entry in list order; entries that share an item ID each get
        // their own row.
        var rewardInfo = shopItemInfo.GetRewardInfo();
        for (int i = 0; i < rewardInfo.ListItem.Count; ++i)
        {
            var reward = rewardInfo.ListItem[i];
            var itemInfo = CDataManager.Instance.GetItemInfo(reward.ID);
            var packageListItem = new PackageListItemInfo();
            packageListItem.itemInfo = itemInfo;
            packageListItem.rewardInfo = rewardInfo;
            packageListItem.Parent = this;
            packageListItem.root = GameObject.Instantiate(CDlcUtility.GetPrefab("Prefabs/UGUI/SHOP/PackageItem", ".prefab") as GameObject);
            // Passing false makes the row take the grid's layout space instead of keeping its
            // world position.
            packageListItem.root.GetComponent<RectTransform>().SetParent(mGridLayout.transform, false);
            packageListItem.Refresh();
            packageListItem.Register();
            mPackageListItem.Add(packageListItem);
        }
    }

    /// <summary>
    /// Hides both panels and then shows the one for the mode; a value outside the two cases leaves
    /// both hidden.
    /// </summary>
    private void SwitchMode(ELayoutMode mode)
    {
        mMode = mode;
        mPackageList.SetActive(false);
        mPackageDetail.SetActive(false);
        switch (mode)
        {
            case ELayoutMode.EPakageList:
                mPackageList.SetActive(true);
                break;
            case ELayoutMode.EPakageDetail:
                mPackageDetail.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Called by a row's click handler; the detail widgets are looked up on every call rather than
    /// cached in Init.
    /// </summary>
    public void RefreshItemDetail(JItemInfo displayItemInfo, JRewardInfo reward)
    {
        mName = CGameUtility.FindObject(mPackageDetail, "Item'sname").GetComponent<Text>();
        mShopItemDescription = CGameUtility.FindObject(mPackageDetail, "ItemDescription").GetComponent<Text>();
        mItemDescription = CGameUtility.FindObject(mPackageDetail, "Des.item").GetComponent<Text>();
        mStockNum = CGameUtility.FindObject(mPackageDetail, "ItemQuantityText").GetComponent<Text>();
        mItemNum = CGameUtility.FindObject(mPackageDetail, "Text").GetComponent<Text>();
        mIconImage = CGameUtility.FindObject(mPackageDetail, "IconImage").GetComponent<Image>();

        mName.text = displayItemInfo.Name;
        mItemDescription.text = reward.Description;
        // The description macro is expanded with the item's first extra attribute.
        mShopItemDescription.text = JTextHelper.ExpandStringMacro(displayItemInfo.Description, displayItemInfo.GetExtraAttribute(0));
        var playerItem = JUserProfile.Instance.GetItem(displayItemInfo._ID);
        // The stock line is blank when the player owns none of the item.
        if (playerItem == null)
        {
            mStockNum.text = string.Empty;
        }
        else
        {
            mStockNum.text = "Quantity: " + playerItem.Quantity;
        }
        // Shows how many of this item the package gives, as counted on the reward.
        var itemCountInPackage = reward.CountByItemNumber(displayItemInfo._ID);
        mItemNum.text = itemCountInPackage.ToString();
        mIconImage.sprite = CUGUIAssetManager.LoadAvatar(displayItemInfo.AvatarID);
    }

    enum ELayoutMode
    {
        EPakageList,
        EPakageDetail,
    }

    /// <summary>
    /// One list row: Refresh fills its widgets from the item and reward, and Register and
    /// UnRegister attach and clear the click handler on the row's button.
    /// </summary>
    class PackageListItemInfo
    {
        public CPackageItemShopDisplay Parent;
        public GameObject root;
        public JItemInfo itemInfo;
        public JRewardInfo rewardInfo;
        private CUGUIButton detailButton;

        public void Refresh()
        {
            var mIconImage = CGameUtility.FindObject(root, "IconImage").GetComponent<Image>();
            var mItemName = CGameUtility.FindObject(root, "Item'sname").GetComponent<Text>();
            var mStockNum = CGameUtility.FindObject(root, "ItemQuantityText").GetComponent<Text>();
            var mItemNum = CGameUtility.FindObject(root, "ItemPackNum").GetComponent<Text>();
            detailButton = root.GetComponent<CUGUIButton>();
            mIconImage.sprite = CUGUIAssetManager.LoadAvatar(itemInfo.AvatarID);
            mItemName.text = itemInfo.Name;
            mItemNum.text = rewardInfo.CountByItemNumber(itemInfo._ID).ToString();
            var playerItem = JUserProfile.Instance.GetItem(itemInfo._ID);
            if (playerItem == null)
            {
                mStockNum.text = string.Empty;
            }
            else
            {
                mStockNum.text = "Quantity: " + playerItem.Quantity.ToString();
            }
        }

        public void Register()
        {
            detailButton.OnButtonClick.AddListener(OnViewDetailButton);
        }

        public void UnRegister()
        {
            detailButton.OnButtonClick.RemoveAllListeners();
        }

        private void OnViewDetailButton(PointerEventData arg)
        {
            // The detail view is filled before switching to it, so it shows this row's item when
            // it appears.
            Parent.RefreshItemDetail(itemInfo, rewardInfo);
            Parent.SwitchMode(ELayoutMode.EPakageDetail);
        }
    }
}
