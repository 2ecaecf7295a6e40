/*
 * Shows a trade popup for one black-market shop entry. The entry's recipe must be met from the
 * player's inventory before a purchase request goes to the server. SetShopInfo and SetShopItem
 * must be called before OnEnter, because OnEnter parses the entry's DisplayItem and TradeItem
 * strings. From them it fills up to four recipe slots with owned and required counts and works out
 * whether the purchase is allowed. The confirm button then queues and flushes an online buy
 * action. On success the linked shop item is disabled and the popup closes. OnInvisible undoes the
 * listener wiring that OnEnter performed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CShopBlackMarketInfoPopup : CUGUIBase
{
    private CUGUIButton mHideLayer;
    private CUGUIButton mExit;
    private CUGUIButton mConfirm;
    private Text mItemDescription;
    private Image mImgItem;
    private Text mAmount;
    private Text mItemName;
    
    /// <summary>
    /// Shop entry whose DisplayItem and TradeItem strings drive the whole popup; it is read in
    /// OnEnter and again in OnInvisible, so it must be set first.
    /// </summary>
    private JShopItemInfo mShopInfo;

    private CShopMainPanel mShopMainPanel;
    /// <summary>
    /// Recomputed on every OnEnter; it ends true only when each displayed recipe slot has at least
    /// the required amount.
    /// </summary>
    private bool isCanBuy;

    private string mShopPackID;
    private CShopMainPanel.ShopItem mShopItem;

	/// <summary>
	/// Rebuilt with exactly four slot wrappers on each OnEnter; index 0 maps to the object "Item
	/// (1)", index 3 to "Item (4)".
	/// </summary>
	List<ItemRecipeFind> itemRecipeFind =new List<ItemRecipeFind>();

    public CShopBlackMarketInfoPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, "")
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        // Reuses an existing panel under the popup root; otherwise it instantiates the prefab and
        // looks it up again.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopBlackMarketInfo");
        if (ParentPanel == null)
        {
            OnCreate("PopupShopBlackMarketInfo");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopBlackMarketInfo");
        }

		mHideLayer = CGameUtility.FindObject (ParentPanel, "layerImage").GetComponent<CUGUIButton> ();
		mExit = CGameUtility.FindObject (ParentPanel, "Exit").GetComponent<CUGUIButton> ();
		mConfirm = CGameUtility.FindObject (ParentPanel, "Confirm").GetComponent<CUGUIButton> ();
        mItemDescription = CGameUtility.FindObject(ParentPanel, "ItemDescription").GetComponent<Text>();
		mImgItem = CGameUtility.FindObject (ParentPanel, "ImgItem").GetComponent<Image> ();
        mAmount = CGameUtility.FindObject(ParentPanel, "Amount").GetComponent<Text>();
		mItemName = CGameUtility.FindObject (ParentPanel, "ItemName").GetComponent<Text> ();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        // Listeners are added on every OnEnter and cleared with RemoveAllListeners in OnInvisible,
        // so each enter must be paired with an invisible call or clicks fire more than once.
        mHideLayer.OnButtonClick.AddListener(new UnityAction<PointerEventData>(OnHidePopupClick));
        mExit.OnButtonClick.AddListener(new UnityAction<PointerEventData>(OnHidePopupClick));
		mConfirm.OnButtonClick.AddListener(new UnityAction<PointerEventData>(OnBuyButtonClick));

		// DisplayItem is read as "itemID@amount": the part before '@' is looked up as an item, and
		// the part after is shown verbatim as the amount text.
		JItemInfo itemInfo = CDataManager.Instance.GetItemInfo (mShopInfo.DisplayItem.Split('@')[0]);

		mImgItem.sprite = CUGUIAssetManager.LoadAvatar(itemInfo.AvatarID);
		mItemDescription.text = CLanguageManager.LoadKey(itemInfo.Description);
        mItemName.text = itemInfo.Name;
		mAmount.text = mShopInfo.DisplayItem.Split ('@') [1];

		itemRecipeFind.Clear ();
		for (int i = 1; i < 5; ++i) {
			ItemRecipeFind itmeRF = new ItemRecipeFind ();
			itmeRF.root = CGameUtility.FindObject (ParentPanel, "Item (" + i + ")");
			itmeRF.Init ();
			itmeRF.SetActive (false);
			itemRecipeFind.Add (itmeRF);
		}

        // TradeItem is a '|'-separated list of "itemID@requiredCount" entries; for example
        // "A@3|B@10" yields two recipe slots.
        string[] recipe = mShopInfo.TradeItem.Split('|');

		// Only the first four entries are shown and checked; any further entries play no part in
		// isCanBuy either.
		int loopTime = recipe.Length > 4 ? 4 : recipe.Length;

		for (int i = 0; i < 4; ++i) {
			itemRecipeFind [i].SetActive (false);
		}
        
		isCanBuy = true;
		for (int a = 0; a < loopTime; ++a) {
			itemRecipeFind [a].itemInfo = CDataManager.Instance.GetItemInfo (recipe [a].Split ('@') [0]);
			itemRecipeFind [a].imageIcon.sprite = CUGUIAssetManager.LoadAvatar (itemRecipeFind [a].itemInfo.AvatarID);

            var tempitem = JUserProfile.Instance.GetItem(recipe[a].Split('@')[0]);
            // A missing inventory entry counts as zero owned.
            if (tempitem == null || tempitem.Quantity == 0)
            {
                itemRecipeFind[a].currentAmount = 0;
            }
            else
            {
                itemRecipeFind[a].currentAmount = tempitem.Quantity;
            }

			itemRecipeFind[a].finalAmount = int.Parse (recipe [a].Split ('@') [1]);

			// The fill ratio is owned over required; owning 2 of 5 gives 0.4, and owning more than
			// required gives a value above 1.
			itemRecipeFind[a].fill.fillAmount = (float)itemRecipeFind[a].currentAmount / (float)itemRecipeFind[a].finalAmount;
			itemRecipeFind [a].progress.text = itemRecipeFind[a].currentAmount.ToString () + "/" + itemRecipeFind[a].finalAmount.ToString ();
			itemRecipeFind [a].SetActive (true);

			itemRecipeFind [a].AddListener ();

			// Any slot short of its requirement (e.g. 2/5) blocks the purchase for the whole
			// recipe.
			if (itemRecipeFind [a].currentAmount < itemRecipeFind [a].finalAmount) {
				isCanBuy = false;
			}
       
        }
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape closes the popup, except during the tutorial.
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnHidePopupClick(null);
        }
    }

    private void OnBuyButtonClick(PointerEventData arg0)
    {
        // Nothing is deducted locally here; the request is queued and flushed, and the server
        // result arrives in OnBuyItemComplete while a loading popup covers the screen.
        if (isCanBuy)
        {
            JOnlineAction onlineAction = new JOnlineAction();
            onlineAction.Action = EOnlineAction.UserBuyItemInShopPack;
            onlineAction.Data["shopID"] = mShopInfo._ID;
            onlineAction.Data["shopPack"] = mShopPackID;
            JAccount.Instance.AddOnlineAction(onlineAction);
            JAccount.Instance.FlushAction(OnBuyItemComplete);

            CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", "");
        }
        else
        {
            // When the recipe is not met, only an error dialog is shown and no request is sent.
            CDialog1ButtonPopup errPopup = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", "") as CDialog1ButtonPopup;
            errPopup.SetContent("Error", "Not enough money", CLanguageManager.LoadKey("Close"));
            return;
        }



    }

    private void OnBuyItemComplete(bool obj)
    {
        CUGUIManager.Instance.HideLoading();
        // On success the shop entry is disabled and the popup closes; on failure the popup stays
        // open under a notification.
        if (obj)
        {
            mShopItem.SetEnable(false, false);
            HidePopup();
        }
        else
        {
            CDialog1ButtonPopup errNotify =
                CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", "") as
                    CDialog1ButtonPopup;
            errNotify.SetContent("Notification", "Buy failed", "Ok");
            errNotify.SetAction(null);
        }
    }

    public override bool OnInvisible()
    {        
        mHideLayer.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		mConfirm.OnButtonClick.RemoveAllListeners();


		// Recomputes the same slot count from TradeItem, so only the slots that got a find
		// listener in OnEnter are cleared.
		string[] recipe = mShopInfo.TradeItem.Split('|');

		int loopTime = recipe.Length > 4 ? 4 : recipe.Length;
        for (int a = 0; a < loopTime; ++a)
        {
			itemRecipeFind [a].RemoveListener ();
        }

        return true;
    }

    private void OnHidePopupClick(PointerEventData arg)
    {
        HidePopup();
    }

    public void HidePopup()
    {
        State = CUGUIManager.UGUIState.OnExit;
    }

    internal void SetParent(CShopMainPanel cShopMainPanel)
    {
        mShopMainPanel = cShopMainPanel;
    }

	/// <summary>
	/// Must be called before the popup enters, since OnEnter reads both values.
	/// </summary>
	internal void SetShopInfo(JShopItemInfo shopinfo, string shopPackID)
	{
		mShopInfo = shopinfo;
        mShopPackID = shopPackID;
	}


    public void SetShopItem(CShopMainPanel.ShopItem _shopItem)
    {
        mShopItem = _shopItem;
    }

	/// <summary>
	/// Wraps one recipe slot object with its icon, fill bar, progress text and find button, plus
	/// the amounts and item it shows.
	/// </summary>
	private class ItemRecipeFind
	{
		public GameObject root;
		public Image imageIcon;
		public Image fill;
		public Text	progress;

		public CUGUIButton	findButton;
		public int	currentAmount;
		public int	finalAmount;
		public JItemInfo	itemInfo;

		public void Init(){
			imageIcon =  CGameUtility.FindObject (root, "ImgItem").GetComponent<Image> ();
			fill = CGameUtility.FindObject (root, "Fill").GetComponent<Image> ();
			progress = CGameUtility.FindObject (root, "progress").GetComponent<Text> ();
			findButton = CGameUtility.FindObject (root, "Button").GetComponent<CUGUIButton> ();
		}

		public void SetActive(bool value){
			root.SetActive (value);
		}

		public void AddListener(){
			findButton.OnButtonClick.AddListener(new UnityAction<PointerEventData>(OnClickFind));
		}

		public void RemoveListener(){
			findButton.OnButtonClick.RemoveAllListeners ();
		}

		/// <summary>
		/// Opens the item-find popup for the item held by this slot.
		/// </summary>
		private void OnClickFind(PointerEventData arg0){
            CItemFindInfoPopup findItem = CUGUIManager.Instance.ShowPopupOnTop("ItemFindInfoPopup", "") as CItemFindInfoPopup;
			findItem.SetItemInfo (itemInfo);
		}



	}

}
