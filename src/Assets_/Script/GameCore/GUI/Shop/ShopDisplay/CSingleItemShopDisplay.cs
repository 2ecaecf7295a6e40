/*
 * Fills the single-item layout of the shop item popup from the first reward entry, showing the
 * name, descriptions, icon and the shop item's quantity, after the base Show has hidden both
 * layouts and set the price.
 */
using JCore;
using UnityEngine;
using UnityEngine.UI;

public class CSingleItemShopDisplay : CShopItemInfoPopupV2.BaseItemShopDisplay
{
    private Text mName;
    private Text mShopItemDescription;
    private Text mItemDescription;
    private Text mStockNum;
    private Text mItemNum;
    private Image mIconImage;

    public CSingleItemShopDisplay(CShopItemInfoPopupV2 popup, GameObject root) : base(popup, root)
    {
        // Init runs here because the base constructor does not call it, and Show needs the widgets
        // it caches.
        Init();
    }

    protected override void Init()
    {
        base.Init();
        mName = CGameUtility.FindObject(SingleRoot, "Item'sname").GetComponent<Text>();
        mShopItemDescription = CGameUtility.FindObject(SingleRoot, "ItemDescription").GetComponent<Text>();
        mItemDescription = CGameUtility.FindObject(SingleRoot, "Des.item").GetComponent<Text>();
        mStockNum = CGameUtility.FindObject(SingleRoot, "Amount").GetComponent<Text>();
        mItemNum = CGameUtility.FindObject(SingleRoot, "BUY_Quantity").GetComponent<Text>();
        mIconImage = CGameUtility.FindObject(SingleRoot, "ImgItem").GetComponent<Image>();
    }

    public override void Show(JShopItemInfo shopItemInfo, string itemID)
    {
        base.Show(shopItemInfo, itemID);
        SingleRoot.SetActive(true);
        var rewardInfo = shopItemInfo.GetRewardInfo();
        // Only the first entry is read; the popup picks this layout when there is exactly one
        // entry.
        var reward = rewardInfo.ListItem[0];
        var itemInfo = CDataManager.Instance.GetItemInfo(reward.ID);
        mName.text = itemInfo.Name;
        mItemDescription.text = rewardInfo.Description;
        mShopItemDescription.text = JTextHelper.ExpandStringMacro(itemInfo.Description, itemInfo.GetExtraAttribute(0));
        // Stock is left blank here, unlike in the package rows.
        mStockNum.text = string.Empty;
        mItemNum.text = shopItemInfo.Quanity.ToString();
        mIconImage.sprite = CUGUIAssetManager.LoadAvatar(itemInfo.AvatarID);
    }
}
