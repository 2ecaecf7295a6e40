/*
 * Runs the crusade map screen. OnEnter hides every map pack, then OnVisible shows the one pack
 * whose number is the cached level ID divided by 100. That pack appears in one of two views. The
 * default view shows the Start button, the ticket count and preview rewards. The in-progress view
 * shows node states, the rewards gathered so far, and the Retreat, rune and ancient buttons.
 * Start, retreat and treasure picks are queued as online actions and flushed to the server, and
 * their completion callbacks redraw the pack from the user profile and open reward popups.
 * mIsPlaying, set by the two load methods, decides which buttons _LoadComponents wires, so those
 * listeners are rebuilt on every redraw.
 */
using UnityEngine;
using System.Collections.Generic;


public class CCrusadeMapPanel : CUGUIBase
{
	private	UnityEngine.UI.Text		mTitle;
	private	UnityEngine.UI.Text		mTicket;
	private	UnityEngine.UI.Image	mIconTicket;
	
	private CUGUIButton	mBack;

	private CUGUIButton	mRune;

	private CUGUIButton	mHint;
	private CUGUIButton	mAncient;

	private CUGUIButton	mStart;
	private CUGUIButton	mRetreat;

	private GameObject	mInProgress;

	/// <summary>
	/// Pack shown by the most recent _LoadDefaultPackStatus or _LoadCurrentPackStatus; stays null
	/// until one of them has run, which ShowLastCrusadePopup checks for.
	/// </summary>
	private CUGUICrusadeMap	mLastCrusadeMap;

	/// <summary>
	/// Level ID whose hundreds part is the pack number, e.g. 305 is level 5 of pack 3, drawn by
	/// mMaps[2].
	/// </summary>
	private int mCurrentLevelID;

	/// <summary>
	/// True while the in-progress view is drawn; it tells OnClickStartOrRetreat whether a click
	/// means start or retreat and tells _LoadComponents which buttons to show.
	/// </summary>
	private bool mIsPlaying;

	/// <summary>
	/// Parallel with mRewardImages: index i in both lists is one reward slot, the image on the slot
	/// and the text on its first child.
	/// </summary>
	private List<UnityEngine.UI.Text>		mRewardNumbers = new List<UnityEngine.UI.Text>();
	private List<UnityEngine.UI.Image>	mRewardImages = new List<UnityEngine.UI.Image>();

	/// <summary>
	/// Ordered by pack number, so a pack's map sits at index pack - 1.
	/// </summary>
	private List<CUGUICrusadeMap>	mMaps = new List<CUGUICrusadeMap>();

	public CCrusadeMapPanel( int id, string name, CUGUIManager.UGUIState state, string prefabName ) : base( id, name, state, prefabName ) { }

