/*
 * Shows the rank-loss result popup. SetInfo stores the league id and the old and new ranks, and
 * OnEnter, which needs SetInfo to have run first, fills in the league name, icon and ranks.
 * OnEnter also picks a title sprite for the current language, disables the main camera, and hooks
 * both the dim background and the quit button to close the popup. Closing only sets State to
 * OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JCore;
using JClientV2;

public class CAssaultBeatenPopup : CUGUIBase
{
	//*************************************************************
	// 										Members
	//*************************************************************
	// #BG
	private Text					mLeagueName;
	private Text					mNewRank;
	private Text					mRankDown;
	private Image					mLeagueIcon;
	// #Decor
	private CUGUIButton				mDim;
	private CUGUIButton				mQuit;
	private Image					mDecorTitle;

	// #Data
	int	mDataLeagueID;
	/// <summary>
	/// Rank values are stored until OnEnter reads them; unset fields stay 0.
	/// </summary>
	int	mDataOldRank;
	int mDataNewRank;

	//*************************************************************
	// 										Implements
	//*************************************************************
	public CAssaultBeatenPopup ( int id, string name, CUGUIManager.UGUIState state ) : base ( id, name, state, string.Empty )
	{
		Name = name;
		State = state;
	}

	// Init
	public override void OnInit ()
	{
		// Base
		base.OnInit ();

		//
		ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupAssaultBeaten");
		// On first use the popup prefab is created under PopupPanel and looked up again, so later
		// inits reuse the existing object.
		if (ParentPanel == null)
		{
			OnCreate ("PopupAssaultBeaten");
			ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupAssaultBeaten");
		}

		//
		mDim = CGameUtility.FindObject (ParentPanel, "Dim").GetComponent<CUGUIButton> ();
		mQuit = CGameUtility.FindObject(ParentPanel, "Quit").GetComponent<CUGUIButton>( );
		mDecorTitle = CGameUtility.FindObject (ParentPanel, "DecorTitle").GetComponent<Image> ();
		
		//
		GameObject bgObj = CGameUtility.FindObject (ParentPanel, "BG");
		GameObject parenthesisObj = CGameUtility.FindObjectChild (bgObj, "Parenthesis_End");
		mNewRank = CGameUtility.FindObject (parenthesisObj, "NewRank").GetComponent<Text> ();
		mRankDown = CGameUtility.FindObjectChild (parenthesisObj, "RankDown").GetComponent<Text> ();
		mLeagueIcon = CGameUtility.FindObjectChild (bgObj, "IconLeague").GetComponent<Image> ();
		mLeagueName = CGameUtility.FindObjectChild (mLeagueIcon.gameObject, "League").GetComponent<Text> ();
	}

	// Enter
	public override void OnEnter ()
	{
		if ( CLanguageManager.defaultLanguage == ELanguageMode.ENGLISH )
			mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2 ("Result_defeated");
		else
			mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2 ("Result_thatbai");
		ParentPanel.SetActive (true);
		
		// Hide camera
		if ( Camera.main != null )
			Camera.main.enabled = false;

		// Both the dim background and the quit button lead to the same close handler.
		mDim.OnButtonClick.AddListener (OnClickQuit);
		mQuit.OnButtonClick.AddListener (OnClickQuit);

		JAssaultLeagueInfo leagueInfo = CDataManager.Instance.GetAssaultLeagueInfo (mDataLeagueID);
		if(leagueInfo == null)
		{
			// A missing league falls back to league 1. For example, SetInfo never called leaves id
			// 0, and if no league has id 0 the popup shows league 1.
			leagueInfo = CDataManager.Instance.GetAssaultLeagueInfo(1);
		}
		mLeagueName.text = CLanguageManager.LoadKey (leagueInfo.Name);
		mLeagueIcon.sprite = leagueInfo.Image;

		mNewRank.text = mDataNewRank.ToString();
		// The rank-down label is old minus new, so old 12 and new 10 shows 2, while old 5 and new
		// 8 shows -3.
		mRankDown.text = (mDataOldRank - mDataNewRank).ToString();

	}

	// Visible
	public override bool OnVisible ()
	{
		return true;
	}

	// Exit
	public override void OnExit ()
    {
	}

	// Invisible
	public override bool OnInvisible ()
    {
		return true;
	}

	// Update
	public override void OnUpdateUGUI (float deltaTime)
    {
	}

	//**********************************************************
	//Event handle
	//**********************************************************
	private void OnClickQuit (PointerEventData arg0)
    {
		// Only the state changes here; nothing in this class deactivates ParentPanel or restores
		// the camera.
		State = CUGUIManager.UGUIState.OnExit;
	}

	//**********************************************************
	//Utilities
	//**********************************************************
	// Set info
	public void SetInfo(int leagueID, int newRank, int oldRank)
	{
		mDataLeagueID = leagueID;
		mDataNewRank = newRank;
		mDataOldRank = oldRank;
	}
}
