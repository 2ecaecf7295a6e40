/*
 * Runs one campaign match as a singleton whose FixedUpdate dispatches on mGameState to separate
 * state machines for loading, moving between map pieces, playing a piece, pausing and ending.
 * Loading advances one stage per call, covering config, map, both teams, skills, pooled assets,
 * audio, input, tutorial and replay recording, and reuses mLoadingFrame, mLoadingTarget and
 * mLoadingQuantity across stages. Moving and playing alternate once per piece: the surviving team
 * is regrouped and walked onto the next piece, then the simulation runs with quarter-second checks
 * for buffs, delayed enemies and the piece's outcome. Ending sends a win to the server, shows the
 * result popup and queues analytics reports. Server requests go through JGMManagerClient, with the
 * caller's callback carried in each request's CustomData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JClientV2;
using JCore;
using JCore.MiniJSON;
using MOBA;
using UnityEngine;

public class CCampaignMode
{
	/// <summary>
	/// Backing field for Instance; StartMatch also overwrites it with the instance it is called on.
	/// </summary>
	private static CCampaignMode m_pInstance;

	/// <summary>
	/// Sub-step of CaseWin or CaseLose: -1 means not started, each case counts it down toward 1 and
	/// sets it back to -1 on the call that finishes.
	/// </summary>
	private int mEndingStep = -1;

	private EMatchEnding mMatchEnding;

	private EMatchResult mMatchResult;

	/// <summary>
	/// Stars for a win, computed in CaseWin: -1 for extra nodes, otherwise 1 to 3.
	/// </summary>
	private int mNumStar;

	/// <summary>
	/// Error text for the final win step; SetResult empties it, and a title that is still empty at
	/// step 1 selects the victory popup instead of the error dialog.
	/// </summary>
	private string mNotifyTitle;

	private string mNotifyContent;

	private JTimer mEndingTimer;

	private EMatchLoading mMatchLoading;

	/// <summary>
	/// Counters shared by the loading stages: a stage initialises itself when mLoadingTarget is
	/// negative, counts mLoadingFrame up to it and sets mLoadingTarget back to -1 when done so the
	/// next stage starts fresh. Batched stages use mLoadingQuantity as the index of the next item
	/// to handle.
	/// </summary>
	private int mLoadingFrame;

	private int mLoadingTarget;

	private int mLoadingQuantity;

	/// <summary>
	/// Format string filled with the screen ratio setting by AdjustCamera to look up a field of
	/// view in the gameplay config.
	/// </summary>
	private string mCameraFOWKEY = "CameraFOW_Campaign_{0}";

	private CPlayPanel mPlayPanel;

	private CTutorialCampaign mTutorialCampaign;

	private CInputController mInputController;

	/// <summary>
	/// Unique character IDs gathered by LoadConfig for caching; set to null when the config stage
	/// ends.
	/// </summary>
	private List<string> mListCharID;

	/// <summary>
	/// Piece and link objects found by LoadMap; index 0 holds null so piece i sits at index i,
	/// matching mCurPieceIndex.
	/// </summary>
	private List<GameObject> mListPiece;

	private List<GameObject> mListLink;

	/// <summary>
	/// Preload lists filled by _LoadCharacter through MergePreloadList and consumed later by the
	/// batched pool preload stages.
	/// </summary>
	private List<CPoolerManager.PreloadItem> mListFSM;

	private List<CPoolerManager.PreloadItem> mListParticle;

	private List<CPoolerManager.PreloadItem> mListText;

	private List<CPoolerManager.PreloadItem> mListLineRenderer;

	private List<CPoolerManager.PreloadItem> mListCharacterSound;

	/// <summary>
	/// Fate ability IDs already added per character UDID, so UpdateFateBuff never appends the same
	/// skill twice to one character across pieces.
	/// </summary>
	private Dictionary<ushort, List<uint>> mCharAddedSkillIDDic;

	/// <summary>
	/// Fake profile account level padded to three digits at load time and reused by every analytics
	/// report.
	/// </summary>
	private string m_CDAccountLevel;

	/// <summary>
	/// Player characters collected by LoadTeamPlayer for the per-character analytics report.
	/// </summary>
	private List<JCharacter> m_CDChars;

	private CItemDropEffectManager itemDropEffectManager;

	/// <summary>
	/// Hooks for the item drop effect manager; InitItemDropEffectManager clears all five before
	/// creating a new manager.
	/// </summary>
	public Action OnSetRandomReward;

	public Action<int> OnUpdateItemDropEffect;

	public Action OnUpdateControl;

	public Action<float> OnUpdateReceivedItemEffect;

	public Action OnAutoCollectTreasure;

	private EMatchMoving mMatchMoving;

	/// <summary>
	/// Sub-step shared by MoveToRecallZone, Appear and MoveToNextPiece; each runs to completion and
	/// resets it to -1 before the next one starts.
	/// </summary>
	private int mMovingStep = -1;

	/// <summary>
	/// Team member furthest along x, chosen in MoveToNextPiece to judge when the group has reached
	/// the next piece.
	/// </summary>
	private CEntity mLeadChar;

	private JTimer mTimerMoving;

	private JTimer mTimerEventLink;

	/// <summary>
	/// Time scale saved by _SpeedUp and restored by _SpeedReset.
	/// </summary>
	private float mOriginSpeed = 1f;

	private EMatchPause mMatchPause;

	private EMatchPlaying mMatchPlaying;

	/// <summary>
	/// Counter cycling 0 to 3 on each quarter-second tick of the playing phase, used to spread the
	/// checks over ticks.
	/// </summary>
	private int mCountTimerPlaying;

	private string mUploadFile;

	private string mTicket;

	private string mResult;

	private bool mIsTutorialComplete;

	private bool mIsReceiveResultComplete;

	/// <summary>
	/// Playing and request timers, created once at the first playing Beginning and reused for later
	/// pieces.
	/// </summary>
	private JTimer mTimerPlaying;

	private JTimer mTimerTutorial;

	private JTimer mTimerRequest;

	/// <summary>
	/// Set by the network result callbacks to the step they want next.
	/// </summary>
	private int mPlayingStep = -1;

	private CCharacter mTutorialMyChar;

	private CCharacter mTutorialTargetChar;

	private Vector3 mTutorialTargetPos;

	/// <summary>
	/// Boundary markers created once by UpdateBehaviourBoundary and moved for each piece;
	/// UpdateWarning tests enemy positions against them.
	/// </summary>
	private GameObject mLeftBotGO;

	private GameObject mRightTopGO;

	private EMatchState mGameState;

	/// <summary>
	/// Index into CampaignNodeConfig.Pieces: 0 is the player setup piece, playable pieces start at
	/// 1.
	/// </summary>
	private int mCurPieceIndex;

	/// <summary>
	/// Sum of the piece times recorded when pieces close; used as play time in analytics.
	/// </summary>
	private float mTotalNodeTime;

	private float mCurPieceBeginTime;

	/// <summary>
	/// Piece time limit from GeneralInfo, shown as a countdown by UpdateUITime; the loss check uses
	/// TimeMatch instead.
	/// </summary>
	private float mCurPieceLimitTime;

	private float mCurPieceTime;

	/// <summary>
	/// Setting this to Beginning while State is Pause makes the next FixedUpdate open the pause
	/// popup.
	/// </summary>
	public EMatchPause MatchPause
	{
		get
		{
			return this.mMatchPause;
		}
		set
		{
			this.mMatchPause = value;
		}
	}

	public EMatchPlaying PlayingState
	{
		get
		{
			return this.mMatchPlaying;
		}
	}

	public EMatchState State
	{
		get
		{
			return this.mGameState;
		}
		set
		{
			this.mGameState = value;
		}
	}

	public int CurrentPieceIndex
	{
		get
		{
			return this.mCurPieceIndex;
		}
	}

	public float CurrentPieceTime
	{
		get
		{
			return this.mCurPieceTime;
		}
	}

	public float TotalNodeTime
	{
		get
		{
			return this.mTotalNodeTime;
		}
	}

	/// <summary>
	/// Creates an instance lazily on first access.
	/// </summary>
	public static CCampaignMode Instance
	{
		get
		{
			if (m_pInstance == null)
			{
				m_pInstance = new CCampaignMode();
			}
			return m_pInstance;
		}
	}

	/// <summary>
	/// Stops all sound effects and clears both notify strings, so the win ending starts with an
	/// empty title (meaning no error) unless a later step fills it.
	/// </summary>
	private void SetResult(EMatchResult gameResult)
	{
		CAudioManager.Instance.StopAllSFX2D();
		CAudioManager.Instance.StopAllSFX3D();
		mMatchResult = gameResult;
		mNotifyTitle = string.Empty;
		mNotifyContent = string.Empty;
	}

	private EMatchResult GetResult()
	{
		return mMatchResult;
	}

	/// <summary>
	/// Win ending, one step per call: step 4 shows loading and computes stars, step 3 sends the
	/// result, step 2 waits until _OnCampaignRequestRewardComplete moves it on, and step 1 shows
	/// the victory or error popup. Returns true only on the call that finishes step 1.
	/// </summary>
	private bool CaseWin(float dt)
	{
		if (mEndingStep == -1)
		{
			mEndingStep = 4;
		}
		if (mEndingStep == 4)
		{
			CUGUIManager.Instance.ShowLoading();
			if (JAccount.Instance.IsLoggedIn())
			{
				if (CDataManager.Instance.CampaignMatchInfo.NodeInfo.Type == ENodeType.Campaign_Extra)
				{
					mNumStar = -1;
				}
				else
				{
					// Three stars minus one per owner hero with no health left, never below one:
					// with four heroes and two dead, 3 - 2 = 1; with four dead, -1 is raised to 1.
					mNumStar = 3;
					for (int i = 0; i < CEntityManager.Instance.OwnerHeroes.Count; i++)
					{
						if (CEntityManager.Instance.OwnerHeroes[i].GetHealth() <= 0)
						{
							mNumStar--;
						}
					}
					if (mNumStar < 1)
					{
						mNumStar = 1;
					}
				}
			}
			// When the player is not logged in, stars are left as they were and step 3 takes the
			// error path.
			mEndingStep--;
		}
		else if (mEndingStep == 3)
		{
			if (JAccount.Instance.IsLoggedIn())
			{
				// Steps down to 2 before sending, so the completion callback finds the wait step
				// it checks for whenever it runs.
				mEndingStep--;
				// Sends result 1 with the computed stars and a fixed replay string; the reply
				// handler refreshes the profile and reward list before calling back.
				OnCampaignEnd(CDataManager.Instance.CampaignMatchInfo.MatchID, "replaymissing", 1, mNumStar, _OnCampaignRequestRewardComplete);
			}
			else
			{
				mNotifyTitle = "SOMETHING WRONG";
				mNotifyContent = "Please check the internet connection";
				// Jumps straight to step 1, which shows this message instead of rewards.
				mEndingStep = 1;
			}
		}
		else if (mEndingStep == 2)
		{
		}
		else if (mEndingStep == 1)
		{
			CUGUIManager.Instance.HideLoading();
			if (mNotifyTitle.Length > 0)
			{
				CDialog1ButtonPopup cDialog1ButtonPopup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
				cDialog1ButtonPopup.SetContent(mNotifyTitle, mNotifyContent, CLanguageManager.LoadKey("_main_btnClose"));
				cDialog1ButtonPopup.SetAction(_OnClickClose);
			}
			else
			{
				// Pads the reward list so index 0 exists; LoadJSON gets null there when no reward
				// info was stored.
				if (JUserProfile.Instance.ListRewardJson.Count == 0)
				{
					JUserProfile.Instance.ListRewardJson.Add(null);
				}
				JUserProfile.Instance.CurReward.LoadJSON(JUserProfile.Instance.ListRewardJson[0]);
				SendCoinInRewardAnalyticReport();
				// Hides every map piece and link before the victory popup; null entries, including
				// the placeholder at index 0, are skipped.
				if (mListLink != null)
				{
					for (int i = 0; i < mListLink.Count; i++)
					{
						if (mListLink[i] != null)
						{
							mListLink[i].SetActive(false);
						}
					}
				}
				if (mListPiece != null)
				{
					for (int j = 0; j < mListPiece.Count; j++)
					{
						if (mListPiece[j] != null)
						{
							mListPiece[j].SetActive(false);
						}
					}
				}
				CCampaignVictoryPopup cCampaignVictoryPopup = (CCampaignVictoryPopup)CUGUIManager.Instance.ShowPopup("CampaignVictoryPopup");
				cCampaignVictoryPopup.SetStars(mNumStar);
			}
			mEndingStep = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Lose ending: starts a one-second countdown, waits for it, then opens the defeat popup and
	/// returns true. The timer comes from _UpdateEnding's Beginning case, which runs before this.
	/// </summary>
	private bool CaseLose(float dt)
	{
		if (mEndingStep == -1)
		{
			mEndingStep = 3;
		}
		if (mEndingStep == 3)
		{
			mEndingTimer.SetCountDown(1f);
			mEndingStep--;
		}
		else if (mEndingStep == 2)
		{
			mEndingTimer.Update(dt);
			if (mEndingTimer.IsJustDone())
			{
				mEndingStep--;
			}
		}
		else if (mEndingStep == 1)
		{
			CUGUIManager.Instance.ShowPopup("CampaignDefeatPopup");
			mEndingStep = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows a generic error dialog whose close button returns to the campaign map; done in one
	/// call.
	/// </summary>
	private bool CaseError()
	{
		CDialog1ButtonPopup cDialog1ButtonPopup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
		cDialog1ButtonPopup.SetContent("SOMETHING WRONG", "...", CLanguageManager.LoadKey("_main_btnClose"));
		cDialog1ButtonPopup.SetAction(_OnClickClose);
		return true;
	}

	/// <summary>
	/// Queues a campaign_end request to /match with every value as a string; the callback is stored
	/// in CustomData and read back by _OnCampaignEndComplete.
	/// </summary>
	private void OnCampaignEnd(string matchID, string replayData, int result, int star, Action<bool> callback)
	{
		JGMManagerClient.GMRequest gMRequest = new JGMManagerClient.GMRequest();
		gMRequest.Callback = _OnCampaignEndComplete;
		gMRequest.RequestPath = "/match";
		gMRequest.Payload["method"] = "campaign_end";
		gMRequest.Payload["matchID"] = matchID;
		gMRequest.Payload["replayData"] = replayData;
		gMRequest.Payload["result"] = result.ToString();
		gMRequest.Payload["star"] = star.ToString();
		gMRequest.CustomData = callback;
		JGMManagerClient.GetInstance().AddRequest(gMRequest);
	}

	/// <summary>
	/// Calls back false on a transport error, an unparsable response or undecodable data. On
	/// success it syncs the online clock, applies the profile under profile.m_Data, stores any
	/// RewardInfo as entry 0 of ListRewardJson for CaseWin to load, parses notifications and calls
	/// back true.
	/// </summary>
	private void _OnCampaignEndComplete(JGMManagerClient.GMResponse obj)
	{
		Action<bool> action = obj.Request.CustomData as Action<bool>;
		if (obj.ErrorCode != JGMManagerClient.EErrorCode.Success)
		{
			if (action != null)
			{
				action(false);
			}
			return;
		}
		JResponse jResponse = JResponse.Parse(obj.Response);
		if (jResponse == null)
		{
			if (action != null)
			{
				action(false);
			}
			return;
		}
		Dictionary<string, object> dictionary = jResponse.DecodeDataAsDic();
		if (dictionary == null)
		{
			if (action != null)
			{
				action(false);
			}
			return;
		}
		JTimeManager.SyncOnlineTime(jResponse);
		if (dictionary.ContainsKey("profile"))
		{
			Dictionary<string, object> dictionary2 = dictionary["profile"] as Dictionary<string, object>;
			if (dictionary2 != null)
			{
				Dictionary<string, object> dictionary3 = dictionary2["m_Data"] as Dictionary<string, object>;
				if (dictionary3 != null)
				{
					JUserProfile.Instance.UpdateProfile(dictionary3);
				}
				if (dictionary3.ContainsKey("RewardInfo"))
				{
					if (JUserProfile.Instance.ListRewardJson.Count == 0)
					{
						JUserProfile.Instance.ListRewardJson.Add(null);
					}
					JUserProfile.Instance.ListRewardJson[0] = (dictionary3["RewardInfo"] as Dictionary<string, object>);
				}
				JAccount.Instance.Notification.ParseJSON(dictionary3);
			}
		}
		action(true);
	}

	/// <summary>
	/// Moves the ending out of its wait step only when the ending kind and step match, recording an
	/// error message when the request failed. During the tutorial it then saves a checkpoint when
	/// the highest reached node equals one of three node IDs and saved progress is below the paired
	/// checkpoint value.
	/// </summary>
	private void _OnCampaignRequestRewardComplete(bool isSuccess)
	{
		if (mMatchEnding == EMatchEnding.Win && mEndingStep == 2)
		{
			if (!isSuccess)
			{
				mNotifyTitle = "SOMETHING WRONG";
				mNotifyContent = "callback result = false";
			}
			mEndingStep--;
		}
		else if (mMatchEnding == EMatchEnding.Lose && mEndingStep == 3)
		{
			if (!isSuccess)
			{
				mNotifyTitle = "SOMETHING WRONG";
				mNotifyContent = "callback result = false";
			}
			mEndingStep--;
		}
		if (JUserProfile.Instance.IsTutorial())
		{
			if (JUserProfile.Instance.Campaign.HighestNodeID == 20002 && JUserProfile.Instance.Tutorial < 30000)
			{
				CTutorialManager.Instance.SaveTutorialCheckPoint(30000, true);
			}
			else if (JUserProfile.Instance.Campaign.HighestNodeID == 20003 && JUserProfile.Instance.Tutorial < 50000)
			{
				CTutorialManager.Instance.SaveTutorialCheckPoint(50000, true);
			}
			else if (JUserProfile.Instance.Campaign.HighestNodeID == 20004 && JUserProfile.Instance.Tutorial < 60000)
			{
				CTutorialManager.Instance.SaveTutorialCheckPoint(60000, true);
			}
		}
	}

	private void _OnClickClose()
	{
		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene("CampaignMapPanel", true);
	}

	/// <summary>
	/// Ending phase: Beginning picks the branch from mMatchResult, creates the ending timer and
	/// restores the saved time scale. Win and Lose go on to Tracking, which queues five analytics
	/// reports, while Error skips Tracking. ClearParticle returns leftover drop particles to the
	/// pool, and Ending then idles.
	/// </summary>
	private void _UpdateEnding(float dt)
	{
		switch (mMatchEnding)
		{
		case EMatchEnding.Beginning:
			if (mMatchResult == EMatchResult.Win)
			{
				mMatchEnding = EMatchEnding.Win;
			}
			else if (mMatchResult == EMatchResult.Lose)
			{
				mMatchEnding = EMatchEnding.Lose;
			}
			else
			{
				mMatchEnding = EMatchEnding.Error;
			}
			mEndingTimer = new JTimer();
			_SpeedReset();
			break;
		case EMatchEnding.Win:
			if (CaseWin(dt))
			{
				mMatchEnding = EMatchEnding.Tracking;
			}
			break;
		case EMatchEnding.Lose:
			if (CaseLose(dt))
			{
				mMatchEnding = EMatchEnding.Tracking;
			}
			break;
		case EMatchEnding.Error:
			if (CaseError())
			{
				mMatchEnding = EMatchEnding.ClearParticle;
			}
			break;
		case EMatchEnding.Tracking:
			SendGameModeAnalyticReport();
			SendCharacterAnalyticReport();
			SendActionAPMoveAnalyticReport();
			SendActionAPCastFuryAnalyticReport();
			SendEnergyOutUseAnalyticReport();
			mMatchEnding = EMatchEnding.ClearParticle;
			break;
		case EMatchEnding.ClearParticle:
		{
			List<GameObject> unclearParticleList = itemDropEffectManager.GetUnclearParticleList();
			if (unclearParticleList != null)
			{
				for (int j = 0; j < unclearParticleList.Count; j++)
				{
					CPoolerManager.Instance.ReturnParticleInstance(unclearParticleList[j]);
				}
			}
			mMatchEnding = EMatchEnding.Ending;
			break;
		}
		case EMatchEnding.Ending:
			break;
		}
	}

	/// <summary>
	/// Queues a coin-in report only when the current reward has gold. Account level is padded to
	/// three digits (5 gives "005", 42 gives "042", 150 stays "150") and VIP level to two (3 gives
	/// "03"). Here, as in each report method of this class, the report action and its data are
	/// appended together.
	/// </summary>
	private void SendCoinInRewardAnalyticReport()
	{
		if (JUserProfile.Instance.CurReward.Gold > 0)
		{
			string eventName = "Currency_CoinIn";
			string kindOfReward = "Reward";
			string gameMode = "Campaign";
			long receivedCoins = JUserProfile.Instance.CurReward.Gold;
			string accountLevel2 = (JUserProfile.Instance.Level < 10) ? ("00" + JUserProfile.Instance.Level) : JUserProfile.Instance.Level.ToString();
			accountLevel2 = ((JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) ? ("0" + JUserProfile.Instance.Level) : accountLevel2);
			string vipLevel2 = (JUserProfile.Instance.VIP._VIP < 10) ? ("0" + JUserProfile.Instance.VIP._VIP) : JUserProfile.Instance.VIP._VIP.ToString();
			string trackingID = JUserProfile.Instance.CurReward.TrackingID;
			CCoinInRewardReportData cCoinInRewardReportData = new CCoinInRewardReportData(eventName, kindOfReward, gameMode, receivedCoins, accountLevel2, vipLevel2, trackingID);
			CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinInReward);
			CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cCoinInRewardReportData);
		}
	}

	/// <summary>
	/// Builds the game mode report from the result name, whole-number play time from
	/// mTotalNodeTime, node ID and a list of selected hero IDs followed by pet IDs.
	/// </summary>
	private void SendGameModeAnalyticReport()
	{
		CCampaignMatchInfo campaignMatchInfo = CDataManager.Instance.CampaignMatchInfo;
		string eventName = "GameMode_Campaign";
		string winOrLose = GetResult().ToString();
		string requiredReturnValue = string.Empty;
		long playTime = (long)mTotalNodeTime;
		string nodeID = campaignMatchInfo.NodeInfo._ID.ToString();
		string accountLevel = m_CDAccountLevel;
		string vipLevel = (JUserProfile.Instance.VIP._VIP < 10) ? ("0" + JUserProfile.Instance.VIP._VIP) : JUserProfile.Instance.VIP._VIP.ToString();
		string requiredHeroIDs = string.Empty;
		string trackingID = campaignMatchInfo.NodeInfo.TrackingID;
		// Commas go between entries, and one extra comma joins heroes to pets only when pets
		// exist, so heroes A and B with pet P give "A,B,P".
		for (int i = 0; i < campaignMatchInfo.SelectedHeroes.Count; i++)
		{
			CNodeCharacterInfo cNodeCharacterInfo = campaignMatchInfo.SelectedHeroes[i];
			requiredHeroIDs += ((i == campaignMatchInfo.SelectedHeroes.Count - 1) ? cNodeCharacterInfo.Base.ID : (cNodeCharacterInfo.Base.ID + ","));
		}
		if (campaignMatchInfo.SelectedPets.Count > 0)
		{
			requiredHeroIDs += ",";
		}
		for (int j = 0; j < campaignMatchInfo.SelectedPets.Count; j++)
		{
			CNodeCharacterInfo cNodeCharacterInfo2 = campaignMatchInfo.SelectedPets[j];
			requiredHeroIDs += ((j == campaignMatchInfo.SelectedPets.Count - 1) ? cNodeCharacterInfo2.Base.ID : (cNodeCharacterInfo2.Base.ID + ","));
		}
		CGameModeReportData cGameModeReportData = new CGameModeReportData(eventName, winOrLose, requiredReturnValue, playTime, nodeID, requiredHeroIDs, accountLevel, vipLevel, trackingID);
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportGameMode);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cGameModeReportData);
	}

	/// <summary>
	/// Sends one character report per entry in m_CDChars, with the shared match fields computed
	/// once.
	/// </summary>
	private void SendCharacterAnalyticReport()
	{
		CCampaignMatchInfo campaignMatchInfo = CDataManager.Instance.CampaignMatchInfo;
		string winOrLose = GetResult().ToString();
		string gameMode = "CampaignMode";
		long playTime = (long)mTotalNodeTime;
		string nodeID = campaignMatchInfo.NodeInfo._ID.ToString();
		string accountLevel = m_CDAccountLevel;
		string vipLevel = (JUserProfile.Instance.VIP._VIP < 10) ? ("0" + JUserProfile.Instance.VIP._VIP) : JUserProfile.Instance.VIP._VIP.ToString();
		ReportAnalyticCharacters(m_CDChars, winOrLose, gameMode, nodeID, playTime, accountLevel, vipLevel);
	}

	/// <summary>
	/// Each event is named "Char_" plus the character ID; the tracking ID stays empty when the
	/// character has no Info.
	/// </summary>
	private void ReportAnalyticCharacters(List<JCharacter> charList, string winOrLose, string gameMode, string nodeID, long playTime, string accountLevel, string vipLevel)
	{
		for (int i = 0; i < charList.Count; i++)
		{
			string text = charList[i]._ID;
			string level = charList[i].Level.ToString();
			string grade = charList[i].Grade.ToString();
			string star = charList[i].Star.ToString();
			string trackingID = string.Empty;
			if (charList[i].Info != null)
			{
				trackingID = charList[i].Info.TrackingID;
			}
			text = "Char_" + text;
			CCharacterReportData cCharacterReportData = new CCharacterReportData();
			cCharacterReportData.AssignValue(text, winOrLose, gameMode, playTime, nodeID, level, grade, star, accountLevel, vipLevel, trackingID);
			CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharacter);
			CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cCharacterReportData);
		}
	}

	/// <summary>
	/// Reports the move action count kept by the first owner character's input controller; skipped
	/// when there are no owners or that character has no controller.
	/// </summary>
	private void SendActionAPMoveAnalyticReport()
	{
		List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
		CCampaignMatchInfo campaignMatchInfo = CDataManager.Instance.CampaignMatchInfo;
		if (ownerCharacters.Count <= 0)
		{
			return;
		}
		CInputController inputController = ownerCharacters[0].InputController;
		if (!(inputController != null))
		{
			return;
		}
		string eventName = "Action_AP";
		string actionID = "Move";
		string mode = "Campaign";
		long count = inputController.GetNumOfMoveAction();
		string nodeID = campaignMatchInfo.NodeInfo._ID.ToString();
		string accountLevel = m_CDAccountLevel;
		string vipLevel = (JUserProfile.Instance.VIP._VIP < 10) ? ("0" + JUserProfile.Instance.VIP._VIP) : JUserProfile.Instance.VIP._VIP.ToString();
		string trackingID = campaignMatchInfo.NodeInfo.TrackingID;
		string useTime = mTotalNodeTime.ToString();
		CActionAPMoveReportData cActionAPMoveReportData = new CActionAPMoveReportData(eventName, actionID, mode, count, nodeID, accountLevel, vipLevel, trackingID, useTime);
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPMove);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cActionAPMoveReportData);
	}

	/// <summary>
	/// Same as the move report but with the cast fury action count.
	/// </summary>
	private void SendActionAPCastFuryAnalyticReport()
	{
		List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
		CCampaignMatchInfo campaignMatchInfo = CDataManager.Instance.CampaignMatchInfo;
		if (ownerCharacters.Count <= 0)
		{
			return;
		}
		CInputController inputController = ownerCharacters[0].InputController;
		if (!(inputController != null))
		{
			return;
		}
		string eventName = "Action_AP";
		string actionID = "CastFury";
		string mode = "Campaign";
		long count = inputController.GetNumOfCastFuryAction();
		string nodeID = campaignMatchInfo.NodeInfo._ID.ToString();
		string accountLevel = m_CDAccountLevel;
		string vipLevel = (JUserProfile.Instance.VIP._VIP < 10) ? ("0" + JUserProfile.Instance.VIP._VIP) : JUserProfile.Instance.VIP._VIP.ToString();
		string trackingID = campaignMatchInfo.NodeInfo.TrackingID;
		string useTime = mTotalNodeTime.ToString();
		CActionAPCastFuryReportData cActionAPCastFuryReportData = new CActionAPCastFuryReportData(eventName, actionID, mode, count, nodeID, accountLevel, vipLevel, trackingID, useTime);
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPCastFury);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cActionAPCastFuryReportData);
	}

	/// <summary>
	/// Energy spent: RequiredEnergyFee on a loss, RequiredEnergy on a win and 0 for any other
	/// result.
	/// </summary>
	private void SendEnergyOutUseAnalyticReport()
	{
		CCampaignMatchInfo campaignMatchInfo = CDataManager.Instance.CampaignMatchInfo;
		string eventName = "EnergyOut";
		string winOrLose = "Use";
		string mode = "Campaign";
		long energyOut = 0L;
		if (GetResult() == EMatchResult.Lose)
		{
			energyOut = campaignMatchInfo.NodeInfo.RequiredEnergyFee;
		}
		else if (GetResult() == EMatchResult.Win)
		{
			energyOut = campaignMatchInfo.NodeInfo.RequiredEnergy;
		}
		string accountLevel = m_CDAccountLevel;
		string vipLevel = (JUserProfile.Instance.VIP._VIP < 10) ? ("0" + JUserProfile.Instance.VIP._VIP) : JUserProfile.Instance.VIP._VIP.ToString();
		string nodeID = campaignMatchInfo.NodeInfo._ID.ToString();
		string trackingID = campaignMatchInfo.NodeInfo.TrackingID;
		CEnergyOutUseReportData cEnergyOutUseReportData = new CEnergyOutUseReportData(eventName, winOrLose, mode, energyOut, accountLevel, vipLevel, nodeID, trackingID);
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportEnergyOutUse);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cEnergyOutUseReportData);
	}

	/// <summary>
	/// Config stage: frames 1 to 3 load gameplay, skill and logic node config, one per call; frame
	/// 4 gathers unique character IDs and extends the target by their count; frame 5 caches every
	/// character and jumps to the target. With 6 IDs the target becomes 10, frame 5 sets the frame
	/// to 10, the increment makes 11 and the stage ends. With no IDs the target stays 4 and the
	/// stage ends after frame 4.
	/// </summary>
	private bool LoadConfig()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = 4;
			mLoadingFrame = 1;
		}
		switch (mLoadingFrame)
		{
		case 1:
			CDataManager.Instance.LoadGameplayConfig();
			break;
		case 2:
			CDataManager.Instance.LoadSkillConfig();
			break;
		case 3:
			CDataManager.Instance.LoadLogicNode(CDataManager.Instance.CampaignMatchInfo.NodeInfo.LogicID);
			break;
		case 4:
		{
			CCampaignNodeConfig.PieceInfo[] pieces = CDataManager.Instance.CampaignNodeConfig.Pieces;
			CNodeCharacterInfo[] array = CDataManager.Instance.CampaignMatchInfo.SelectedHeroes.ToArray();
			CNodeCharacterInfo[] array2 = array;
			foreach (CNodeCharacterInfo cNodeCharacterInfo in array2)
			{
				string iD = cNodeCharacterInfo.Base.ID;
				if (!mListCharID.Contains(iD))
				{
					mListCharID.Add(iD);
				}
			}
			array = CDataManager.Instance.CampaignMatchInfo.SelectedPets.ToArray();
			array2 = array;
			foreach (CNodeCharacterInfo cNodeCharacterInfo2 in array2)
			{
				string iD2 = cNodeCharacterInfo2.Base.ID;
				if (!mListCharID.Contains(iD2))
				{
					mListCharID.Add(iD2);
				}
			}
			// Starts at 1 because piece 0 holds the player's hero slots; later pieces contribute
			// their allies and enemies.
			for (int i = 1; i < pieces.Length; i++)
			{
				if (pieces[i].Allies != null)
				{
					array2 = pieces[i].Allies;
					foreach (CNodeCharacterInfo cNodeCharacterInfo3 in array2)
					{
						string iD3 = cNodeCharacterInfo3.Base.ID;
						if (!mListCharID.Contains(iD3))
						{
							mListCharID.Add(iD3);
						}
					}
				}
				if (pieces[i].Enemies == null)
				{
					continue;
				}
				array2 = pieces[i].Enemies;
				foreach (CNodeCharacterInfo cNodeCharacterInfo4 in array2)
				{
					string iD4 = cNodeCharacterInfo4.Base.ID;
					if (!mListCharID.Contains(iD4))
					{
						mListCharID.Add(iD4);
					}
				}
			}
			mLoadingTarget += mListCharID.Count;
			break;
		}
		case 5:
		{
			int count = mListCharID.Count;
			for (int j = 0; j < count; j++)
			{
				CDataManager.Instance.CacheCharacterData(mListCharID[j]);
			}
			mLoadingFrame = mLoadingTarget;
			break;
		}
		}
		mLoadingFrame++;
		if (mLoadingFrame > mLoadingTarget)
		{
			// Drops the ID list and resets the target so the next stage initialises itself.
			mListCharID = null;
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Map stage: frame 1 gets the pathfinding graph for the node's scene, and frame 2 finds the
	/// objects named piece1 to piece3 and link1 to link3.
	/// </summary>
	private bool LoadMap()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = 2;
			mLoadingFrame = 1;
		}
		switch (mLoadingFrame)
		{
		case 1:
			PathFindSystem.GetInstance("NodeGraph_" + CDataManager.Instance.CampaignMatchInfo.NodeInfo.SceneID);
			break;
		case 2:
		{
			// Placeholders at index 0 so indexes match piece numbers.
			mListPiece.Add(null);
			mListLink.Add(null);
			// Only piece 1 stays visible; later pieces are shown by MoveToRecallZone when reached.
			// Every link starts hidden with its Animator enabled and set to animate even when
			// culled; no error is logged for a missing third link.
			for (int i = 1; i <= 3; i++)
			{
				GameObject gameObject = GameObject.Find("piece" + i);
				GameObject gameObject2 = GameObject.Find("link" + i);
				if (gameObject == null)
				{
					Debug.LogError("[Tam Lan!!!!] Could Not Found Piece " + i);
				}
				else if (i > 1)
				{
					gameObject.SetActive(false);
				}
				if (gameObject2 == null && i < 3)
				{
					Debug.LogError("[Tam Lan!!!!] Could Not Found Linked Piece " + i);
				}
				if (gameObject2 != null)
				{
					gameObject2.SetActive(false);
					Animator component = gameObject2.GetComponent<Animator>();
					if (component != null)
					{
						component.cullingMode = AnimatorCullingMode.AlwaysAnimate;
						component.enabled = true;
					}
				}
				mListPiece.Add(gameObject);
				mListLink.Add(gameObject2);
			}
			break;
		}
		}
		mLoadingFrame++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates a character from node info and sets its team, data, scale, skills and facing; the
	/// target point equals the spawn position so it stays put. It also merges the character's
	/// particle, line renderer, FSM and sound preload items into the match lists, the sound key
	/// being the model name up to the first underscore ("abc_01" gives "abc"), and records the
	/// creation in the replay with scale, level and star as JSON.
	/// </summary>
	private CCharacter _LoadCharacter(CNodeCharacterInfo charInfo, ETeam team, Vector3 lookAt, bool isAutoActiveSkill, bool isActive = false)
	{
		CCharacterData characterData = CDataManager.Instance.GetCharacterData(charInfo.Base.ID);
		// A scale of 2 or more is passed as the large-scale flag to both creation and replay.
		bool largeScale = charInfo.Base.Scale >= 2f;
		CCharacter cCharacter = (CCharacter)CEntityManager.Instance.CreateObject(EEntityType.Character, charInfo.Base.ID, charInfo.Base.Skins, false, true, true, charInfo.Base.Index, characterData.GetModel(), 0, 0, largeScale);
		cCharacter.SetTeam(team);
		cCharacter.SetCharacterData(characterData);
		cCharacter.SetPosition(charInfo.Base.Position);
		cCharacter.SetTargetPoint(charInfo.Base.Position);
		cCharacter.SetAutoPlaySkill(isAutoActiveSkill);
		cCharacter.SetScale(charInfo.Base.Scale, charInfo.Base.ParticleScale);
		cCharacter.UnityGameObject.transform.LookAt(lookAt);
		cCharacter.UnityGameObject.SetActive(isActive);
		cCharacter.CharController.RadaComponent.CurrentTeam = cCharacter.GetTeam();
		cCharacter.ApplyLevelUp(charInfo.Base.Level, charInfo.Base.Star);
		cCharacter.SetSkillLevelData(charInfo.Base.ListSkillLevel);
		cCharacter.ScaleRatio = charInfo.Base.Scale;
		List<CPoolerManager.PreloadItem> preloadParticles = CDataManager.Instance.GetPreloadParticles(charInfo.Base.ID);
		CDataManager.Instance.MergePreloadList(mListParticle, preloadParticles);
		List<CPoolerManager.PreloadItem> preloadLineRenderer = CDataManager.Instance.GetPreloadLineRenderer(charInfo.Base.ID);
		CDataManager.Instance.MergePreloadList(mListLineRenderer, preloadLineRenderer);
		CDataManager.Instance.MergePreloadList(mListFSM, CDataManager.Instance.GetPreloadFSM(charInfo.Base.ID));
		CPoolerManager.PreloadItem item = new CPoolerManager.PreloadItem
		{
			ID = characterData.GetModel().Split('_')[0]
		};
		List<CPoolerManager.PreloadItem> items = new List<CPoolerManager.PreloadItem>
		{
			item
		};
		CDataManager.Instance.MergePreloadList(mListCharacterSound, items);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["s"] = charInfo.Base.Scale;
		dictionary["lv"] = charInfo.Base.Level;
		dictionary["star"] = charInfo.Base.Star;
		string textData = Json.Serialize(dictionary);
		CReplayManager.Instance.OnCreateEntity(cCharacter, 1, charInfo.Base.ID, charInfo.Base.Skins, charInfo.Base.Index, characterData.GetModel(), largeScale, textData);
		return cCharacter;
	}

	/// <summary>
	/// Team A stage, one hero per call. The count is the number of selected heroes, capped at the
	/// hero slots of piece 0. Each slot keeps its configured placement but takes ID, level and star
	/// from the fake profile's character, with an empty skill level list on both. The character
	/// then gets quality, grade and item bonuses, joins the owner lists, and gets a health bar and
	/// a shadow.
	/// </summary>
	private bool LoadTeamPlayer()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = CDataManager.Instance.CampaignMatchInfo.SelectedHeroes.Count;
			if (mLoadingTarget > CDataManager.Instance.CampaignNodeConfig.Pieces[0].Heroes.Length)
			{
				mLoadingTarget = CDataManager.Instance.CampaignNodeConfig.Pieces[0].Heroes.Length;
			}
			mLoadingFrame = 1;
		}
		if (mLoadingFrame <= mLoadingTarget)
		{
			// Slot i of piece 0 is filled with selected hero i.
			int index = mLoadingFrame - 1;
			CNodeCharacterInfo cNodeCharacterInfo = CDataManager.Instance.CampaignNodeConfig.Pieces[0].Heroes[mLoadingFrame - 1];
			JCharacter character = CDataManager.Instance.FakeProfile.GetCharacter(CDataManager.Instance.CampaignMatchInfo.SelectedHeroes[index].Base.ID);
			List<ushort> list = new List<ushort>();
			character.SetSkillLevels(list);
			cNodeCharacterInfo.Base.SetID(character._ID);
			cNodeCharacterInfo.Base.SetLevel(character.Level);
			cNodeCharacterInfo.Base.SetStar(character.Star);
			cNodeCharacterInfo.Base.SetSkillLevel(list);
			CCharacter cCharacter = _LoadCharacter(cNodeCharacterInfo, ETeam.TeamA, Vector3.zero, false, true);
			CGameUtility.ApplyAttributes(cCharacter, cCharacter.GetCharacterData().GetQualityBonus(character.Quality), character.GetGradeBonus(), character.GetItemBonus());
			CEntityManager.Instance.OwnerCharacters.Add(cCharacter);
			if (cCharacter.IsHero())
			{
				CEntityManager.Instance.OwnerHeroes.Add(cCharacter);
			}
			else
			{
				CEntityManager.Instance.OwnerPets.Add(cCharacter);
			}
			// Health bar prefab chosen by scale ratio: below 1 small, above 1 large, exactly 1
			// normal.
			if (cCharacter.ScaleRatio < 1f)
			{
				CPoolerManager.Instance.UseUGUI_FilledChase(cCharacter, "FilledChaseSmall");
			}
			else if (cCharacter.ScaleRatio > 1f)
			{
				CPoolerManager.Instance.UseUGUI_FilledChase(cCharacter, "FilledChaseLarge");
			}
			else
			{
				CPoolerManager.Instance.UseUGUI_FilledChase(cCharacter, "FilledChase");
			}
			JShadowManager.Instance.CreateShadow(cCharacter);
			if (cCharacter.IsHero() || cCharacter.IsPet())
			{
				m_CDChars.Add(character);
			}
		}
		mLoadingFrame++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Team B stage, one enemy per call, walking through pieces 1 onward. Enemies face the piece's
	/// starting x and use automatic skills; hero enemies above grade 1 get the grade attributes for
	/// one grade lower. Only first-piece enemies that are not summoned and have no entry time start
	/// active.
	/// </summary>
	private bool LoadTeamNPC()
	{
		if (mLoadingTarget < 0)
		{
			mCurPieceIndex = 1;
			mLoadingTarget = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].Enemies.Length;
			mLoadingFrame = 1;
		}
		if (mLoadingFrame <= mLoadingTarget)
		{
			Vector3 zero = Vector3.zero;
			zero.x = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].StartingPoint;
			CNodeCharacterInfo cNodeCharacterInfo = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].Enemies[mLoadingFrame - 1];
			CCharacter cCharacter = _LoadCharacter(cNodeCharacterInfo, ETeam.TeamB, zero, true);
			if (cCharacter.IsHero() && cNodeCharacterInfo.Base.Grade > 1)
			{
				JCharacterInfo characterInfo = CDataManager.Instance.GetCharacterInfo(cNodeCharacterInfo.Base.ID);
				if (characterInfo != null)
				{
					CGameUtility.ApplyAttributes(cCharacter, cCharacter.GetCharacterData().GetQualityBonus(1), characterInfo.GetGradeAttributesData(cNodeCharacterInfo.Base.Grade - 1));
				}
			}
			cCharacter.UnityGameObject.SetActive(mCurPieceIndex == 1 && !cNodeCharacterInfo.Extra.IsSummonedMonster && cNodeCharacterInfo.Extra.EnteredTime == 0);
			CEntityManager.Instance.EnemyCharacters.Add(cCharacter);
			CEntityManager.Instance.SetEnemy(mCurPieceIndex, cCharacter);
			JShadowManager.Instance.CreateShadow(cCharacter);
			if (cCharacter.ScaleRatio < 1f)
			{
				CPoolerManager.Instance.UseUGUI_FilledChase(cCharacter, "FilledChaseSmall");
			}
			else if (cCharacter.ScaleRatio > 1f)
			{
				CPoolerManager.Instance.UseUGUI_FilledChase(cCharacter, "FilledChaseLarge");
			}
			else
			{
				CPoolerManager.Instance.UseUGUI_FilledChase(cCharacter, "FilledChase");
			}
			// When the last enemy of a piece is placed and more pieces remain, the index moves on
			// and the frame resets to 0 so the increment makes it 1. A following piece with no
			// enemies sets the target to 0, so the stage ends there.
			if (mLoadingFrame == mLoadingTarget && mCurPieceIndex < CDataManager.Instance.CampaignNodeConfig.Pieces.Length - 1)
			{
				mCurPieceIndex++;
				mLoadingTarget = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].Enemies.Length;
				mLoadingFrame = 0;
			}
		}
		mLoadingFrame++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skill stage, five characters per call: the target is the character count divided by 5, and
	/// frames 0 through the target each handle the next batch from mLoadingQuantity. With 12
	/// characters the target is 2, frames 0, 1 and 2 cover indexes 0-4, 5-9 and 10-11, and frame 3
	/// ends the stage. Skipped entirely when no skill component data is loaded.
	/// </summary>
	private bool LoadSkill()
	{
		if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
		{
			return true;
		}
		int num = 5;
		if (mLoadingTarget == -1)
		{
			CPoolerSkill.GetInstance();
			mLoadingTarget = CEntityManager.Instance.Characters.Count / num;
			mLoadingFrame = 0;
			mLoadingQuantity = 0;
		}
		else
		{
			mLoadingFrame++;
		}
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			mLoadingQuantity = 0;
			return true;
		}
		// End of this batch, capped at the list length.
		int num2 = mLoadingQuantity + num;
		if (num2 > CEntityManager.Instance.Characters.Count)
		{
			num2 = CEntityManager.Instance.Characters.Count;
		}
		List<uint> list = null;
		for (int i = mLoadingQuantity; i < num2; i++)
		{
			CCharacter cCharacter = CEntityManager.Instance.Characters[i];
			if (cCharacter == null)
			{
				mLoadingQuantity++;
				continue;
			}
			CCharacterController charController = cCharacter.CharController;
			if (charController == null)
			{
				mLoadingQuantity++;
				continue;
			}
			list = cCharacter.GetCharacterData().GetSkillID();
			// Each skill ID gets a slot at the same index, filled by every component whose SkillID
			// matches; the slot stays null when none matches.
			for (int j = 0; j < list.Count; j++)
			{
				cCharacter.SkillComponentDataList.Add(null);
				for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
				{
					if (CDataManager.Instance.ListSkillComponentData[k].SkillID == list[j])
					{
						cCharacter.SetSkillComponent(j, CDataManager.Instance.ListSkillComponentData[k]);
					}
				}
			}
			mLoadingQuantity++;
		}
		return false;
	}

	/// <summary>
	/// Same five-per-call batching over owner heroes, appending each hero's gem tablet abilities
	/// after its existing skill slots; heroes missing from the fake profile or without tablet data
	/// are skipped.
	/// </summary>
	private bool LoadExtraSkill()
	{
		if (CDataManager.Instance.ListSkillComponentData == null)
		{
			return true;
		}
		if (CDataManager.Instance.ListSkillComponentData.Count == 0)
		{
			return true;
		}
		int num = 5;
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = CEntityManager.Instance.OwnerHeroes.Count / num;
			mLoadingFrame = 0;
			mLoadingQuantity = 0;
		}
		else
		{
			mLoadingFrame++;
		}
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			mLoadingQuantity = 0;
			return true;
		}
		int num2 = mLoadingQuantity + num;
		if (num2 > CEntityManager.Instance.OwnerHeroes.Count)
		{
			num2 = CEntityManager.Instance.OwnerHeroes.Count;
		}
		int num3 = 0;
		List<uint> list = null;
		List<ushort> list2 = null;
		for (int i = mLoadingQuantity; i < num2; i++)
		{
			CCharacter cCharacter = CEntityManager.Instance.OwnerHeroes[i];
			if (cCharacter == null)
			{
				mLoadingQuantity++;
				continue;
			}
			if (CDataManager.Instance.FakeProfile.GetCharacter(cCharacter.Name) == null)
			{
				mLoadingQuantity++;
				continue;
			}
			if (CDataManager.Instance.FakeProfile.GetCharacter(cCharacter.Name).GemTabletData == null)
			{
				mLoadingQuantity++;
				continue;
			}
			// Offset so tablet abilities start after the slots LoadSkill created; each ability's
			// level comes from the level list at the same index as its ID.
			num3 = cCharacter.SkillComponentDataList.Count;
			list = CDataManager.Instance.FakeProfile.GetCharacter(cCharacter.Name).GemTabletData.ListAbilityID;
			list2 = CDataManager.Instance.FakeProfile.GetCharacter(cCharacter.Name).GemTabletData.ListAbilityLevel;
			for (int j = 0; j < list.Count; j++)
			{
				cCharacter.SkillComponentDataList.Add(null);
				for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
				{
					if (CDataManager.Instance.ListSkillComponentData[k].SkillID == list[j])
					{
						CSkillComponentData cSkillComponentData = CDataManager.Instance.ListSkillComponentData[k];
						cCharacter.SetSkillComponent(j + num3, cSkillComponentData, list2[j]);
					}
				}
			}
			mLoadingQuantity++;
		}
		return false;
	}

	/// <summary>
	/// Same five-per-call batching over all characters, initialising passive skills on each
	/// character controller.
	/// </summary>
	private bool LoadPassiveSkill()
	{
		if (CDataManager.Instance.ListSkillComponentData == null)
		{
			return true;
		}
		if (CDataManager.Instance.ListSkillComponentData.Count == 0)
		{
			return true;
		}
		int num = 5;
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = CEntityManager.Instance.Characters.Count / num;
			mLoadingFrame = 0;
			mLoadingQuantity = 0;
		}
		else
		{
			mLoadingFrame++;
		}
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			mLoadingQuantity = 0;
			return true;
		}
		int num2 = mLoadingQuantity + num;
		if (num2 > CEntityManager.Instance.Characters.Count)
		{
			num2 = CEntityManager.Instance.Characters.Count;
		}
		for (int i = mLoadingQuantity; i < num2; i++)
		{
			CCharacter cCharacter = CEntityManager.Instance.Characters[i];
			if (cCharacter == null)
			{
				mLoadingQuantity++;
				continue;
			}
			CCharacterController charController = cCharacter.CharController;
			if (charController == null)
			{
				mLoadingQuantity++;
				continue;
			}
			charController.InitPassiveSkill();
			mLoadingQuantity++;
		}
		return false;
	}

	/// <summary>
	/// Creates the projectile pool and calls both projectile lookups once with index 0, discarding
	/// their results.
	/// </summary>
	private bool LoadProjectile()
	{
		CPoolerProjectile.GetInstance();
		JParticleUtility.GetInfoProjectile(0);
		JParticleUtility.GetEntityProjectile("0");
		return true;
	}

	/// <summary>
	/// Preloads particles 999 at a time starting at mLoadingQuantity; the stage ends when
	/// PreloadParticles returns false.
	/// </summary>
	private bool LoadParticle()
	{
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int loadQuantity = 999;
		if (!CPoolerManager.Instance.PreloadParticles(mListParticle, mLoadingQuantity, loadQuantity))
		{
			mLoadingTarget = -1;
			return true;
		}
		mLoadingQuantity += loadQuantity;
		return false;
	}

	/// <summary>
	/// Gets the UGUI preload list on the first call, then preloads five per call until PreloadTexts
	/// returns false.
	/// </summary>
	private bool LoadText()
	{
		if (mLoadingTarget == -1)
		{
			mListText = CDataManager.Instance.GetPreloadUGUI();
			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int loadQuantity = 5;
		if (!CPoolerManager.Instance.PreloadTexts(mListText, mLoadingQuantity, loadQuantity))
		{
			mLoadingTarget = -1;
			return true;
		}
		mLoadingQuantity += loadQuantity;
		return false;
	}

	/// <summary>
	/// Preloads line renderers five per call until PreloadLineRenderers returns false.
	/// </summary>
	private bool LoadLineRenderer()
	{
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int loadQuantity = 5;
		if (!CPoolerManager.Instance.PreloadLineRenderers(mListLineRenderer, mLoadingQuantity, loadQuantity))
		{
			mLoadingTarget = -1;
			return true;
		}
		mLoadingQuantity += loadQuantity;
		return false;
	}

	/// <summary>
	/// Preloads FSM items 999 per call until PreloadFSM returns false.
	/// </summary>
	private bool LoadFSM()
	{
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int loadQuantity = 999;
		if (!CPoolerManager.Instance.PreloadFSM(mListFSM, mLoadingQuantity, loadQuantity))
		{
			mLoadingTarget = -1;
			return true;
		}
		mLoadingQuantity += loadQuantity;
		return false;
	}

	/// <summary>
	/// Frame 1 clears music and, when BGMusic splits on '|' into at least two names, plays the
	/// first once and queues the second to loop; frame 2 clears sound effect and voice clips.
	/// </summary>
	private bool LoadAudio()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = 2;
			mLoadingFrame = 1;
		}
		switch (mLoadingFrame)
		{
		case 1:
		{
			CAudioManager.Instance.ClearAllMusicClip();
			string[] array = CDataManager.Instance.CampaignMatchInfo.NodeInfo.BGMusic.Split('|');
			if (array.Length >= 2)
			{
				CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, array[0], 1f, 0f, false, CDataManager.BGM_MUSIC_BASE_PATH, array[1]);
				CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, array[1], 0f, 1f, true, CDataManager.BGM_MUSIC_BASE_PATH, array[0]);
			}
			break;
		}
		case 2:
			CAudioManager.Instance.ClearAllSFXClip();
			CAudioManager.Instance.ClearAllVoiceClip();
			break;
		}
		mLoadingFrame++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates the input entity; mInputController stays unset when creation returns null, and
	/// LoadTutorial passes it on.
	/// </summary>
	private bool LoadUserInput()
	{
		CEntity cEntity = CEntityManager.Instance.CreateObject(EEntityType.UserInput, "input", "", true, true, false);
		if (cEntity != null)
		{
			mInputController = cEntity.UnityGameObject.GetComponent<CInputController>();
		}
		return true;
	}

	/// <summary>
	/// A tutorial controller for this node is created only when this is the player's own game and
	/// the profile is in the tutorial.
	/// </summary>
	private bool LoadTutorial()
	{
		if (CDataManager.Instance.IsMyGame && JUserProfile.Instance.IsTutorial())
		{
			mTutorialCampaign = CTutorialManager.Instance.GetTutorialCampaign(CDataManager.Instance.CampaignMatchInfo.NodeInfo._ID, this, mInputController);
		}
		return true;
	}

	private bool StartRecording()
	{
		CReplayManager.Instance.Record();
		return true;
	}

	/// <summary>
	/// Looks up a field of view keyed by the screen ratio setting and applies it to the main camera
	/// only when the key exists.
	/// </summary>
	private void AdjustCamera()
	{
		string key = string.Format(mCameraFOWKEY, JAutoQualitySetting.GetInstance().Ratio);
		if (CDataManager.Instance.GameplayConfig.IsFieldExit(key))
		{
			float fieldOfView = float.Parse(CDataManager.Instance.GameplayConfig.GetField(key));
			Camera.main.fieldOfView = fieldOfView;
		}
	}

	/// <summary>
	/// Loading phase: each call runs one stage, and a stage that returns true moves the machine to
	/// the next stage for the following call. Order matters: characters must exist before the skill
	/// stages, and _LoadCharacter fills the preload lists that the particle, line renderer and FSM
	/// stages read.
	/// </summary>
	private void _UpdateLoading()
	{
		switch (mMatchLoading)
		{
		case EMatchLoading.Beginning:
			// Seeds the game's random generator from match info before anything is created.
			CGameUtility.SetRandomSeed(CDataManager.Instance.CampaignMatchInfo.RandomSeed);
			mListCharID = new List<string>();
			mListPiece = new List<GameObject>();
			mListLink = new List<GameObject>();
			mListParticle = new List<CPoolerManager.PreloadItem>();
			mListText = new List<CPoolerManager.PreloadItem>();
			mListLineRenderer = new List<CPoolerManager.PreloadItem>();
			mListFSM = new List<CPoolerManager.PreloadItem>();
			mListCharacterSound = new List<CPoolerManager.PreloadItem>();
			mCharAddedSkillIDDic = new Dictionary<ushort, List<uint>>();
			// Both -1 so the config stage initialises its own counters.
			mLoadingFrame = -1;
			mLoadingTarget = -1;
			mMatchLoading = EMatchLoading.Config;
			// Account level padded to three digits: 7 gives "007", 45 gives "045", 120 stays
			// "120".
			m_CDAccountLevel = ((CDataManager.Instance.FakeProfile.Level < 10) ? ("00" + CDataManager.Instance.FakeProfile.Level) : CDataManager.Instance.FakeProfile.Level.ToString());
			m_CDAccountLevel = ((CDataManager.Instance.FakeProfile.Level >= 10 && CDataManager.Instance.FakeProfile.Level < 100) ? ("0" + CDataManager.Instance.FakeProfile.Level) : m_CDAccountLevel);
			m_CDChars = new List<JCharacter>();
			_LoadGeneralEnviromentQuality();
			CReplayManager.Instance.Init();
			_GatherReplayMetaInfo();
			break;
		case EMatchLoading.Config:
			if (LoadConfig())
			{
				mMatchLoading = EMatchLoading.Map;
			}
			break;
		case EMatchLoading.Map:
			if (LoadMap())
			{
				mMatchLoading = EMatchLoading.CharTeamA;
			}
			break;
		case EMatchLoading.CharTeamA:
			if (LoadTeamPlayer())
			{
				mMatchLoading = EMatchLoading.CharTeamB;
			}
			break;
		case EMatchLoading.CharTeamB:
			if (LoadTeamNPC())
			{
				mMatchLoading = EMatchLoading.ItemDropEffect;
			}
			break;
		// Creates the drop effect manager after both teams exist, then fires OnSetRandomReward if
		// a handler subscribed.
		case EMatchLoading.ItemDropEffect:
			InitItemDropEffectManager();
			if (OnSetRandomReward != null)
			{
				OnSetRandomReward();
			}
			mMatchLoading = EMatchLoading.Skill;
			break;
		case EMatchLoading.Skill:
			if (LoadSkill())
			{
				mMatchLoading = EMatchLoading.ExtraSkill;
			}
			break;
		case EMatchLoading.ExtraSkill:
			if (LoadExtraSkill())
			{
				mMatchLoading = EMatchLoading.PassiveSkill;
			}
			break;
		case EMatchLoading.PassiveSkill:
			if (LoadPassiveSkill())
			{
				mMatchLoading = EMatchLoading.Projectile;
			}
			break;
		case EMatchLoading.Projectile:
			if (LoadProjectile())
			{
				mMatchLoading = EMatchLoading.Particle;
			}
			break;
		case EMatchLoading.Particle:
			if (LoadParticle())
			{
				mMatchLoading = EMatchLoading.Text;
			}
			break;
		case EMatchLoading.Text:
			if (LoadText())
			{
				mMatchLoading = EMatchLoading.LineRenderer;
			}
			break;
		case EMatchLoading.LineRenderer:
			if (LoadLineRenderer())
			{
				mMatchLoading = EMatchLoading.FSM;
			}
			break;
		case EMatchLoading.FSM:
			if (LoadFSM())
			{
				mMatchLoading = EMatchLoading.Audio;
			}
			break;
		case EMatchLoading.Audio:
			if (LoadAudio())
			{
				mMatchLoading = EMatchLoading.UserInput;
			}
			break;
		case EMatchLoading.UserInput:
			if (LoadUserInput())
			{
				mMatchLoading = EMatchLoading.Tutorial;
			}
			break;
		case EMatchLoading.Tutorial:
			if (LoadTutorial())
			{
				mMatchLoading = EMatchLoading.Recording;
			}
			break;
		case EMatchLoading.Recording:
			if (StartRecording())
			{
				mMatchLoading = EMatchLoading.Ending;
			}
			break;
		case EMatchLoading.Ending:
		{
			// Prepares play: sets the camera field of view, binds the play panel's quit action and
			// loads quality-dependent environment for piece 1. The index is then set to 0 so the
			// moving phase's first increment lands on piece 1.
			AdjustCamera();
			mPlayPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
			mPlayPanel.HideBackground(1);
			mPlayPanel.SetQuit(CMatchManager.Instance.Quit);
			mCurPieceIndex = 1;
			_LoadEnviromentForPiece();
			mCurPieceIndex = 0;
			mCurPieceLimitTime = CDataManager.Instance.GeneralInfo.Campaign.PieceTime;
			mMatchMoving = EMatchMoving.Beginning;
			mGameState = EMatchState.Moving;
			CReplayManager.Instance.OnBattlePiece(1);
			CReplayManager.Instance.OnMatchStart();
			int iD = CDataManager.Instance.CampaignMatchInfo.NodeInfo._ID;
			JCampaignNode node = CDataManager.Instance.FakeProfile.Campaign.GetNode(iD);
			break;
		}
		}
	}

	/// <summary>
	/// Replaces each lightmap with a texture loaded from Prefabs/Maps/&lt;scene&gt;/ named after
	/// the current far lightmap plus the theme suffix.
	/// </summary>
	private void _SettingLightmap(string theme = "")
	{
		int num = LightmapSettings.lightmaps.Length;
		LightmapData[] array = new LightmapData[num];
		string loadedLevelName = Application.loadedLevelName;
		for (int i = 0; i < num; i++)
		{
			LightmapData lightmapData = LightmapSettings.lightmaps[i];
			array[i] = new LightmapData();
			string path = $"Prefabs/Maps/{loadedLevelName}/{lightmapData.lightmapFar.name}{theme}";
			array[i].lightmapFar = CDlcUtility.GetPrefab<Texture2D>(path, ".exr");
		}
		LightmapSettings.lightmaps = array;
	}

	/// <summary>
	/// Clears every hook before creating the new manager, which receives this instance; loading
	/// then fires OnSetRandomReward if anything subscribed.
	/// </summary>
	private void InitItemDropEffectManager()
	{
		OnSetRandomReward = null;
		OnUpdateItemDropEffect = null;
		OnUpdateControl = null;
		OnAutoCollectTreasure = null;
		OnUpdateReceivedItemEffect = null;
		itemDropEffectManager = new CItemDropEffectManager(this);
	}

	/// <summary>
	/// Records the match type, node ID and team A as JSON for the replay, with each hero and then
	/// each pet written as ID|Level|Grade|Star|0.
	/// </summary>
	private void _GatherReplayMetaInfo()
	{
		CCampaignMatchInfo campaignMatchInfo = CDataManager.Instance.CampaignMatchInfo;
		CReplayManager.EReplayGameType gameType = CReplayManager.EReplayGameType.Campaign;
		string id = campaignMatchInfo.NodeInfo._ID.ToString();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		List<string> list = new List<string>();
		for (int i = 0; i < campaignMatchInfo.SelectedHeroes.Count; i++)
		{
			CNodeCharacterInfo cNodeCharacterInfo = campaignMatchInfo.SelectedHeroes[i];
			string text = $"{cNodeCharacterInfo.Base.ID}|{cNodeCharacterInfo.Base.Level}|{cNodeCharacterInfo.Base.Grade}|{cNodeCharacterInfo.Base.Star}|{0}";
			list.Add(text);
		}
		for (int j = 0; j < campaignMatchInfo.SelectedPets.Count; j++)
		{
			CNodeCharacterInfo cNodeCharacterInfo2 = campaignMatchInfo.SelectedPets[j];
			string item = $"{cNodeCharacterInfo2.Base.ID}|{cNodeCharacterInfo2.Base.Level}|{cNodeCharacterInfo2.Base.Grade}|{cNodeCharacterInfo2.Base.Star}|{0}";
			list.Add(item);
		}
		dictionary["teamA"] = list;
		string matchInfo = Json.Serialize(dictionary);
		CReplayManager.Instance.OnMatchInfo(gameType, id, matchInfo);
	}

	/// <summary>
	/// Regroups the surviving team before the next piece. Step 4 speeds up time and shows the new
	/// piece and the link leading to it, and for piece 1 the method ends there. Step 3 tweens the
	/// camera rig for pieces 2 and 3 when a transition offset is configured. Step 2 assigns
	/// formation slots and starts both timers; step 1 enables the link animation when its timer
	/// ends and finishes when the move timer ends.
	/// </summary>
	private bool MoveToRecallZone(float dt)
	{
		if (mMovingStep == -1)
		{
			mMovingStep = 4;
		}
		if (mMovingStep == 4)
		{
			_SpeedUp();
			if (mCurPieceIndex < mListPiece.Count && mListPiece[mCurPieceIndex] != null)
			{
				mListPiece[mCurPieceIndex].SetActive(true);
			}
			// The link leading into piece i is at index i - 1, so link1 leads into piece 2.
			if (mCurPieceIndex >= 1 && mCurPieceIndex < mListLink.Count && mListLink[mCurPieceIndex - 1] != null)
			{
				mListLink[mCurPieceIndex - 1].gameObject.SetActive(true);
			}
			if (mCurPieceIndex == 1)
			{
				mMovingStep = -1;
				return true;
			}
			mMovingStep--;
		}
		if (mMovingStep == 3)
		{
			if (mCurPieceIndex == 2)
			{
				Vector3 cameraTransitionPiece = CDataManager.Instance.GameplayConfig.CameraTransitionPiece1;
				if (cameraTransitionPiece != Vector3.zero)
				{
					Camera.main.transform.parent.DOLocalMove(cameraTransitionPiece, 1.5f);
				}
			}
			else if (mCurPieceIndex == 3)
			{
				Vector3 cameraTransitionPiece2 = CDataManager.Instance.GameplayConfig.CameraTransitionPiece2;
				if (cameraTransitionPiece2 != Vector3.zero)
				{
					Camera.main.transform.parent.DOLocalMove(cameraTransitionPiece2, 1.5f);
				}
			}
			mMovingStep--;
		}
		else if (mMovingStep == 2)
		{
			// Living, active owners sorted by z from largest to smallest, so list order matches
			// the slots from top to bottom.
			List<CCharacter> list = new List<CCharacter>();
			for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; i++)
			{
				if (CEntityManager.Instance.OwnerCharacters[i].GetHealth() > 0 && CEntityManager.Instance.OwnerCharacters[i].UnityGameObject.activeSelf)
				{
					list.Add(CEntityManager.Instance.OwnerCharacters[i]);
				}
			}
			int count = list.Count;
			for (int num = 0; num < list.Count - 1; num++)
			{
				for (int j = num + 1; j < list.Count; j++)
				{
					if (list[j].GetPosition().z > list[num].GetPosition().z)
					{
						CCharacter value = list[num];
						list[num] = list[j];
						list[j] = value;
					}
				}
			}
			// Slots around the previous piece's recall point, scaled by its spacing. With spacing
			// 10 and the point at the origin, the x,z slots are (-1, 8), (-7.5, 6), (1, 0), (-7.5,
			// -6) and (-1, -8).
			Vector3 recallPoint = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex - 1].RecallPoint;
			float recallSpacing = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex - 1].RecallSpacing;
			Vector3 zero = Vector3.zero;
			zero.x = recallPoint.x - recallSpacing * 0.1f;
			zero.z = recallPoint.z + recallSpacing * 0.8f;
			Vector3 zero2 = Vector3.zero;
			zero2.x = recallPoint.x - recallSpacing * 0.75f;
			zero2.z = recallPoint.z + recallSpacing * 0.6f;
			Vector3 zero3 = Vector3.zero;
			zero3.x = recallPoint.x + recallSpacing * 0.1f;
			zero3.z = recallPoint.z;
			Vector3 zero4 = Vector3.zero;
			zero4.x = recallPoint.x - recallSpacing * 0.75f;
			zero4.z = recallPoint.z - recallSpacing * 0.6f;
			Vector3 zero5 = Vector3.zero;
			zero5.x = recallPoint.x - recallSpacing * 0.1f;
			zero5.z = recallPoint.z - recallSpacing * 0.8f;
			// Two members use only the outer slots, pulled in to the point's x at plus or minus
			// 0.6 spacing; for three or fewer members the middle rows also tighten.
			if (count == 2)
			{
				zero.x = recallPoint.x;
				zero.z = recallPoint.z + recallSpacing * 0.6f;
				zero5.x = recallPoint.x;
				zero5.z = recallPoint.z - recallSpacing * 0.6f;
			}
			else if (count <= 3)
			{
				zero2.z = recallPoint.z + recallSpacing * 0.65f;
				zero3.x = recallPoint.x;
				zero4.x = recallPoint.x - recallSpacing * 0.65f;
			}
			// Longest walk among assigned members, starting at 25 so short moves still take some
			// time. The move timer is 0.009 per unit and the link timer 0.004, so a longest walk
			// of 40 gives 0.36 and 0.16 seconds.
			float num2 = 25f;
			float num3 = 0f;
			// Odd counts put the middle member in the centre slot; 3 adds the two middle-row
			// slots, and 5 uses all four others after swapping the front pair and the back pair so
			// each slot gets the nearer member. Even counts 2 and 4 are handled below; other
			// counts assign no slots.
			if (count % 2 == 1)
			{
				int index = list.Count / 2;
				list[index].SetTargetPoint(zero3);
				num2 = JMathHelper.Distance(list[index].GetPosition(), zero3);
				if (count == 3)
				{
					list[0].SetTargetPoint(zero2);
					num3 = JMathHelper.Distance(list[0].GetPosition(), zero2);
					if (num3 > num2)
					{
						num2 = num3;
					}
					list[2].SetTargetPoint(zero4);
					num3 = JMathHelper.Distance(list[2].GetPosition(), zero4);
					if (num3 > num2)
					{
						num2 = num3;
					}
				}
				else if (count == 5)
				{
					if (JMathHelper.Distance(list[1].GetPosition(), zero) < JMathHelper.Distance(list[0].GetPosition(), zero))
					{
						CCharacter value2 = list[1];
						list[1] = list[0];
						list[0] = value2;
					}
					if (JMathHelper.Distance(list[3].GetPosition(), zero5) < JMathHelper.Distance(list[4].GetPosition(), zero5))
					{
						CCharacter value3 = list[3];
						list[3] = list[4];
						list[4] = value3;
					}
					list[0].SetTargetPoint(zero);
					num3 = JMathHelper.Distance(list[0].GetPosition(), zero);
					if (num3 > num2)
					{
						num2 = num3;
					}
					list[1].SetTargetPoint(zero2);
					num3 = JMathHelper.Distance(list[1].GetPosition(), zero2);
					if (num3 > num2)
					{
						num2 = num3;
					}
					list[3].SetTargetPoint(zero4);
					num3 = JMathHelper.Distance(list[3].GetPosition(), zero4);
					if (num3 > num2)
					{
						num2 = num3;
					}
					list[4].SetTargetPoint(zero5);
					num3 = JMathHelper.Distance(list[4].GetPosition(), zero5);
					if (num3 > num2)
					{
						num2 = num3;
					}
				}
			}
			else if (list.Count == 2)
			{
				list[0].SetTargetPoint(zero);
				num3 = JMathHelper.Distance(list[0].GetPosition(), zero);
				if (num3 > num2)
				{
					num2 = num3;
				}
				list[1].SetTargetPoint(zero5);
				num3 = JMathHelper.Distance(list[1].GetPosition(), zero5);
				if (num3 > num2)
				{
					num2 = num3;
				}
			}
			else if (list.Count == 4)
			{
				if (JMathHelper.Distance(list[1].GetPosition(), zero) < JMathHelper.Distance(list[0].GetPosition(), zero))
				{
					CCharacter value4 = list[1];
					list[1] = list[0];
					list[0] = value4;
				}
				if (JMathHelper.Distance(list[2].GetPosition(), zero5) < JMathHelper.Distance(list[3].GetPosition(), zero5))
				{
					CCharacter value5 = list[2];
					list[2] = list[3];
					list[3] = value5;
				}
				list[0].SetTargetPoint(zero);
				num3 = JMathHelper.Distance(list[0].GetPosition(), zero);
				if (num3 > num2)
				{
					num2 = num3;
				}
				list[1].SetTargetPoint(zero2);
				num3 = JMathHelper.Distance(list[1].GetPosition(), zero2);
				if (num3 > num2)
				{
					num2 = num3;
				}
				list[2].SetTargetPoint(zero4);
				num3 = JMathHelper.Distance(list[2].GetPosition(), zero4);
				if (num3 > num2)
				{
					num2 = num3;
				}
				list[3].SetTargetPoint(zero5);
				num3 = JMathHelper.Distance(list[3].GetPosition(), zero5);
				if (num3 > num2)
				{
					num2 = num3;
				}
			}
			mTimerMoving.SetCountDown(num2 * 0.009f);
			mTimerEventLink.SetCountDown(num2 * 0.004f);
			mMovingStep--;
		}
		else if (mMovingStep == 1)
		{
			// The link animation starts partway through the walk, when the shorter timer ends.
			mTimerEventLink.Update(dt);
			if (mTimerEventLink.IsJustDone() && mListLink[mCurPieceIndex - 1] != null)
			{
				Animator component = mListLink[mCurPieceIndex - 1].GetComponent<Animator>();
				if (component != null)
				{
					component.enabled = true;
				}
			}
			mTimerMoving.Update(dt);
			if (mTimerMoving.IsJustDone())
			{
				mMovingStep = -1;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Step 2 shows current-piece enemies that are alive, not summoned and have no delayed entry,
	/// matching the live list to config by index; step 1 shows the living allies that join at this
	/// piece.
	/// </summary>
	private bool Appear(float dt)
	{
		if (mMovingStep == -1)
		{
			mMovingStep = 2;
		}
		if (mMovingStep == 2)
		{
			List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(mCurPieceIndex);
			if (enemies != null)
			{
				CNodeCharacterInfo[] enemyInfos = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].Enemies;
				for (int i = 0; i < enemyInfos.Length; i++)
				{
					if (enemies[i].GetHealth() > 0 && enemyInfos[i] != null && !enemyInfos[i].Extra.IsSummonedMonster && enemyInfos[i].Extra.EnteredTime == 0)
					{
						enemies[i].UnityGameObject.SetActive(value: true);
					}
				}
			}
			mMovingStep--;
		}
		else if (mMovingStep == 1)
		{
			List<CCharacter> allies = CEntityManager.Instance.GetAllies(mCurPieceIndex);
			if (allies != null)
			{
				foreach (CEntity item in allies)
				{
					if (item.GetHealth() > 0)
					{
						item.UnityGameObject.SetActive(value: true);
					}
				}
			}
			mMovingStep = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Notifies each owner character that a piece ended; from the second piece on, since the index
	/// has already moved to the new piece.
	/// </summary>
	private bool OnEndPiece()
	{
		if (mCurPieceIndex >= 2)
		{
			List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
			for (int i = 0; i < ownerCharacters.Count; i++)
			{
				ownerCharacters[i].OnEndPiece();
			}
		}
		return true;
	}

	/// <summary>
	/// Notifies each owner character that a new piece started, from the second piece on.
	/// </summary>
	private bool OnNewPiece()
	{
		if (mCurPieceIndex >= 2)
		{
			List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
			for (int i = 0; i < ownerCharacters.Count; i++)
			{
				ownerCharacters[i].OnNewPiece();
			}
		}
		return true;
	}

	/// <summary>
	/// Walks the team onto the current piece. Step 4 picks the lead and sets everyone's target;
	/// step 3 waits until the lead crosses the piece's left edge, then updates UI, resets speed,
	/// moves the camera and loads environment; step 2 waits until the lead reaches the starting
	/// point or 3 seconds pass; step 1 waits 0.2 seconds, then hides the previous piece and link.
	/// </summary>
	private bool MoveToNextPiece(float dt)
	{
		if (mMovingStep < 0)
		{
			mMovingStep = 4;
		}
		if (mMovingStep == 4)
		{
			List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
			List<CEntity> list = new List<CEntity>();
			// Only the first entries are scanned: allies of this and later pieces are subtracted
			// from the count, so they are expected at the end of the owner list.
			int num = ownerCharacters.Count;
			for (int i = mCurPieceIndex; i < CDataManager.Instance.CampaignNodeConfig.Pieces.Length; i++)
			{
				if (CEntityManager.Instance.GetAllies(i) != null)
				{
					num -= CEntityManager.Instance.GetAllies(i).Count;
				}
			}
			// j tracks the member with the largest x; when no member is living and active, the
			// first owner leads anyway.
			int j = 0;
			for (int k = 0; k < num; k++)
			{
				CEntity cEntity = ownerCharacters[k];
				if (cEntity.UnityGameObject.activeSelf && cEntity.GetHealth() > 0)
				{
					list.Add(cEntity);
					if (cEntity.GetPosition().x > list[j].GetPosition().x)
					{
						j = list.Count - 1;
					}
				}
			}
			if (list.Count == 0)
			{
				mLeadChar = ownerCharacters[0];
			}
			else
			{
				mLeadChar = list[j];
			}
			// Everyone shifts by the same x offset so the lead aims 15 past the starting point and
			// the formation holds, and each target snaps to the nearest graph node. Starting point
			// 100 with the lead at 30 gives an offset of 85 and a lead target of 115.
			float num2 = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].StartingPoint - mLeadChar.GetPosition().x + 15f;
			for (int l = 0; l < list.Count; l++)
			{
				Vector3 position = list[l].GetPosition();
				position.x += num2;
				list[l].SetTargetPoint(PathFindSystem.Instance.GetClosestNode(position).Position);
			}
			// If snapping left the lead short of the starting point, its target x becomes the
			// starting point plus 10, so step 2 can still end on position.
			if (mLeadChar.GetTargetPoint().x < CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].StartingPoint)
			{
				Vector3 targetPoint = mLeadChar.GetTargetPoint();
				targetPoint.x = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].StartingPoint + 10;
				mLeadChar.SetTargetPoint(targetPoint);
			}
			mMovingStep--;
		}
		else if (mMovingStep == 3)
		{
			// Left edge of the piece: its centre x minus half the configured piece width.
			float num3 = mListPiece[mCurPieceIndex].transform.position.x - CDataManager.Instance.GameplayConfig.PieceWidth / 2f;
			if (mLeadChar.GetPosition().x >= num3)
			{
				UpdateUIPiece();
				UpdateUITime(0f);
				_SpeedReset();
				Vector3 localPosition = Vector3.zero;
				if (CDataManager.Instance.GameplayConfig.ListPieceCameraPosition != null)
				{
					localPosition = CDataManager.Instance.GameplayConfig.ListPieceCameraPosition[mCurPieceIndex - 1];
				}
				else
				{
					// Without configured camera positions the rig goes to (index - pieceCount / 2)
					// * width; with 4 pieces, width 60 and index 1 that is (1 - 2) * 60 = -60. The
					// first piece snaps, later ones tween over one second.
					localPosition = new Vector3(((float)mCurPieceIndex - (float)CDataManager.Instance.CampaignNodeConfig.Pieces.Length * 0.5f) * CDataManager.Instance.GameplayConfig.PieceWidth, 0f, 0f);
				}
				if (mCurPieceIndex > 1)
				{
					Camera.main.transform.parent.DOLocalMove(localPosition, 1f);
				}
				else
				{
					Camera.main.transform.parent.localPosition = localPosition;
				}
				_LoadEnviromentForPiece();
				mTimerMoving.SetCountDown(3f);
				mMovingStep--;
			}
		}
		else if (mMovingStep == 2)
		{
			mTimerMoving.Update(dt);
			if (mLeadChar.GetPosition().x >= CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].StartingPoint || mTimerMoving.IsJustDone())
			{
				mTimerMoving.SetCountDown(0.2f);
				mMovingStep--;
			}
		}
		else if (mMovingStep == 1)
		{
			mTimerMoving.Update(dt);
			if (mTimerMoving.IsJustDone())
			{
				if (mCurPieceIndex >= 1 && mListPiece[mCurPieceIndex - 1] != null)
				{
					mListPiece[mCurPieceIndex - 1].SetActive(false);
				}
				if (mCurPieceIndex >= 1 && mCurPieceIndex < mListLink.Count && mListLink[mCurPieceIndex - 1] != null)
				{
					mListLink[mCurPieceIndex - 1].gameObject.SetActive(false);
				}
				mMovingStep = -1;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Leaves the scene as is on high quality. Otherwise every object tagged "waving grass" stops
	/// animating and switches to a cheaper shader, the unlit one on Low and the depth-tested map
	/// shader otherwise; Low also disables the AmplifyColorEffect on the main camera.
	/// </summary>
	private void _LoadGeneralEnviromentQuality()
	{
		JAutoQualitySetting.EEnviromentQuality qualityEnviroment = JAutoQualitySetting.GetInstance().QualityEnviroment;
		if (qualityEnviroment == JAutoQualitySetting.EEnviromentQuality.High)
		{
			return;
		}
		Shader shader = null;
		shader = ((qualityEnviroment != JAutoQualitySetting.EEnviromentQuality.Low) ? Shader.Find("Moba/Map/Transparent Depth Test") : Shader.Find("Unlit/Transparent (supports lightmap)"));
		GameObject[] array = GameObject.FindGameObjectsWithTag("waving grass");
		foreach (GameObject gameObject in array)
		{
			Animator component = gameObject.GetComponent<Animator>();
			if (component != null)
			{
				component.enabled = false;
			}
			MeshRenderer component2 = gameObject.GetComponent<MeshRenderer>();
			if (component2 != null)
			{
				component2.material.shader = shader;
			}
		}
		if (qualityEnviroment == JAutoQualitySetting.EEnviromentQuality.Low)
		{
			GameObject gameObject2 = GameObject.FindGameObjectWithTag("MainCamera");
			if (gameObject2 != null)
			{
				AmplifyColorEffect component3 = gameObject2.GetComponent<AmplifyColorEffect>();
				if ((bool)component3)
				{
					component3.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Shows the current piece's low or high plant set by quality when both exist, and hides the
	/// object under the piece whose name starts with "Effect" at particle level 3.
	/// </summary>
	private void _LoadEnviromentForPiece()
	{
		GameObject gameObject = mListPiece[mCurPieceIndex];
		GameObject gameObject2 = CGameUtility.FindObject(gameObject, "plants_low");
		GameObject gameObject3 = CGameUtility.FindObject(gameObject, "plants_high");
		if (gameObject2 != null && gameObject3 != null)
		{
			JAutoQualitySetting.EEnviromentQuality qualityEnviroment = JAutoQualitySetting.GetInstance().QualityEnviroment;
			if (qualityEnviroment == JAutoQualitySetting.EEnviromentQuality.Low)
			{
				gameObject2.SetActive(value: true);
				gameObject3.SetActive(value: false);
			}
			else
			{
				gameObject2.SetActive(value: false);
				gameObject3.SetActive(value: true);
			}
		}
		if (JAutoQualitySetting.GetInstance().QualityEnviromentParticlesLevel == JAutoQualitySetting.EEnviromentParticles.Level3)
		{
			GameObject gameObject4 = CGameUtility.FindObjectStartWith(gameObject, "Effect");
			if (gameObject4 != null)
			{
				gameObject4.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Saves the current time scale and multiplies it by the campaign switching speed; _SpeedReset
	/// restores the saved value.
	/// </summary>
	private void _SpeedUp()
	{
		mOriginSpeed = Time.timeScale;
		Time.timeScale *= CDataManager.Instance.GeneralInfo.Campaign.SwitchingSpeed;
	}

	private void _SpeedDown()
	{
	}

	private void _SpeedReset()
	{
		Time.timeScale = mOriginSpeed;
	}

	/// <summary>
	/// Moving phase, with the simulation advanced by real dt. Beginning creates the timers once,
	/// moves to the next piece, enables the camera rig animator for piece 1 and disables Quit; the
	/// later steps run end-of-piece hooks, regrouping, appearance, the walk and new-piece hooks.
	/// Ending re-enables Quit and switches to playing.
	/// </summary>
	private void _UpdateMoving(float dt)
	{
		CMOBA.Instance.FixedUpdate(dt);
		switch (mMatchMoving)
		{
		case EMatchMoving.Beginning:
			if (mTimerMoving == null)
			{
				mTimerMoving = new JTimer();
				mTimerEventLink = new JTimer();
			}
			mCurPieceIndex++;
			if (mCurPieceIndex == 1)
			{
				Camera.main.transform.parent.gameObject.GetComponent<Animator>().enabled = true;
			}
			CUGUIManager.Instance.GetUGUIComponentByName<CUGUIButtonBasic>("Quit").interactable = false;
			mMatchMoving = EMatchMoving.OnEndPiece;
			break;
		case EMatchMoving.OnEndPiece:
			if (OnEndPiece())
			{
				mMatchMoving = EMatchMoving.Recall;
			}
			break;
		case EMatchMoving.Recall:
			if (MoveToRecallZone(dt))
			{
				mMatchMoving = EMatchMoving.Appearance;
			}
			break;
		case EMatchMoving.Appearance:
			if (Appear(dt))
			{
				mMatchMoving = EMatchMoving.Moving;
				// The replay records the piece number once that piece's units are shown.
				CReplayManager.Instance.OnBattlePiece(mCurPieceIndex);
			}
			break;
		case EMatchMoving.Moving:
			if (MoveToNextPiece(dt))
			{
				mMatchMoving = EMatchMoving.OnNewPiece;
			}
			break;
		case EMatchMoving.OnNewPiece:
			if (OnNewPiece())
			{
				mMatchMoving = EMatchMoving.Ending;
			}
			break;
		case EMatchMoving.Ending:
			CUGUIManager.Instance.GetUGUIComponentByName<CUGUIButtonBasic>("Quit").interactable = true;
			mMatchPlaying = EMatchPlaying.Beginning;
			mGameState = EMatchState.Playing;
			break;
		}
	}

	/// <summary>
	/// Resets time scale to 1, returns to the campaign map through the flow stack and reports one
	/// unit of energy spent on quitting.
	/// </summary>
	private void _ClickButtonQuit()
	{
		Time.timeScale = 1f;
		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CampaignMapPanel"), true);
		SendEnergyOutUseQuitAnalyticReport();
	}

	/// <summary>
	/// Continues at a time scale of 1 and returns to playing.
	/// </summary>
	private void _ClickResume()
	{
		Time.timeScale = 1f;
		mGameState = EMatchState.Playing;
	}

	/// <summary>
	/// Pause phase: Beginning opens the pause popup with quit and resume actions and freezes time,
	/// then idles in Pause until one of those actions changes state.
	/// </summary>
	private void _UpdatePause()
	{
		switch (mMatchPause)
		{
		case EMatchPause.Beginning:
		{
			CPausePopup cPausePopup = (CPausePopup)CUGUIManager.Instance.ShowPopup("PopupPause");
			cPausePopup.SetAction(_ClickButtonQuit, _ClickResume);
			Time.timeScale = 0f;
			mMatchPause = EMatchPause.Pause;
			break;
		}
		case EMatchPause.Pause:
			break;
		}
	}

	private void SendEnergyOutUseQuitAnalyticReport()
	{
		CCampaignMatchInfo campaignMatchInfo = CDataManager.Instance.CampaignMatchInfo;
		string eventName = "EnergyOut";
		string winOrLose = "Use";
		string mode = "Campaign";
		long energyOut = 1L;
		string accountLevel = m_CDAccountLevel;
		string vipLevel = (JUserProfile.Instance.VIP._VIP < 10) ? ("0" + JUserProfile.Instance.VIP._VIP) : JUserProfile.Instance.VIP._VIP.ToString();
		string nodeID = campaignMatchInfo.NodeInfo._ID.ToString();
		string trackingID = campaignMatchInfo.NodeInfo.TrackingID;
		CEnergyOutUseReportData cEnergyOutUseReportData = new CEnergyOutUseReportData(eventName, winOrLose, mode, energyOut, accountLevel, vipLevel, nodeID, trackingID);
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportEnergyOutUse);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cEnergyOutUseReportData);
	}

	/// <summary>
	/// Called by the tutorial to release the playing phase from its Tutorial wait.
	/// </summary>
	public void TutorialActionComplete()
	{
		mIsTutorialComplete = true;
	}

	/// <summary>
	/// Remaining time is (limit - elapsed) cast to int, then divided by 1000 with integer division:
	/// a limit of 180000 with 30000 elapsed gives 150, which ConvertTime formats.
	/// </summary>
	private void UpdateUITime(float curPieceTime)
	{
		int time = (int)(mCurPieceLimitTime - curPieceTime) / 1000;
		mPlayPanel.SetTime(CGameUtility.ConvertTime(time));
	}

	/// <summary>
	/// Shows the current piece over the playable pieces; Pieces.Length - 1 leaves out the setup
	/// piece, so with 4 entries piece 2 reads "2/3".
	/// </summary>
	private void UpdateUIPiece()
	{
		mPlayPanel.SetPiece(mCurPieceIndex + "/" + (CDataManager.Instance.CampaignNodeConfig.Pieces.Length - 1));
	}

	/// <summary>
	/// Checks the pending buffs of each current-piece enemy, matching live list and config by
	/// index, and applies each buff once when its condition holds, removing it from the config
	/// list.
	/// </summary>
	private void UpdateBuff(float curPieceTime)
	{
		List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(mCurPieceIndex);
		if (enemies == null)
		{
			return;
		}
		CNodeCharacterInfo[] enemyInfos = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].Enemies;
		for (int i = 0; i < enemyInfos.Length; i++)
		{
			CNodeCharacterInfo enemyInfo = enemyInfos[i];
			CCharacter enemy = enemies[i];
			if (enemy == null || enemyInfo == null || enemyInfo.ListBuff == null)
			{
				continue;
			}
			int count = enemyInfo.ListBuff.Count;
			// Iterates backwards so RemoveAt does not shift buffs still to be checked.
			for (int num = count - 1; num >= 0; num--)
			{
				CNodeCharacterInfo.BuffInfo buff = enemyInfo.ListBuff[num];
				bool flag = false;
				switch (buff.Condition)
				{
				case CNodeCharacterInfo.ConditionType.HP:
					flag = (enemy.UnityGameObject.activeSelf && enemy.GetHealth() <= buff.ConditionValueInt);
					break;
				case CNodeCharacterInfo.ConditionType.HPPercent:
					// Compares against a fraction of base HP from character data: 0.3 with 1000 HP
					// fires at 300 or less.
					flag = (enemy.UnityGameObject.activeSelf && enemy.GetHealth() <= buff.ConditionValueFloat * (float)enemy.GetCharacterData().GetHP());
					break;
				case CNodeCharacterInfo.ConditionType.Time:
					flag = (enemy.UnityGameObject.activeSelf && curPieceTime >= (float)buff.ConditionValueInt);
					break;
				case CNodeCharacterInfo.ConditionType.Hit:
					flag = (enemy.UnityGameObject.activeSelf && enemy.GetHealth() > 0 && enemy.CountHit >= buff.ConditionValueInt);
					break;
				case CNodeCharacterInfo.ConditionType.BeingKilled:
					flag = (enemy.GetHealth() <= 0);
					break;
				case CNodeCharacterInfo.ConditionType.BeingCrownControl:
					flag = (enemy.UnityGameObject.activeSelf && (enemy.IsStun() || enemy.IsSleep() || enemy.IsTie()));
					break;
				// Checked only once: fires if any active owner's object name is in the '|' list,
				// and the buff is removed either way.
				case CNodeCharacterInfo.ConditionType.CharacterAppear:
				{
					List<string> list = new List<string>();
					list.AddRange(buff.ConditionValueString.Split('|'));
					int count2 = CEntityManager.Instance.OwnerCharacters.Count;
					for (int j = 0; j < count2; j++)
					{
						if (CEntityManager.Instance.OwnerCharacters[j].UnityGameObject.activeSelf && list.Contains(CEntityManager.Instance.OwnerCharacters[j].UnityGameObject.name))
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						enemyInfo.ListBuff.RemoveAt(num);
					}
					break;
				}
				}
				if (flag)
				{
					Debug.Log("aaaaaa");
					JLog.Log(JLog.ELogColor.Yellow, "Buff Condition \"" + buff.ConditionFunction + "\" VALID");
					enemy.AddBuffs(buff.ID, buff.Value);
					enemyInfo.ListBuff.RemoveAt(num);
				}
			}
		}
	}

	/// <summary>
	/// For each current-piece enemy at or below its RecallHP, activates the inactive entities
	/// listed by index in RecallIndexes with an entry particle. A living hidden enemy with an entry
	/// time is shown once the piece time reaches that time.
	/// </summary>
	private void UpdateAppearance(float curPieceTime)
	{
		List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(mCurPieceIndex);
		if (enemies == null)
		{
			return;
		}
		CNodeCharacterInfo[] enemyInfos = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].Enemies;
		for (int i = 0; i < enemyInfos.Length; i++)
		{
			CNodeCharacterInfo enemyInfo = enemyInfos[i];
			CEntity enemy = enemies[i];
			if (enemy.GetHealth() <= enemyInfo.Extra.RecallHP)
			{
				ushort[] recallIndexes = enemyInfo.Extra.RecallIndexes;
				foreach (ushort num in recallIndexes)
				{
					CEntity cEntity = CEntityManager.Instance.FindEntityByIndex(num);
					if (cEntity != null && !cEntity.UnityGameObject.activeSelf)
					{
						CPoolerManager.Instance.UseParticle(cEntity, "312");
						cEntity.UnityGameObject.SetActive(value: true);
					}
				}
			}
			if (!enemy.UnityGameObject.activeSelf && enemy.GetHealth() > 0 && enemyInfo.Extra.EnteredTime > 0 && curPieceTime >= (float)enemyInfo.Extra.EnteredTime)
			{
				CPoolerManager.Instance.UseParticle(enemy, "312");
				enemy.UnityGameObject.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Places two markers at the configured corners, offset by the piece position in x and z and
	/// rotated by the third vector, and makes them the boundary list of every living character.
	/// Returns early when no boundary matches the screen ratio.
	/// </summary>
	private void UpdateBehaviourBoundary()
	{
		GameObject gameObject = mListPiece[mCurPieceIndex];
		if (gameObject == null)
		{
			return;
		}
		List<Vector3> behaviourBoundary = GetBehaviourBoundary();
		if (behaviourBoundary.Count == 0)
		{
			return;
		}
		// Corner x and z are relative to the piece position; y is absolute.
		float x = gameObject.transform.position.x + behaviourBoundary[0].x;
		float y = behaviourBoundary[0].y;
		float z = gameObject.transform.position.z + behaviourBoundary[0].z;
		float x2 = gameObject.transform.position.x + behaviourBoundary[1].x;
		float y2 = behaviourBoundary[1].y;
		float z2 = gameObject.transform.position.z + behaviourBoundary[1].z;
		float x3 = behaviourBoundary[2].x;
		float y3 = behaviourBoundary[2].y;
		float z3 = behaviourBoundary[2].z;
		Vector3 vector = new Vector3(x, y, z);
		Vector3 vector2 = new Vector3(x2, y2, z2);
		// Markers are created once and reused across pieces.
		if (mLeftBotGO == null && mRightTopGO == null)
		{
			mLeftBotGO = new GameObject();
			mRightTopGO = new GameObject();
		}
		mLeftBotGO.name = "LeftBotPos";
		mLeftBotGO.transform.position = vector;
		mLeftBotGO.transform.localScale = new Vector3(20f, 20f, 20f);
		mLeftBotGO.transform.rotation = Quaternion.identity;
		mLeftBotGO.transform.Rotate(new Vector3(x3, y3, z3));
		mRightTopGO.name = "RightTopPos";
		mRightTopGO.transform.position = vector2;
		mRightTopGO.transform.localScale = new Vector3(20f, 20f, 20f);
		mRightTopGO.transform.rotation = Quaternion.identity;
		mRightTopGO.transform.Rotate(new Vector3(x3, y3, z3));
		List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
		for (int i = 0; i < ownerCharacters.Count; i++)
		{
			if (ownerCharacters[i].GetHealth() > 0)
			{
				ownerCharacters[i].CharController.RadaComponent.BoundaryList.Clear();
				ownerCharacters[i].CharController.RadaComponent.BoundaryList.Add(mLeftBotGO);
				ownerCharacters[i].CharController.RadaComponent.BoundaryList.Add(mRightTopGO);
			}
		}
		List<CCharacter> enemyCharacters = CEntityManager.Instance.EnemyCharacters;
		for (int j = 0; j < enemyCharacters.Count; j++)
		{
			if (enemyCharacters[j].GetHealth() > 0)
			{
				enemyCharacters[j].CharController.RadaComponent.BoundaryList.Clear();
				enemyCharacters[j].CharController.RadaComponent.BoundaryList.Add(mLeftBotGO);
				enemyCharacters[j].CharController.RadaComponent.BoundaryList.Add(mRightTopGO);
			}
		}
	}

	/// <summary>
	/// Finds the config entry whose "w:h" key matches the screen aspect by IsEqualFloat, such as
	/// "16:9" for a 1920x1080 screen, and parses its "x_y_z|x_y_z|x_y_z" value into the left-bottom
	/// corner, the right-top corner and a rotation. Returns an empty list when no key matches.
	/// </summary>
	private List<Vector3> GetBehaviourBoundary()
	{
		IDictionary<string, object> aPBehaviourBoundary = CDataManager.Instance.GameplayConfig.APBehaviourBoundary;
		List<Vector3> list = new List<Vector3>();
		float num = (float)Screen.width / (float)Screen.height;
		foreach (KeyValuePair<string, object> item in aPBehaviourBoundary)
		{
			string[] array = item.Key.Split(':');
			float f = float.Parse(array[0]);
			float f2 = float.Parse(array[1]);
			float num2 = f / f2;
			if (JMathHelper.IsEqualFloat(num, num2))
			{
				string[] array2 = item.Value.ToString().Split('|');
				string[] array3 = array2[0].Split('_');
				float x = float.Parse(array3[0]);
				float y = float.Parse(array3[1]);
				float z = float.Parse(array3[2]);
				Vector3 item2 = new Vector3(x, y, z);
				string[] array4 = array2[1].Split('_');
				float x2 = float.Parse(array4[0]);
				float y2 = float.Parse(array4[1]);
				float z2 = float.Parse(array4[2]);
				Vector3 item3 = new Vector3(x2, y2, z2);
				string[] array5 = array2[2].Split('_');
				float x3 = float.Parse(array5[0]);
				float y3 = float.Parse(array5[1]);
				float z3 = float.Parse(array5[2]);
				Vector3 item4 = new Vector3(x3, y3, z3);
				list.Add(item2);
				list.Add(item3);
				list.Add(item4);
				return list;
			}
		}
		return list;
	}

	/// <summary>
	/// For each fate group, when every team A name matches a living owner and every team B name
	/// matches a living enemy of this piece, each matched character gets the group's abilities
	/// appended. mCharAddedSkillIDDic keeps a skill from being added twice to the same character,
	/// and passive skills are then initialised from the first new slot.
	/// </summary>
	private void UpdateFateBuff()
	{
		if (CDataManager.Instance.ListSkillComponentData == null)
		{
			return;
		}
		if (CDataManager.Instance.ListSkillComponentData.Count == 0)
		{
			return;
		}
		List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
		List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(mCurPieceIndex);
		List<List<string>> fateTeamAList = CDataManager.Instance.FateInfoConfig.FateTeamAList;
		List<List<string>> fateTeamBList = CDataManager.Instance.FateInfoConfig.FateTeamBList;
		List<List<uint>> fateAbilityList = CDataManager.Instance.FateInfoConfig.FateAbilityList;
		List<CCharacter> list = new List<CCharacter>();
		int num = 0;
		List<uint> list2 = null;
		for (int i = 0; i < fateTeamAList.Count; i++)
		{
			List<string> list3 = fateTeamAList[i];
			List<string> list4 = fateTeamBList[i];
			int num2 = 0;
			int num3 = list3.Count + list4.Count;
			list.Clear();
			for (int j = 0; j < list3.Count; j++)
			{
				for (int k = 0; k < ownerCharacters.Count; k++)
				{
					if (ownerCharacters[k] != null && ownerCharacters[k].GetHealth() > 0 && list3[j].Equals(ownerCharacters[k].Name))
					{
						list.Add(ownerCharacters[k]);
						num2++;
					}
				}
			}
			for (int l = 0; l < list4.Count; l++)
			{
				for (int m = 0; m < enemies.Count; m++)
				{
					if (enemies[m] != null && enemies[m].GetHealth() > 0 && list4[l].Equals(enemies[m].Name))
					{
						list.Add(enemies[m]);
						num2++;
					}
				}
			}
			// The match count must equal the group's total name count.
			if (num2 != num3)
			{
				continue;
			}
			for (int n = 0; n < list.Count; n++)
			{
				CCharacter cCharacter = list[n];
				CCharacterController charController = cCharacter.CharController;
				if (cCharacter != null && !(charController == null))
				{
					if (!mCharAddedSkillIDDic.ContainsKey(cCharacter.UDID))
					{
						mCharAddedSkillIDDic.Add(cCharacter.UDID, new List<uint>());
					}
					num = cCharacter.SkillComponentDataList.Count;
					list2 = fateAbilityList[i];
					int num4 = num;
					for (int num5 = 0; num5 < list2.Count; num5++)
					{
						for (int num6 = 0; num6 < CDataManager.Instance.ListSkillComponentData.Count; num6++)
						{
							if (CDataManager.Instance.ListSkillComponentData[num6].SkillID == list2[num5])
							{
								CSkillComponentData cSkillComponentData = CDataManager.Instance.ListSkillComponentData[num6];
								List<uint> list5 = mCharAddedSkillIDDic[cCharacter.UDID];
								if (list5 != null && !list5.Contains(cSkillComponentData.SkillID))
								{
									list5.Add(cSkillComponentData.SkillID);
									cCharacter.SkillComponentDataList.Add(null);
									cCharacter.SetSkillComponent(num5 + num, cSkillComponentData, 1);
								}
							}
						}
					}
					charController.InitPassiveSkill(num4);
				}
			}
		}
	}

	/// <summary>
	/// For each living enemy of the piece, converts its position into each marker's local space:
	/// negative x or z against the left-bottom marker means left or bottom, positive x or z against
	/// the right-top marker means right or top. Only the first side found for an enemy raises a
	/// 3-second warning.
	/// </summary>
	private void UpdateWarning()
	{
		List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(mCurPieceIndex);
		if (mLeftBotGO == null || mRightTopGO == null)
		{
			return;
		}
		for (int i = 0; i < enemies.Count; i++)
		{
			if (enemies[i].GetHealth() <= 0)
			{
				continue;
			}
			Vector3 position = enemies[i].UnityGameObject.transform.position;
			Vector3 vector = mLeftBotGO.transform.InverseTransformPoint(position);
			Vector3 vector2 = mRightTopGO.transform.InverseTransformPoint(position);
			if (vector.x < 0f)
			{
				mPlayPanel.SetWarningV2("left", 3f);
			}
			else if (vector.z < 0f)
			{
				mPlayPanel.SetWarningV2("bot", 3f);
			}
			else if (vector2.x > 0f)
			{
				mPlayPanel.SetWarningV2("right", 3f);
			}
			else if (vector2.z > 0f)
			{
				mPlayPanel.SetWarningV2("top", 3f);
			}
		}
	}

	/// <summary>
	/// Loss is checked first: running past TimeMatch or every owner dead. A cleared piece waits
	/// 0.25 seconds and moves on, or wins on the last piece. A loss or win starts a 3-second
	/// countdown for the result wait and plays a random outcome track; every closing case adds the
	/// piece time to the total.
	/// </summary>
	private void UpdateEndPiece(float curPieceTime)
	{
		if (_CheckPieceEndTime(curPieceTime) || _CheckTeamOwnerDie())
		{
			_SpeedDown();
			mTimerPlaying.SetCountDown(3f);
			mMatchPlaying = EMatchPlaying.StopRecording;
			SetResult(EMatchResult.Lose);
			CAudioManager.Instance.StopMusic2D(false, 1f);
			// Track index is a number drawn by RandomInRange(0, 50) taken modulo the track count.
			int num = CGameUtility.RandomInRange(0, 50) % CDataManager.BGM_MISSION_LOSE.Length;
			CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_COMMON_BASE_PATH, CDataManager.BGM_MISSION_LOSE[num], 1f, 1f, false, string.Empty, string.Empty);
			mTotalNodeTime += curPieceTime;
			mCurPieceTime = curPieceTime;
		}
		else if (CheckTeamEnemyDie())
		{
			// Pieces.Length - 1 is the last playable index.
			if (mCurPieceIndex < CDataManager.Instance.CampaignNodeConfig.Pieces.Length - 1)
			{
				mTimerPlaying.SetCountDown(0.25f);
				mMatchPlaying = EMatchPlaying.WaitToMove;
				mMatchMoving = EMatchMoving.Beginning;
			}
			else
			{
				_SpeedDown();
				mTimerPlaying.SetCountDown(3f);
				mMatchPlaying = EMatchPlaying.StopRecording;
				SetResult(EMatchResult.Win);
				CAudioManager.Instance.StopMusic2D(false, 1f);
				int num2 = CGameUtility.RandomInRange(0, 50) % CDataManager.BGM_MISSION_VICTORY.Length;
				CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_COMMON_BASE_PATH, CDataManager.BGM_MISSION_VICTORY[num2], 1f, 1f, false, string.Empty, string.Empty);
			}
			mTotalNodeTime += curPieceTime;
			mCurPieceTime = curPieceTime;
			if (OnAutoCollectTreasure != null)
			{
				OnAutoCollectTreasure();
			}
		}
	}

	private bool _CheckPieceEndTime(float curPieceTime)
	{
		if (curPieceTime > CDataManager.Instance.GameplayConfig.TimeMatch)
		{
			return true;
		}
		return false;
	}

	private bool _CheckTeamOwnerDie()
	{
		List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
		for (int i = 0; i < ownerCharacters.Count; i++)
		{
			if (ownerCharacters[i].GetHealth() > 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when no enemy of the piece is alive, with summoned monsters counting only once they
	/// have been summoned; also true when the piece has no enemy list.
	/// </summary>
	private bool CheckTeamEnemyDie()
	{
		List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(mCurPieceIndex);
		if (enemies != null)
		{
			CNodeCharacterInfo[] enemyInfos = CDataManager.Instance.CampaignNodeConfig.Pieces[mCurPieceIndex].Enemies;
			for (int i = 0; i < enemyInfos.Length; i++)
			{
				if (enemyInfos[i].Extra.IsSummonedMonster)
				{
					if (enemyInfos[i].Extra.IsSummoned && enemies[i].GetHealth() > 0)
					{
						return false;
					}
				}
				else if (enemies[i].GetHealth() > 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Notifies owners and current-piece enemies that the match ended.
	/// </summary>
	private bool OnEndMatch()
	{
		List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
		for (int i = 0; i < ownerCharacters.Count; i++)
		{
			ownerCharacters[i].OnEndMatch();
		}
		List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(mCurPieceIndex);
		for (int j = 0; j < enemies.Count; j++)
		{
			enemies[j].OnEndMatch();
		}
		return true;
	}

	/// <summary>
	/// Completes at once, so the send stage passes on its first call.
	/// </summary>
	private bool CheckSendMatchComplete()
	{
		return true;
	}

	/// <summary>
	/// While waiting to send, takes the text from 7 characters after the first "data" up to 2
	/// before the end as the upload name and sets the step to 1.
	/// </summary>
	private void OnUploadedMatch(int status, string res, object data)
	{
		if (mMatchPlaying == EMatchPlaying.WaitToSendMatch)
		{
			int num = res.IndexOf("data") + 7;
			mUploadFile = res.Substring(num, res.Length - num - 2);
			mPlayingStep = 1;
		}
	}

	/// <summary>
	/// Completes at once, so the result wait depends only on its timer.
	/// </summary>
	private bool CheckReceiveResultComplete(float dt)
	{
		return true;
	}

	/// <summary>
	/// While waiting for the result, reads the status before the first '.': 2, logged as server
	/// busy, starts a one-second retry countdown and step 6; 201 stores the text after the dot as
	/// the ticket and sets step 3.
	/// </summary>
	private void OnReceivedTicket(int status, string res, object data)
	{
		if (mMatchPlaying != EMatchPlaying.WaitToReceiveResult)
		{
			return;
		}
		if (int.TryParse(res.Split('.')[0], out int result))
		{
			if (result == 2)
			{
				mTimerRequest.SetCountDown(1f);
				mPlayingStep = 6;
				Debug.Log("OnReceivedTicket(): " + res + " [ServerBusy]");
			}
			else if (result == 201)
			{
				mTicket = res.Split('.')[1];
				mPlayingStep = 3;
				Debug.Log("OnReceivedTicket(): " + res + " [Ticket=" + mTicket + "]");
			}
		}
	}

	/// <summary>
	/// Status 210 changes nothing; 212 stores the response, sets step 1 and marks the result Error;
	/// 211 stores it and sets step 1; any other status is only logged.
	/// </summary>
	private void OnReceivedResult(int status, string res, object data)
	{
		if (mMatchPlaying != EMatchPlaying.WaitToReceiveResult)
		{
			return;
		}
		int result = -1;
		if (int.TryParse(res.Split('.')[0], out result))
		{
			if (result == 210)
			{
				Debug.Log("OnReceivedResult(): " + res + " [ResultsNotYetComputed]");
			}
			else if (result == 212)
			{
				Debug.Log("OnReceivedResult(): " + res + " [ResultIncorrect]");
				mResult = res;
				mPlayingStep = 1;
				SetResult(EMatchResult.Error);
			}
			else if (result == 211)
			{
				Debug.Log("OnReceivedResult(): " + res + " [ResultCorrect]");
				mResult = res;
				mPlayingStep = 1;
			}
			else
			{
				Debug.Log("OnReceivedResult(): " + res + " [something wrong]");
			}
		}
	}

	/// <summary>
	/// Playing phase. Beginning records the piece start in simulation time and sets boundaries and
	/// fate buffs. Playing advances the simulation, and every 0.25 seconds runs one slice of
	/// checks: buffs at counts 0 and 2, the end check at 1, UI time, appearances and the end check
	/// at 3, and warnings on every tick. After a piece ends, WaitToMove hands back to moving, or
	/// the stop, end-match and result stages run with a zero delta until the ending phase starts.
	/// </summary>
	private void _UpdatePlaying(float dt)
	{
		switch (mMatchPlaying)
		{
		case EMatchPlaying.Beginning:
			CMOBA.Instance.FixedUpdate(0f);
			if (mTimerPlaying == null)
			{
				mTimerPlaying = new JTimer();
				mTimerRequest = new JTimer();
			}
			mCurPieceBeginTime = CMOBA.Instance.GetSimulateTime();
			mIsReceiveResultComplete = false;
			mCountTimerPlaying = 0;
			mTimerPlaying.SetCountDown(0.25f);
			mMatchPlaying = EMatchPlaying.Playing;
			UpdateBehaviourBoundary();
			UpdateFateBuff();
			break;
		case EMatchPlaying.Playing:
			CMOBA.Instance.FixedUpdate(dt);
			mTimerPlaying.Update(dt);
			if (OnUpdateItemDropEffect != null)
			{
				OnUpdateItemDropEffect(mCurPieceIndex);
			}
			if (OnUpdateControl != null)
			{
				OnUpdateControl();
			}
			if (mTimerPlaying.IsJustDone())
			{
				// Piece time is the current simulation time minus the time recorded at Beginning.
				mCurPieceTime = CMOBA.Instance.GetSimulateTime() - mCurPieceBeginTime;
				if (mCountTimerPlaying == 0 || mCountTimerPlaying == 2)
				{
					UpdateBuff(mCurPieceTime);
				}
				else if (mCountTimerPlaying == 1)
				{
					UpdateEndPiece(mCurPieceTime);
				}
				else if (mCountTimerPlaying == 3)
				{
					UpdateUITime(mCurPieceTime);
					UpdateAppearance(mCurPieceTime);
					UpdateEndPiece(mCurPieceTime);
				}
				UpdateWarning();
				mCountTimerPlaying = (mCountTimerPlaying + 1) % 4;
				mTimerPlaying.SetCountDown(0.25f);
				// Tutorial prompts are checked only while the phase is still Playing, so an end
				// check on this tick that changed phase takes priority.
				if (mTutorialCampaign != null && mMatchPlaying == EMatchPlaying.Playing && (mTutorialCampaign.CheckUltimate() || mTutorialCampaign.CheckMove() || mTutorialCampaign.CheckTarget()))
				{
					mIsTutorialComplete = false;
					mMatchPlaying = EMatchPlaying.Tutorial;
				}
			}
			break;
		// The simulation is stepped with a zero delta until the tutorial reports completion or its
		// target dies; the tutorial cast-skill condition is then cleared.
		case EMatchPlaying.Tutorial:
			CMOBA.Instance.FixedUpdate(0f);
			if (CTutorialManager.Instance.CheckTargetDie())
			{
				mIsTutorialComplete = true;
			}
			if (mIsTutorialComplete)
			{
				mInputController.SetTutorialCastSkillCondition(false);
				mIsTutorialComplete = false;
				mMatchPlaying = EMatchPlaying.Playing;
			}
			break;
		// Hides tutorial prompts on each call and after the 0.25-second countdown switches to
		// moving; the moving Ending later sets this phase back to Beginning.
		case EMatchPlaying.WaitToMove:
			CMOBA.Instance.FixedUpdate(0f);
			mTimerPlaying.Update(dt);
			if (mTimerPlaying.IsJustDone())
			{
				mMatchMoving = EMatchMoving.Beginning;
				mGameState = EMatchState.Moving;
			}
			if (CDataManager.Instance.IsMyGame && JUserProfile.Instance.IsTutorial())
			{
				CTutorialManager.Instance.HideAll();
			}
			break;
		// Stops replay recording before the end-of-match hooks run.
		case EMatchPlaying.StopRecording:
			CMOBA.Instance.FixedUpdate(0f);
			CReplayManager.Instance.Stop();
			mMatchPlaying = EMatchPlaying.OnEndMatch;
			if (CDataManager.Instance.IsMyGame && JUserProfile.Instance.IsTutorial())
			{
				CTutorialManager.Instance.HideAll();
			}
			break;
		case EMatchPlaying.OnEndMatch:
			CMOBA.Instance.FixedUpdate(0f);
			if (OnEndMatch())
			{
				mMatchPlaying = EMatchPlaying.WaitToSendMatch;
			}
			break;
		case EMatchPlaying.WaitToSendMatch:
			CMOBA.Instance.FixedUpdate(0f);
			if (CheckSendMatchComplete())
			{
				mMatchPlaying = EMatchPlaying.WaitToReceiveResult;
			}
			break;
		case EMatchPlaying.WaitToReceiveResult:
			CMOBA.Instance.FixedUpdate(0f);
			if (!mIsReceiveResultComplete && CheckReceiveResultComplete(dt))
			{
				mIsReceiveResultComplete = true;
				CUGUIManager.Instance.HideLoading();
			}
			mTimerPlaying.Update(dt);
			// Waits out the countdown set in UpdateEndPiece before switching to the ending phase.
			if (mIsReceiveResultComplete && mTimerPlaying.IsDone())
			{
				mMatchEnding = EMatchEnding.Beginning;
				mGameState = EMatchState.Ending;
			}
			break;
		}
	}

	/// <summary>
	/// Makes this the singleton, switches the simulation to single mode and starts loading from its
	/// first stage on the next FixedUpdate; total play time is reset.
	/// </summary>
	public void StartMatch()
	{
		m_pInstance = this;
		CMOBA.Instance.IsSingleMode = true;
		mMatchLoading = EMatchLoading.Beginning;
		mGameState = EMatchState.Loading;
		mTotalNodeTime = 0f;
	}

	/// <summary>
	/// Queues a campaign_begin request with the node and comma-joined hero and pet IDs; the
	/// callback travels in CustomData.
	/// </summary>
	internal void OnCampaignRequestMatch(int nodeID, string[] selectedHeroes, string[] selectedPets, Action<int, JResponse> callback)
	{
		JOnlineAction item = new JOnlineAction
		{
			Action = EOnlineAction.CampaignRequestMatch
		};
		JGMManagerClient.GMRequest gMRequest = new JGMManagerClient.GMRequest();
		gMRequest.Callback = _OnRequestCampaignMatchComplete;
		gMRequest.RequestPath = "/match";
		gMRequest.Payload["method"] = "campaign_begin";
		gMRequest.Payload["nodeId"] = nodeID.ToString();
		gMRequest.Payload["selectedHero"] = JTextHelper.JoinString(selectedHeroes, ',');
		gMRequest.Payload["selectedPet"] = JTextHelper.JoinString(selectedPets, ',');
		gMRequest.CustomData = callback;
		JGMManagerClient.GetInstance().AddRequest(gMRequest);
	}

	/// <summary>
	/// Calls back with the transport error code, -1 if the response does not parse, or the
	/// response's error with null when data is missing. CampaignPreReward is cleared before that
	/// check so a failed request leaves none; on success GetPreReward fills it and the callback
	/// gets the response.
	/// </summary>
	private void _OnRequestCampaignMatchComplete(JGMManagerClient.GMResponse obj)
	{
		Action<int, JResponse> action = obj.Request.CustomData as Action<int, JResponse>;
		if (obj.ErrorCode != JGMManagerClient.EErrorCode.Success)
		{
			if (action != null)
			{
				action((int)obj.ErrorCode, null);
			}
			return;
		}
		JResponse jResponse = JResponse.Parse(obj.Response);
		if (jResponse == null)
		{
			if (action != null)
			{
				action(-1, null);
			}
			return;
		}
		Dictionary<string, object> data = jResponse.DecodeDataAsDic();
		CDataManager.Instance.CampaignPreReward = null;
		if (data == null)
		{
			if (action != null)
			{
				action(jResponse.Error, null);
			}
			return;
		}
		GetPreReward(data);
		action(jResponse.Error, jResponse);
	}

	/// <summary>
	/// Runs the phase for mGameState each tick. The received-item effect hook ticks while playing,
	/// moving and ending, but not while loading or paused.
	/// </summary>
	public void FixedUpdate(float dt)
	{
		switch (mGameState)
		{
		case EMatchState.Playing:
			if (OnUpdateReceivedItemEffect != null)
			{
				OnUpdateReceivedItemEffect(dt);
			}
			_UpdatePlaying(dt);
			break;
		case EMatchState.Moving:
			if (OnUpdateReceivedItemEffect != null)
			{
				OnUpdateReceivedItemEffect(dt);
			}
			_UpdateMoving(dt);
			break;
		case EMatchState.Ending:
			if (OnUpdateReceivedItemEffect != null)
			{
				OnUpdateReceivedItemEffect(dt);
			}
			_UpdateEnding(dt);
			break;
		case EMatchState.Loading:
			_UpdateLoading();
			break;
		case EMatchState.Pause:
			_UpdatePause();
			break;
		}
	}

	/// <summary>
	/// Copies profile.PreReward from the response data into CampaignPreReward when present.
	/// </summary>
	private void GetPreReward(Dictionary<string, object> tmp)
	{
		foreach (KeyValuePair<string, object> item in tmp)
		{
			if (!item.Key.Equals("profile"))
			{
				continue;
			}
			Dictionary<string, object> dictionary = (Dictionary<string, object>)item.Value;
			foreach (KeyValuePair<string, object> item2 in dictionary)
			{
				if (item2.Key.Equals("PreReward"))
				{
					CDataManager.Instance.CampaignPreReward = (Dictionary<string, object>)item2.Value;
				}
			}
		}
	}
}
