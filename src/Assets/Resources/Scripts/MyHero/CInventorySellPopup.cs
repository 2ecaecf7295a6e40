/*
 * Shows a confirmation popup for selling one inventory entry and sends the sale. SetItem stores
 * the entry and picks one of three views from the item type: gem, tablet (recipe) or any other
 * item. Each view fills in the shared name, price and currency fields. On confirm, gems and
 * recipes are sold through CArtisan, and other items through a queued online action. The local
 * profile is updated right away, and a loading popup stays up until the server callback raises
 * OnConfirmComplete and closes the popup. OnInit must run before OnEnter or SetItem, because both
 * use the references it caches.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CInventorySellPopup : CUGUIBase
{

    // Game Object
    private GameObject m_goHideLayer;
    private GameObject m_goSellInfo;
    private GameObject m_goItem;
    private GameObject m_goGem;
    private GameObject m_goRecipe;
    private GameObject m_goItemName;
    private GameObject m_goReceive;
    private GameObject m_goConfirm;
    private GameObject m_goExit;

    // Comp
    private CUGUIButton m_btnHideLayer;
    private CUGUIButton m_btnExit;
    private Text m_txtItemName;
    private Text m_txtPrice;
    private Image m_imgCurrency;

    private CUGUIButton m_btnConfirm;

    /// <summary>
    /// Raised from the save callback after any sale path finishes, just before the popup switches
    /// to its exit state, so listeners can redraw the inventory.
    /// </summary>
    public event System.Action OnConfirmComplete;

    /// <summary>
    /// Set only by SetItem. OnConfirmClick reads it to decide what is sold, so SetItem must be
    /// called before the confirm button can do anything.
    /// </summary>
    private JItem m_pItem;

    public CInventorySellPopup(int id, string name, CUGUIManager.UGUIState state)
       : base(id, name, state, string.Empty)
    {
    }
    // UI Method
    #region UI Method

    public override void OnInit()
    {
        base.OnInit();
        // The panel is looked up under the shared popup root and only created from its prefab name
        // when it is missing, so a second OnInit reuses the existing panel.
        this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupSellInfo");
        if (this.ParentPanel == null)
        {
            OnCreate("PopupSellInfo");
            this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupSellInfo");
        }
        m_goHideLayer = CGameUtility.FindObject(this.ParentPanel, "layerImage");
        m_goSellInfo = CGameUtility.FindObject(this.ParentPanel, "SellInfo");
        m_goItem = CGameUtility.FindObject(m_goSellInfo, "ItemSmall");
        m_goGem = CGameUtility.FindObject(m_goSellInfo, "GemSmall");
        m_goRecipe = CGameUtility.FindObject(m_goSellInfo, "RecipeSmall");

        m_goItemName = CGameUtility.FindObject(m_goSellInfo, "ItemName");
        m_goReceive = CGameUtility.FindObject(m_goSellInfo, "Receive");
        m_goConfirm = CGameUtility.FindObject(m_goSellInfo, "Confirm");
        m_goExit = CGameUtility.FindObject(m_goSellInfo, "Exit");

        // These lookups assume every named child exists. A missing child makes GetComponent run on
        // null here rather than later.
        m_btnHideLayer = m_goHideLayer.GetComponent<CUGUIButton>();
        m_btnExit = m_goExit.GetComponent<CUGUIButton>();
        m_txtItemName = m_goItemName.GetComponent<Text>();
        m_txtPrice = CGameUtility.FindObject(m_goReceive, "txtPrice").GetComponent<Text>();
        m_imgCurrency = CGameUtility.FindObject(m_goReceive, "imgCurrency").GetComponent<Image>();
        m_btnConfirm = m_goConfirm.GetComponent<CUGUIButton>();

    }

    public override void OnEnter()
    {
        this.ParentPanel.SetActive(true);
        // Listeners are removed before they are added, so entering the popup again does not attach
        // each handler a second time.
        m_btnHideLayer.OnButtonClick.RemoveAllListeners();
        m_btnExit.OnButtonClick.RemoveAllListeners();
        m_btnConfirm.OnButtonClick.RemoveAllListeners();

        m_btnHideLayer.OnButtonClick.AddListener(this.OnHidePopupClick);
        m_btnExit.OnButtonClick.AddListener(this.OnHidePopupClick);
        m_btnConfirm.OnButtonClick.AddListener(this.OnConfirmClick);

    }
    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape closes the popup like the exit button, except during the tutorial, where it is
        // ignored.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!JUserProfile.Instance.IsTutorial())
            {
                this.OnHidePopupClick(null);
            }
        }
    }
    public override void OnExit()
    {
        m_btnHideLayer.OnButtonClick.RemoveAllListeners();
        m_btnExit.OnButtonClick.RemoveAllListeners();
        m_btnConfirm.OnButtonClick.RemoveAllListeners();

    }
    /// <summary>
    /// Returning true at once lets the popup become invisible with no wait, unlike popups that must
    /// finish a flush first.
    /// </summary>
    public override bool OnInvisible()
    {
        return true;
    }


    public void HidePopup()
    {
        // Hiding only moves the state to OnExit. The manager's OnExit handling then removes the
        // button listeners.
        State = CUGUIManager.UGUIState.OnExit;
    }

    #endregion


    public void SetItem(JItem item)
    {
        this.m_pItem = item;
        Refresh(m_pItem);
    }

    /// <summary>
    /// Returns without changing the view when the item or its Info is null, so the fields keep
    /// whatever they last showed.
    /// </summary>
    public void Refresh(JItem item)
    {
        if (item == null)
        {
            return;
        }
        if (item.Info == null)
        {
            return;
        }
        // A gem or tablet that cannot be cast to JGem or JRecipe reaches its view method as null,
        // which returns and leaves the view unchanged.
        switch (item.Info.Type)
        {
            case MOBA.EItemType.gem:
                RefreshGem(item as JGem);
                
                break;
            case MOBA.EItemType.tablet:
                RefreshRecipe(item as JRecipe);
                break;
            default:
                RefreshItem(item);
                break;
        }

    }

    private void RefreshGem(JGem gem)
    {
        if (gem == null)
        {
            return;
        }
        if (gem.Info == null)
        {
            return;
        }
        // Only one of the three thumbnail layouts is visible at a time. Each Refresh method turns
        // on its own layout and turns off the other two.
        m_goItem.SetActive(false);
        m_goGem.SetActive(true);
        m_goRecipe.SetActive(false);

        JItemInfo info = gem.Info;

        Image imgAvatar = CGameUtility.FindObject(m_goGem, "Avatar").GetComponent<Image>();
        Image imgRare = CGameUtility.FindObject(m_goGem, "Rare").GetComponent<Image>();
        GameObject goLevel = CGameUtility.FindObject(m_goGem, "Level");
        Text txtLevel = CGameUtility.FindObject(goLevel, "Lv").GetComponent<Text>();

        imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(info.AvatarID);
        // The rarity frame sprite name is built from the gem's rarity, e.g. Rare 3 loads
        // "RareGem3". The currency icon is found the same way by prefixing "ava_".
        imgRare.sprite = CUGUIAssetManager.LoadAvatar("RareGem" + gem.Rare);
        txtLevel.text = "Lv." + gem.Level;
        m_txtItemName.text = info.Name;
        // Gems and recipes carry their own SellPrice and SellCurrency, while ordinary items take
        // theirs from the shared JItemInfo.
        m_txtPrice.text = gem.SellPrice.ToString();
        m_imgCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_" + gem.SellCurrency);

    }

    private void RefreshRecipe(JRecipe rcp)
    {
        if(rcp == null)
        {
            return;
        }
        if(rcp.Info == null)
        {
            return;
        }

        m_goItem.SetActive(false);
        m_goGem.SetActive(false);
        m_goRecipe.SetActive(true);

        JItemInfo info = rcp.Info;

        Image imgAvatar = CGameUtility.FindObject(m_goRecipe, "Avatar").GetComponent<Image>();
        Image imgRare = CGameUtility.FindObject(m_goRecipe, "Border").GetComponent<Image>();
        GameObject goLevel = CGameUtility.FindObject(m_goRecipe, "Level");
        Text txtLevel = CGameUtility.FindObject(goLevel, "Lv").GetComponent<Text>();

        imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(info.AvatarID);
        // The recipe frame comes from its Offset value, e.g. Offset 2 loads "RecipeOffset2".
        imgRare.sprite = CUGUIAssetManager.LoadAvatar("RecipeOffset" + rcp.Offset);
        txtLevel.text = "Lv." + rcp.Level;
        m_txtItemName.text = info.Name;
        m_txtPrice.text = rcp.SellPrice.ToString();
        m_imgCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_" + rcp.SellCurrency);
    }

    private void RefreshItem(JItem item)
    {
        if (item == null)
        {
            return;
        }
        if (item.Info == null)
        {
            return;
        }
        m_goItem.SetActive(true);
        m_goGem.SetActive(false);
        m_goRecipe.SetActive(false);

        JItemInfo info = item.Info;


        Image imgAvatar = CGameUtility.FindObject(m_goItem, "Avatar").GetComponent<Image>();
        Text txtNumber = CGameUtility.FindObject(m_goItem, "Amount").GetComponent<Text>();

        imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(info.AvatarID);
        m_txtItemName.text = info.Name;
        // Shows the quantity the player owns, although confirming sells only one unit.
        txtNumber.text = item.Quantity.ToString();
        
        m_txtPrice.text = info.SellPrice.ToString();
        m_imgCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_" + info.SellCurrency);

    }

    private void OnHidePopupClick(PointerEventData arg)
    {
        HidePopup();
    }
    private void OnConfirmClick(PointerEventData arg)
    {
        // Without a stored item, or with no Info, nothing is sent and no loading popup is shown.
        if(m_pItem == null)
        {
            return;
        }
        if(m_pItem.Info == null)
        {
            return;
        }
        switch (m_pItem.Info.Type)
        {
            case MOBA.EItemType.gem:
                JGem gem = m_pItem as JGem;
                // The sell request is sent first, then the profile is updated at once without
                // waiting for the callback. Gold rises by the gem's SellPrice whatever the server
                // result is.
                CArtisan.Instance.SellGem(gem._ID, _OnSaveProfileComplete);
                JUserProfile.Instance.RemoveGem(gem._ID);
                JUserProfile.Instance.AddGold(gem.SellPrice);
                break;
            case MOBA.EItemType.tablet:
                JRecipe rcp = m_pItem as JRecipe;
                CArtisan.Instance.SellRecipe(rcp._ID, _OnSaveProfileComplete);
                JUserProfile.Instance.RemoveRecipe(rcp._ID);
                JUserProfile.Instance.AddGold(rcp.SellPrice);
                break;
            default:
                // Ordinary items always sell one unit per confirm. The action is queued, then
                // flushed with the same completion callback as the other branches.
                int quantity = 1;
                JOnlineAction action = new JOnlineAction();
                action.Action = EOnlineAction.UserSellItem;
                action.Data["itemID"] = m_pItem._ID;
                action.Data["quantity"] = quantity;
                JAccount.Instance.AddOnlineAction(action);
                JAccount.Instance.FlushAction(_OnSaveProfileComplete);
                // Passing the negative quantity takes the sold unit off the local stack, e.g. 5
                // potions become 4, and gold rises by SellPrice × 1.
                JUserProfile.Instance.AddItem(m_pItem._ID, -quantity);
                JUserProfile.Instance.AddGold(m_pItem.Info.SellPrice * quantity);
                break;
        }
        // The loading popup opens after the request is sent and is hidden only in
        // _OnSaveProfileComplete.
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", string.Empty);
    }

    private void _OnSaveProfileComplete(bool res)
    {
        // The result flag is not checked: success and failure both close the loading popup, notify
        // listeners and hide this popup.
        CUGUIManager.Instance.HideLoading();
        if (OnConfirmComplete != null)
        {
            OnConfirmComplete();
        }
        HidePopup();
    }
}