	public override void OnInit()
	{
		base.OnInit ();

		// Both lookups depend on a scene object named "Canvas", and the panel root is found under
		// it by the prefab name.
		Camera = GameObject.Find( "Canvas" ).GetComponent<Canvas>().worldCamera;
		ParentPanel = CGameUtility.FindObjectChild( GameObject.Find( "Canvas" ), PrefabName );

		mBack = CGameUtility.FindObject( HUDPanel, "HUDBack" ).GetComponent<CUGUIButton>();

		mTitle = CGameUtility.FindObjectChild( ParentPanel, "Title" ).GetComponent<UnityEngine.UI.Text>();
		mHint = CGameUtility.FindObjectChild( mTitle.gameObject, "Hint" ).GetComponent<CUGUIButton>();
		mInProgress = CGameUtility.FindObjectChild( mTitle.gameObject, "InProgress" );

		GameObject start = CGameUtility.FindObjectChild( ParentPanel, "Start" );
		mStart = CGameUtility.FindObjectChild( start, "Start" ).GetComponent<CUGUIButton>();
		mTicket = CGameUtility.FindObjectChild( start, "Ticket" ).GetComponent<UnityEngine.UI.Text>();
		mIconTicket = CGameUtility.FindObjectChild( start, "IconTicket" ).GetComponent<UnityEngine.UI.Image>();

		start = CGameUtility.FindObjectChild( ParentPanel, "Retreat" );
		mRetreat = CGameUtility.FindObjectChild( start, "Retreat" ).GetComponent<CUGUIButton>();
		
		GameObject reward = CGameUtility.FindObjectChild( ParentPanel, "Reward" );
		reward = CGameUtility.FindObjectChild( reward, "Items" );
		mRewardNumbers.Clear();
		mRewardImages.Clear();
		// Every child of Reward/Items becomes one slot, so the child count caps how many rewards
		// either view can show.
		for( int i = 0; i < reward.transform.childCount; i++ )
		{
			mRewardImages.Add( reward.transform.GetChild( i ).gameObject.GetComponent<UnityEngine.UI.Image>() );
			mRewardNumbers.Add( mRewardImages[i].transform.GetChild( 0 ).GetComponent<UnityEngine.UI.Text>() );
		}

		GameObject support = CGameUtility.FindObjectChild( ParentPanel, "Support" );
		mRune = CGameUtility.FindObjectChild( support, "Rune" ).GetComponent<CUGUIButton>();
	
		mAncient = CGameUtility.FindObjectChild( support, "Ancient" ).GetComponent<CUGUIButton>();
		
		mMaps.Clear();
		support = CGameUtility.FindObjectChild( ParentPanel, "Packs" );
		// Children are looked up by name Pack_1 to Pack_N, where N is the child count, so the
		// prefab must name them consecutively from 1 for index i to hold pack i + 1.
		for( int i = 1; i <= support.transform.childCount; ++i )
		{
			mMaps.Add( CGameUtility.FindObjectChild( support, "Pack_" + i ).GetComponent<CUGUICrusadeMap>() );
		}
	}

	public override void OnEnter()
	{
		CAudioManager.Instance.PlayMusic2D( CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_A, 1, 0, false, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_B );
		CAudioManager.Instance.PlayNextMusic2D( CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_B, 0, 1, true, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_A );

		CUserCache.SetGameMode( MOBA.EGameMode.Crusade );

		ParentPanel.SetActive( true );
		CUGUIManager.Instance.PushFlow( this );

		CUGUIManager.Instance.HUDPanel.SetActiveTopBar( true, false, true, true, true, false, true, false, true, false, false, false, false );
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar( false, true, true );
		CUGUIManager.Instance.HUDPanel.PlayAnim( "TempDefault" );
		SetProjectionCamera( true );

		// Keeps the ticket label in step with the profile; OnExit removes this same handler, and a
		// missing removal would leave the profile calling into a closed panel.
		JUserProfile.Instance.RegisterPropertiesChange( JUserProfile.EProperties.CrusadeTicket, _LoadTicket );
		mBack.OnButtonClick.AddListener( OnClickBack );

		mHint.OnButtonClick.AddListener( OnClickHint );
		
		// All packs start hidden here, and OnVisible activates only the one matching
		// mCurrentLevelID.
		for( int i = 0; i < mMaps.Count; ++i )
		{
			mMaps[i].gameObject.SetActive( false );
		}
	}

	public override bool OnVisible()
	{
		// The loading popup is opened only if none is showing, and is hidden again at the end of
		// this method.
		if( !CUGUIManager.Instance.IsShowLoading() )
		{
			CUGUIManager.Instance.ShowPopup( "LoadingPopup", string.Empty );
		}
		
		mCurrentLevelID = CUserCache.GetCrusadeCurrentLevelID();

		// The in-progress view is drawn only when the profile has an active run (ID above 0) on
		// the same level this panel was opened for; a profile ID of 0 or a different level falls
		// back to the default view of the cached level.
		if( JUserProfile.Instance.Crusade.CurrentLevelID > 0 && JUserProfile.Instance.Crusade.CurrentLevelID == mCurrentLevelID )
		{
			// If the server config no longer offers the active run's pack, the panel pops itself
			// off the flow and returns to the package list instead of drawing that pack.
			if( !JServerConfig.Instance.CheckCrusadePackAvailble( JUserProfile.Instance.Crusade.CurrentLevelID / 100 ) )
			{
				CUGUIManager.Instance.GetPopFlow();
				CUGUIManager.Instance.ShowPanelOfScene( "CrusadePackagePanel", true );
			}
			else
			{
				_LoadCurrentPackStatus( mCurrentLevelID );
			}
		}
		else
		{
			_LoadDefaultPackStatus( mCurrentLevelID );
		}
		
		CUGUIManager.Instance.HideLoading();

		return true;
	}

