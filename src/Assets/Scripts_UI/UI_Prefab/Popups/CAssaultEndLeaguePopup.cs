/*
 * Shows the end-of-league result popup. SetInfo stores the old and new league ids and the new
 * rank. OnEnter, run after SetInfo, shows one of three markers (up, remain or down) with a
 * matching announcement, then the new league's name, icon and rank. On first init it builds its
 * prefab if none exists, and closing only sets State to OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JCore;
using JClientV2;

public class CAssaultEndLeaguePopup : CUGUIBase
{
	//*************************************************************
	// 										Members
	//*************************************************************
	// #BG
	private GameObject				mLeagueUp;
	private GameObject				mLeagueRemain;
	private GameObject				mLeagueDown;
	private Text					mAnnounce;
	private Text					mRank;
	private Text					mLeagueName;
	private Image					mLeagueIcon;
	// #Decor
	private CUGUIButton				mDim;
	private CUGUIButton				mQuit;
	private Image					mDecorTitle;

	// #Data
	int	mDataOldLeagueID;
	/// <summary>
	/// League ids are compared by subtraction in OnEnter, so which marker is shown depends on the
	/// numeric order of the ids.
	/// </summary>
	int	mDataNewLeagueID;
	int mDataNewRank;

	//*************************************************************
	// 										Implements
	//*************************************************************
	public CAssaultEndLeaguePopup ( int id, string name, CUGUIManager.UGUIState state ) : base ( id, name, state, string.Empty )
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
		ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupAssaultEndLeague");
		if (ParentPanel == null)
		{
			// Creates the prefab only when PopupPanel has no object with this name yet, then looks
			// it up again.
			OnCreate ("PopupAssaultEndLeague");
			ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupAssaultEndLeague");
		}

		//
		mDim = CGameUtility.FindObject (ParentPanel, "Dim").GetComponent<CUGUIButton> ();
		mQuit = CGameUtility.FindObject(ParentPanel, "Quit").GetComponent<CUGUIButton>( );
		mDecorTitle = CGameUtility.FindObject (ParentPanel, "DecorTitle").GetComponent<Image> ();
		
		//
		GameObject bgObj = CGameUtility.FindObject (ParentPanel, "BG");
		mAnnounce = CGameUtility.FindObject (bgObj, "Announce").GetComponent<Text> ();
		mLeagueUp = CGameUtility.FindObject (bgObj, "LeagueUp");
		mLeagueDown = CGameUtility.FindObject (bgObj, "LeagueDown");
		mLeagueRemain = CGameUtility.FindObject (bgObj, "LeagueRemain");
		GameObject parenthesisObj = CGameUtility.FindObject (bgObj, "NewRank");
		mRank = parenthesisObj.GetComponent<Text> ();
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

		int leagueDelta = mDataNewLeagueID - mDataOldLeagueID;
		mLeagueUp.SetActive( leagueDelta < 0 );
		mLeagueRemain.SetActive( leagueDelta == 0 );
		mLeagueDown.SetActive( leagueDelta > 0 );
		// The branches below set the final marker state, replacing the three assignments above.
		// Old 2 and new 3 give a delta of 1, which shows LeagueUp with the league-up text; old 3
		// and new 2 give -1, which shows LeagueDown.
		if (leagueDelta > 0) 
		{
			mLeagueUp.SetActive(true);
			mLeagueRemain.SetActive(false);
			mLeagueDown.SetActive(false);
			mAnnounce.text = CLanguageManager.LoadKey("_a2_txtAnnounceLeagueUp");
		}
		else if (leagueDelta < 0)
		{
			mLeagueUp.SetActive(false);
			mLeagueRemain.SetActive(false);
			mLeagueDown.SetActive(true);
			mAnnounce.text = CLanguageManager.LoadKey("_a2_txtAnnounceLeagueDown");
		}
		else
		{
			mLeagueUp.SetActive(false);
			mLeagueRemain.SetActive(true);
			mLeagueDown.SetActive(false);
			mAnnounce.text = CLanguageManager.LoadKey("_a2_txtAnnounceLeagueRemain");
		}

		JAssaultLeagueInfo leagueInfo = CDataManager.Instance.GetAssaultLeagueInfo (mDataNewLeagueID);
		if(leagueInfo == null)
		{
			// A missing league falls back to league 1, so an unset new league id of 0 with no
			// matching entry still fills the name and icon.
			leagueInfo = CDataManager.Instance.GetAssaultLeagueInfo(1);
		}
		mLeagueName.text = CLanguageManager.LoadKey (leagueInfo.Name);
		mLeagueIcon.sprite = leagueInfo.Image;
		mRank.text = mDataNewRank.ToString();
	}

	//**********************************************************
	//Event handle
	//**********************************************************
	private void OnClickQuit (PointerEventData arg0)
    {
		// Only the state changes here; nothing in this class deactivates ParentPanel or re-enables
		// the main camera.
		State = CUGUIManager.UGUIState.OnExit;
	}

	//**********************************************************
	//Utilities
	//**********************************************************
	// Set info
	public void SetInfo(int oldLeagueID, int newLeagueID, int newRank)
	{
		mDataOldLeagueID = oldLeagueID;
		mDataNewLeagueID = newLeagueID;
		mDataNewRank = newRank;
	}
}
