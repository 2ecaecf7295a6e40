/*
 * Shows the defeat popup after a campaign or crusade battle. OnInit finds or creates
 * "PopupCampaignDefeat", caches the Retry and Quit buttons and the title, hides the battle through
 * PlayPanel.HideGraphics and moves rendering onto the main camera. OnEnter picks the title sprite
 * by language and attaches the click handlers, and OnInvisible detaches them again. Both buttons
 * stop the audio action phase, return to a panel chosen from the game mode in CUserCache and put
 * LoadingPopup on top. Retry additionally reopens the node info panel once the scene is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JCore;
public class CCampaignDefeatPopup : CUGUIBase {
    //ui go
    CUGUIButton mRetry;
    CUGUIButton mQuit;
    private Image mDecorTitle;

    //constructor
    public CCampaignDefeatPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        //find all prefab ui go
        this.ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCampaignDefeat");
        // The popup is instantiated by OnCreate only when it is not already under PopupPanel.
        if (this.ParentPanel == null)
        {
            this.OnCreate("PopupCampaignDefeat");
            this.ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCampaignDefeat");
        }
        mRetry = CGameUtility.FindObject(ParentPanel, "Retry").GetComponent<CUGUIButton>();
        mQuit = CGameUtility.FindObject(ParentPanel, "Quit").GetComponent<CUGUIButton>();
        this.mDecorTitle = CGameUtility.FindObject(this.ParentPanel, "DecorTitle").GetComponent<Image>();

        //Hide graphics on CPlayPanel
        CPlayPanel playPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
        if (playPanel != null)
        {
            playPanel.HideGraphics();
        }

        //Rendering result panel
        var mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
        var canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        var canvas2 = GameObject.Find("CanvasOnTop").GetComponent<Canvas>();
        canvas.worldCamera = mainCam;
        canvas2.worldCamera = mainCam;
        mainCam.orthographic = true;
        mainCam.GetComponent<AmplifyColorEffect>().enabled = false;
        mainCam.transform.parent.transform.position = new Vector3(999, 999, 999);
    }

    public override void OnEnter()
    {
        if (CLanguageManager.defaultLanguage == ELanguageMode.ENGLISH)
        {
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_defeated");
        }
        else
        {
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_thatbai");
        }
        ParentPanel.SetActive(true);
        // Each OnEnter must be followed by OnInvisible before the next OnEnter. Otherwise the
        // handlers are added twice and every click runs them twice.
        mRetry.OnButtonClick.AddListener(OnClickRetry);
        mQuit.OnButtonClick.AddListener(OnClickQuit);
    }

    public override bool OnInvisible()
    {
        mRetry.OnButtonClick.RemoveListener(OnClickRetry);
        mQuit.OnButtonClick.RemoveListener(OnClickQuit);
        return true;
    }

    #region "Retry"
    /// <summary>
    /// Call when click button Retry
    /// </summary>
    /// <param name="arg0"></param>
    private void OnClickRetry(PointerEventData arg0)
    {
        CAudioManager.Instance.OnActionpharseEnd();

        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        // Only Campaign and Crusade switch panels. Any other mode skips the switch but still shows
        // LoadingPopup below.
        switch (gameMode)
        {
            case MOBA.EGameMode.Campaign:
                // Returns to the hero info panel when the flow contains it, otherwise to the
                // campaign map. In both cases _ReloadNodeInfoPanel runs once that scene is shown.
                if (CUGUIManager.Instance.CheckFlowExist("HeroInfoPanel"))
                {
                    CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("HeroInfoPanel"), this._ReloadNodeInfoPanel, true);
                }
                else
                {
                    CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CampaignMapPanel"), this._ReloadNodeInfoPanel, true);
                }
                break;
            case MOBA.EGameMode.Crusade:
                CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CrusadeMapPanel"), true);
                break;
        }
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
    }
    #endregion

    #region "Quit"
    private void OnClickQuit(PointerEventData arg0)
    {
        CAudioManager.Instance.OnActionpharseEnd();
        
        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        // Uses the same routing as OnClickRetry but passes no node info callback, so the player
        // lands on the map or hero panel only.
        switch (gameMode)
        {
            case MOBA.EGameMode.Campaign:
                if (CUGUIManager.Instance.CheckFlowExist("HeroInfoPanel"))
                {
                    CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("HeroInfoPanel"), true);
                }
                else
                {
                    CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CampaignMapPanel"), true);
                }
                break;
            case MOBA.EGameMode.Crusade:
                CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CrusadeMapPanel"), true);
                break;
        }
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
    }
    #endregion

    #region "Private Functions"
    /// <summary>
    /// Callback used by Retry. It reads the node from CampaignMatchInfo and, when one is set, opens
    /// NodeInfoPanel filled with that node. The star count comes from the player's profile, or 0
    /// when the profile has no entry for the node. InitTabStatus runs last, after the info and
    /// stars are set.
    /// </summary>
    private void _ReloadNodeInfoPanel()
    {
        CAudioManager.Instance.OnActionpharseEnd();
        JNodeInfo nodeInfo = CDataManager.Instance.CampaignMatchInfo.NodeInfo;
        if (nodeInfo != null)
        {
            CUGUIManager.Instance.ShowPanelOfScene("NodeInfoPanel", () =>
            {
                CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                JCampaignNode campaignNode = JUserProfile.Instance.Campaign.GetNode(nodeInfo._ID);
                nodeInfoPanel.SetNodeInfo(nodeInfo);
                if (campaignNode != null)
                {
                    nodeInfoPanel.SetStars(campaignNode.Star);
                }
                else
                {
                    nodeInfoPanel.SetStars(0);
                }
                nodeInfoPanel.InitTabStatus();
            }, true);
        }
    }
    #endregion
}