	public override void OnExit()
	{
		JUserProfile.Instance.UnRegisterPropertiesChange( JUserProfile.EProperties.CrusadeTicket, _LoadTicket );
		mHint.OnButtonClick.RemoveAllListeners();
		mRune.OnButtonClick.RemoveAllListeners();
		mAncient.OnButtonClick.RemoveAllListeners();
		mStart.OnButtonClick.RemoveAllListeners();
		mRetreat.OnButtonClick.RemoveAllListeners();
		mBack.OnButtonClick.RemoveAllListeners();
		
		// Node handlers were attached by _LoadCurrentPackStatus, so each map drops its own before
		// the panel leaves.
		for( int i = 0; i < mMaps.Count; ++i )
		{
			mMaps[i].RemoveNodeEvent();
		}
	}

	public override void OnUpdateUGUI( float dt )
	{
		// Escape acts as Back, but not while a popup is on screen or during the tutorial.
		if( Input.GetKeyDown( KeyCode.Escape ) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial() )
		{
			OnClickBack( null );
		}
	}

	/// <summary>
	/// Extend Method
	/// </summary>
	private void OnClickBack( UnityEngine.EventSystems.PointerEventData arg0 )
	{
		// Pops this panel from the flow stack and shows the package list scene.
		CUGUIManager.Instance.GetPopFlow();
		CUGUIManager.Instance.ShowPanelOfScene( "CrusadePackagePanel", true );
	}

	private void OnClickHint( UnityEngine.EventSystems.PointerEventData arg0 )
	{
		CCrusadeHintPopup popup = (CCrusadeHintPopup)CUGUIManager.Instance.ShowPopup( "CrusadeHintPopup", string.Empty );
		// Passes the pack number, e.g. level 305 gives pack 3.
		popup.SetPack( mCurrentLevelID / 100 );
	}

	private void OnClickStartOrRetreat( UnityEngine.EventSystems.PointerEventData arg0 )
	{
		// Start and Retreat share this handler; only one of their parents is visible, and
		// mIsPlaying tells which was pressed.
		if( !mIsPlaying )
		{
			// Starting while the profile holds a run on a different level asks for confirmation
			// first; the dismiss button gets no action.
			if( JUserProfile.Instance.Crusade.CurrentLevelID > 0 && JUserProfile.Instance.Crusade.CurrentLevelID != mCurrentLevelID )
			{
				CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup( "Dialog2ButtonsPopup", string.Empty );
				popup.SetContent( CLanguageManager.LoadKey( "_cs_titleStartAnotherPack" ), CLanguageManager.LoadKey( "_cs_contentStartAnotherPack" ), CLanguageManager.LoadKey( "_main_btnDismiss" ), CLanguageManager.LoadKey( "_main_btnContinue" ) );
				popup.SetAction( null, _OnStartYes );
			}
			else
			{
				_OnStartYes();
			}
		}
		else
		{
			CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup( "Dialog2ButtonsPopup", string.Empty );
			popup.SetContent( CLanguageManager.LoadKey( "_cs_titleRetreatConfirm" ), CLanguageManager.LoadKey( "_cs_contentRetreatConfirm" ), CLanguageManager.LoadKey( "_main_btnNo" ), CLanguageManager.LoadKey( "_main_btnYes" ) );
			popup.SetAction( null, _OnRetreatYes );
		}
	}

	private void OnClickReward( UnityEngine.EventSystems.PointerEventData arg0 )
	{
		ShowTotalReward();
	}

