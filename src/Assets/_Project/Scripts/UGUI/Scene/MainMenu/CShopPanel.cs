/*
 * Shop screen panel. OnInit finds the canvas camera, the panel root and the HUD back button, then
 * builds a left board selector and a main item area. OnEnter shows the panel, wires the back
 * button and pushes this panel onto the manager's flow. When the left selector requests a board,
 * the handler sets a top-bar layout and refreshes the main area with that board's key.
 * OnUpdateUGUI drives the main area each frame and maps Escape to back, and OnInvisible unhooks
 * the button and hides both sub-panels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class CShopPanel : CUGUIBase {

    private CUGUIButton mBack;

    public CShopLeftPanel mShopLeftPanel;
    public CShopMainPanel mShopMainPanel;

    List<CUGUIButtonShop> mListButtonShop = new List<CUGUIButtonShop>();
    List<JShopItemInfo> mListShopItems = new List<JShopItemInfo>();

    public CShopPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName) {
    }

    public override void OnInit() {
        base.OnInit();

        // OnInit depends on a scene object named "Canvas", and the panel root is that canvas's
        // child named by PrefabName.
        Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);
        mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

        // The board-change handler is attached before the left panel's OnInit, so a change raised
        // during that setup would also reach this panel.
        mShopLeftPanel = new CShopLeftPanel(ParentPanel, CShopLeftPanel.EBoardType.Normal);
        mShopLeftPanel.OnRequestChangeBoard += mShopLeftPanel_OnRequestChangeBoard;
        mShopLeftPanel.OnInit();

        mShopMainPanel = new CShopMainPanel(ParentPanel);
        mShopMainPanel.OnInit();
    }

    public override void OnEnter() {
        base.OnInit();
        ParentPanel.SetActive(true);
        mBack.OnButtonClick.AddListener(OnClickBack);
        mShopLeftPanel.OnEnter(true);
        
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
        // The flow recorded here is what OnClickBack later reads through GetPopFlow to choose the
        // panel to return to.
        CUGUIManager.Instance.PushFlow(this);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

        SetProjectionCamera(true);
    }

    public override bool OnInvisible() {
        mBack.OnButtonClick.RemoveAllListeners();

        for (int i = 0; i < mListButtonShop.Count; ++i) {
            GameObject.Destroy(mListButtonShop[i].gameObject);
        }
        mListButtonShop.Clear();
        mBack.OnButtonClick.RemoveAllListeners();

        mShopLeftPanel.OnInvisible();
        mShopMainPanel.OnInvisible();
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime) {
        base.OnUpdateUGUI(deltaTime);
        mShopMainPanel.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while a popup is open or the tutorial is running, so back can't
            // close the shop underneath them.
            if (CUGUIManager.Instance.IsPopupOnScene() || JUserProfile.Instance.IsTutorial())
                return;

            OnClickBack(null);
        }
    }

    private void OnClickBack(PointerEventData arg0) {
        // The return target comes from the flow. NodeInfoPanel needs the campaign node, which is
        // read from the cached current node id before switching. Its callback then fills info,
        // stars and tabs once the panel is shown, and any other panel is shown with the flag set
        // to true.
        string panelName = CUGUIManager.Instance.GetPopFlow();
        if (panelName.Equals("NodeInfoPanel"))
        {
            JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());
            CUGUIManager.Instance.ShowPanelOfScene(panelName, ()=> {
                CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                nodeInfoPanel.SetNodeInfo(node.Info);
                nodeInfoPanel.SetStars(node.Star);
                nodeInfoPanel.InitTabStatus();
            });
        }
        else
        {
            CUGUIManager.Instance.ShowPanelOfScene(panelName, true);
        }
    }

    private void mShopLeftPanel_OnRequestChangeBoard(CShopLeftPanel.EBoardType type)
    {
        // Each board gets a top-bar layout and a lowercase key for Refresh. Against the shared
        // Guild, GreenMarket and BlackMarket layout, Normal also sets the sixth flag, Arena the
        // eighth and Moba the ninth. An unknown type changes nothing.
        switch (type)
        {
            case CShopLeftPanel.EBoardType.Normal:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, true, false, false, false, false, false, false, false);
                mShopMainPanel.Refresh("normal", true);
                break;
            case CShopLeftPanel.EBoardType.Arena:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, true, false, false, false, false, false);
                mShopMainPanel.Refresh("arena", true);
                break;
            case CShopLeftPanel.EBoardType.Moba:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, true, false, false, false, false);
                mShopMainPanel.Refresh("moba", true);
                break;
            case CShopLeftPanel.EBoardType.Guild:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, false, false, false, false, false);
                mShopMainPanel.Refresh("guild", true);
                break;
            case CShopLeftPanel.EBoardType.GreenMarket:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, false, false, false, false, false);
                mShopMainPanel.Refresh("greenMarket", true);
                break;
            case CShopLeftPanel.EBoardType.BlackMarket:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, false, false, false, false, false);
                mShopMainPanel.Refresh("blackMarket", true);
                break;
            default:
                break;
        }
    }
}
