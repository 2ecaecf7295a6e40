/*
 * Shop button that shows the image and price of the first reward item in its ShopItemInfo.
 * ItemImage and ItemText are looked up by name if they are not assigned. Init does nothing without
 * ShopItemInfo or when the reward has no items.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIButtonShop : CUGUIButton
{
	public JShopItemInfo ShopItemInfo;
	public JRewardInfo RewardInfo;
    public Image ItemImage;
    public Text ItemText;

	public void ChangeItemImage(Sprite sprite)
	{
		if(ItemImage == null)
			ItemImage = CGameUtility.FindObject(gameObject,"ItemImage").GetComponent<Image>();
		
		ItemImage.sprite = sprite;
	}
	
	public void SetItemText(string value)
	{
		if(ItemText == null)
			ItemText = CGameUtility.FindObject(gameObject,"ItemText").GetComponent<Text>();
		
		ItemText.text = value;
	}

	public void Init()
	{
		if(ShopItemInfo != null)
		{
			RewardInfo = ShopItemInfo.GetRewardInfo();
			if(RewardInfo.ListItem.Count > 0)
			{
				ChangeItemImage(CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GetItemInfo(RewardInfo.ListItem[0].ID).AvatarID));
				SetItemText(ShopItemInfo.DisplayPrice.ToString());
			}
		}
	}
}
