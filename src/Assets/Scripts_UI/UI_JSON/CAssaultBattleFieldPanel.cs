/*
 * Runs the assault battlefield screen inside its parent assault panel. OnInit looks up the UI
 * children once. SetActive then calls OnVisible or OnInvisible, which wire the buttons, show the
 * one map matching the defender level, and load the countdown and item counts from the shared
 * assault match in the user profile. OnUpdateUGUI lowers mExistedTime by one each time the timer
 * finishes; at zero the screen switches back to the main panel and sends an abandon action. Server
 * callbacks hide the loading popup, return to the main panel and, after a timeout, show a defeat
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JCore;
using JClientV2;

public class CAssaultBattleFieldPanel
{
	//*************************************************************
	// 										Members
	//*************************************************************
	private JTimer mTimer = new JTimer ( );
	/// <summary>
	/// Remaining countdown value shown on the time label; _LoadTime overwrites this starting value
	/// before any countdown is shown.
	/// </summary>
	private int mExistedTime = 99;
	
	//
	private CAssaultPanel mParentPanel;
	private GameObject mRoot;
	
	// #Top
	private Image mPhoenixDownIcon;
	private Image mHealthPotionIcon;
	private Image mFuryPotionIcon;
	private Text mPhoenixDown;
	private Text mHealthPotion;
	private Text mFuryPotion;
	
	// #Time
	private Text mTime;
	
	// #Items
	private CUGUIButton mItem;
	
	// #Decor
	private CUGUIButton mRetreat;
	
	// #Levels
	private CUGUIAssaultMap[] mMaps;
	
	//*************************************************************
	// 										Implements
	//*************************************************************
	public CAssaultBattleFieldPanel ( CAssaultPanel parentPanel, GameObject root )
	{
		mParentPanel = parentPanel;
		mRoot = root;
	}
	
	//
	public void OnInit ( )
	{
		//
		GameObject timeParent = CGameUtility.FindObjectChild( mRoot, "Time" );
		// OnInit must run before OnVisible, because every field used there is assigned only here
		// by child-name lookup.
		mTime = CGameUtility.FindObjectChild( timeParent, "Text" ).GetComponent<Text>( );
		mRetreat = CGameUtility.FindObjectChild( timeParent, "Retreat" ).GetComponent<CUGUIButton>( );

		//
		GameObject itemParent = CGameUtility.FindObjectChild( mRoot, "Items" );
		mItem = itemParent.GetComponent<CUGUIButton>( );
		
		//
		GameObject tmpObj = CGameUtility.FindObjectChild( itemParent, "PhoenixDown" );
		mPhoenixDownIcon = tmpObj.GetComponent<Image>( );
		mPhoenixDown = CGameUtility.FindObjectChild( tmpObj, "Number" ).GetComponent<Text>( );

		//
		tmpObj = CGameUtility.FindObjectChild( itemParent, "HealthPotion" );
		mHealthPotionIcon = tmpObj.GetComponent<Image>( );
		mHealthPotion = CGameUtility.FindObjectChild( tmpObj, "Number" ).GetComponent<Text>( );

		//
		tmpObj = CGameUtility.FindObjectChild( itemParent, "FuryPotion" );
		mFuryPotionIcon = tmpObj.GetComponent<Image>( );
		mFuryPotion = CGameUtility.FindObjectChild( tmpObj, "Number" ).GetComponent<Text>( );
		
		//
		GameObject levelParent = CGameUtility.FindObjectChild( mRoot, "Levels" );
		// Sized from the number of children under Levels, so adding a child object adds a map
		// slot; a child without a CUGUIAssaultMap component leaves a null entry.
		mMaps = new CUGUIAssaultMap[ levelParent.transform.childCount ];
		for ( int i = 0; i < mMaps.Length; ++i )
		{
			mMaps [ i ] = levelParent.transform.GetChild ( i ).GetComponent<CUGUIAssaultMap> ( );
		}
	}
	
	//
	public void OnVisible ( )
	{
		//
		mItem.OnButtonClick.RemoveAllListeners ( );
		mItem.OnButtonClick.AddListener ( OnClickItem );
		mRetreat.OnButtonClick.RemoveAllListeners ( );
		mRetreat.OnButtonClick.AddListener ( OnClickAbandon );

		mParentPanel.SetActiveTab ( false );
		_LoadTime ( );
		_LoadItems ( );
		
		// Update
		for ( int i = 0; i < mMaps.Length; ++i )
		{
			// Only the map at index Defender.Level - 1 is initialised and shown, so defender level
			// 3 uses child index 2; a level outside 1..mMaps.Length hides every map.
			if ( i == JUserProfile.Instance.AssaultMatch.Defender.Level - 1 )
			{
				mMaps [ i ].Init ( );
				mMaps [ i ].Refresh ( JUserProfile.Instance.AssaultMatch, false );
				mMaps [ i ].gameObject.SetActive ( true );
			}
			else
			{
				mMaps [ i ].gameObject.SetActive ( false );
			}
		}
		
		// Hide loading
		CUGUIManager.Instance.HideLoading ( );
		
		//
		if ( JUserProfile.Instance.IsTutorial() )
			CTutorialManager.Instance.LoadTutorialMenu( mParentPanel );
	}
	
	//
	public void OnInvisible ( )
	{
		//
		mItem.OnButtonClick.RemoveAllListeners ( );
		mRetreat.OnButtonClick.RemoveAllListeners ( );
		
		// Return objects
		int defenderLevel = JUserProfile.Instance.AssaultMatch.Defender.Level - 1;
		// The bounds and null checks keep ReturnObjects from running on a missing map when the
		// defender level has no matching slot.
		if ( mMaps != null && defenderLevel >= 0 && defenderLevel < mMaps.Length && mMaps [ defenderLevel ] != null )
		{
			mMaps [ defenderLevel ].ReturnObjects ( );
		}
	}
	
	//
	public void OnUpdateUGUI ( float dt )
	{
		mTimer.Update ( dt );
		// Each completed countdown lowers mExistedTime by one and re-arms a countdown of 1, so the
		// label changes once per completion.
		if ( mTimer.IsJustDone ( ) )
		{
			--mExistedTime;
			mTimer.SetCountDown ( 1 );
			_RefreshTime ( );
		}
	}
	
	//**********************************************************
	//Event handle
	//**********************************************************
	// Event - back button
	private void OnClickBack ( PointerEventData arg0 )
	{
		// The parent's SetActive(false) on this panel runs OnInvisible, because the root is still
		// active at this point.
		mParentPanel.BattleFieldPanel.SetActive ( false );
		mParentPanel.MainPanel.SetActive ( true, false );
	}
	
	// Event - item
	private void OnClickItem ( PointerEventData arg0 )
	{
		CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop( "Dialog0ButtonPopup", string.Empty );
		popup.SetContent( CLanguageManager.LoadKey( "_a2_desHowToUseItem" ), false );
	}

	// Event - abandon
	private void OnClickAbandon ( PointerEventData arg0 )
	{
		CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop( "Dialog2ButtonsPopup", string.Empty );
		popup.SetContent(
			// Title
			CLanguageManager.LoadKey( "_a2_titleRetreatConfirm" ),
			// Content
			CLanguageManager.LoadKey( "_a2_contentRetreatConfirm" ),
			// Button 1
			CLanguageManager.LoadKey( "_main_btnNo" ),
			// Button 2
			CLanguageManager.LoadKey( "_main_btnYes" ) );
		// The second action pairs with the second label, Yes, so only confirming reaches the
		// abandon request; No closes with no action.
		popup.SetAction ( null, _OnClickConfirmAbandon );
	}
	
	//
	private void _OnClickConfirmAbandon ( )
	{
		_OnAssaultAbandon ( );
	}
	
	//**********************************************************
	//Networks
	//**********************************************************
	// Assault* - Load campaign
	private void _OnAssaultLoadCampaign ( )
	{
		JLog.Log ( 2, "_OnAssaultLoadCampaign" );

		// Check if disconnected -> show loading
		if ( !CUGUIManager.Instance.IsShowLoading ( ) )
			CUGUIManager.Instance.ShowPopup ( "LoadingPopup", string.Empty );

		// Try get arena campaign
		JServerManager.Instance.ArenaV2Manager.GetArenaV2 ( JUserProfile.Instance.Assault.CurrentArenaID, _OnAssaultLoadCampaignComplete );
	}

	// Assault* - Time Out
	private void _OnAssaultMatchTimeOut ( )
	{
		JLog.Log ( 2, "_OnAssaultMatchTimeOut" );

		// Check if disconnected -> show loading
		if ( !CUGUIManager.Instance.IsShowLoading ( ) )
			CUGUIManager.Instance.ShowPopup ( "LoadingPopup", string.Empty );
		
		// Add action
		JOnlineAction action = new JOnlineAction ( );
		// The timeout is reported as a queued online action, and _OnArenaCampaignTimeOutComplete
		// runs after the flush.
		action.Action = EOnlineAction.NewArenaCampaignTimeOut;
		
		// Add action - Flush
		JAccount.Instance.AddOnlineAction ( action );
		JAccount.Instance.FlushAction ( _OnArenaCampaignTimeOutComplete );
	}

	// Assault* - Abandon
	private void _OnAssaultAbandon ( )
	{
		JLog.Log ( 2, "_OnAssaultAbandon" );

		// Check if disconnected -> show loading
		if ( !CUGUIManager.Instance.IsShowLoading ( ) )
			CUGUIManager.Instance.ShowPopup ( "LoadingPopup", string.Empty );
		
		// Add action
		JOnlineAction action = new JOnlineAction ( );
		action.Action = EOnlineAction.NewArenaAbandonCampaign;
		
		// Add action - Flush
		JAccount.Instance.AddOnlineAction ( action );
		JAccount.Instance.FlushAction ( _OnArenaAbandonComplete );
	}
	
	//
	private void _OnAssaultLoadCampaignComplete ( JResponse response )
	{
		JLog.Log ( 2, "_OnAssaultLoadCampaignComplete" );

		//
		if ( response == null )
		{
			CUGUIManager.Instance.HideLoading ( );
			JLog.Log ( 2, "_OnAssaultLoadCampaignComplete Failed" );
			return;
		}

		// Decrypt data
		var data = response.DecodeDataAsDic ( );
		// Only an explicit false status sends the flow to the timeout path; a response with no
		// status key goes on to load the match.
		if ( data.ContainsKey ( "status" ) && !bool.Parse( data [ "status" ].ToString( ) ) )
		{
			CUGUIManager.Instance.HideLoading ( );
			// The timeout path opens the loading popup again right after it is hidden here.
			_OnAssaultMatchTimeOut ( );
			return;
		}

		// Update match
		JUserProfile.Instance.AssaultMatch.LoadJSON ( data );

		// Uses the same single-map selection as OnVisible, now with the freshly loaded defender
		// level.
		for ( int i = 0; i < mMaps.Length; ++i )
		{
			if ( i == JUserProfile.Instance.AssaultMatch.Defender.Level - 1 )
			{
				mMaps [ i ].Init ( );
				mMaps [ i ].Refresh ( JUserProfile.Instance.AssaultMatch, false );
				mMaps [ i ].gameObject.SetActive ( true );
			}
			else
			{
				mMaps [ i ].gameObject.SetActive ( false );
			}
		}

		// Update item count
		_LoadTime ( );
		_LoadItems ( );
		
		// Hide loading
		CUGUIManager.Instance.HideLoading ( );
	}
	
	//
	private void _OnArenaCampaignTimeOutComplete ( bool res )
	{
		JLog.Log ( 2, "_OnArenaCampaignTimeOutComplete" );

		//
		CUGUIManager.Instance.HideLoading ( );

		//
		mParentPanel.BattleFieldPanel.SetActive ( false );
		mParentPanel.MainPanel.SetActive ( true, false );

		// Push popup
		CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup( "Dialog1ButtonPopup", string.Empty );
		popup.SetContent( 
			CLanguageManager.LoadKey( "_a2_titleDefeat" ),
			CLanguageManager.LoadKey( "_a2_contentDefeat" ),
			CLanguageManager.LoadKey( "_main_btnClose" ) );
	}
	
	//
	private void _OnArenaAbandonComplete ( bool res )
	{
		JLog.Log ( 2, "_OnArenaAbandonComplete" );

		//
		CUGUIManager.Instance.HideLoading ( );
		// Closes every popup, including the retreat confirmation, before the current arena id is
		// cleared.
		CUGUIManager.Instance.HideAllPopup ( );
		
		// Clean up current arena id
		JUserProfile.Instance.Assault.SetCurrentArenaID ( string.Empty );

		// Refresh
		mParentPanel.SetRefresh ( true );

		// Offline battle screen
		OnClickBack ( null );
	}
	
	//**********************************************************
	//Utilities
	//**********************************************************
	//
	public void SetActive ( bool isActive )
	{
		// OnVisible runs before the root is activated. OnInvisible runs only if the root is active
		// now, so hiding an already hidden panel does not return map objects twice.
		if ( isActive )
		{
			OnVisible ( );
		}
		else if ( mRoot.activeSelf )
		{
			OnInvisible ( );
		}
		
		//
		mRoot.SetActive ( isActive );
	}
	
	//
	public bool IsActive ( )
	{
		return mRoot.activeSelf;
	}
	
	//
	private void _LoadTime ( )
	{
		// The cast applies to the difference before the division, so a gap of 125400 becomes 125
		// after integer division by 1000; a past deadline gives zero or less.
		mExistedTime = (int)( JUserProfile.Instance.AssaultMatch.Deadline - JTimeManager.GetServerTimeNow ( ) ) / 1000;
		mTimer.SetCountDown ( 1 );	
	}
	
	//
	private void _RefreshTime ( )
	{
		// At zero or below, the screen switches back to the main panel and the abandon request is
		// sent.
		if ( mExistedTime <= 0 )
		{
			// Go back
			mParentPanel.MainPanel.SetActive ( true, false );
			mParentPanel.BattleFieldPanel.SetActive ( false );
			
			// Abandon
			_OnAssaultAbandon ( );
			return;
		}

		mTime.text = CGameUtility.ConvertTime ( mExistedTime ) + " " + CLanguageManager.LoadKey ( "_a2_txtToRetreat" );
	}
	
	//
	private void _LoadItems ( )
	{
		JAssaultInfo info = CDataManager.Instance.AssaultInfo;
		// The Phoenix Down icon always uses level 1 info, while both potions use the levels stored
		// on the current match.
		mPhoenixDownIcon.sprite = CUGUIAssetManager.LoadAvatar ( info.GetPhoenixDownInfo ( 1 ).Avatar );
		mHealthPotionIcon.sprite = CUGUIAssetManager.LoadAvatar ( info.GetHealthPotionInfo ( JUserProfile.Instance.AssaultMatch.HealthPotionLevel ).Avatar );
		mFuryPotionIcon.sprite = CUGUIAssetManager.LoadAvatar ( info.GetFuryPotionInfo ( JUserProfile.Instance.AssaultMatch.FuryPotionLevel ).Avatar );

		RefreshItems ( );
	}
	
	//
	public void RefreshItems ( )
	{
		mPhoenixDown.text = JUserProfile.Instance.AssaultMatch.PhoenixDown.ToString ( );
		mHealthPotion.text = JUserProfile.Instance.AssaultMatch.HealthPotion.ToString ( );
		mFuryPotion.text = JUserProfile.Instance.AssaultMatch.FuryPotion.ToString ( );	
	}
}