	private void OnClickRune( UnityEngine.EventSystems.PointerEventData arg0 )
	{
		CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup( "Dialog0ButtonPopup", string.Empty );

		// A non-negative index means a rune effect is active. It indexes the package's
		// ListRuneEffect, and the entry's Description is itself a language key inserted into the
		// enabled-state text.
		if( JUserProfile.Instance.Crusade.CurrentRuneEffectIndex >= 0 )
		{
			string des = JUserProfile.Instance.Crusade.PackageInfo.ListRuneEffect[JUserProfile.Instance.Crusade.CurrentRuneEffectIndex].Description;
			popup.SetContent( string.Format( CLanguageManager.LoadKey( "_cs_desRuneInEnableState" ), CLanguageManager.LoadKey( des ) ), false );
		}
		else
		{
			popup.SetContent( CLanguageManager.LoadKey( "_cs_desRuneInDisableState" ), false );
		}
	}

	private void OnClickAncient( UnityEngine.EventSystems.PointerEventData arg0 )
	{
		CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup( "Dialog0ButtonPopup", string.Empty );

		if( JUserProfile.Instance.Crusade.CurrentActiveAncient )
		{
			popup.SetContent( CLanguageManager.LoadKey( "_cs_desAncientInEnableState" ), false );
		}
		else
		{
			popup.SetContent( CLanguageManager.LoadKey( "_cs_desAncientInDisableState" ), false );
		}
	}

	/*
	* Crusade IO
	*/
	public void OnCrusadeStart( int levelID )
	{
		// The loading popup stays up until the completion callback hides it.
		CUGUIManager.Instance.ShowPopup( "LoadingPopup", string.Empty );

		JOnlineAction action = new JOnlineAction();
		action.Action = EOnlineAction.CrusadeStart;
		// The full level ID, not the pack number, is sent under the key "pack".
		action.Data["pack"] = (object)levelID;

		JAccount.Instance.AddOnlineAction( action );
		JAccount.Instance.FlushAction( _OnCrusadeStartComplete );
	}

	public void OnCrusadeRetreat()
	{
		CUGUIManager.Instance.ShowPopup( "LoadingPopup", string.Empty );

		JOnlineAction action = new JOnlineAction();
		action.Action = EOnlineAction.CrusadeAbandon;

		JAccount.Instance.AddOnlineAction( action );
		JAccount.Instance.FlushAction( _OnCrusadeAbandonComplete );
	}

	public void OnCrusadePickTreasure( int nodeID )
	{
		CUGUIManager.Instance.ShowPopup( "LoadingPopup", string.Empty );

		JOnlineAction action = new JOnlineAction();
		action.Action = EOnlineAction.CrusadePickTreasure;
		action.Data["nodeID"] = (object)nodeID;

		JAccount.Instance.AddOnlineAction( action );
		JAccount.Instance.FlushAction( _OnCrusadePickTreasureComplete );
	}

	private void _OnCrusadeStartComplete( bool isSuccessful )
	{
		// Success is judged from the last flush response, not from isSuccessful: a null response
		// shows the network error dialog and error 409 shows the no-valid-hero dialog, and both
		// return early.
		JClientV2.JResponse response = JAccount.Instance.LastFlushActionResponse;
		if( response == null )
		{
			CUGUIManager.Instance.HideLoading();
			CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup( "Dialog1ButtonPopup", string.Empty );
			popup.SetContent( CLanguageManager.LoadKey( "_main_titleNetworkError" ), CLanguageManager.LoadKey( "_main_contentNetworkError" ), CLanguageManager.LoadKey( "_main_btnClose" ) );
			return;
		}
		else if( response.Error == 409 )
		{
			CUGUIManager.Instance.HideLoading();
			CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup( "Dialog1ButtonPopup", string.Empty );
			popup.SetContent( CLanguageManager.LoadKey( "_cs_titleNoHaveValidHero" ), CLanguageManager.LoadKey( "_cs_contentNoHaveValidHero" ), CLanguageManager.LoadKey( "_main_btnClose" ) );
			return;
		}

		// The in-progress view is drawn only if the profile now holds an active run; otherwise the
		// default view stays as it was.
		if( JUserProfile.Instance.Crusade.CurrentLevelID > 0 )
		{
			JUserProfile.Instance.Crusade.Reset();
			_LoadCurrentPackStatus( mCurrentLevelID );
		}
		
		// The analytics report is sent for any response that passed the two checks above.
		SendCrusadeWSRAnalyticReport( "Start" );

		CUGUIManager.Instance.HideLoading();
	}

