/*
 * Hosts the achievement screen by building a CAchievementLeftPanel and a CAchievementMainPanel
 * over the same ParentPanel and wiring them together. The left panel's board-change event is
 * turned into a string key for mMainPanel.Refresh. OnInit must run before OnEnter, because the
 * event subscription made in OnInit is needed when the left panel raises it during OnEnter.
 * Leaving the screen happens through the HUD back button or Escape, which pops the previous flow
 * entry and reopens that scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CAchievementPanel : CUGUIBase
{
    private CUGUIButton mBack;


    private CAchievementLeftPanel mLeftPanel;
    private CAchievementMainPanel mMainPanel;

    public CAchievementPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state,prefabName)
    {
    }

    //------------------------------------
    public override void OnInit()
    {
        base.OnInit();

        // Uses the camera of the "Canvas" object's Canvas component, and looks for this panel's
        // prefab under that same Canvas.
        this.Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;

        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"),PrefabName);

        mBack = CGameUtility.FindObject( HUDPanel, "HUDBack" ).GetComponent<CUGUIButton>();

        mLeftPanel = new CAchievementLeftPanel(this.ParentPanel);
        mLeftPanel.OnInit();
        // Subscribing here, before any OnEnter, is required because the left panel invokes the
        // event without a null check.
        mLeftPanel.OnRequestChangeBoard += mLeftPanel_OnRequestChangeBoard;
    
        mMainPanel = new CAchievementMainPanel(this.ParentPanel,this);
        mMainPanel.OnInit();
        mMainPanel.SetLeftPanel(this.mLeftPanel);
        
    }

    //------------------------------------
    public override void OnEnter()
    {
        base.OnEnter();

        ParentPanel.SetActive( true );

        mBack.OnButtonClick.AddListener(OnClickBack);

        // The left panel raises its board change here, so mMainPanel.Refresh runs before
        // mMainPanel.OnEnter below.
        mLeftPanel.OnEnter();
        
        mMainPanel.OnEnter();

        CUGUIManager.Instance.HUDPanel.SetActiveTopBar( true , false, true, true, true, true, true, false,false,false,false,false,false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar( false , true , true );
        // Pushes this panel onto the flow stack that OnClickBack later pops to find the previous
        // scene.
        CUGUIManager.Instance.PushFlow(this);

        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

        //set camera projection for resolution
        this.SetProjectionCamera(true);
    }

    //------------------------------------
    public override void OnUpdateUGUI(float deltaTime) {

        if (Input.GetKeyDown(KeyCode.Escape)) {

            // Escape acts as Back only when no popup is on screen and the tutorial is not active.
            if (!CUGUIManager.Instance.IsPopupOnScene())
            {
                //check tutorial
                if (!JUserProfile.Instance.IsTutorial())
                {
                    OnClickBack(null);
                }
            }

           
        }

    }

    //------------------------------------
    public override bool OnInvisible()
    {
        mBack.OnButtonClick.RemoveAllListeners();

        mLeftPanel.OnInvisible();
        mMainPanel.OnInvisible();
        return true;
    }

    //--------------------------------------------------
    void OnClickBack(PointerEventData arg0)
    {
        // The name of the previous scene comes from the flow stack and decides which panel is
        // shown next.
        string scenename = CUGUIManager.Instance.GetPopFlow();

        if( scenename.Equals( "NodeInfoPanel" ) )
        {
            // The node is looked up before the scene switch, so the callback can refill
            // NodeInfoPanel with that node's info and stars after it is shown.
            JCampaignNode node = JUserProfile.Instance.Campaign.GetNode( CUserCache.GetCampaignCurrentNodeID() );

            CUGUIManager.Instance.ShowPanelOfScene( scenename, () => {

                CNodeInfoPanel panel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel( "NodeInfoPanel" );

                panel.SetNodeInfo( node.Info );
                panel.SetStars( node.Star );

                panel.InitTabStatus();
            }, true );
        }
        else {
            CUGUIManager.Instance.ShowPanelOfScene( scenename, true );
        }
    }

    //--------------------------------------------------
    void mLeftPanel_OnRequestChangeBoard(CAchievementLeftPanel.EBoardType obj)
    {
        // These keys are the same strings RefreshNotify reads from TaskDoneType ("daily",
        // "achievement", "collect", "event"). Any other value falls back to "daily".
        switch (obj)
        {
            case CAchievementLeftPanel.EBoardType.Daily:
                mMainPanel.Refresh("daily");
                break;
            case CAchievementLeftPanel.EBoardType.Quest:
                mMainPanel.Refresh("achievement");
                break;
            case CAchievementLeftPanel.EBoardType.Collect:
                mMainPanel.Refresh("collect");
                break;
            case CAchievementLeftPanel.EBoardType.Event:
                mMainPanel.Refresh("event");
                break;
            default:
                mMainPanel.Refresh("daily");
                break;
        }
    }
}
