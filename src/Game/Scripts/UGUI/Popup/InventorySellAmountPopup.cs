/*
 * Lets the player choose how many units of one inventory item to sell, then performs the sale.
 * SetItem must be called before the buttons are used; it resets the amount to 1 and fills the
 * labels. The increase, decrease and Max buttons keep the amount within the item's Quantity.
 * Confirm sells by a path chosen from the item type, updates the local profile at once, and shows
 * a loading popup. The popup closes when the server callback fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CInventorySellAmountPopup : CUGUIBase
{
    private CUGUIButton mHideLayer;
    private CUGUIButton mExit;
    private JItem mItem;

    private Image mAvatar;
    private Text mName;
    private Text mStockNum;
    private Text mPrice;

    private CUGUIButton mIncButton;
    private CUGUIButton mDecButton;
    private CUGUIButton mMaxButton;
    private CUGUIButton mConfirmButton;

    /// <summary>
    /// Units chosen for sale. SetItem resets it to 1, and the buttons keep it at or below Quantity.
    /// </summary>
    private int mCurrentAmount;
    private Text mAmountInfo;
    public CInventorySellAmountPopup( int id, string name, CUGUIManager.UGUIState state )
        : base( id, name, state, string.Empty ) { }

    /// <summary>
    /// Raised from the server callback for either result, just before the popup closes.
    /// </summary>
    public event System.Action OnConfirmComplete;

    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject( PopupPanel, "PopupSellInfoAmount" );
        // If the popup object is not already under PopupPanel, it is created from its prefab on
        // first use.
        if( ParentPanel == null )
        {
            OnCreate( "PopupSellInfoAmount" );
            ParentPanel = CGameUtility.FindObject( PopupPanel, "PopupSellInfoAmount" );
        }
        mHideLayer = CGameUtility.FindObject( ParentPanel, "layerImage" ).GetComponent<CUGUIButton>();
        mExit = CGameUtility.FindObject( ParentPanel, "Exit" ).GetComponent<CUGUIButton>();

        mAvatar = CGameUtility.FindObject( ParentPanel, "InventoryItem" ).GetComponent<Image>();
        mName = CGameUtility.FindObject( ParentPanel, "Item\'sname" ).GetComponent<Text>();
        mStockNum = CGameUtility.FindObject( mAvatar.gameObject, "Amount" ).GetComponent<Text>();

        var obj = CGameUtility.FindObject( ParentPanel, "Price" );
        mPrice = CGameUtility.FindObject( obj, "Text" ).GetComponent<Text>();

        var amountPanel = CGameUtility.FindObject( ParentPanel, "AmountPanel" );
        mIncButton = CGameUtility.FindObject( amountPanel, "In" ).GetComponent<CUGUIButton>();
        mDecButton = CGameUtility.FindObject( amountPanel, "De" ).GetComponent<CUGUIButton>();
        mMaxButton = CGameUtility.FindObject( amountPanel, "Max" ).GetComponent<CUGUIButton>();
        mAmountInfo = CGameUtility.FindObject( amountPanel, "Quantity" ).GetComponent<Text>();
        mConfirmButton = CGameUtility.FindObject( ParentPanel, "Confirm" ).GetComponent<CUGUIButton>();
    }

    public override void OnEnter()
    {
        // Listeners are added on each entry, and all six are removed in OnExit, so repeated visits
        // do not stack handlers.
        ParentPanel.SetActive( true );
        mHideLayer.OnButtonClick.AddListener( OnHidePopupClick );
        mExit.OnButtonClick.AddListener( OnHidePopupClick );
        mIncButton.OnButtonClick.AddListener( OnIncClick );
        mDecButton.OnButtonClick.AddListener( OnDecClick );
        mMaxButton.OnButtonClick.AddListener( OnMaxClick );
        mConfirmButton.OnButtonClick.AddListener( OnConfirmClick );
    }

    public override void OnUpdateUGUI( float deltaTime )
    {
        // Unlike the panels, Escape here does not check whether another popup is on the scene.
        if ( Input.GetKeyDown( KeyCode.Escape ) && !JUserProfile.Instance.IsTutorial() )
        {
            OnHidePopupClick( null );
        }
    }

    public override void OnExit()
    {
        mHideLayer.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        mIncButton.OnButtonClick.RemoveAllListeners();
        mDecButton.OnButtonClick.RemoveAllListeners();
        mMaxButton.OnButtonClick.RemoveAllListeners();
        mConfirmButton.OnButtonClick.RemoveAllListeners();
    }

    public override bool OnInvisible()
    {
        return true;
    }

    void OnHidePopupClick( PointerEventData arg )
    {
        HidePopup();
    }

    void OnIncClick( PointerEventData arg )
    {
        mCurrentAmount++;
        // Example: with Quantity 5, an amount of 5 goes to 6 and is clamped back to 5.
        mCurrentAmount = Mathf.Min( mCurrentAmount, mItem.Quantity );

        RefreshAmount();
    }

    void OnDecClick( PointerEventData arg )
    {
        mCurrentAmount--;
        // The amount never drops below 1, even when Quantity is 0.
        mCurrentAmount = Mathf.Max( mCurrentAmount, 1 );

        RefreshAmount();
    }

    void OnMaxClick( PointerEventData arg )
    {
        mCurrentAmount = mItem.Quantity;

        RefreshAmount();
    }

    void OnConfirmClick( PointerEventData arg )
    {
        // Without an item or its info, Confirm does nothing and shows no loading popup.
        if ( mItem == null )
        {
            return;
        }

        if ( mItem.Info == null )
        {
            return;
        }

        // Gems and tablets are sold through CArtisan by ID and credit a single SellPrice, whatever
        // mCurrentAmount is; tablets use the recipe's own SellPrice. Other items queue a
        // UserSellItem action with the chosen quantity and credit SellPrice times the amount; for
        // example, 3 units at 20 give 60 gold. In every case the profile is changed right away,
        // before the server result is known.
        switch ( mItem.Info.Type )
        {
            case MOBA.EItemType.gem:
                JGem gem = mItem as JGem;
                CArtisan.Instance.SellGem( gem._ID , _OnSaveProfileComplete );
                JUserProfile.Instance.RemoveGem( gem._ID );
                JUserProfile.Instance.AddGold( mItem.Info.SellPrice );
                break;
            case MOBA.EItemType.tablet:
                JRecipe recipe = mItem as JRecipe;
                CArtisan.Instance.SellRecipe( recipe._ID , _OnSaveProfileComplete );
                JUserProfile.Instance.RemoveRecipe( recipe._ID );
                JUserProfile.Instance.AddGold( recipe.SellPrice );
                break;
            default:
                JOnlineAction resetAction = new JOnlineAction();
                resetAction.Action = EOnlineAction.UserSellItem;
                resetAction.Data[ "itemID" ] = mItem._ID;
                resetAction.Data[ "quantity" ] = mCurrentAmount;
                JAccount.Instance.AddOnlineAction( resetAction );
                JAccount.Instance.FlushAction( _OnSaveProfileComplete );

                JUserProfile.Instance.AddItem( mItem._ID, -mCurrentAmount );
                JUserProfile.Instance.AddGold( mItem.Info.SellPrice * mCurrentAmount );
                break;
        }

        // The loading popup stays up until _OnSaveProfileComplete hides it.
        CUGUIManager.Instance.ShowPopupOnTop( "LoadingPopup", string.Empty );
    }

    void _OnSaveProfileComplete( bool res )
    {
        // Runs the same steps for success and failure.
        CUGUIManager.Instance.HideLoading();

        if ( OnConfirmComplete != null )
        {
            OnConfirmComplete();
        }

        HidePopup();
    }

    public void HidePopup()
    {
        // Closing works by setting State to OnExit rather than by deactivating the object here.
        State = CUGUIManager.UGUIState.OnExit;
    }

    public void SetItem( JItem item )
    {
        mItem = item;

        mCurrentAmount = 1;

        Refresh();
        RefreshAmount();
    }

    void Refresh()
    {
        // Fills the icon, name and stock count. It does nothing until an item with info has been
        // set.
        if ( mItem == null )
        {
            return;
        }

        if ( mItem.Info == null )
        {
            return;
        }

        JItemInfo info = mItem.Info;
        mAvatar.sprite = CUGUIAssetManager.LoadAvatar( info.AvatarID );
        mName.text = info.Name;
        mStockNum.text = mItem.Quantity.ToString();
    }

    void RefreshAmount()
    {
        if ( mItem == null )
        {
            return;
        }

        if ( mItem.Info == null )
        {
            return;
        }

        // Example: an amount of 2 out of 5 with SellPrice 20 shows "2/5" and a price of 40.
        mAmountInfo.text = string.Format( "{0}/{1}", mCurrentAmount, mItem.Quantity );
        mPrice.text = ( mItem.Info.SellPrice * mCurrentAmount ).ToString();
    }
}
