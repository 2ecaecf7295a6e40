/*
 * Shows the result popup after an assault win. OnInit finds or creates the "PopupAssaultVictory"
 * prefab, caches its text, image and button children, and points the scene canvases at the main
 * camera. SetInfo stores the two players, the league and the ranks in the mData fields, and
 * OnEnter copies them into the UI. The order matters: OnInit clears mDataEnemyName, so SetInfo
 * must run after OnInit and before OnEnter, or OnEnter finds no enemy name and leaves through the
 * quit path at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CAssaultVictoryPopup : CUGUIBase {
    //ui go
    Text mMyName;
    Text mEnemyName;
    Text mLeagueName;
    Text mNewRank;
    Text mRankUp;
    Image mMyAvatar;
    Image mEnemyAvatar;
    Image mLeagueIcon;
    CUGUIButton mQuit;
    Image mDecorTitle;

    //Data
    string mDataMyName;
    /// <summary>
    /// Filled only by SetInfo. mDataEnemyName also serves as the flag OnEnter checks, with null
    /// meaning no result data has been given.
    /// </summary>
    string mDataEnemyName;
    int mDataMyAvatar;
    int mDataEnemyAvatar;
    int mDataLeagueID;
    int mDataOldRank;
    int mDataNewRank;

    //constructor
    public CAssaultVictoryPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty)
    {
        Name = name;
        State = state;
    }

    public override void OnInit()
    {
        base.OnInit();
        //find all prefab ui go
        this.ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupAssaultVictory");
        // The popup is looked up under PopupPanel first, and OnCreate instantiates it only when it
        // is absent, so repeated inits reuse the existing instance.
        if (this.ParentPanel == null)
        {
            this.OnCreate("PopupAssaultVictory");
            this.ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupAssaultVictory");
        }
        GameObject BG = CGameUtility.FindObject(ParentPanel, "BG");
        this.mQuit = CGameUtility.FindObject(BG, "Quit").GetComponent<CUGUIButton>();
        this.mDecorTitle = CGameUtility.FindObject(this.ParentPanel, "DecorTitle").GetComponent<Image>();
        GameObject Player = CGameUtility.FindObjectChild(BG, "Player");
        this.mMyName = CGameUtility.FindObject(Player, "Name").GetComponent<Text>();
        this.mMyAvatar = CGameUtility.FindObject(Player, "Avatar").GetComponent<Image>();
        GameObject Enemy = CGameUtility.FindObjectChild(BG, "Enemy");
        this.mEnemyName = CGameUtility.FindObject(Enemy, "Name").GetComponent<Text>();
        this.mEnemyAvatar = CGameUtility.FindObject(Enemy, "Avatar").GetComponent<Image>();
        GameObject Parenthesis = CGameUtility.FindObjectChild(BG, "Parenthesis_End");
        this.mNewRank = CGameUtility.FindObject(Parenthesis, "NewRank").GetComponent<Text>();
        this.mRankUp = CGameUtility.FindObjectChild(Parenthesis, "RankUp").GetComponent<Text>();
        this.mLeagueIcon = CGameUtility.FindObjectChild(BG, "IconLeague").GetComponent<Image>();
        this.mLeagueName = CGameUtility.FindObjectChild(mLeagueIcon.gameObject, "League").GetComponent<Text>();

		// Cleared so old data is not shown again; SetInfo has to set it after each init.
		this.mDataEnemyName = null;

        // Every object here is found by name, so a missing "Main Camera", "Canvas" or
        // "CanvasOnTop" throws a NullReferenceException. Both canvases then render through the
        // main camera, which is made orthographic with its AmplifyColorEffect turned off. The
        // camera's parent is moved to (999, 999, 999), which carries the camera with it.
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
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_victory");
        }
        else
        {
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_chienthang");
        }
        ParentPanel.SetActive(true);
        // Clearing the listeners first keeps OnClickQuit registered once, however many times the
        // popup is entered.
        this.mQuit.OnButtonClick.RemoveAllListeners();
        this.mQuit.OnButtonClick.AddListener(OnClickQuit);
        // When no result data has been set, the popup dismisses itself straight away through
        // OnClickQuit.
        if (mDataEnemyName != null)
        {
            // League IDs with no info fall back to league 1, so the name and icon lines below
            // still get data.
            JAssaultLeagueInfo leagueInfo = CDataManager.Instance.GetAssaultLeagueInfo(mDataLeagueID);
            if (leagueInfo == null)
                leagueInfo = CDataManager.Instance.GetAssaultLeagueInfo(1);
            this.mMyAvatar.sprite = CDataManager.Instance.GetAccountAvatarInfo(mDataMyAvatar).Image;
            this.mEnemyAvatar.sprite = CDataManager.Instance.GetAccountAvatarInfo(mDataEnemyAvatar).Image;
            this.mMyName.text = CGameUtility.ConvertName(mDataMyName);
            this.mEnemyName.text = CGameUtility.ConvertName(mDataEnemyName);
            this.mLeagueName.text = CLanguageManager.LoadKey(leagueInfo.Name);
            this.mLeagueIcon.sprite = leagueInfo.Image;
            this.mNewRank.text = mDataNewRank.ToString();
            // Shows the old rank minus the new rank. For example, old 12 and new 7 display "5",
            // while going from 7 to 10 displays "-3".
            this.mRankUp.text = (mDataOldRank - mDataNewRank).ToString();
        }
        else OnClickQuit(null);
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override void OnExit()
    {
    }

    public override bool OnInvisible()
    {
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
    }

    #region "Quit"
    /// <summary>
    /// Pops the flow entry for "AssaultPanel" and shows that panel. The click data is not read,
    /// which is why OnEnter can call this with null.
    /// </summary>
    private void OnClickQuit(PointerEventData arg0)
    {
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("AssaultPanel"), true);
    }
    #endregion

    #region SetBy Script
    /// <summary>
    /// Only stores the values; nothing is displayed until the next OnEnter. The parameter order
    /// puts newRank before oldRank.
    /// </summary>
    public void SetInfo(string myName, string enemyName, int myAvatar, int enemyAvatar, int leagueID, int newRank, int oldRank)
    {
        this.mDataMyName = myName;
        this.mDataEnemyName = enemyName;
        this.mDataMyAvatar = myAvatar;
        this.mDataEnemyAvatar = enemyAvatar;
        this.mDataLeagueID = leagueID;
        this.mDataNewRank = newRank;
        this.mDataOldRank = oldRank;
    }
    #endregion
}