	private void _OnCrusadeAbandonComplete( bool isSuccessful )
	{
		// The abandon result is not inspected; the default view of the same level is redrawn, the
		// report is sent, and the total reward popup is shown.
		_LoadDefaultPackStatus( mCurrentLevelID );

		CUGUIManager.Instance.HideLoading();
		SendCrusadeWSRAnalyticReport( "Retreat" );
		ShowTotalReward();
	}

	private void _OnCrusadePickTreasureComplete( bool isSuccessful )
	{
		// After a pick the profile's level may have advanced, so mCurrentLevelID follows it; later
		// redraws, hints and reports then use the new level.
		if( JUserProfile.Instance.Crusade.CurrentLevelID > 0 )
		{
			mCurrentLevelID = JUserProfile.Instance.Crusade.CurrentLevelID;
			_LoadCurrentPackStatus( mCurrentLevelID );
		}

		CUGUIManager.Instance.HideLoading();

		ShowLastReward();
	}

	private void _OnStartYes()
	{
		// With at least one ticket the run starts. Without one, the currency exchange popup
		// receives this method as its callback, so the ticket check runs again after an exchange.
		if( JUserProfile.Instance.CrusadeTicket > 0 )
		{
			// Closes the confirmation dialog and any other popups before OnCrusadeStart opens the
			// loading popup.
			CUGUIManager.Instance.HideAllPopup();
			OnCrusadeStart( mCurrentLevelID );
		}
		else
		{
			CShopChangeCurrencyPopup popup = (CShopChangeCurrencyPopup)CUGUIManager.Instance.ShowPopup( "ShopChangeCurrencyPopup", string.Empty );
			popup.SetCatelog( "exchangeCrusade", _OnStartYes );
		}
	}

	private void _OnRetreatYes()
	{
		OnCrusadeRetreat();
	}

	/*
	 * Extend Method
	 */
	public void ShowLastCrusadePopup()
	{
		if( mLastCrusadeMap != null )
		{
			mLastCrusadeMap.ProcessLastChosenNode();
		}
	}

	public void ShowTotalReward()
	{
		CCrusadeRewardPopup popup = (CCrusadeRewardPopup)CUGUIManager.Instance.ShowPopup( "CrusadeRewardPopup", string.Empty );
		// True selects the total reward of the run; ShowLastReward passes false for the last
		// reward.
		popup.SetTotalReward( true );
	}

	public void ShowLastReward()
	{
		CCrusadeRewardPopup popup = (CCrusadeRewardPopup)CUGUIManager.Instance.ShowPopup( "CrusadeRewardPopup", string.Empty );
		popup.SetTotalReward( false );
	}

	private void _LoadDefaultPackStatus( int levelID )
	{
		mIsPlaying = false;

		// Example: levelID 205 gives packID 2 and index 1.
		int packID = levelID / 100;
		int indexPack = packID - 1;

		mMaps[indexPack].gameObject.SetActive( true );
		CUGUICrusadeMap map = mMaps[indexPack];
		mLastCrusadeMap = map;
		
		// A map is given its package info only once; later visits reuse map.Info.
		if( map.Info == null )
		{
			map.Init( this, CDataManager.Instance.GetCrusadePackageInfo( levelID ) );
		}

		map.LoadDefaultNodesStatus();

		// Preview rewards come from the level info, whose avatar and quantity lists are read at
		// the same index.
		JCrusadePackageInfo.LevelInfo levelInfo = map.Info.GetLevelInfo( levelID );
		int size = levelInfo.ListDetailRewardAvatar.Count;
		for( int i = 0; i < size; ++i )
		{
			mRewardImages[i].gameObject.SetActive( true );
			mRewardNumbers[i].gameObject.SetActive( true );

			mRewardImages[i].sprite = CUGUIAssetManager.LoadAvatar( levelInfo.ListDetailRewardAvatar[i] );
			mRewardNumbers[i].text = levelInfo.ListDetailRewardQuantity[i];
		}

		// Slots past the preview count are hidden so rewards from an earlier draw do not linger.
		for( int i = size; i < mRewardImages.Count; ++i )
		{
			mRewardImages[i].gameObject.SetActive( false );
			mRewardNumbers[i].gameObject.SetActive( false );
		}

		_LoadComponents();
		_LoadTitle( CLanguageManager.LoadKey( map.Info.Name ) );
	}

