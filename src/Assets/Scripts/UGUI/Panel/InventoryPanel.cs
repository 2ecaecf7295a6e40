/*
 * Runs the inventory screen as a host for two sub-panels: a left panel that picks a board type and
 * a main panel that shows a grid of items. OnInit builds both, and OnEnter and OnInvisible forward
 * to them alongside the HUD back button. A change of board on the left is translated into an item
 * type for the main panel's grid refresh.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using UnityEngine.EventSystems;

using MOBA;
public class CInventoryPanel : CUGUIBase
{
    private CUGUIButton mBack;
    private CInventoryLeftPanel mLeftPanel;
    private CInventoryMainPanel mMainPanel;

    public CInventoryPanel( int id, string name, CUGUIManager.UGUIState state, string prefabName ) : base( id, name, state, prefabName ) { }

    #region UGUIBase
    public override void OnInit()
    {
        base.OnInit();

        Camera = GameObject.Find( "Canvas" ).GetComponent<Canvas>().worldCamera;
        ParentPanel = CGameUtility.FindObject( GameObject.Find( "Canvas" ) , PrefabName );
        // The back button lives in the HUD rather than in this panel's prefab. Its listener is
        // added on each OnEnter and removed in OnInvisible.
        mBack = CGameUtility.FindObject( HUDPanel , "HUDBack" ).GetComponent<CUGUIButton>();

        mLeftPanel = new CInventoryLeftPanel( ParentPanel , CInventoryLeftPanel.EBoardType.Equipable );
        mLeftPanel.OnInit();
        // The subscription is made once here, not on each visit, so board changes reach
        // OnRequestFilter for as long as this panel object lives.
        mLeftPanel.OnRequestChangeBoard += OnRequestFilter;

        mMainPanel = new CInventoryMainPanel( ParentPanel );
        mMainPanel.OnInit(  );
    }

    private void OnRequestFilter( CInventoryLeftPanel.EBoardType filterType )
    {
        // Maps board types to item types. Recipe shows tablets, while Material and any unlisted
        // board fall back to all items.
        switch ( filterType )
        {
            case CInventoryLeftPanel.EBoardType.Consumable:
                mMainPanel.RefreshGridView( EItemType.consumable_item );
                break;
            case CInventoryLeftPanel.EBoardType.Equipable:
                mMainPanel.RefreshGridView( EItemType.equipable_item );
                break;
            case CInventoryLeftPanel.EBoardType.SoulStone:
                mMainPanel.RefreshGridView( EItemType.soulstone );
                break;
            case CInventoryLeftPanel.EBoardType.Gem:
                mMainPanel.RefreshGridView( EItemType.gem );
                break;
            case CInventoryLeftPanel.EBoardType.Recipe:
                mMainPanel.RefreshGridView( EItemType.tablet );
                break;
            case CInventoryLeftPanel.EBoardType.Material:
                mMainPanel.RefreshGridView( EItemType.all );
                break;
            default:
                mMainPanel.RefreshGridView( EItemType.all );
                break;
        }
    }

    public override void OnEnter()
    {
        base.OnInit();

        ParentPanel.SetActive( true );
        mBack.OnButtonClick.AddListener( OnClickBack );

        mMainPanel.OnEnter();
        mLeftPanel.OnEnter( true );

        CUGUIManager.Instance.HUDPanel.SetActiveTopBar( true , false, true, true, true, true, true );
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar( false , true , true );
        CUGUIManager.Instance.PushFlow( this );

		CUGUIManager.Instance.HUDPanel.PlayAnim( "TempDefault" );//设置状态

        SetProjectionCamera( true );
    }

    public override void OnUpdateUGUI( float deltaTime )
    {
        // Escape acts like the back button, but only when no popup is open and the tutorial is not
        // running. OnClickBack ignores its argument.
        if ( Input.GetKeyDown( KeyCode.Escape ) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial() )
        {
            OnClickBack( null );
        }
    }

    public override bool OnInvisible()
    {
        mBack.OnButtonClick.RemoveAllListeners();
        mLeftPanel.OnInvisible();
        mMainPanel.OnInvisible();
        return true;
    }
    #endregion

    // Event
    private void OnClickBack( PointerEventData arg0 )
    {
        string popFlow = CUGUIManager.Instance.GetPopFlow();

        // When going back to the node info panel, the current campaign node is read before
        // switching. Its info, stars and tab state are applied in the callback once that panel is
        // shown. Any other destination is shown directly.
        if ( popFlow.Equals( "NodeInfoPanel" ) )
        {
            JCampaignNode node = JUserProfile.Instance.Campaign.GetNode( CUserCache.GetCampaignCurrentNodeID() );
            CUGUIManager.Instance.ShowPanelOfScene( popFlow , () =>
            {
                CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel) CUGUIManager.Instance.GetPanel( "NodeInfoPanel" );
                nodeInfoPanel.SetNodeInfo( node.Info );
                nodeInfoPanel.SetStars( node.Star );
                nodeInfoPanel.InitTabStatus();
            }, true );
        }
        else
        {
            CUGUIManager.Instance.ShowPanelOfScene( popFlow , true );
        }
    }
}
