/*
 * Asks the player to confirm paying to reset a shop pack's stock. UpdateShopPackage stores the
 * pack and fills in the player's balance and the reset price, both shown with the pack's currency
 * icon. Confirm checks the balance against the reset price, queues a refresh action, flushes it to
 * the server and shows a loading popup; the callback hides the loading popup, closes this popup
 * and reloads the main shop panel. SetParent must be called before the callback runs, and
 * UpdateShopPackage before the popup is confirmed.
 */
using JCore;
using UnityEngine;
using UnityEngine.UI;

public class CShopRefreshPopup : CUGUIBase
{
    private CUGUIButton mHideLayer;
    private CUGUIButton mExit;
    private Image mCurrentIcon;
    private Image mPriceIcon;
    private Text mCurrentText;
    private Text mPriceText;
    private CUGUIButton mConfirm;
    /// <summary>
    /// Pack chosen by UpdateShopPackage; its ID is used to look up the pack data and is sent with
    /// the refresh action.
    /// </summary>
    private JShopPack.JShopPackItem mShopPackItem;
    private CShopMainPanel mShopMainPanel;

    public CShopRefreshPopup(
        int id,
        string name,
        CUGUIManager.UGUIState state)
      : base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopRefresh");
        if (ParentPanel == null)
        {
            OnCreate("PopupShopRefresh");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupShopRefresh");
        }

        mHideLayer = CGameUtility.FindObject(ParentPanel, "layerImage").GetComponent<CUGUIButton>();
        mExit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        mConfirm = CGameUtility.FindObject(ParentPanel, "Yes").GetComponent<CUGUIButton>();

        // The current-balance and price widgets are separate groups, and each uses the child names
        // Icon and txtPrice.
        var ShopPrice = CGameUtility.FindObject(ParentPanel, "PriceCurrent");
        mCurrentIcon = CGameUtility.FindObject(ShopPrice, "Icon").GetComponent<Image>();
        mCurrentText = CGameUtility.FindObject(ShopPrice, "txtPrice").GetComponent<Text>();

        var Price = CGameUtility.FindObject(ParentPanel, "Price");
        mPriceIcon = CGameUtility.FindObject(Price, "Icon").GetComponent<Image>();
        mPriceText = CGameUtility.FindObject(Price, "txtPrice").GetComponent<Text>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mHideLayer.OnButtonClick.AddListener(OnHidePopupClick);
        mExit.OnButtonClick.AddListener(OnHidePopupClick);
        // Listeners added here are removed in OnInvisible, not in OnExit.
        mConfirm.OnButtonClick.AddListener(OnBuyButtonClick);
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnHidePopupClick(null);
        }
    }

    private void OnBuyButtonClick(UnityEngine.EventSystems.PointerEventData arg0)
    {
        var shopPack = CDataManager.Instance.GetShopPackageByID(mShopPackItem.ID);
        var currency = shopPack.Currency;

        var enumResult = System.Enum.Parse(typeof(JUserProfile.EProperties), shopPack.Currency);
        if (enumResult == null)
        {
            Debug.LogError("Not valid Currency " + shopPack.Currency);
            return;
        }
        var property = (JUserProfile.EProperties)(int)enumResult;
        var playerMoney = (int)JUserProfile.Instance.GetField(property);
        // Only a balance below the reset price is refused, so a balance of 50 against a price of
        // 50 proceeds; unlike the item purchase, nothing is deducted locally here.
        if (playerMoney < shopPack.ResetPrice)
        {
            var popupMessage = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup");
            popupMessage.SetContent(CLanguageManager.LoadKey("_main_contentNotEnoughMoney"));
            return;
        }
        
        var action = new JOnlineAction();
        action.Action = EOnlineAction.RefreshShopPack;
        action.Data["shopPack"] = mShopPackItem.ID;
        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(OnRefreshItemComplete);
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
    }

    /// <summary>
    /// The result flag is not read, so the popup closes and the main panel reloads its Catalog
    /// whether or not the flush succeeded.
    /// </summary>
    private void OnRefreshItemComplete(bool obj)
    {
        CUGUIManager.Instance.HideLoading();
        HidePopup();
        mShopMainPanel.Refresh(mShopMainPanel.Catalog, true);
    }

    /// <summary>
    /// Removes the listeners that OnEnter added.
    /// </summary>
    public override bool OnInvisible()
    {
        mHideLayer.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        mConfirm.OnButtonClick.RemoveAllListeners();
        return true;
    }

    private void OnHidePopupClick(UnityEngine.EventSystems.PointerEventData arg)
    {
        HidePopup();
    }

    public void HidePopup()
    {
        State = CUGUIManager.UGUIState.OnExit;
    }

    public void UpdateShopPackage(JShopPack.JShopPackItem shopPack)
    {
        mShopPackItem = shopPack;
        RefreshDisplay();
    }

    private void RefreshDisplay()
    {
        var shopPack = CDataManager.Instance.GetShopPackageByID(mShopPackItem.ID);
        var currency = shopPack.Currency;

        var enumResult = System.Enum.Parse(typeof(JUserProfile.EProperties), shopPack.Currency);
        if (enumResult == null)
        {
            Debug.LogError("Not valid Currency " + shopPack.Currency);
            return;
        }
        var property = (JUserProfile.EProperties)(int)enumResult;
        var playerMoney = (int)JUserProfile.Instance.GetField(property);
        
        mCurrentIcon.sprite = CUGUIAssetManager.LoadItemIcon(currency);
        // Both icons share the currency sprite, so the balance and the price read in the same
        // currency.
        mPriceIcon.sprite = mCurrentIcon.sprite;
        mCurrentText.text = playerMoney.ToString();
        mPriceText.text = shopPack.ResetPrice.ToString();
    }

    internal void SetParent(CShopMainPanel cShopMainPanel)
    {
        mShopMainPanel = cShopMainPanel;
    }
}