	private void _LoadCurrentPackStatus( int levelID )
	{
		mIsPlaying = true;

		int packID = levelID / 100;
		int indexPack = packID - 1;
		
		mMaps[indexPack].gameObject.SetActive( true );
		CUGUICrusadeMap map = mMaps[indexPack];
		mLastCrusadeMap = map;

		if( map.Info == null )
		{
			map.Init( this, CDataManager.Instance.GetCrusadePackageInfo( levelID ) );
		}

		// Removing before adding keeps repeated redraws from stacking duplicate node handlers.
		map.RemoveNodeEvent();
		map.AddNodeEvent();

		JCrusade jcrusade = JUserProfile.Instance.Crusade;
		JCrusadeNode node;
		CUGUIButtonCrusadeNode buttonNode;
		// The level's hidden-node flag decides how locked nodes look: Unknown instead of
		// Unavailable.
		bool isHiddenNode = map.Info.GetLevelInfo( levelID ).IsHiddenNode;
		// Profile node i is paired with button i. The checks run in order passed, then available,
		// then locked, so a node that is both passed and available shows as Completed.
		for( int i = 0; i < map.Info.NodeQuantity; ++i )
		{
			node = jcrusade.ListNode[i];
			buttonNode = map.GetButtonNode( i );
			buttonNode.SetData( node.Info );
			
			if( node.Passed )
			{
				buttonNode.SetState( MOBA.ENodeState.Completed );
			}
			else if( node.Available )
			{
				buttonNode.SetState( MOBA.ENodeState.Available );
			}
			else if( isHiddenNode )
			{
				buttonNode.SetState( MOBA.ENodeState.Unknown );
			}
			else
			{
				buttonNode.SetState( MOBA.ENodeState.Unavailable );
			}
		}

		// Gold takes slot 0 when positive and items follow it. Example with 4 slots, 500 gold and
		// 2 items: slot 0 shows gold, slots 1 and 2 show items, slot 3 is hidden. Items beyond the
		// last slot are skipped.
		JCrusadeReward totalReward = JUserProfile.Instance.Crusade.GetTotalReward();
		int max = mRewardImages.Count;
		int gold = 0;
		int items = 0;
		int lastIndex = 0;
		if( totalReward != null )
		{
			if( totalReward.MGold > 0 && gold < max )
			{
				mRewardImages[gold].gameObject.SetActive( true );
				mRewardNumbers[gold].gameObject.SetActive( true );

				mRewardImages[gold].sprite = CUGUIAssetManager.LoadAvatar( "ava_BoardMGold" );
				mRewardNumbers[gold].text = totalReward.MGold.ToString();

				gold++;
			}

			items = totalReward.ListItemInfo.Count;
			lastIndex = gold;
			for( int i = 0; i < items; ++i )
			{
				lastIndex = i + gold;
				if( lastIndex < max )
				{
					mRewardImages[lastIndex].gameObject.SetActive( true );
					mRewardNumbers[lastIndex].gameObject.SetActive( true );

					mRewardImages[lastIndex].sprite = CUGUIAssetManager.LoadAvatar( CDataManager.Instance.GetItemInfo( totalReward.ListItemInfo[i].ID ).AvatarID );
					mRewardNumbers[lastIndex].text = totalReward.ListItemInfo[i].Quantity.ToString();
				}
			}
		}

		// Recomputed as gold + items, e.g. 1 + 2 = 3, so hiding starts at slot 3. With a null
		// total both are 0 and every slot is hidden, and with more rewards than slots the hiding
		// loop does nothing.
		lastIndex = gold + items;

		for( int i = lastIndex; i < max; ++i )
		{
			mRewardImages[i].gameObject.SetActive( false );
			mRewardNumbers[i].gameObject.SetActive( false );
		}
		_LoadTitle( CLanguageManager.LoadKey( map.Info.Name ) );
		_LoadComponents();
	}

