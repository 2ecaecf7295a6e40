/*
 * Runs one match from scene start to teardown. Awake spawns the camera and UI, then StartGame
 * picks exactly one mode object from whichever match info CDataManager holds. Each physics tick,
 * FixedUpdate waits out a one-second start delay, advances that mode and, when the mode's state
 * allows, steps every registered controller. It then decays the camera shake and feeds the replay
 * recorder. In multiplayer, controllers are stepped only through MultiplayerUpdateTurn. OnDestroy
 * ends a multiplayer match and then Reset tears down the shared singletons and the static
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;
using MOBA;

// 게임 진행에 따른 관리
public class CMatchManager : MonoBehaviour
{
	#region Mode
	CHookMode				mHookMode;			// 후킹전
	CCampaignMode			mCampaignMode;		// 캠페인
	CCrusadeMode			mCrusadeMode;		// 크루세이드
	CAssaultMode			mAssaultMode;		// 공성전
	CMultiMode				mMultiMode;			// 멀티
	CArenaMode				mArenaMode;			// 아레나
	CGuildWarMode			mGuildWarMode;		// 결투장	
	CReplayViewerMode		mReplayViewerMode;	// 리플레이
	#endregion Mode
	
	/// <summary>
	/// Set once in StartGame: a fixed label per mode, with the crusade node ID or campaign chapter
	/// appended for those two modes.
	/// </summary>
	string					mGameMode = string.Empty;
	public string			GameMode{ get { return mGameMode; } }

	/// <summary>
	/// Stepped in insertion order by _ManualUpdateController and toggled by SetAnimator; registered
	/// through AddController and emptied by StartGame and Reset.
	/// </summary>
	List<IMobaFixupdate> 	mListController = new List<IMobaFixupdate>();

	// Camera
	Transform		mRealCamera;
	Vector3			vOriginalPosOfCamera = Vector3.zero;
	/// <summary>
	/// Remaining shake ticks; each FixedUpdate that runs the shake lowers it by one until it
	/// reaches zero.
	/// </summary>
	ushort			nShakeIntensity = 0;
	Quaternion		qOriginalRotOfCamera;

	/// <summary>
	/// Non-null only during the opening countdown; while it runs, FixedUpdate returns before
	/// touching any mode.
	/// </summary>
	JTimer				mStartDelayTimer = null;
	
	#region Property

	public ushort ShakeIntensity			// 진동 [ Run in UpdateShakeEffect() ]
	{
		// Keeps the larger of the pending and the new intensity, so a weak shake never shortens a
		// strong one: pending 5 then set 3 stays 5, set 8 becomes 8. The device vibrates on every
		// set that leaves a nonzero value.
		set{					
			nShakeIntensity = (ushort)Mathf.Max( nShakeIntensity, value ); 
			if( nShakeIntensity > 0 ) 
				Handheld.Vibrate();
		}
	}
	
	#endregion

	#region Initialization/Destroy
	private static CMatchManager	mInstance = null;
	private static object 			mSingletonLock = new object();
	
	public static CMatchManager Instance
	{
		get 
		{
			lock( mSingletonLock )
			{
				if( mInstance == null )
				{
					// AddComponent runs Awake immediately, and Awake overwrites mInstance,
					// initializes and starts the match before this assignment completes.
					mInstance = new GameObject("GameManager").AddComponent<CMatchManager>();
				}
				
				return mInstance;
			}
		}
	}
	#endregion Initialization/Destroy

	#region Matching
	void Awake()
	{
		// Assigned here as well, so an instance placed in the scene rather than created through
		// Instance also becomes the singleton.
		mInstance = this;

		base.name = "GameManager";

		CMOBA.Instance.IsSingleMode = true;

		Init();
		StartGame();
	}

	void OnDestroy()
	{
		if( mMultiMode != null )
			mMultiMode.MatchEnd();

		Reset();
	}

	void Init()
	{
		GameObject camera;
		
		// Only the hook match gets its own camera prefab; every other mode uses the default one.
		if( CDataManager.Instance.HookMatchInfo != null )
			camera = Instantiate( CDlcUtility.GetPrefab("Prefabs/PlayScene/Camera_Hook",".prefab") ) as GameObject;
		else
			camera = Instantiate( CDlcUtility.GetPrefab("Prefabs/PlayScene/Camera",".prefab") ) as GameObject;

		// Strips the "(Clone)" suffix so lookups by the prefab's plain name still find the
		// instance.
		camera.name = camera.name.Replace("(Clone)", string.Empty);
		camera.transform.SetParent( transform, false );

		vOriginalPosOfCamera = camera.transform.localPosition;
		qOriginalRotOfCamera = camera.transform.localRotation;

		// Creates the UI only if the scene has none, so an existing UI is reused and not
		// duplicated.
		if( false == GameObject.Find("UI") )
		{
			GameObject ui = 	Instantiate( CDlcUtility.GetPrefab("Prefabs/PlayScene/UI",".prefab") ) as GameObject;
			ui.name = ui.name.Replace("(Clone)", string.Empty);
		}	
	}

	void StartGame()
	{
		mListController.Clear();
		
		mRealCamera = null;
		
		// All modes are cleared first, so after the chain below at most one is non-null and the
		// check order in the other methods never matters.
		mHookMode				= null;
		mCampaignMode			= null;
		mCrusadeMode			= null;
		mAssaultMode			= null;
		mGuildWarMode			= null;
		mMultiMode				= null;
		mArenaMode				= null;
		mReplayViewerMode		= null;	
		
		// Priority is fixed: if several match infos are set, the first in this chain wins, with
		// multiplayer ahead of all others.
		if( CDataManager.Instance.MultiMatchInfo != null )
		{
			mMultiMode = new CMultiMode();
			mMultiMode.StartMatch();
			mGameMode = "Multi";
		}
		else if( CDataManager.Instance.AssaultMatchInfo != null )
		{
			mAssaultMode = new CAssaultMode();
			mAssaultMode.StartMatch();
			mGameMode = "Assault";
		}
		else if( CDataManager.Instance.GuildWarMatchInfo != null )
		{
			mGuildWarMode = new CGuildWarMode();
			mGuildWarMode.StartMatch();
			mGameMode = "GuildWar";
		}	
		else if( CDataManager.Instance.CrusadeMatchInfo != null )
		{
			mCrusadeMode = new CCrusadeMode();
			mCrusadeMode.StartMatch();
			mGameMode = "Moba_" + CDataManager.Instance.CrusadeMatchInfo.NodeInfo._ID;
		}
		else if( CDataManager.Instance.CampaignMatchInfo != null )
		{
			mCampaignMode = new CCampaignMode();
			mCampaignMode.StartMatch();
			mGameMode = "Campaign_" + CDataManager.Instance.CampaignMatchInfo.NodeInfo.Chapter;
		}
		else if( CDataManager.Instance.HookMatchInfo != null )
		{
			mHookMode = new CHookMode();
			mHookMode.StartMatch();
			mGameMode = "Hook";
		}
		else if( CDataManager.Instance.ArenaMatchInfo != null )
		{
			mArenaMode = new CArenaMode();
			mArenaMode.StartMatch();
			mGameMode = "Arena";
		}
		else if( CDataManager.Instance.ReplayViewerInfo != null )
		{
			mReplayViewerMode = new CReplayViewerMode();
			mReplayViewerMode.StartMatch();
			mGameMode = "ReplayViewer";
		}

		// Every mode except hook waits one second of fixed time before its first update.
		if( mHookMode == null )
		{
			mStartDelayTimer = new JTimer();
			mStartDelayTimer.SetCountDown( 1f );
		}
	}

	public void Reset()
	{
		// Clears the static so the next access to Instance builds a fresh manager.
		mInstance = null;
		mListController.Clear();

		mHookMode 				= null;
		mCampaignMode 			= null;
		mCrusadeMode 			= null;
		mArenaMode				= null;
		mAssaultMode 			= null;
		mMultiMode 				= null;
		mReplayViewerMode		= null;
		
		CMOBA.DestroyInstance();
		PathFindSystem.DestroyInstance();
		CPoolerManager.DestroyInstance();
		CEntityManager.DestroyInstance();
		CJobScheduler.DestroyInstance();
		CPoolerSkill.DestroyInstance();
		CPoolerProjectile.DestroyInstance();
		
		CAction.Reset();
		CEntity.Reset();
	}
	#endregion Matching

	public void AddController( IMobaFixupdate controller ) { mListController.Add( controller ); }
	#region 모드 진행 상태 반환 
	/// <summary>
	/// Returns the state of whichever mode StartGame created; with none of the others set, the hook
	/// mode decides.
	/// </summary>
	public bool IsPlaying()
	{
		if( mMultiMode != null )
			return  mMultiMode.State == EMatchState.Playing;
		if( mAssaultMode != null )
			return mAssaultMode.State == EMatchState.Playing;
		if( mGuildWarMode != null )
			return mGuildWarMode.State == EMatchState.Playing;
		
		if( mCrusadeMode != null )
			return mCrusadeMode.State == EMatchState.Playing;
		if( mArenaMode != null )
			return mArenaMode.State == EMatchState.Playing;
		if( mCampaignMode != null )		
			return mCampaignMode.State == EMatchState.Playing && ( mCampaignMode.PlayingState == EMatchPlaying.Playing || mCampaignMode.PlayingState == EMatchPlaying.Tutorial );
		
		if( mReplayViewerMode != null )
			return mReplayViewerMode.State == EMatchState.Playing;

		return mHookMode.State == EMatchState.Playing;
	}
	
	public bool IsTutorial()
	{
		if( mCampaignMode != null && mCampaignMode.PlayingState == EMatchPlaying.Tutorial )
			return true;

		return false;
	}
	
	public bool IsEnding()
	{
		if( mMultiMode != null )
			return  mMultiMode.State == EMatchState.Ending;
		if( mAssaultMode != null )
			return mAssaultMode.State == EMatchState.Ending;
		if( mCrusadeMode != null )
			return mCrusadeMode.State == EMatchState.Ending;
		if( mArenaMode != null )
			return mArenaMode.State == EMatchState.Ending;
		if( mGuildWarMode != null )
			return mGuildWarMode.State == EMatchState.Ending;
		if( mHookMode != null )
			return mHookMode.State == EMatchState.Ending;
		if( mReplayViewerMode != null )
			return mReplayViewerMode.State == EMatchState.Ending;

		return mCampaignMode.State == EMatchState.Ending;
	}

	/// <summary>
	/// Pauses only campaign, crusade, arena or replay, and only from Playing; it moves their pause
	/// step to Beginning. Multiplayer, assault, guild war and hook are left untouched.
	/// </summary>
	public void Quit()
	{
		if( mCampaignMode != null )
		{
			if( mCampaignMode.State == EMatchState.Playing )
			{
				mCampaignMode.MatchPause	= EMatchPause.Beginning;
				mCampaignMode.State 	= EMatchState.Pause;
			}	
		}
		else if( mCrusadeMode != null )
		{
			if( mCrusadeMode.State == EMatchState.Playing )
			{
				mCrusadeMode.MatchPause	= EMatchPause.Beginning;
				mCrusadeMode.State 	= EMatchState.Pause;
			}	
		}
		else if( mArenaMode != null )
		{
			if( mArenaMode.State == EMatchState.Playing )
			{
				mArenaMode.PauseStep 	= EMatchPause.Beginning;
				mArenaMode.State 		= EMatchState.Pause;
			}
		}
		else if( mReplayViewerMode != null )
		{
			if( mReplayViewerMode.State == EMatchState.Playing )
			{
				mReplayViewerMode.MatchStep 	= EMatchPause.Beginning;
				mReplayViewerMode.State 		= EMatchState.Pause;
			}
		}
	}
	#endregion 모드 진행 상태 반환 

	void FixedUpdate()	// 모드 업데이트
	{
		if( mStartDelayTimer != null )
		{
			mStartDelayTimer.Update( Time.fixedDeltaTime );

			if( false == mStartDelayTimer.IsDone() )
			{
				return;
			}
			mStartDelayTimer = null;
		}
		
		// In multiplayer the function returns right after NonLogicUpdate, so shake and replay
		// recording are skipped on that path and controllers advance only through
		// MultiplayerUpdateTurn.
		bool updateController = false;
		if( mMultiMode != null )
		{
			updateController = _UpdateMultiplayer();
			mMultiMode.NonLogicUpdate();
			return;
		}
		else if( mAssaultMode != null )
		{
			mAssaultMode.FixedUpdate( Time.fixedDeltaTime );
			// Controllers run in every state except Intro and Ending, which includes Pause.
			updateController = mAssaultMode.State != EMatchState.Intro && mAssaultMode.State != EMatchState.Ending;
		}
		else if( mGuildWarMode != null )
		{
			mGuildWarMode.FixedUpdate( Time.fixedDeltaTime );
			updateController = mGuildWarMode.State != EMatchState.Intro && mGuildWarMode.State != EMatchState.Ending;
		}
		else if( mCrusadeMode != null )
		{
			mCrusadeMode.FixedUpdate( Time.fixedDeltaTime );
			updateController = mCrusadeMode.State != EMatchState.Intro && mCrusadeMode.State != EMatchState.Ending;
		}
		else if( mArenaMode != null )
		{
			mArenaMode.FixedUpdate( Time.fixedDeltaTime );
			updateController = mArenaMode.State != EMatchState.Intro && mArenaMode.State != EMatchState.Ending;
		}
		else if( mCampaignMode != null )
		{	
			mCampaignMode.FixedUpdate( Time.fixedDeltaTime );
			updateController = mCampaignMode.State != EMatchState.Intro && mCampaignMode.State != EMatchState.Ending;
		}
		else if( mHookMode != null )
		{
			mHookMode.FixedUpdate( Time.fixedDeltaTime );
			// Hook is stricter than the other modes: controllers run only in Playing and only
			// while the mode is not paused.
			updateController = mHookMode.State == EMatchState.Playing && !mHookMode.IsPause;
		}
		else if( mReplayViewerMode != null )
		{
			mReplayViewerMode.FixedUpdate( Time.fixedDeltaTime );
			// The replay viewer advances only its own mode and never steps controllers.
			updateController = false;
		}
		
		if( updateController )
			_ManualUpdateController();

		UpdateShakeEffect();
		
		CReplayManager.Instance.UpdateReplayRecorder( Time.fixedDeltaTime );
	}

	public void _ManualUpdateController()
	{
		// Inactive controllers stay in the list and are skipped, so they can become active again
		// without being re-registered.
		for( int i = 0 ; i < mListController.Count ;  ++i )
		{
			if( mListController[i].IsActive() )
				mListController[i].ManualFixupdate();
		}
	}

	void UpdateShakeEffect()
	{
		// Camera.main is checked first, so a pending shake simply waits while there is no main
		// camera.
		if ( nShakeIntensity > 0 && Camera.main != null )
		{
			// 진동 시작
			if( mRealCamera == null )
			{
				// mRoot
				if( mHookMode != null )
				{
					mRealCamera = Camera.main.transform.parent.parent;
				}
				else
				{
					mRealCamera = Camera.main.transform.parent;
				}

				vOriginalPosOfCamera = mRealCamera.localPosition;
				qOriginalRotOfCamera = mRealCamera.localRotation;
			}

			nShakeIntensity -= 1;

			// On the last tick the rotation is restored to the captured rest pose.
			if ( nShakeIntensity <= 0 )
			{
				vOriginalPosOfCamera = mRealCamera.localPosition;
				mRealCamera.localRotation = qOriginalRotOfCamera;
			}else{
				// Random.Range takes the integer overload here, whose upper bound is exclusive. At
				// intensity 10 each component gets an offset from -10 to 9 times 0.0005, within
				// ±0.005, and the jitter shrinks as the intensity counts down.
				mRealCamera.localRotation = new Quaternion(qOriginalRotOfCamera.x + (UnityEngine.Random.Range(-nShakeIntensity,nShakeIntensity) * .0005f),
														qOriginalRotOfCamera.y + (UnityEngine.Random.Range(-nShakeIntensity,nShakeIntensity) * .0005f),
														qOriginalRotOfCamera.z + (UnityEngine.Random.Range(-nShakeIntensity,nShakeIntensity) * .0005f),
														qOriginalRotOfCamera.w + (UnityEngine.Random.Range(-nShakeIntensity,nShakeIntensity) * .0005f));
			}
		}
	}
	
	#region Multi Plyaer ( 멀티플레이 처리 )
	public	CMultiMode		GetMultiMode { get{ return mMultiMode; } }

	bool _UpdateMultiplayer()
	{
		if( mMultiMode == null )
			throw new System.Exception("Should Call this function in Multi Mode only");

		return false;
	}

	public void MultiplayerGoToPlaying()
	{
		if( mMultiMode == null )
			throw new System.Exception("Should Call this function in Multi Mode only");

		mMultiMode.m_ePlayingStep	= EMatchPlaying.Beginning;
		mMultiMode.m_eGameState 	= EMatchState.Playing;
	}
	
	uint	mCurrentlyTurn;
	/// <summary>
	/// Called once per turn: controllers are stepped before the mode, the opposite of the
	/// single-player order in FixedUpdate. The turn number is kept only for GetDebugInfo.
	/// </summary>
	public void MultiplayerUpdateTurn( uint turn, float gameTimeSec )
	{
		if( mMultiMode == null )
			throw new System.Exception("Should Call this function in Multi Mode only");

		_ManualUpdateController();

		mMultiMode.FixedUpdate( Time.fixedDeltaTime );	

		mCurrentlyTurn = turn;
	}
	#endregion Multi Plyaer ( 멀티플레이 처리 )
	
	/// <summary>
	/// Applies only to controllers active at the moment of the call.
	/// </summary>
	public void SetAnimator( bool value )
	{
		for( int i = 0 ; i < mListController.Count ;  ++i )
		{
			if( mListController[i].IsActive() )
				mListController[i].EnableAnimator( value );
		}
	}
	
	public string GetDebugInfo()
	{
		if( CDataManager.Instance.MultiMatchInfo != null )
		{
			// Gives ping, last turn, the mode's ExeturnID and the command buffer count, for
			// example "42 120 118 (3)".
			string info = string.Format("{0} {1} {2} ({3})", 
										CClientController.Instance.GetPing(),
										mCurrentlyTurn,
										mMultiMode.ExeturnID,
										CMultiMode.Instance.CmdBufferCount );
		
			return info;
		}

		return string.Empty;
	}
	
	public bool IsMPClient()
	{
		// Valid only in multiplayer; it throws otherwise, so callers should check IsMPMode first.
		if( CDataManager.Instance.MultiMatchInfo == null )
			throw new System.Exception("OoO");

		return !CDataManager.Instance.MultiMatchInfo.OpponentInfo.IsServer;
	}

	public bool IsMPMode()
	{
		return CDataManager.Instance.MultiMatchInfo != null;
	}
}
