/*
 * Runs the character selection screen, which is split into a left panel of board filters and a
 * main panel of characters. OnInit binds the panel to the scene's 'Canvas' object and subscribes
 * to the left panel's board requests, which the switch below turns into a main-panel Refresh with
 * a board name. The back button or Escape first flushes pending account actions behind a loading
 * popup. It then returns to the panel popped from the flow, restoring node details when that panel
 * is NodeInfoPanel.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CCharacterSelectionPanel : CUGUIBase
{
    CUGUIButton mBack;
    CCharacterSelectLeftPanel mLeftPanel;
    CCharacterSelectMainPanel mMainPanel;

    public CCharacterSelectionPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {
        
    }

    public override void OnInit()
    {
        base.OnInit();

        Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);
        
        mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

        mLeftPanel = new CCharacterSelectLeftPanel(ParentPanel, CCharacterSelectLeftPanel.EBoardType.All);
        mLeftPanel.OnInit();
        // The left panel starts on All and raises OnRequestChangeBoard when the player picks
        // another board.
        mLeftPanel.OnRequestChangeBoard += new Action<CCharacterSelectLeftPanel.EBoardType>(LeftPanel_OnRequestChangeBoard);

        mMainPanel = new CCharacterSelectMainPanel(ParentPanel, this);
        mMainPanel.OnInit();
    }

    public override void OnEnter()
    {
        base.OnInit();

        ParentPanel.SetActive(true);

        mBack.OnButtonClick.AddListener(OnClickBack);

        mLeftPanel.OnEnter(true);
        mMainPanel.OnEnter();

        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false, false, false, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);

        // Registers this screen in the panel flow that _OnSaveComplete later pops to find the
        // screen to return to.
        CUGUIManager.Instance.PushFlow(this);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");
        SetProjectionCamera(true);
    }

    public override void OnExit()
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }
    }

    /// <summary>
    /// Listener and sub-panel cleanup happens here rather than in OnExit, which only hides the
    /// tutorial.
    /// </summary>
    public override bool OnInvisible()
    {

        mBack.OnButtonClick.RemoveAllListeners();
        mLeftPanel.OnInvisible();
        mMainPanel.OnInvisible();
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while a popup is open or during the tutorial.
            if (!CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial())
                OnClickBack(null);
        }
    }

    void OnClickBack(PointerEventData arg0)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

        // Navigation waits for the flush callback, so pending actions are saved before the screen
        // changes.
        JAccount.Instance.FlushAction(_OnSaveComplete);
    }

    void _OnSaveComplete(bool res)
    {
        CUGUIManager.Instance.HideLoading();
        string previousPanel = CUGUIManager.Instance.GetPopFlow();
        if (previousPanel.Equals("NodeInfoPanel"))
        {
            // The node is looked up from the cached current node ID before the panel is shown, and
            // the callback then fills in its info, stars and tab state.
            JCampaignNode jcn = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());
            CUGUIManager.Instance.ShowPanelOfScene(previousPanel, () => {
                CNodeInfoPanel nif = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                nif.SetNodeInfo(jcn.Info);
                nif.SetStars(jcn.Star);
                nif.InitTabStatus();
            }, true);
        }
        else
        {
            CUGUIManager.Instance.ShowPanelOfScene(previousPanel, true);
        }
    }

    void LeftPanel_OnRequestChangeBoard(CCharacterSelectLeftPanel.EBoardType obj)
    {
        // Each board value maps to the string of the same name; a value outside these six
        // refreshes nothing.
        switch (obj)
        {
            case CCharacterSelectLeftPanel.EBoardType.All:
                mMainPanel.Refresh("All");
                break;
            case CCharacterSelectLeftPanel.EBoardType.Tanker:
                mMainPanel.Refresh("Tanker");
                break;
            case CCharacterSelectLeftPanel.EBoardType.Supporter:
                mMainPanel.Refresh("Supporter");
                break;
            case CCharacterSelectLeftPanel.EBoardType.Nuker:
                mMainPanel.Refresh("Nuker");
                break;
            case CCharacterSelectLeftPanel.EBoardType.DamageDealer:
                mMainPanel.Refresh("DamageDealer");
                break;
            case CCharacterSelectLeftPanel.EBoardType.Unowned:
                mMainPanel.Refresh("Unowned");
                break;
        }
    }
}
