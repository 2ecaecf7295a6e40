/*
 * Drives the campaign chapter map screen. OnInit looks up the panel's UI objects by name, and
 * OnEnter picks the starting chapter, clamped by the configured limit and the player's highest
 * chapter. OnEnter then lays the chapters out in a horizontal row and shifts the row so the
 * current chapter sits at x = 0; OnVisible loads that chapter's node states. Next and Previous
 * step the 1-based mCurrentChapter and tween every chapter by one spacing, using target positions
 * cached in mChapterPosXList. Each CUGUICampaignChapter owns its node buttons and sends clicks on
 * playable nodes to the node info panel, gated by tutorial conditions.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MOBA;

/// <summary>
/// A panel managed by CUGUIManager through the OnInit, OnEnter, OnVisible and OnInvisible
/// overrides; OnInit must run first, because every later method uses the objects it looks up.
/// </summary>
public class CCampaignMapPanel : CUGUIBase
{
    #region Class Members

    private CUGUIButton                 mBack       = null;
    private CUGUIButton                 mNext       = null;
    private CUGUIButton                 mPrev       = null;
    private Text                        mTitle      = null;

    /// <summary>
    /// Chapter indicator images: element k is chapter k+1's marker, which _SetActiveChapter
    /// switches between the ON and OFF sprites.
    /// </summary>
    private List<Image>                 mPositions  = new List<Image>();
    private List<CUGUICampaignChapter>  mChapters   = new List<CUGUICampaignChapter>();

    /// <summary>
    /// The 1-based chapter id being shown; every list lookup uses mCurrentChapter - 1.
    /// </summary>
    private int mCurrentChapter;

    private Color mAvailableNodeColor   = new Color(1.0f, 1.0f, 1.0f);
    private Color mUnavailableNodeColor = new Color(0.31f, 0.31f, 0.31f);

    /// <summary>
    /// Set through SetLastNode before OnEnter to open on the player's highest chapter instead of
    /// the cached one; OnInvisible clears it, so it covers a single entry.
    /// </summary>
    private bool    isLastNode      = false;
    /// <summary>
    /// World-space gap between neighbouring chapters, measured by RepositionChapters; every slide
    /// moves each chapter by exactly this amount, and it stays 0 when there are fewer than two
    /// chapters.
    /// </summary>
    private float   mSlideDistanceX = 0.0f;

    private Sprite mNodePositionON  = null;
    private Sprite mNodePositionOFF = null;


    // CAMERA SCROLL
    private GameObject      mCameraScrollPanel  = null;

    private GameObject      mLeftNavigation     = null;
    private GameObject      mRightNavigation    = null;

    private GameObject      mCurAvaiNode        = null;
    private GameObject      mLastCompleteNode   = null;

    private Renderer        mCurAvaiNodeRenderer= null;

    private CUGUIButtonBasic mLeftNaviBtn       = null;
    private CUGUIButtonBasic mRightNaviBtn      = null;

    List<GameObject>        mParticleGOList     = null;
    // CAMERA SCROLL [END]

    private List<float>     mChapterPosXList    = null;
    private List<float>     mCloudPosXList      = null;

    private GameObject      mFXCloud            = null;
    private GameObject      mFXCloud_Center     = null;
    private GameObject      mFXCloud_Right      = null;
    private GameObject      mFXCloud_Left       = null;

    private List<GameObject> mFXCloudLinkList   = null;
    private bool            mEnableCloudFX;


    public Animator         AnimFadeIn          = null;
    public Animator         AnimFadeOut         = null;
    #endregion

    #region Class Properties

    /// <summary>
    /// Read only by OnVisible to decide whether the main cloud effect is switched on.
    /// </summary>
    public bool EnableCloudFX
    {
        get
        {
            return mEnableCloudFX;
        }
        set
        {
            mEnableCloudFX  = value;
        }
    }

    #endregion

    #region Class Methods

    public CCampaignMapPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        // Taken from the "Canvas" object's world camera.
        Camera  = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;

        ParentPanel     = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);

        mBack           = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();
        mNext           = CGameUtility.FindObject(ParentPanel, "Next").GetComponent<CUGUIButton>();
        mPrev           = CGameUtility.FindObject(ParentPanel, "Previous").GetComponent<CUGUIButton>();

        mCameraScrollPanel      = CGameUtility.FindObjectChild(ParentPanel, "ScrollMap");

        mLeftNavigation         = CGameUtility.FindObjectChild(mCameraScrollPanel, "LeftNavigation");
        mLeftNaviBtn            = mLeftNavigation.GetComponent<CUGUIButtonBasic>();
        mRightNavigation        = CGameUtility.FindObjectChild(mCameraScrollPanel, "RightNavigation");
        mRightNaviBtn           = mRightNavigation.GetComponent<CUGUIButtonBasic>();

        GameObject  kCloudEffectsObj    = CGameUtility.FindObject(ParentPanel, "CloudEffects");

        mFXCloud                = CGameUtility.FindObject(kCloudEffectsObj, "FXCloud");
        mFXCloud_Left           = CGameUtility.FindObject(kCloudEffectsObj, "FXCloud_Left");
        mFXCloud_Right          = CGameUtility.FindObject(kCloudEffectsObj, "FXCloud_Right");

        mFXCloudLinkList        = new List<GameObject>();

        // Child count only bounds the search: links are looked up as Cloud_Link1..Cloud_LinkN in
        // numeric order, and names that are not found are skipped.
        for (int i = 0; i < kCloudEffectsObj.transform.childCount; i++)
        {
            int iNodeID = (i + 1);
            GameObject kCloudLinkObj = CGameUtility.FindObject(kCloudEffectsObj, "Cloud_Link" + iNodeID);

            if (kCloudLinkObj != null)
            {
                mFXCloudLinkList.Add(kCloudLinkObj);
            }
        }

        GameObject  infoObj     = CGameUtility.FindObject(ParentPanel, "Info");
        GameObject  positionObj = CGameUtility.FindObject(infoObj, "Positions");

        mTitle      = CGameUtility.FindObject(infoObj, "Title").GetComponent<Text>();

        // Load Positions
        mPositions.Clear();
        // Indicators are named Chap_1..Chap_N, where N is the child count, so list order follows
        // chapter number.
        for (int i = 1; i <= positionObj.transform.childCount; i++)
        {
            mPositions.Add(CGameUtility.FindObject(positionObj, "Chap_" + i).GetComponent<Image>());
        }

        // Load Chapters
        mChapters.Clear();
        infoObj = CGameUtility.FindObject(ParentPanel, "Chapters");
        // Chapters are collected in the same Chap_ numbering, so mChapters[k] is chapter k+1 and
        // lines up with mPositions[k].
        for (int i = 1; i <= infoObj.transform.childCount; i++)
        {
            mChapters.Add(CGameUtility.FindObject(infoObj, "Chap_" + i).GetComponent<CUGUICampaignChapter>());
        }

        mNodePositionON     = CUGUIAssetManager.LoadAtlas_General("N_BTT_node_on");
        mNodePositionOFF    = CUGUIAssetManager.LoadAtlas_General("N_BTT_node_off");


        mParticleGOList     = new List<GameObject>();
        mChapterPosXList    = new List<float>();
        mCloudPosXList      = new List<float>();

        // Placeholder until OnEnter picks the real chapter.
        mCurrentChapter     = 1;
        mCurAvaiNode        = null;

        mEnableCloudFX      = true;
    }

    public override void OnEnter()
    {
        CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CAMPAIGN_A, 1.00f, 0.0f, false,   // play now
                                           CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CAMPAIGN_B);

        CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CAMPAIGN_B, 0.0f, 1.0f,     // transition next
                                               true, 
                                               CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CAMPAIGN_A);

        FadeIn();

        CUserCache.SetGameMode(EGameMode.Campaign);

        ParentPanel.SetActive(true);

        // The side clouds start hidden; SlideChaptersLeft and SlideChaptersRight turn them on.
        mFXCloud_Left.SetActive(false);
        mFXCloud_Right.SetActive(false);

        mBack.OnButtonClick.AddListener(OnClickBack);
        mNext.OnButtonClick.AddListener(OnClickNext);
        mPrev.OnButtonClick.AddListener(OnClickPrev);

        mLeftNaviBtn.OnButtonClick.AddListener(OnClickNavigation);
        mRightNaviBtn.OnButtonClick.AddListener(OnClickNavigation);

        // Every indicator is reset to OFF; the loaded chapter's marker is set to ON later by
        // _SetActiveChapter.
        for (int i = 0; i < mPositions.Count; i++)
        {
            mPositions[i].sprite    = mNodePositionOFF;
        }

        for (int i = 0; i < mChapters.Count; i++)
        {
            mChapters[i].gameObject.SetActive(true);
        }

        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false, false, false, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

        // Example: with HighestChapter 5 and LimitChapter 3 this branch picks 3.
        if (isLastNode)
        {
            mCurrentChapter = JUserProfile.Instance.Campaign.HighestChapter;

            if (CDataManager.Instance.GeneralInfo.Campaign.LimitChapter < mCurrentChapter)
            {
                mCurrentChapter = CDataManager.Instance.GeneralInfo.Campaign.LimitChapter;
            }
        }
        else
        {
            // Example: cached chapter 4, limit 6, highest 2 gives 4, which is above highest, so
            // the map falls back to chapter 1, not to 2.
            mCurrentChapter = CUserCache.GetCampaignCurrentChapter();

            if (CDataManager.Instance.GeneralInfo.Campaign.LimitChapter < mCurrentChapter)
            {
                mCurrentChapter = CDataManager.Instance.GeneralInfo.Campaign.LimitChapter;
            }

            if (mCurrentChapter > JUserProfile.Instance.Campaign.HighestChapter)
            {
                mCurrentChapter = 1;
            }
        }

        // Writes the clamped value back so the cache stays within the limit and the highest
        // chapter.
        CUserCache.SetCampaignCurrentChapter(mCurrentChapter);
        CUGUIManager.Instance.PushFlow(this);
        // Order matters: RepositionChapters resets absolute positions before LoadChapterSliderPos
        // subtracts the offset, so the offset does not pile up across entries, and the slide list
        // is rebuilt from those positions.
        RepositionChapters();
        LoadChapterSliderPos();
        _LoadChangeChapterButtons();

        SetProjectionCamera(true);

        if(JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
    }

    public override bool OnVisible()
    {
        // Loads node states and enables click listeners for the chapter chosen in OnEnter.
        _LoadChapter(mCurrentChapter);

        if (mEnableCloudFX)
        {
            mFXCloud.SetActive(true);
        }

        FadeOut();

        return true;
    }

    public override bool OnInvisible()
    {
        // Back and the navigation buttons lose only this panel's handler; Next, Previous and every
        // chapter's node buttons are cleared of all listeners.
        mBack.OnButtonClick.RemoveListener(OnClickBack);

        mLeftNaviBtn.OnButtonClick.RemoveListener(OnClickNavigation);
        mRightNaviBtn.OnButtonClick.RemoveListener(OnClickNavigation);

        mNext.OnButtonClick.RemoveAllListeners();
        mPrev.OnButtonClick.RemoveAllListeners();

        mFXCloud.SetActive(false);        

        for (int i = 0; i < mChapters.Count; i++)
        {
            mChapters[i].RemoveNodeEvent();
            mChapters[i].ReturnNodeParticle();
        }

        isLastNode  = false;

        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }

        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        base.OnUpdateUGUI(deltaTime);

        // Escape acts as Back only when no popup is open and the player is not in the tutorial.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial())
            {
                OnClickBack(null);
            }
        }
    }

    // Event click
    private void OnClickBack(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // The argument is ignored, so the Escape path passes null.
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.GetPopFlow(), true);
    }

    private void OnClickNavigation(UnityEngine.EventSystems.PointerEventData arg0)
    {
       
    }

    // Click change chapter
    private void OnClickNext(UnityEngine.EventSystems.PointerEventData arg0)
    {
         // At the configured limit a popup explains the limit instead of advancing.
         if(mCurrentChapter == CDataManager.Instance.GeneralInfo.Campaign.LimitChapter)
        {
            CDialog1ButtonPopup     pDialogPopup  = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");

            pDialogPopup.SetContent(CLanguageManager.LoadKey("_camp_titleLimitChapter"),
                                    CLanguageManager.LoadKey("_camp_contentLimitChapter"),
                                    CLanguageManager.LoadKey("_main_btnClose"));
        }
        else if (mCurrentChapter < JUserProfile.Instance.Campaign.HighestChapter &&
            mCurrentChapter < CDataManager.Instance.GeneralInfo.Campaign.LimitChapter &&
            mCurrentChapter < mChapters.Count)
        {
            // The old chapter's listeners and marker are switched off before the index changes,
            // because _SetActiveChapter works on the id it is given.
            _SetActiveChapter(mCurrentChapter, false);
            _LoadChapter(++mCurrentChapter);
            _LoadChangeChapterButtons();
            SlideChaptersLeft();
        }
    }

    private void OnClickPrev(UnityEngine.EventSystems.PointerEventData arg0)
    {
        if (mCurrentChapter > 1)
        {
            _SetActiveChapter(mCurrentChapter, false);
            // The index is decremented before loading, so _LoadChapter and SlideChaptersRight both
            // see the new chapter.
            _LoadChapter(--mCurrentChapter);
            _LoadChangeChapterButtons();
            SlideChaptersRight();
        }
    }

    public void FadeIn()
    {
        // The animator is found lazily under Canvas/CampaignMapPanel/FadeInCampaign, switched on
        // and cached; if it is not found, nothing plays.
        if (AnimFadeIn == null)
        {
            GameObject CanvasObj = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), "CampaignMapPanel");
            GameObject FadeIn = CGameUtility.FindObjectChild(CanvasObj, "FadeInCampaign");

            if (FadeIn != null)
            {
                FadeIn.SetActive(true);
                AnimFadeIn = FadeIn.GetComponent<Animator>();
            }
        }

        if (AnimFadeIn != null)
        {
            AnimFadeIn.Play("FadeIn");
        }
    }

    /// <summary>
    /// Looks up both fade objects the same way FadeIn does, then plays the "FadeOut" state on both
    /// the fade-out and fade-in animators.
    /// </summary>
    public void FadeOut()
    {
        if(AnimFadeOut == null)
        {
            GameObject CanvasObj = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), "CampaignMapPanel");
            GameObject FadeOut = CGameUtility.FindObjectChild(CanvasObj, "FadeOutCampaign");

            if(FadeOut != null)
            {
                FadeOut.SetActive(true);
                AnimFadeOut = FadeOut.GetComponent<Animator>();
            }
        }

        if (AnimFadeOut != null)
        {
            AnimFadeOut.Play("FadeOut");
        }

        if(AnimFadeIn == null)
        {
            GameObject CanvasObj = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), "CampaignMapPanel");
            GameObject FadeIn = CGameUtility.FindObjectChild(CanvasObj, "FadeInCampaign");

            if (FadeIn != null)
            {
                FadeIn.SetActive(true);
                AnimFadeIn = FadeIn.GetComponent<Animator>();
            }
        }

        if (AnimFadeIn != null)
        {
            AnimFadeIn.Play("FadeOut");
        }

    }


    // Layout
    private void RepositionChapters()
    {
        // Calculate
        mSlideDistanceX = 0;

        // Spacing comes from the first two chapters as placed in the scene; for example, chapters
        // at x = 3 and x = 13 give 10.
        if (mChapters.Count >= 2)
        {
            mSlideDistanceX = Mathf.Abs(mChapters[1].transform.position.x - mChapters[0].transform.position.x);
        }

        // Starting one gap to the left puts chapter 0 at x = 0 after the first add, so chapter i
        // lands at i * spacing, whatever the original x values were.
        float kPosX = -mSlideDistanceX;

        // Position
        for (int i = 0; i < mChapters.Count; i++)
        {
            kPosX += mSlideDistanceX;

            Vector3 kPos = mChapters[i].gameObject.transform.position;
            kPos.Set(kPosX, kPos.y, kPos.z);

            mChapters[i].gameObject.transform.position = kPos;
        }
    }

    private void LoadChapterSliderPos()
    {
        // Example: with spacing 10 and current chapter 3 the offset is 20, so chapters move to x =
        // -20, -10, 0, 10, and chapter 3 is at 0.
        int iTargetChapterIndex     = mCurrentChapter - 1;
        float fAdjustByDistance     = mSlideDistanceX * iTargetChapterIndex;

        //game object chapter
        mChapterPosXList.Clear();
        for (int i = 0; i < mChapters.Count; i++)
        {
            mChapters[i].gameObject.SetActive(false);

            Vector3     pos = mChapters[i].gameObject.transform.position;
            pos.Set(pos.x - fAdjustByDistance, pos.y, pos.z);

            mChapters[i].gameObject.transform.position = pos;
            // The cached x values are the targets the slide methods step from, so repeated clicks
            // during a running tween do not drift.
            mChapterPosXList.Add(pos.x);
        }
        // Only the current chapter stays visible once the row is placed.
        mChapters[mCurrentChapter - 1].gameObject.SetActive(true);
    }

    //this for camera move with cloud
    private void LoadChapterCloudEffect()
    {        
        // Shifts the cloud links by the same offset as the chapters, so the clouds line up with
        // the current chapter.
        float fAdjustByDistance = mSlideDistanceX * (mCurrentChapter - 1);

        mCloudPosXList.Clear();
        for (int i = 0; i < mFXCloudLinkList.Count; i++)
        {
            mFXCloudLinkList[i].SetActive(true);
            Vector3 pos = mFXCloudLinkList[i].transform.position;
            pos.x -= fAdjustByDistance;

            mFXCloudLinkList[i].transform.position = pos;
            mCloudPosXList.Add(pos.x);                        
        }
    }

    /// <summary>
    /// Called after mCurrentChapter has been incremented; each chapter tweens one spacing to the
    /// left over 0.5 seconds toward its cached target.
    /// </summary>
    private void SlideChaptersLeft()
    {
        for (int i = 0; i < mChapters.Count; i++)
        {
            Transform kTransform = mChapters[i].gameObject.transform;
            Vector3 kPos = kTransform.position;

            mChapterPosXList[i] -= mSlideDistanceX;
            kPos.Set(mChapterPosXList[i], kPos.y, kPos.z);

            // DOMove
            kTransform.DOMove(kPos, 0.5f);

            // Keeps the chapter being left (index mCurrentChapter - 2) and the new one (index
            // mCurrentChapter - 1) visible during the tween and hides the rest.
            if(i != mCurrentChapter-2 && i != mCurrentChapter - 1)
            {
                mChapters[i].gameObject.SetActive(false);
            }
        }        

        mChapters[mCurrentChapter-2].gameObject.SetActive(true);
        mChapters[mCurrentChapter-1].gameObject.SetActive(true);

        // Switching the cloud off and on again makes it go through disable and enable, so
        // components that react to being enabled start again.
        mFXCloud_Left.SetActive(false);
        mFXCloud_Left.SetActive(true);
    }

    /// <summary>
    /// Mirror of SlideChaptersLeft, called after a decrement, so the chapter being left is at index
    /// mCurrentChapter.
    /// </summary>
    private void SlideChaptersRight()
    {
        for (int i = 0; i < mChapters.Count; i++)
        {
            Transform kTransform = mChapters[i].gameObject.transform;
            Vector3 kPos = kTransform.position;

            mChapterPosXList[i] += mSlideDistanceX;
            kPos.Set(mChapterPosXList[i], kPos.y, kPos.z);

            // DOMove
            kTransform.DOMove(kPos, 0.5f);

            if (i != mCurrentChapter-1 && i != mCurrentChapter)
            {
                mChapters[i].gameObject.SetActive(false);
            }
        }

        mChapters[mCurrentChapter-1].gameObject.SetActive(true);
        mChapters[mCurrentChapter].gameObject.SetActive(true);

        mFXCloud_Right.SetActive(false);
        mFXCloud_Right.SetActive(true);        
    }

    /// <summary>
    /// Turns the player's profile into button states for one chapter and enables it; chapter info
    /// is fetched once, on first load, since Init adds buttons each time it runs.
    /// </summary>
    private void _LoadChapter(int chapID)
    {
        int                         chapIdx     = chapID - 1;
        int                         nodeID      = 0;
        CUGUICampaignChapter        chapter     = mChapters[chapIdx];       

        if (chapter.Info == null)
        {
            chapter.Init(CDataManager.Instance.GetCampaignChapterInfo(chapID));
        }

        // Node ids are consecutive from BeginNodeID, so button i shows node BeginNodeID + i.
        nodeID = chapter.Info.BeginNodeID;

        for (int i = 0; i < chapter.Info.NodeQuantity; i++)
        {
            // The profile only holds nodes the player has reached: no entry means locked, 0 stars
            // means playable but not yet cleared, and any stars mean completed.
            JCampaignNode                   node    = JUserProfile.Instance.Campaign.GetNode(nodeID);
            CUGUIButtonCampaignNode         button  = chapter.GetButtonNode(i);

            button.Init(CDataManager.Instance.GetNodeInfo(nodeID), chapter);

            if (node == null)
            {
                button.SetState(ENodeState.Unavailable);
            }
            else if (node.Star == 0)
            {
                button.SetState(ENodeState.Available);
                button.SetStar(node.Star);
                button.SetArrowStatus(true);
               
                // Moving the playable node to the last sibling draws it above the other node
                // buttons.
                button.transform.SetAsLastSibling();
                button.SetActiveEffect();
            }
            else
            {
                button.SetState(ENodeState.Completed);
                button.SetStar(node.Star);

                if (button.Info != null && button.Info.Type == ENodeType.Campaign_Main)
                {
                    button.SetCompleteEffect();
                }               
            }

            // Elite status is refreshed for main nodes in every state, including locked ones.
            if (button.Info != null && button.Info.Type == ENodeType.Campaign_Main)
            {
                button.SetElideStatus();
                button.SetEliteStarStatus();
            }

            nodeID++;
        }

        _SetActiveChapter(chapID, true);

        // The title text comes from the localisation key "_camp_txtChapt" plus the chapter id.
        mTitle.text             = CLanguageManager.LoadKey("_camp_txtChapt" + chapID);
    }

    /// <summary>
    /// Enables or disables one chapter: it adds or clears its node click listeners and switches its
    /// indicator sprite.
    /// </summary>
    private void _SetActiveChapter(int chapID, bool isActive)
    {
        int chapIdx  = chapID - 1;

        if (isActive)
        {
            mChapters[chapIdx].AddNodeEvent();
            mPositions[chapIdx].sprite = mNodePositionON;
        }
        else
        {
            mChapters[chapIdx].RemoveNodeEvent();
            mPositions[chapIdx].sprite = mNodePositionOFF;
        }
    }

    /// <summary>
    /// Previous is hidden on chapter 1; Next is hidden when the current chapter is the last one in
    /// the scene, the player's highest, or the configured limit.
    /// </summary>
    private void _LoadChangeChapterButtons()
    {
        mPrev.gameObject.SetActive(true);
        mNext.gameObject.SetActive(true);
        
        if (mCurrentChapter == 1)
        {
            mPrev.gameObject.SetActive(false);
        }
        if (mCurrentChapter == mChapters.Count ||
            mCurrentChapter == JUserProfile.Instance.Campaign.HighestChapter ||
            mCurrentChapter == CDataManager.Instance.GeneralInfo.Campaign.LimitChapter)
        {
            mNext.gameObject.SetActive(false);
        }
    }

    public void SetLastNode(bool value)
    {
        isLastNode  = value;
    }

    /// <summary>
    /// Passes the tutorial condition to every chapter, so only the chapter holding nodeID will
    /// accept that click.
    /// </summary>
    public void SetTutorialSelectNodeCondition(int nodeID, bool isForce = true )
    {
        for (int i = 0; i < mChapters.Count; i++)
        {
            mChapters[i].SetTutorialSelectNodeCondition(isForce, nodeID);
        }
    }

    #endregion
}

/// <summary>
/// One chapter on the map: it holds the chapter's node buttons, receives their clicks and opens the
/// node info panel for nodes the player may select.
/// </summary>
public class CUGUICampaignChapter : MonoBehaviour
{
    public enum ELogicalState : byte
    {
        IDLE = 0,
        HOLD_NODE,
        SELECT_NODE,
        SELECT_NOTHING,
    }

    public enum EMouseState : byte
    {
        IDLE = 0,
        MOUSE_DOWN,
        MOVE,
        MOUSE_UP,
    }

    /// <summary>
    /// Tutorial gate created on first use; when the tutorial is switched off the old nodeID is kept
    /// but ignored, because isTutorial is checked first.
    /// </summary>
    private class CTutorialData
    {
        public  bool    isTutorial;
        public  int     nodeID;
    }

    #region Class Members

    private List<CUGUIButtonCampaignNode>   mNodes      = new List<CUGUIButtonCampaignNode>();
    private JCampaignChapterInfo            mChapterInfo    = null;
    private Vector3 m_vMousePos;
    private GameObject m_pNodeObj;
    private RaycastHit hit;
    private EMouseState m_MouseState;
    private ELogicalState m_LogicalState;
    private CTutorialData   m_TutorialData  = null;

    #endregion

    #region Class Properties

    public List<CUGUIButtonCampaignNode> Nodes
    {
        get
        {
            return mNodes;
        }
    }

    public JCampaignChapterInfo Info
    {
        get
        {
            return mChapterInfo;
        }
    }

    #endregion

    #region Class Methods   

    /// <summary>
    /// Buttons are found as Node_0..Node_{n-1} and appended, so calling this twice would double the
    /// list; with null info nothing changes and Info stays null.
    /// </summary>
    public void Init(JCampaignChapterInfo chapterInfo)
    {
        if (chapterInfo != null)
        {
            mChapterInfo                    = chapterInfo;
            
            for (int i = 0; i < mChapterInfo.NodeQuantity; i++)
            {
                mNodes.Add(CGameUtility.FindObject(gameObject, "Node_" + (i)).GetComponent<CUGUIButtonCampaignNode>());
            }
        }
    }
  

    public CUGUIButtonCampaignNode GetButtonNode(int index)
    {
        // Returns null for any index past the collected buttons.
        if (index < mNodes.Count)
        {
            return mNodes[index];
        }

        return null;
    }

    public void AddNodeEvent()
    {
        for (int i = 0; i < mNodes.Count; i++)
        {
            mNodes[i].OnButtonClick.AddListener(OnClickNode);
        }
    }

    public void RemoveNodeEvent()
    {
        for (int i = 0; i < mNodes.Count; i++)
        {
            // Removes every listener, so one call also clears listeners added more than once by
            // repeated AddNodeEvent calls.
            mNodes[i].OnButtonClick.RemoveAllListeners();
        }
    }

    public void ReturnNodeParticle()
    {
        for(int i = 0; i < mNodes.Count; i++)
        {
            mNodes[i].ReturnParticle();
        }
    }

    // Event click
    private void OnClickNode(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // The pressed object's button component identifies the node; clicks on anything else are
        // ignored.
        CUGUIButtonCampaignNode node    = arg0.pointerPress.GetComponent<CUGUIButtonCampaignNode>();

        if (node == null)
        {
            return;
        }

        /* check tutorial step */
        if (IsTutorialOnProgress())
        {
            // During the tutorial only the node whose id matches the one set for the tutorial step
            // goes through.
            if (!IsTutorialSelectNodeCorrect(node.Info._ID))
            {
                return;
            }
        } /* [END] check tutorial step */

        // Select node to show detail
        if (node.State == ENodeState.Available ||
            node.Info.Type == ENodeType.Campaign_Main && node.State == ENodeState.Completed)
        {
            CUserCache.SetIDItemFind(string.Empty);
            // Caching the chapter and node lets OnEnter reopen the map on this chapter.
            CUserCache.SetCampaignCurrentChapter(mChapterInfo._Chapter);
            CUserCache.SetCampaignCurrentNodeID(node.Info._ID);
            CUGUIManager.Instance.ShowPanelOfScene("NodeInfoPanel", () =>
            {
                CNodeInfoPanel info = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                info.SetNornalCampaignNodeInfo(node.Info);
                info.SetNodeInfo(node.Info);

                // Extra nodes pass -1 stars to the info panel instead of their own star count.
                if (node.Info.Type == ENodeType.Campaign_Extra)
                {
                    info.SetStars(-1);
                }
                else
                {
                    info.SetStars(node.Star);
                }

                info.InitTabStatus();
            }
            );            
        }
    }

    /// <summary>
    /// Only called after IsTutorialOnProgress returns true, which ensures the tutorial data exists.
    /// </summary>
    protected bool IsTutorialSelectNodeCorrect(int nodeID)
    {
        if (nodeID == m_TutorialData.nodeID)
        {
            return true;
        }
        return false;
    }

    protected bool IsTutorialOnProgress()
    {
        if (m_TutorialData != null && m_TutorialData.isTutorial)
        {
            return true;
        }
        return false;
    }

    public void SetTutorialSelectNodeCondition(bool isTutorial, int nodeID)
    {
        if (m_TutorialData == null)
        {
            m_TutorialData  = new CTutorialData();
        }

        if (isTutorial)
        {
            m_TutorialData.isTutorial   = isTutorial;
            m_TutorialData.nodeID       = nodeID;
        }
        else
        {
            m_TutorialData.isTutorial   = isTutorial;
        }
    }

    #endregion
}