	private void _LoadComponents()
	{
		// Clearing first means switching between views never leaves the other view's handlers
		// attached.
		mRune.OnButtonClick.RemoveAllListeners();
		mAncient.OnButtonClick.RemoveAllListeners();
		mStart.OnButtonClick.RemoveAllListeners();
		mRetreat.OnButtonClick.RemoveAllListeners();

		if( mIsPlaying )
		{
			mInProgress.SetActive( false );
			((RectTransform)mRune.transform.parent).gameObject.SetActive( true );
			((RectTransform)mStart.transform.parent).gameObject.SetActive( false );
			((RectTransform)mRetreat.transform.parent).gameObject.SetActive( true );

			mRune.OnButtonClick.AddListener( OnClickRune );
			mAncient.OnButtonClick.AddListener( OnClickAncient );
			mRetreat.OnButtonClick.AddListener( OnClickStartOrRetreat );

			// Each button's material gets "_Control" set to 1 when the rune effect (or the
			// ancient, on the next line) is active and 0 otherwise.
			mRune.gameObject.GetComponent<UnityEngine.UI.Image>().material.SetFloat( "_Control", ( ( JUserProfile.Instance.Crusade.CurrentRuneEffectIndex >= 0 ) ? 1 : 0 ) );
			mAncient.gameObject.GetComponent<UnityEngine.UI.Image>().material.SetFloat( "_Control", ( JUserProfile.Instance.Crusade.CurrentActiveAncient ? 1 : 0 ) );
		}
		else
		{
			mInProgress.SetActive( false );
			((RectTransform)mRune.transform.parent).gameObject.SetActive( false );
			((RectTransform)mStart.transform.parent).gameObject.SetActive( true );
			((RectTransform)mRetreat.transform.parent).gameObject.SetActive( false );

			mStart.OnButtonClick.AddListener( OnClickStartOrRetreat );

			// Sets the ticket text from the profile now rather than waiting for the
			// property-change callback.
			_LoadTicket( JUserProfile.Instance.CrusadeTicket );
		}
	}

	private void _LoadTitle( string title )
	{
		mTitle.text = title;
	}

	private void _LoadTicket( object obj )
	{
		// The text is written only when the ticket label was found.
		if( mTicket != null )
		{
			mTicket.text = obj.ToString();
		}
	}
	
	// SPECIAL WSR CRUSADE REPORT
	private void SendCrusadeWSRAnalyticReport( string event_action ) // "event" is reserved in C#
	{
		// data
		string event_category = "Crusade";
		string action = event_action;
		// Strips the "anonymous:" prefix from the profile name.
		string username = JUserProfile.Instance.Name.Replace( "anonymous:", string.Empty );
		long heartbeat = 1;
		// Together with the next line, pads the level to three digits: 7 becomes "007", 42 becomes
		// "042", and 100 or above is left as is.
		string level_of_time = ( JUserProfile.Instance.Level < 10 ) ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
		level_of_time = ( JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ) ? "0" + JUserProfile.Instance.Level.ToString() : level_of_time;
		// VIP level is padded to two digits, e.g. 3 becomes "03".
		string vip_level_of_time = ( JUserProfile.Instance.VIP._VIP < 10 ) ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
		// pack and crusade_id both carry the full level ID.
		string pack = mCurrentLevelID.ToString();
		string crusade_id = mCurrentLevelID.ToString();
		
		// wrap the data
		CCrusadeWSRReportData data = new CCrusadeWSRReportData( event_category, action, username, heartbeat, level_of_time, vip_level_of_time, pack, crusade_id );
		
		// Each report adds one rule action and one data entry to the manager's two lists.
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add( CAnalyticReportManager.Instance.AnalyticReportRule.ReportCrusadeWSR );
		
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add( data );
	}
}
