/*
 * Runs one single-player crusade match as a set of nested state machines advanced once per
 * FixedUpdate call. The top-level mMatchState picks the loading, playing, event, ending or pause
 * handler, and each handler advances its own sub-enum. Loading is split into staged steps spread
 * across ticks; these steps share mLoadingFrame, mLoadingTarget and mLoadingQuantity, and each
 * step puts mLoadingTarget back to -1 when it finishes so the next step starts fresh. Play steps
 * the simulation and checks buffs, appearances and the end of the match on a 0.25 second timer.
 * When a side is decided, play stops recording, runs the node's rune or sentry event, then waits
 * out a delay and hands over to Ending. Ending sends health and fury percentages to the server,
 * shows a result popup when the reply lands and queues analytics reports, and StartMatch must be
 * called first to enter the loading state.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCrusadeMode
{
	#region PRIVATE MEMBERS

	/// <summary>
	/// Sub-state of the ending phase, advanced by _UpdateEnding; the send-result callback only acts
	/// while it is ShowResult.
	/// </summary>
	private MOBA.EMatchEnding mMatchEnding;
	/// <summary>
	/// Written through SetResult by UpdateEndMatch, ShowResult and OnReceivedResult; read by
	/// ShowResult and by every analytics report through GetResult.
	/// </summary>
	private MOBA.EMatchResult mMatchResult;

	/// <summary>
	/// True only after the server answered the result upload with error 412; it makes _OnClickClose
	/// reset the current crusade level and open the package panel instead of the map.
	/// </summary>
	private bool mIsCrusadeExpired;
	/// <summary>
	/// A non-empty title makes ShowResult show these two texts instead of the win or lose dialog;
	/// SetResult clears both.
	/// </summary>
	private string mNotifyTitle;
	private string mNotifyContent;

	/// <summary>
	/// Sub-state of the event phase; set to Beginning by the OnEndMatch playing step, then resolved
	/// by _UpdateEvent according to the node type.
	/// </summary>
	private MOBA.EMatchEvent mMatchEvent;

	/// <summary>
	/// Filled by LoadSpecialObjects depending on node type; CheckTeamEnemyDie keeps the match
	/// running while the one required by the node type is alive.
	/// </summary>
	private CCharacter mAncient;
	private CCharacter mTower;
	/// <summary>
	/// Prefab instances created by LoadSpecialObjects for rune and sentry nodes and driven by
	/// EventRune and EventSentry.
	/// </summary>
	private GameObject mRune;
	private GameObject mSentry;

	/// <summary>
	/// Current loading stage; _UpdateLoading moves it forward one stage each time a loader returns
	/// true.
	/// </summary>
	private MOBA.EMatchLoading mMatchLoading;
	/// <summary>
	/// mLoadingTarget is -1 while no loader has started; a loader sets it on first entry and resets
	/// it on completion. mLoadingFrame counts ticks inside the step, and mLoadingQuantity counts
	/// items already handled by batched steps.
	/// </summary>
	private int mLoadingFrame;
	private int mLoadingTarget;
	private int mLoadingQuantity;
	/// <summary>
	/// Distinct character IDs to load, gathered by LoadConfig and set to null when that step ends.
	/// </summary>
	private List<string> mListCharID;
	/// <summary>
	/// Preload requests collected by _LoadCharacter and LoadUserInput and later handed to the
	/// pooler in batches of five.
	/// </summary>
	private List<CPoolerManager.PreloadItem> mListFSM;
	private List<CPoolerManager.PreloadItem> mListParticle;
	private List<CPoolerManager.PreloadItem> mListText;
	private List<CPoolerManager.PreloadItem> mListLineRenderer;
	private List<CPoolerManager.PreloadItem> mListCharacterSounds;

	/// <summary>
	/// Arena object looked up by LoadMap; the behaviour boundary markers are placed relative to its
	/// position, and nothing is placed if it is missing.
	/// </summary>
	private GameObject m_ArenaPiece;

	/// <summary>
	/// Keyed by entity UDID, it records fate skill IDs already attached so UpdateFateBuff does not
	/// attach the same skill twice to one character.
	/// </summary>
	private Dictionary<ushort,List<uint>> mCharAddedSkillIDDic;

    /// <summary>
    /// Account level padded to three digits at loading start and reused by every analytics report.
    /// </summary>
    private string m_CDAccountLevel;
    /// <summary>
    /// Profile characters of team A heroes and pets, one character report each at the end.
    /// </summary>
    private List<JCharacter> m_CDChars;

	private MOBA.EMatchPause mMatchPause;

	private MOBA.EMatchPlaying mMatchPlaying;
	/// <summary>
	/// Cycles 0, 1, 2, 3 on each 0.25 second tick to spread checks across ticks.
	/// </summary>
	private int mCountTimerPlaying;
	/// <summary>
	/// Guards the one-time hiding of the loading indicator in the wait-for-result step.
	/// </summary>
	private bool mIsReceiveResultComplete;
	private bool mIsFirstTimeCheckAppearance;

	private string mUploadFile;
	private string mTicket;
	private string mResult;

	private CPlayPanel mPlayPanel;
	/// <summary>
	/// Drives the 0.25 second check cadence during play, then holds the post-match delay that
	/// WaitToReceiveResult waits on.
	/// </summary>
	private JCore.JTimer mTimerPlaying;
	private JCore.JTimer mTimerRequest;

	/// <summary>
	/// Boundary markers created once by UpdateBehaviourBoundary; UpdateWarning does nothing while
	/// either is null.
	/// </summary>
	private GameObject mLeftBotGO;
    private GameObject mRightTopGO;

	private MOBA.EMatchState mMatchState;

    /// <summary>
    /// Sum of simulation time at each decided match end; it is used as the level value in several
    /// reports.
    /// </summary>
    private float mTotalNodeTime;
    /// <summary>
    /// -1 means ShowResult has not started; it then runs 3, 2, 1 and returns to -1.
    /// </summary>
    private int mEndingStep = -1;
	/// <summary>
	/// Step counter shared by EventRune and EventSentry, -1 when no event is in progress.
	/// </summary>
	private int mEventStep = -1;
    private JCore.JTimer mTimerEvent = new JCore.JTimer();

	/// <summary>
	/// Format string whose placeholder receives the quality setting's ratio to build a gameplay
	/// config key.
	/// </summary>
	private string mCameraFOWKEY = "CameraFOW_Moba_{0}";
	private int mPlayingStep = -1;
	/// <summary>
	/// Time scale restored by _SpeedReset once the ending begins.
	/// </summary>
	private float mOriginSpeed = 1f;

	#endregion

	public CCrusadeMode()
	{
	}

	#region ENDING

	/// <summary>
	/// Stops every 2D and 3D sound effect and clears the notification texts, so the next dialog
	/// shows the result unless a later server reply fills them again.
	/// </summary>
	private void SetResult(MOBA.EMatchResult gameResult)
	{
		CAudioManager.Instance.StopAllSFX2D();
		CAudioManager.Instance.StopAllSFX3D(null);
		mMatchResult = gameResult;

		mNotifyTitle = string.Empty;
		mNotifyContent = string.Empty;
	}
	private MOBA.EMatchResult GetResult()
    {
        return mMatchResult;
    }

	/// <summary>
	/// Returns true only on the tick that shows a dialog. Step -1 goes to 3. Step 3 sends the
	/// result and drops to 2, or jumps to 1 when not logged in or on an Error result. Step 2 waits
	/// for _OnCrusadeSendResultComplete to drop it to 1. Step 1 shows the popup and resets to -1.
	/// </summary>
	private bool ShowResult(float dt)
	{
		//	END MATCH
		if (mEndingStep == -1)
		{
			mEndingStep = 3;

			// Re-checking here turns the result into Win whenever every enemy is dead by now, even
			// if UpdateEndMatch had recorded Lose.
			if (CheckTeamEnemyDie())
            {
                SetResult(MOBA.EMatchResult.Win);
            }
		}
		//	SEND RESULT
		else if (mEndingStep == 3)
		{
			if (mMatchResult != MOBA.EMatchResult.Error)
			{
				if (JAccount.Instance.IsLoggedIn())
				{
					CUGUIManager.Instance.ShowLoading();
					// The step becomes 2 before the request goes out, because the completion
					// callback only advances when it finds step 2.
					--mEndingStep;

					//	COLLECT DATA
					CCharacter entity;
					List<CCharacter> entities = CEntityManager.Instance.OwnerCharacters;
					JCharacterStatus[] myChars = new JCharacterStatus[entities.Count];
					for (int i = 0; i < entities.Count; ++i)
					{
						entity = entities[i];
						// Ratios are truncated to two decimals: 37 health of 120 gives 0.3083,
						// times 100 is 30.83, the int cast gives 30, and the result is 0.30.
						float hpPercent = (int)((entity.GetHealth() / (float)entity.GetCharacterData().GetHP()) * 100) / 100f;
						float furyPercent = (int)((entity.GetFury() / (float)entity.GetCharacterData().GetFury()) * 100) / 100f;
						// A living character whose ratio truncates to zero, such as 1 health of
						// 500 giving 0.002, is sent as 1f rather than 0.
						if (hpPercent <= 0 && entity.GetHealth() > 0)
						{
							hpPercent = 1f;
						}
						myChars[i] = new JCharacterStatus(entity.GetCharacterData()._ID, hpPercent, furyPercent);
					}

					// A win sends null for the enemies, which SerializeMatchData writes as an
					// empty npc list.
					if (mMatchResult == MOBA.EMatchResult.Win)
					{
						OnCrusadeSendResult(CDataManager.Instance.CrusadeMatchInfo.MatchID,
							"win",
							myChars,
							null,
							new System.Action<bool>(_OnCrusadeSendResultComplete));
					}
					else if (mMatchResult == MOBA.EMatchResult.Lose)
					{
						// Enemy entities line up by index with CrusadeNodeConfig.Enemies because
						// LoadCharacterTeamB adds them in that order; each status carries the
						// node's Base.Index rather than a character ID.
						entities = CEntityManager.Instance.EnemyCharacters;
                        CNodeCharacterInfo[] nodeEnemies = CDataManager.Instance.CrusadeNodeConfig.Enemies;
						JCharacterStatus[] npcChars = new JCharacterStatus[entities.Count];
                        for (int i = 0; i < nodeEnemies.Length; ++i)
						{
							entity = entities[i];
                            CNodeCharacterInfo nodeEnemy = nodeEnemies[i];
							float hpPercent = (int)((entity.GetHealth() / (float)entity.GetCharacterData().GetHP()) * 100) / 100f;
							float furyPercent = (int)((entity.GetFury() / (float)entity.GetCharacterData().GetFury()) * 100) / 100f;
							if (hpPercent <= 0 && entity.GetHealth() > 0)
							{
								hpPercent = 1f;
							}
							npcChars[i] = new JCharacterStatus((int)nodeEnemy.Base.Index, hpPercent, furyPercent);
						}
                        // An extra entity past the configured enemies is the ancient or tower that
                        // LoadSpecialObjects added last; the config used for its index is the
                        // Ancient for ancient nodes and the Tower for any other type.
                        if (entities.Count > nodeEnemies.Length)
                        {
                            int i = entities.Count - 1;
                            entity = entities[i];
                            CNodeCharacterInfo specialTeam = null;
                            if (CDataManager.Instance.CrusadeMatchInfo.NodeInfo.Type == MOBA.ENodeType.Crusade_Ancient)
                            {
                                specialTeam = CDataManager.Instance.CrusadeNodeConfig.Ancient;
                            }
                            else
                            {
                                specialTeam = CDataManager.Instance.CrusadeNodeConfig.Tower;
                            }
                            float hpPercent = (int)((entity.GetHealth() / (float)entity.GetCharacterData().GetHP()) * 100) / 100f;
							float furyPercent = (int)((entity.GetFury() / (float)entity.GetCharacterData().GetFury()) * 100) / 100f;
							if (hpPercent <= 0 && entity.GetHealth() > 0)
							{
								hpPercent = 1f;
							}
							npcChars[i] = new JCharacterStatus((int)specialTeam.Base.Index, hpPercent, furyPercent);
                        }
						OnCrusadeSendResult(CDataManager.Instance.CrusadeMatchInfo.MatchID,
							"lose",
							myChars,
							npcChars,
							new System.Action<bool>(_OnCrusadeSendResultComplete));
					}
				}
				else
				{
					// Without a login nothing is sent; the connection message is shown at step 1
					// instead.
					mNotifyTitle = "SOMETHING WRONG";
					mNotifyContent = "Please check the internet connection";
					mEndingStep = 1;
				}
			}
			else
			{
				// An Error result skips the upload and goes straight to the dialog step.
				mEndingStep = 1;
			}
		}
		//	WAIT TO SEND RESULT
		else if (mEndingStep == 2)
		{
			//	NOTHING HERE
		}
		//	SHOW NOTIFY
		else if (mEndingStep == 1)
		{
			CUGUIManager.Instance.HideLoading();
			// A title set by a connection failure or a server error reply takes priority over the
			// result dialogs.
			if (mNotifyTitle.Length > 0)
			{
				CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
				dialog.SetContent(mNotifyTitle, mNotifyContent, "Close");
				dialog.SetAction(this._OnClickClose);
			}

			//	WIN
			else if (mMatchResult == MOBA.EMatchResult.Win)
			{
                // A current level ID of 0 shows the victory popup and queues a crusade report; any
                // other level gets a plain localized win dialog.
                if (JUserProfile.Instance.Crusade.CurrentLevelID == 0)
                {
                    CUGUIManager.Instance.ShowPopup("CrusadeVictoryPopup");
                    SendCrusadeWSRAnalyticReport("Win");
                }
                else
                {
                    CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
				    dialog.SetContent(CLanguageManager.LoadKey("_cs_titleWin"), CLanguageManager.LoadKey("_cs_contentWin"), CLanguageManager.LoadKey("_main_btnClose"));
				    dialog.SetAction(this._OnClickClose);
                }
			}

			//	LOSE
			else if (mMatchResult == MOBA.EMatchResult.Lose)
			{
                // Integer division picks the stage used in the localization key: level 305 gives 3
                // and the key "_cs_contentLosePack3".
                int stageIndex = JUserProfile.Instance.Crusade.CurrentLevelID / 100;
				CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
				dialog.SetContent(CLanguageManager.LoadKey("_cs_titleLose"), CLanguageManager.LoadKey("_cs_contentLosePack" + stageIndex), CLanguageManager.LoadKey("_main_btnClose"));
				dialog.SetAction(this._OnClickClose);
			}

			//	ERROR
			else if (mMatchResult == MOBA.EMatchResult.Error)
			{
				CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
				dialog.SetContent(mNotifyTitle, mNotifyContent, CLanguageManager.LoadKey("_main_btnClose"));
				dialog.SetAction(this._OnClickClose);
			}

			// Resetting the step lets a later match start ShowResult from the beginning.
			mEndingStep = -1;

			return true;
		}

        return false;
	}

	/// <summary>
	/// Queues a MOBARequestResult online action carrying the serialized result under "res", then
	/// flushes the queue; the callback receives the flush outcome.
	/// </summary>
	internal void OnCrusadeSendResult(string matchID,
		string result,
		JCharacterStatus[] myChars,
		JCharacterStatus[] npcChars,
		System.Action<bool> callback)
	{
		JOnlineAction action = new JOnlineAction();
		action.Action = EOnlineAction.MOBARequestResult;
		action.Data["res"] = SerializeMatchData(matchID, result, myChars, npcChars);
		Debug.Log(action.Data["res"]);
		JAccount.Instance.AddOnlineAction(action);
		JAccount.Instance.FlushAction(callback);
	}

	/// <summary>
	/// Builds a dictionary with keys mid, r, mc and npc and serializes it to JSON; a null array
	/// produces an empty list, e.g. a win gives "npc":[].
	/// </summary>
	internal string SerializeMatchData(string matchID,
		string result,
		JCharacterStatus[] myChars,
		JCharacterStatus[] npcChars)
	{
		Dictionary<string, object> node = new Dictionary<string, object>();
		List<object> mc = new List<object>();
		List<object> npc = new List<object>();
		node["mid"] = matchID;
		node["r"] = result;
		node["mc"] = mc;
		node["npc"] = npc;
		if (myChars != null)
		{
			for (int i = 0; i < myChars.Length; ++i)
			{
				mc.Add(myChars[i].SaveJSON());
			}
		}
		if (npcChars != null)
		{
			for (int i = 0; i < npcChars.Length; ++i)
			{
				npc.Add(npcChars[i].SaveJSON());
			}
		}
		return JCore.MiniJSON.Json.Serialize(node);
	}

	/// <summary>
	/// Replies that arrive after the ending has moved past ShowResult step 2 are ignored. The
	/// outcome is read from the account's last flush response rather than from the bool argument.
	/// </summary>
	private void _OnCrusadeSendResultComplete(bool isSuccess)
	{
		if (mMatchEnding == MOBA.EMatchEnding.ShowResult && mEndingStep == 2)
		{
			mIsCrusadeExpired = false;

			JClientV2.JResponse rs = JAccount.Instance.LastFlushActionResponse;
			if (rs != null)
			{
				// Error 412 selects the expired-package texts and sets the expired flag. Any other
				// positive error sets a generic message. A null response or an error of zero or
				// below leaves the texts empty, so the normal result dialog follows.
				if (rs.Error == 412)
				{
					mNotifyTitle = CLanguageManager.LoadKey("_cs_titleExpiredPackage");
					mNotifyContent = CLanguageManager.LoadKey("_cs_contentExpiredPackage");
					mIsCrusadeExpired = true;
				}
                else if (rs.Error > 0)
				{
					mNotifyTitle = "SOMETHING WRONG";
                    mNotifyContent = "callback success = false";
				}
			}

			// Dropping to step 1 lets the next ShowResult tick show the dialog.
			--mEndingStep;
		}
	}

	/// <summary>
	/// Called by every result dialog's button; it leaves the match scene for the package panel
	/// after an expiry, otherwise for the crusade map.
	/// </summary>
	private void _OnClickClose()
	{
		CAudioManager.Instance.OnActionpharseEnd();
		if (mIsCrusadeExpired)
		{
			JUserProfile.Instance.Crusade.SetCurrentLevelID(0);
            CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CrusadePackagePanel"), true);
		}
		else
		{
			CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CrusadeMapPanel"), true);
		}
	}
	/// <summary>
	/// Queues a crusade report as a pair: the rule goes into AnalyticReportActionList and the data
	/// into AnalyticReportDataList, and these two lists are kept in step.
	/// </summary>
	private void SendCrusadeWSRAnalyticReport(string action)
	{
		string control = "Crusade";
		string act = action;
		string nick = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
		long level = 1;
		// The two lines pad the account level to three digits: 7 becomes "007", 42 becomes "042"
		// and 150 stays "150"; the VIP level is padded to two digits the same way.
		string rank = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
		rank = (JUserProfile.Instance.Level >= 10) && (JUserProfile.Instance.Level < 100) ? "0" + JUserProfile.Instance.Level.ToString() : rank;
		string vip_level = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
		// Both the pack and packwsr values are the cached crusade level ID as text.
		string packtype = CUserCache.GetCrusadeCurrentLevelID().ToString();
		string packwsr = packtype;
        string pack = packtype;
		CCrusadeWSRReportData cWSRData = new CCrusadeWSRReportData(control, act, nick, level, rank, vip_level, packwsr, pack);
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCrusadeWSR);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cWSRData);
	}
	#endregion

	/// <summary>
	/// Beginning restores normal time after the slow-down from UpdateEndMatch. ShowResult repeats
	/// until it reports a shown dialog. Tracking queues the five reports once, and Ending then
	/// idles.
	/// </summary>
	private void _UpdateEnding(float dt)
	{
		switch (mMatchEnding)
		{
			case MOBA.EMatchEnding.Beginning:
			{
				_SpeedReset();
				mMatchEnding = MOBA.EMatchEnding.ShowResult;
			}
			break;
			case MOBA.EMatchEnding.ShowResult:
			{
				if (ShowResult(dt))
				{
					mMatchEnding = MOBA.EMatchEnding.Tracking;
				}
			}
			break;
			case MOBA.EMatchEnding.Tracking:
			{
				SendGameModeAnalyticReport();
				SendCharacterAnalyticReport();
                SendActionAPMoveAnalyticReport();
                SendActionAPCastFuryAnalyticReport();
                SendEnergyOutUseAnalyticReport();
				mMatchEnding = MOBA.EMatchEnding.Ending;
			}
			break;
			case MOBA.EMatchEnding.Ending:
			{
				//	NOTHING HERE
			}
			break;
		}
	}

    /// <summary>
    /// The level value is the truncated total node time, and char_list joins the selected hero IDs
    /// with commas and no trailing comma, e.g. "a,b,c".
    /// </summary>
    private void SendGameModeAnalyticReport()
    {
    	CCrusadeMatchInfo info = CDataManager.Instance.CrusadeMatchInfo;

    	//	WSR
		string control = "GameMode_Crusade";
		string action = GetResult().ToString();
		string label = string.Empty;
		long level = (long)mTotalNodeTime;

		//	OPTIONAL PARAM
		string node_id = info.NodeInfo._ID.ToString();
		string char_list = string.Empty;
		string rank_level = m_CDAccountLevel;
		string vip_level = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
		string crusade_tracking_id = info.NodeInfo.TrackingID;

		for (int i=0; i<info.SelectedHeroes.Count; ++i)
        {
        	CNodeCharacterInfo selectedHero = info.SelectedHeroes[i];
        	if (i != info.SelectedHeroes.Count -1)
        		char_list += selectedHero.Base.ID + ",";
        	else
        		char_list += selectedHero.Base.ID;
        }

    	CGameModeReportData gamemodeWSR = new CGameModeReportData(control, action, label, level, node_id, char_list, rank_level, vip_level, crusade_tracking_id);

    	CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportGameMode);
    	CAnalyticReportManager.Instance.AnalyticReportDataList.Add(gamemodeWSR);
    }

	/// <summary>
	/// Queues one character report per hero or pet gathered during team A loading; all of them
	/// share the result, node and account fields.
	/// </summary>
	private void SendCharacterAnalyticReport()
	{
		CCrusadeMatchInfo info = CDataManager.Instance.CrusadeMatchInfo;

		//	WSR
		string action = GetResult().ToString();
		string control = "CrusadeMode";
		long level = (long)mTotalNodeTime;

		//	OPTIONAL PARAM
		string node_id = info.NodeInfo._ID.ToString();
		string rank_level = m_CDAccountLevel;
		string vip_level = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();


		for (int i = 0; i < m_CDChars.Count; ++i)
		{
			//	NEED TO ADD "Char_" BEFORE CHARID BECAUSE ANALYTIC REPORT REQUEST
			string label = "Char_" + m_CDChars[i]._ID;
			string char_level = m_CDChars[i].Level.ToString();
			string char_grade = m_CDChars[i].Grade.ToString();
			string char_star = m_CDChars[i].Star.ToString();
			string char_tracking_id = m_CDChars[i].Info.TrackingID;

			CCharacterReportData characterWSR = new CCharacterReportData();
			characterWSR.AssignValue(label, action, control, level, node_id, char_level, char_grade, char_star, rank_level, vip_level, char_tracking_id, string.Empty);
			CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharacter);
			CAnalyticReportManager.Instance.AnalyticReportDataList.Add(characterWSR);
		}
	}

	/// <summary>
	/// Only the first owner character's input controller is counted; with no owner characters or no
	/// controller, no report is queued.
	/// </summary>
	private void SendActionAPMoveAnalyticReport()
    {
        List<CCharacter> entities = CEntityManager.Instance.OwnerCharacters;
        CCrusadeMatchInfo info = CDataManager.Instance.CrusadeMatchInfo;

        if(entities.Count > 0)
        {
            CCharacter character = entities[0];
            if (character.InputController != null)
            {
                CInputController controller = character.InputController as CInputController;

                //    WSR
                string action = "Action_AP";
                string label = "Move";
                string control = "Crusade";
                long level = controller.GetNumOfMoveAction();

                //    OPTIONAL PARAM
                string node_id = info.NodeInfo._ID.ToString();
                string rank_level = m_CDAccountLevel;
                string vip_level = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
                string crusade_tracking_id = info.NodeInfo.TrackingID;
                string play_time = mTotalNodeTime.ToString();

                CActionAPMoveReportData actionAPMoveWSR = new CActionAPMoveReportData(action, label, control, level, node_id, rank_level, vip_level, crusade_tracking_id, play_time);

                CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPMove);
                CAnalyticReportManager.Instance.AnalyticReportDataList.Add(actionAPMoveWSR);
            }
        }
    }

    /// <summary>
    /// Same as the move report, but counts cast-fury actions of the first owner character.
    /// </summary>
    private void SendActionAPCastFuryAnalyticReport()
    {
        List<CCharacter> entities = CEntityManager.Instance.OwnerCharacters;
        CCrusadeMatchInfo info = CDataManager.Instance.CrusadeMatchInfo;

        if(entities.Count > 0)
        {
            CCharacter character = entities[0];
            if (character.InputController != null)
            {
                CInputController controller = character.InputController as CInputController;

                //    WSR
                string action = "Action_AP";
                string label = "CastFury";
                string control = "Crusade";
                long level = controller.GetNumOfCastFuryAction();

                //    OPTIONAL PARAM
                string node_id = info.NodeInfo._ID.ToString();
                string rank_level = m_CDAccountLevel;
                string vip_level = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
                string crusade_tracking_id = info.NodeInfo.TrackingID;
                string play_time = mTotalNodeTime.ToString();

                CActionAPCastFuryReportData actionAPCastFuryWSR = new CActionAPCastFuryReportData(action, label, control, level, node_id, rank_level, vip_level, crusade_tracking_id, play_time);

                CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPCastFury);
                CAnalyticReportManager.Instance.AnalyticReportDataList.Add(actionAPCastFuryWSR);
            }
        }
    }

	/// <summary>
	/// The energy value depends on the result: Lose reports RequiredEnergyFee, Win reports
	/// RequiredEnergy, and any other result, such as Error, reports 0.
	/// </summary>
	private void SendEnergyOutUseAnalyticReport()
	{
		CCrusadeMatchInfo info = CDataManager.Instance.CrusadeMatchInfo;

		//	WSR
		string control = "EnergyOut";
		string action = "Use";
		string label = "Crusade";
		long level = 0;
		if(GetResult() == MOBA.EMatchResult.Lose){
            level = (long) info.NodeInfo.RequiredEnergyFee;
		}else if(GetResult() == MOBA.EMatchResult.Win){
            level = (long) info.NodeInfo.RequiredEnergy;
		}

        // OPTIONAL PARAM
        string rank_level = m_CDAccountLevel;
		string vip_level = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
		string node_id = info.NodeInfo._ID.ToString();
		string crusade_tracking_id = info.NodeInfo.TrackingID;

		CEnergyOutUseReportData energyOutUseWSR = new CEnergyOutUseReportData(control, action, label, level, rank_level, vip_level, node_id, crusade_tracking_id);

    	CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportEnergyOutUse);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(energyOutUseWSR);
	}

    #region EVENT

	/// <summary>
	/// Step 4 walks the living owner heroes to points beside the rune and sizes the wait from the
	/// farthest walk. Step 3 waits, step 2 starts the rune animation with a 3 second wait, and step
	/// 1 waits again. It returns true once and resets the step to -1.
	/// </summary>
	private bool EventRune(float dt)
	{
		if (mEventStep < 0)
		{
			mEventStep = 4;
		}
		//	INIT CHARACTER
		if (mEventStep == 4)
        {
        	List<CCharacter> entities = new List<CCharacter>();
            for (int i = 0; i < CEntityManager.Instance.OwnerHeroes.Count; i++)
        	{
        		if (CEntityManager.Instance.OwnerHeroes[i].GetHealth() > 0)
        		{
	                entities.Add(CEntityManager.Instance.OwnerHeroes[i]);
	            }
            }

            float maxTime = 50;
            float curTime = 0;
            // With an even count only the first two living heroes get points, 75 units before the
            // rune and 30 to either side, with the rune's height flattened to zero.
            if (entities.Count%2 == 0)
            {
            	Vector3 runePos = mRune.transform.position;
            	runePos.y = 0;
            	entities[0].SetTargetPoint(runePos + new Vector3(-75, 0, -30));
            	entities[1].SetTargetPoint(runePos + new Vector3(-75, 0, 30));
            	curTime = Vector3.Distance(entities[0].GetPosition(), entities[0].GetTargetPoint());
            	if (curTime > maxTime)
            	{
            		maxTime = curTime;
            	}
            	curTime = Vector3.Distance(entities[1].GetPosition(), entities[1].GetTargetPoint());
            	if (curTime > maxTime)
            	{
            		maxTime = curTime;
            	}
            }
            else
            {
            	// With an odd count the first hero goes 100 units before the rune, and with three
            	// or more the next two go 70 before and 50 to either side; any further heroes keep
            	// their targets.
            	entities[0].SetTargetPoint(mRune.transform.position + new Vector3(-100, 0, 0));
            	curTime = Vector3.Distance(entities[0].GetPosition(), entities[0].GetTargetPoint());
            	if (curTime > maxTime)
            	{
            		maxTime = curTime;
            	}
            	if (entities.Count >= 3)
            	{
            		entities[1].SetTargetPoint(mRune.transform.position + new Vector3(-70, 0, -50));
	            	entities[2].SetTargetPoint(mRune.transform.position + new Vector3(-70, 0, 50));
	            	curTime = Vector3.Distance(entities[1].GetPosition(), entities[1].GetTargetPoint());
	            	if (curTime > maxTime)
	            	{
	            		maxTime = curTime;
	            	}
	            	curTime = Vector3.Distance(entities[2].GetPosition(), entities[2].GetTargetPoint());
	            	if (curTime > maxTime)
	            	{
	            		maxTime = curTime;
	            	}
	            }
            }

            // Farthest distance 120 gives a 0.6 second wait; maxTime starts at 50, so the wait is
            // at least 0.25 seconds.
            mTimerEvent.SetCountDown(maxTime * 0.005f);
            --mEventStep;
        }
        else if (mEventStep == 3)
		{
			mTimerEvent.Update(dt);
			if (mTimerEvent.IsJustDone())
			{
				--mEventStep;
			}
		}
        //	ACTIVE RUNE
        else if (mEventStep == 2)
        {
        	mRune.GetComponent<Animator>().SetBool("Active", true);
            mTimerEvent.SetCountDown(3);
			--mEventStep;
        }
        else if (mEventStep == 1)
		{
			mTimerEvent.Update(dt);
			if (mTimerEvent.IsJustDone())
			{
				--mEventStep;
			}
		}
        if (mEventStep <= 0)
		{
			mEventStep = -1;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Step 2 activates the sentry object and starts a 5 second wait, step 1 waits, and it returns
	/// true once with the step reset to -1.
	/// </summary>
	private bool EventSentry(float dt)
	{
		if (mEventStep < 0)
		{
			mEventStep = 2;
		}
        //	ACTIVE SENTRY
        if (mEventStep == 2)
        {
        	mSentry.SetActive(true);
            mTimerEvent.SetCountDown(5f);
			--mEventStep;
        }
        else if (mEventStep == 1)
		{
			mTimerEvent.Update(dt);
			if (mTimerEvent.IsJustDone())
			{
				--mEventStep;
			}
		}
        if (mEventStep <= 0)
		{
			mEventStep = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Steps the simulation with a zero delta each tick and resolves the post-match event. Ending
	/// returns to the playing phase at WaitToSendMatch, where mTimerPlaying still holds the delay
	/// set by UpdateEndMatch.
	/// </summary>
	private void _UpdateEvent(float dt)
	{
		//	SIMULATING MOBA
		CMOBA.Instance.FixedUpdate(0);

		switch (mMatchEvent)
		{
			//	BEGIN OF MATCH
			case MOBA.EMatchEvent.Beginning:
			{
				//	BYPASS EVENT IF PLAYER IS DEAD
				bool playerIsDead = true;

				// If no owner character has health left, the node event is skipped entirely.
				for(int i = 0; i<CEntityManager.Instance.OwnerCharacters.Count; i++)
				{
					if (CEntityManager.Instance.OwnerCharacters[i].GetHealth() > 0)
					{
						playerIsDead = false;
					}
				}
				if (playerIsDead)
				{
					mTimerEvent.SetCountDown(1.5f);

					mMatchEvent = MOBA.EMatchEvent.Ending;

					break;
				}

				// Only rune and sentry nodes run an event; any other node type goes straight to
				// Ending.
				switch (CDataManager.Instance.CrusadeMatchInfo.NodeInfo.Type)
				{
					//	RUNE EVENT
					case MOBA.ENodeType.Crusade_Rune:mMatchEvent = MOBA.EMatchEvent.Rune;break;
					//	SENTRY EVENT
					case MOBA.ENodeType.Crusade_Sentry:mMatchEvent = MOBA.EMatchEvent.Sentry;break;
					//	SKIP EVENT IF LOGIC IS NORMAL
					default:{mMatchEvent = MOBA.EMatchEvent.Ending;}break;
				}
			}
			break;

			//	RUNE EVENT
			case MOBA.EMatchEvent.Rune:
			{
				if(EventRune(dt))
				{
					mMatchEvent = MOBA.EMatchEvent.Ending;
				}
			}
			break;

			//	SENTRY EVENT
			case MOBA.EMatchEvent.Sentry:
			{
				if(EventSentry(dt))
				{
					mMatchEvent = MOBA.EMatchEvent.Ending;
				}
			}
			break;

			//	PORTAL EVENT
			case MOBA.EMatchEvent.Portal:
			{
			}
			break;

			//	END OF BEGIN EVENT
			case MOBA.EMatchEvent.Ending:
			{
				mMatchPlaying = MOBA.EMatchPlaying.WaitToSendMatch;
				mMatchState = MOBA.EMatchState.Playing;
			}
			break;
		}
	}

    #endregion

    #region LOADING

    /// <summary>
    /// Frame 1 loads the gameplay config and frame 2 the node's logic. Frame 3 gathers distinct
    /// character IDs and extends the target by their count, and each later frame loads one
    /// character.
    /// </summary>
    private bool LoadConfig()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = 3;
			mLoadingFrame = 1;
		}

		if (mLoadingFrame == 1)
		{
			CDataManager.Instance.LoadGameplayConfig();
		}
		else if (mLoadingFrame == 2)
		{
			CDataManager.Instance.LoadLogicNode(CDataManager.Instance.CrusadeMatchInfo.NodeInfo.LogicID);
		}
		else if (mLoadingFrame == 3)
		{
			CNodeCharacterInfo[] teams = CDataManager.Instance.CrusadeMatchInfo.SelectedHeroes.ToArray();
			for(int  i = 0; i < teams.Length; ++i)
			{
				if(!mListCharID.Contains(teams[i].Base.ID))
				{
					mListCharID.Add(teams[i].Base.ID);
				}
			}
			teams = CDataManager.Instance.CrusadeNodeConfig.Enemies;
			for(int  i = 0; i < teams.Length; ++i)
			{
				if(!mListCharID.Contains(teams[i].Base.ID))
				{
					mListCharID.Add(teams[i].Base.ID);
				}
			}
			// With three heroes and four enemies sharing one ID there are 6 IDs, so the target
			// becomes 9: frames 4 to 9 load indexes 0 to 5, and the step finishes when the frame
			// reaches 10.
			mLoadingTarget += mListCharID.Count;
		}
		else if (mLoadingFrame > 3)
		{
			int index = mLoadingFrame - 4;
			if(index < mListCharID.Count)
			{
				CDataManager.Instance.LoadCharacter(mListCharID[index]);
			}
		}

		++mLoadingFrame;
		if (mLoadingFrame > mLoadingTarget)
		{
            // The ID list is released here, so this step only works again after the Beginning
            // stage recreates it.
            mListCharID = null;
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds the path-finding graph named after the node's scene and finds the arena object used
	/// later for the boundaries; it finishes in one tick.
	/// </summary>
	private bool LoadMap()
	{
		PathFindSystem.GetInstance("NodeGraph_" + CDataManager.Instance.CrusadeMatchInfo.NodeInfo.SceneID);
		m_ArenaPiece = GameObject.Find("arena_2");

		return true;
	}

	/// <summary>
	/// Creates a character entity and sets its team, position, facing, skills and level. Its
	/// particle, line renderer, state machine and sound needs are merged into the shared preload
	/// lists, and the creation is registered with the replay recorder.
	/// </summary>
	private CCharacter _LoadCharacter(CNodeCharacterInfo charInfo, MOBA.ETeam team,  Vector3 lookAt, bool isAutoActiveSkill, bool isActive = false)
	{
		//	CREATE ENTITY
		CCharacterData charData = CDataManager.Instance.GetCharacterData(charInfo.Base.ID, true);
		CCharacter entity = (CCharacter)CEntityManager.Instance.CreateObject(
			MOBA.EEntityType.Character,
			charInfo.Base.ID,
			charInfo.Base.Skins,
			false, true, true,
			charInfo.Base.Index,
			charData.GetModel());

		//	INJECT DATA
		entity.SetTeam(team);
		entity.SetCharacterData(charData);
		entity.SetPosition(charInfo.Base.Position);
		entity.SetTargetPoint(charInfo.Base.Position);
		entity.SetAutoPlaySkill(isAutoActiveSkill);
		entity.SetScale(charInfo.Base.Scale, charInfo.Base.ParticleScale);
		entity.UnityGameObject.transform.LookAt(lookAt);
		entity.UnityGameObject.SetActive(isActive);
		entity.CharController.RadaComponent.CurrentTeam = entity.GetTeam();

		//	APPLY GRADE BONUS OR LEVELING
		int level = (charInfo.Base.Level == 1) ? CDataManager.Instance.FakeProfile.Crusade.AccountLevel + CDataManager.Instance.CrusadeNodeConfig.ExtraLevel + charInfo.Base.LevelOffset :
            charInfo.Base.Level;
        entity.ApplyLevelUp(level < 1 ? 1 : level, charInfo.Base.Star);
        entity.SetSkillLevelData(charInfo.Base.ListSkillLevel);
        entity.ScaleRatio = charInfo.Base.Scale;
        JCore.JLog.Log(JCore.JLog.ELogTag.MATCH, charInfo.Base.ID + " Lev=" + (level > 1 ? level : 1));

        //	GATHER PRELOAD INFORMATION
        List<CPoolerManager.PreloadItem> particles = CDataManager.Instance.GetPreloadParticles(charInfo.Base.ID);
		List<CPoolerManager.PreloadItem> lineRenderers = CDataManager.Instance.GetPreloadLineRenderer(charInfo.Base.ID);
        List<CPoolerManager.PreloadItem> sounds = new List<CPoolerManager.PreloadItem>();
        CDataManager.Instance.MergePreloadList(mListParticle, particles);
        CDataManager.Instance.MergePreloadList(mListLineRenderer, lineRenderers);
        CDataManager.Instance.MergePreloadList(mListFSM, CDataManager.Instance.GetPreloadFSM(charInfo.Base.ID));

        CPoolerManager.PreloadItem preloadSound;
        preloadSound = new CPoolerManager.PreloadItem();
        // Heroes use their full ID for sounds; other characters use the text before the first
        // underscore, so "wolf_02" becomes "wolf".
        preloadSound.ID = entity.IsHero() ? charInfo.Base.ID : charInfo.Base.ID.Split('_')[0];
        sounds.Add(preloadSound);
        CDataManager.Instance.MergePreloadList(mListCharacterSounds, sounds);
        
        //  REPORT POSITION
        Dictionary<string, object> animData = new Dictionary<string, object>();
        animData["s"] = 1;
        animData["lv"] = level < 1 ? 1 : level;
        animData["star"] = charInfo.Base.Star;
        string animString = JCore.MiniJSON.Json.Serialize(animData);

        CReplayManager.Instance.OnCreateEntity(entity, 1, charInfo.Base.ID, charInfo.Base.Skins, charInfo.Base.Index, charData.GetModel(), false, animString);
		return entity;
	}

	/// <summary>
	/// A saved status scales health and fury by its fractions: max HP 800 with HP 0.25 gives 200. A
	/// saved HP of zero or below hides the entity and returns false, so callers skip its health bar
	/// and shadow. Without a status the entity starts at full health and zero fury.
	/// </summary>
	private bool _LoadCharacterStatus(CCharacter entity, JCharacterStatus charStatus)
	{
		bool isAlive = true;
		if(charStatus != null)
		{
			entity.SetHealth((int)(entity.GetCharacterData().GetHP() * charStatus.HP));
			entity.SetFury((int)(entity.GetCharacterData().GetFury() * charStatus.Fury));
			if (charStatus.HP <= 0)
			{
				isAlive = false;
                entity.UnityGameObject.SetActive(false);
			}
		}
		else
		{
			entity.SetHealth((int)entity.GetCharacterData().GetHP());
			entity.SetFury(0);
		}
		return isAlive;
	}

	/// <summary>
	/// Loads one selected hero per tick. The node hero info is first overwritten with the profile's
	/// skill levels, level, star and the team A position for its slot, and the hero is created
	/// active on team A.
	/// </summary>
	private bool LoadCharacterTeamA()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = CDataManager.Instance.CrusadeMatchInfo.SelectedHeroes.Count;
			mLoadingFrame = 1;
		}

		if (mLoadingFrame <= mLoadingTarget)
		{
			int index = mLoadingFrame-1;
			CNodeCharacterInfo charInfo = CDataManager.Instance.CrusadeMatchInfo.SelectedHeroes[index];
			JCharacter jCharacter = CDataManager.Instance.FakeProfile.GetCharacter(charInfo.Base.ID);
            List<ushort> skillLevels = new List<ushort>();
			jCharacter.SetSkillLevels(skillLevels);
			charInfo.Base.SetSkillLevel(skillLevels);
            charInfo.Base.SetLevel(jCharacter.Level);
            charInfo.Base.SetStar(jCharacter.Star);
			charInfo.Base.SetPostion(CDataManager.Instance.CrusadeNodeConfig.MyTeamPositions[index]);
			CCharacter entity = _LoadCharacter(charInfo, MOBA.ETeam.TeamA, Vector3.zero, false, true);

			//	APPLY GRADE BONUS OR LEVELING
			CGameUtility.ApplyAttributes(entity, entity.GetCharacterData().GetQualityBonus(jCharacter.Quality), jCharacter.GetGradeBonus(), jCharacter.GetItemBonus());

			//	APPEND TO CHARACTER LIST
			CEntityManager.Instance.OwnerCharacters.Add(entity);
			CEntityManager.Instance.OwnerHeroes.Add(entity);
			//	LOAD CHARACTER STATUS
			if(_LoadCharacterStatus(entity, CDataManager.Instance.FakeProfile.Crusade.GetCharacterStatus(charInfo.Base.ID)))
			{
                //  HEALTH BAR
                if (entity.ScaleRatio < 1)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(entity, "FilledChaseSmall");
                }
                else if (entity.ScaleRatio > 1)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(entity, "FilledChaseLarge");
                }
                else
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(entity, "FilledChase");
                }

                //	CREATE SHADOW
                JShadowManager.Instance.CreateShadow(entity);
			}
            // Only heroes and pets are kept for the character reports.
            if (entity.IsHero() || entity.IsPet())
            {
                m_CDChars.Add(jCharacter);
            }
		}

		++mLoadingFrame;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Loads one configured enemy per tick, with automatic skills, into EnemyCharacters in config
	/// order; later index-based lookups rely on this order.
	/// </summary>
	private bool LoadCharacterTeamB()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = CDataManager.Instance.CrusadeNodeConfig.Enemies.Length;
			mLoadingFrame = 1;
		}

		if (mLoadingFrame <= mLoadingTarget)
		{
			int index = mLoadingFrame - 1;
			CNodeCharacterInfo charInfo = CDataManager.Instance.CrusadeNodeConfig.Enemies[index];
			CCharacter entity = _LoadCharacter(charInfo, MOBA.ETeam.TeamB, Vector3.zero, true, false);

            // Grades above 1 apply the attribute set for Grade - 1 together with the quality 1
            // bonus, when the character info exists.
            if(charInfo.Base.Grade > 1)
            {
                JCharacterInfo jCharInfo = CDataManager.Instance.GetCharacterInfo(charInfo.Base.ID);
                if(jCharInfo != null)
                {
                    CGameUtility.ApplyAttributes(entity, entity.GetCharacterData().GetQualityBonus((int) 1), jCharInfo.GetGradeAttributesData(charInfo.Base.Grade - 1), null);
                }
            }

			// Only enemies that are neither summoned monsters nor timed entries start visible; the
			// others are shown later by UpdateAppearance.
			entity.UnityGameObject.SetActive(!charInfo.Extra.IsSummonedMonster && charInfo.Extra.EnteredTime == 0);
			CEntityManager.Instance.EnemyCharacters.Add(entity);
			JCrusadeNode crusadeNode = CDataManager.Instance.FakeProfile.Crusade.GetNode(CDataManager.Instance.CrusadeMatchInfo.NodeInfo._ID);
			GameObject healthbarGO = null;
			// The saved status is looked up by the enemy's Base.Index in this node's stored NPC
			// statuses.
			if(_LoadCharacterStatus(entity, crusadeNode.GetNPCCharacterStatus(charInfo.Base.Index)))
			{
                //  HEALTH BAR
                if (entity.ScaleRatio < 1)
                {
                    healthbarGO = CPoolerManager.Instance.UseUGUI_FilledChase(entity, "FilledChaseSmall");
                }
                else if (entity.ScaleRatio > 1)
                {
                    healthbarGO = CPoolerManager.Instance.UseUGUI_FilledChase(entity, "FilledChaseLarge");
                }
                else
                {
                    healthbarGO = CPoolerManager.Instance.UseUGUI_FilledChase(entity, "FilledChase");
                }

				//	CREATE SHADOW
                JShadowManager.Instance.CreateShadow(entity);
			}
            // A boss hides its own floating bar and is handed to the play panel, which is fetched
            // here if loading has not cached it yet.
            if (charInfo.Base.IsBoss)
            {
                if (healthbarGO != null)
                {
                    healthbarGO.SetActive(false);
                }
                if (mPlayPanel == null)
                {
                    mPlayPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
                }
                mPlayPanel.SetBoss(entity);
            }
		}

		++mLoadingFrame;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Frame 1 applies the current rune buff to every owner character present so far. Frame 2
	/// creates the node type's special object, after team B, so any ancient or tower added to the
	/// enemies ends up last in that list.
	/// </summary>
	private bool LoadSpecialObjects()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = 2;
			mLoadingFrame = 1;
		}

		if (mLoadingFrame == 1)
		{
			//	CAPTURING RUNE BUFF
			if (CDataManager.Instance.FakeProfile.Crusade.CurrentRuneEffectIndex >= 0)
			{
				//	BUFFING ENTITES
				JCrusadePackageInfo.RuneEffect runeEffect = CDataManager.Instance.FakeProfile.Crusade.PackageInfo.ListRuneEffect[CDataManager.Instance.FakeProfile.Crusade.CurrentRuneEffectIndex];
				List<CCharacter> entities = CEntityManager.Instance.OwnerCharacters;
				for (int i = 0; i < entities.Count; ++i)
				{
					entities[i].AddBuffs(runeEffect.ID, runeEffect.Value);
				}
			}
		}
		else if (mLoadingFrame == 2)
		{
			JCrusadeNode crusadeNode = CDataManager.Instance.FakeProfile.Crusade.GetNode(CDataManager.Instance.CrusadeMatchInfo.NodeInfo._ID);

			//	OTHER SPECIAL OBJECT
			MOBA.ENodeType type = CDataManager.Instance.CrusadeMatchInfo.NodeInfo.Type;
			// Ancient nodes add an enemy ancient on team B, whose death CheckTeamEnemyDie
			// requires.
			if(type == MOBA.ENodeType.Crusade_Ancient)
			{
				this.mAncient = _LoadCharacter(CDataManager.Instance.CrusadeNodeConfig.Ancient, MOBA.ETeam.TeamB, Vector3.zero, true, true);
				CEntityManager.Instance.EnemyCharacters.Add(this.mAncient);
				if(_LoadCharacterStatus(this.mAncient, crusadeNode.GetNPCCharacterStatus(CDataManager.Instance.CrusadeNodeConfig.Ancient.Base.Index)))
				{
	                //  HEALTH BAR
	                if (this.mAncient.ScaleRatio < 1)
	                {
	                    CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChaseSmall");
	                }
	                else if (this.mAncient.ScaleRatio > 1)
	                {
	                    CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChaseLarge");
	                }
	                else
	                {
	                    CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChase");
	                }

	                //	CREATE SHADOW
                	JShadowManager.Instance.CreateShadow(this.mAncient);
				}
			}
			else if (type == MOBA.ENodeType.Crusade_Rune)
			{
				// Rune and sentry nodes instantiate their prefab at the configured position,
				// facing the world origin.
				mRune = GameObject.Instantiate((GameObject)CDlcUtility.GetPrefab("Models/Buildings/Rune/Rune", ".prefab"));
				mRune.transform.localPosition = CDataManager.Instance.CrusadeNodeConfig.Rune.Base.Position;
				mRune.transform.LookAt(Vector3.zero);
			}
			else if (type == MOBA.ENodeType.Crusade_Sentry)
			{
				mSentry = GameObject.Instantiate((GameObject)CDlcUtility.GetPrefab("Models/Buildings/Sentry/Sentry", ".prefab"));
				mSentry.transform.localPosition = CDataManager.Instance.CrusadeNodeConfig.Sentry.Base.Position;
				mSentry.transform.LookAt(Vector3.zero);
			}
			else if (type == MOBA.ENodeType.Crusade_Portal)
			{
			}
			else if (type == MOBA.ENodeType.Crusade_Tower)
			{
                // Tower nodes add an allied ancient on team A when the crusade has an active
                // ancient, and an enemy tower when the node config defines one.
                if (CDataManager.Instance.FakeProfile.Crusade.CurrentActiveAncient)
                {
                    this.mAncient = _LoadCharacter(CDataManager.Instance.CrusadeNodeConfig.Ancient, MOBA.ETeam.TeamA, Vector3.zero, true, true);
					CEntityManager.Instance.OwnerCharacters.Add(this.mAncient);
					if(_LoadCharacterStatus(this.mAncient, crusadeNode.GetNPCCharacterStatus(CDataManager.Instance.CrusadeNodeConfig.Ancient.Base.Index)))
					{
		                //  HEALTH BAR
	                    if (this.mAncient.ScaleRatio < 1)
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChaseSmall");
	                    }
	                    else if (this.mAncient.ScaleRatio > 1)
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChaseLarge");
	                    }
	                    else
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChase");
	                    }

		                //	CREATE SHADOW
	                	JShadowManager.Instance.CreateShadow(this.mAncient);
	                }
				}

				if (CDataManager.Instance.CrusadeNodeConfig.Tower != null)
				{
					this.mTower = _LoadCharacter(CDataManager.Instance.CrusadeNodeConfig.Tower, MOBA.ETeam.TeamB, Vector3.zero, true, true);
					CEntityManager.Instance.EnemyCharacters.Add(this.mTower);
					if(_LoadCharacterStatus(this.mTower, crusadeNode.GetNPCCharacterStatus(CDataManager.Instance.CrusadeNodeConfig.Tower.Base.Index)))
					{
		                //  HEALTH BAR
	                    if (this.mTower.ScaleRatio < 1)
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mTower, "FilledChaseSmall");
	                    }
	                    else if (this.mTower.ScaleRatio > 1)
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mTower, "FilledChaseLarge");
	                    }
	                    else
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mTower, "FilledChase");
	                    }

		                //	CREATE SHADOW
	                	JShadowManager.Instance.CreateShadow(this.mTower);
	                }
				}
			}
			else if (type == MOBA.ENodeType.Crusade_Boss)
			{
				// Boss nodes only add the optional allied ancient.
				if (CDataManager.Instance.FakeProfile.Crusade.CurrentActiveAncient)
                {
                    this.mAncient = _LoadCharacter(CDataManager.Instance.CrusadeNodeConfig.Ancient, MOBA.ETeam.TeamA, Vector3.zero, true, true);
					CEntityManager.Instance.OwnerCharacters.Add(this.mAncient);
					if(_LoadCharacterStatus(this.mAncient, crusadeNode.GetNPCCharacterStatus(CDataManager.Instance.CrusadeNodeConfig.Ancient.Base.Index)))
					{
		                //  HEALTH BAR
	                    if (this.mAncient.ScaleRatio < 1)
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChaseSmall");
	                    }
	                    else if (this.mAncient.ScaleRatio > 1)
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChaseLarge");
	                    }
	                    else
	                    {
	                        CPoolerManager.Instance.UseUGUI_FilledChase(this.mAncient, "FilledChase");
	                    }

		                //	CREATE SHADOW
	                	JShadowManager.Instance.CreateShadow(this.mAncient);
	                }
                }
			}
		}

		++mLoadingFrame;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// While the skill list is null it requests the skill config and returns false, retrying each
	/// tick until the list exists; it then creates the skill pooler.
	/// </summary>
	private bool LoadSkillConfig()
    {
        if (CDataManager.Instance.ListSkillComponentData == null)
        {
            CDataManager.Instance.LoadSkillConfig();
            return false;
        }
        CPoolerSkill.GetInstance();
        return true;
    }

    /// <summary>
    /// Attaches skill components to every character, five per tick. The target is count / 5 and
    /// frames run from 0 to the target: 12 characters give frames 0, 1 and 2 handling 5, 5 and 2,
    /// and the tick at frame 3 returns true.
    /// </summary>
    private bool LoadSkillForCharacters()
    {
        if (CDataManager.Instance.ListSkillComponentData == null)
        {
            return true;
        }

        if (CDataManager.Instance.ListSkillComponentData.Count == 0)
        {
            return true;
        }
        
        int countPerFrame = 5;
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = CEntityManager.Instance.Characters.Count / countPerFrame;
            mLoadingFrame = 0;
            mLoadingQuantity = 0;
        }
        else
        {
            ++mLoadingFrame;
        }

        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            mLoadingQuantity = 0;
            return true;
        }
        
        int max = mLoadingQuantity + countPerFrame;
        if (max > CEntityManager.Instance.Characters.Count)
        {
            max = CEntityManager.Instance.Characters.Count;
        }

        List<uint> listSkillID = null;
        CCharacter character = null;
        CCharacterController controller = null;
        for (int i = mLoadingQuantity; i < max; ++i)
        {
            character = CEntityManager.Instance.Characters[i];
            if (character == null)
            {
                ++mLoadingQuantity;
                continue;
            }

            controller = character.CharController;
            if(controller == null)
            {
                ++mLoadingQuantity;
                continue;
            }

            listSkillID = character.GetCharacterData().GetSkillID();
            for (int j = 0; j < listSkillID.Count; j++)
            {
                // One slot per skill ID keeps index j aligned with the ID list; a slot stays null
                // if no loaded component has that skill ID.
                character.SkillComponentDataList.Add(null);
                for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
                {
                    if (CDataManager.Instance.ListSkillComponentData[k].SkillID == listSkillID[j])
                    {
                        character.SetSkillComponent(j, CDataManager.Instance.ListSkillComponentData[k]);
                    }
                }
            }

            ++mLoadingQuantity;
        }

        return false;
    }

    /// <summary>
    /// Appends gem abilities after each owner hero's existing skills, using the same five-per-tick
    /// batching, so it must run after LoadSkillForCharacters. Heroes without a profile entry or gem
    /// data are skipped.
    /// </summary>
    private bool LoadExtraSkillForOwnerHeroes()
    {
        if (CDataManager.Instance.ListSkillComponentData == null)
        {
            return true;
        }

        if (CDataManager.Instance.ListSkillComponentData.Count == 0)
        {
            return true;
        }
        
        int countPerFrame = 5;
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = CEntityManager.Instance.OwnerHeroes.Count / countPerFrame;
            mLoadingFrame = 0;
            mLoadingQuantity = 0;
        }
        else
        {
            ++mLoadingFrame;
        }

        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            mLoadingQuantity = 0;
            return true;
        }

        int max = mLoadingQuantity + countPerFrame;
        if (max > CEntityManager.Instance.OwnerHeroes.Count)
        {
            max = CEntityManager.Instance.OwnerHeroes.Count;
        }

        int lastSkillsCount = 0;
        List<uint> listGemID = null;
        List<ushort> listGemLevel = null;
        CCharacter character = null;
        for (int i = mLoadingQuantity; i < max; ++i)
        {
            character = CEntityManager.Instance.OwnerHeroes[i];
            if (character == null)
            {
                ++mLoadingQuantity;
                continue;
            }
            if (CDataManager.Instance.FakeProfile.GetCharacter(character.Name) == null)
            {
                ++mLoadingQuantity;
                continue;
            }
            if (CDataManager.Instance.FakeProfile.GetCharacter(character.Name).GemTabletData == null)
            {
                ++mLoadingQuantity;
                continue;
            }

            lastSkillsCount = character.SkillComponentDataList.Count;
            listGemID = CDataManager.Instance.FakeProfile.GetCharacter(character.Name).GemTabletData.ListAbilityID;
            listGemLevel = CDataManager.Instance.FakeProfile.GetCharacter(character.Name).GemTabletData.ListAbilityLevel;
            for (int j = 0; j < listGemID.Count; j++)
            {
                character.SkillComponentDataList.Add(null);
                for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
                {
                    if (CDataManager.Instance.ListSkillComponentData[k].SkillID == listGemID[j])
                    {
                        CSkillComponentData skillComponentData = CDataManager.Instance.ListSkillComponentData[k];
                        // With 4 base skills and 2 gems, the gems fill slots 4 and 5 and carry
                        // their gem levels.
                        character.SetSkillComponent(j + lastSkillsCount, skillComponentData, listGemLevel[j]);

                    }
                }
            }

            ++mLoadingQuantity;
        }

        return false;
    }

    /// <summary>
    /// Initializes passive skills from slot 0 for every character with a controller, five per tick,
    /// once all skills are attached.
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
        
        int countPerFrame = 5;
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = CEntityManager.Instance.Characters.Count / countPerFrame;
            mLoadingFrame = 0;
            mLoadingQuantity = 0;
        }
        else
        {
            ++mLoadingFrame;
        }

        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            mLoadingQuantity = 0;
            return true;
        }
        
        int max = mLoadingQuantity + countPerFrame;
        if (max > CEntityManager.Instance.Characters.Count)
        {
            max = CEntityManager.Instance.Characters.Count;
        }

        CCharacter character = null;
        CCharacterController controller = null;
        for (int i = mLoadingQuantity; i < max; ++i)
        {
            character = CEntityManager.Instance.Characters[i];
            if (character == null)
            {
                ++mLoadingQuantity;
                continue;
            }

            controller = character.CharController;
            if(controller == null)
            {
                ++mLoadingQuantity;
                continue;
            }

            controller.InitPassiveSkill(0);
            ++mLoadingQuantity;
        }

        return false;
    }

    /// <summary>
    /// Creates the projectile pooler and touches the particle utility's projectile lookups; it
    /// finishes in one tick.
    /// </summary>
    private bool LoadProjectiles()
    {
        CPoolerProjectile.GetInstance();
        JParticleUtility.GetInfoProjectile(0);
        JParticleUtility.GetEntityProjectile("0");

        return true;
    }

    private bool LoadUGUI()
    {
        mListText = CDataManager.Instance.GetPreloadUGUI();
        return true;
    }

    /// <summary>
    /// Preloads five particles per tick from the advancing offset and finishes the first time the
    /// pooler call returns false; here mLoadingTarget only marks the step as started.
    /// </summary>
    private bool LoadParticles()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int countPerFrame = 5;
        if (!CPoolerManager.Instance.PreloadParticles(mListParticle, mLoadingQuantity, countPerFrame))
        {
            JAutoQualitySetting.EEnviromentParticles enviromentParticles = JAutoQualitySetting.GetInstance().QualityEnviromentParticlesLevel;
            // On level 3 environment particle quality the scene object named "Effect" is
            // deactivated.
            if (enviromentParticles == JAutoQualitySetting.EEnviromentParticles.Level3)
            {
                GameObject Effect = GameObject.Find("Effect");
                if (Effect != null)
                {
                    Effect.SetActive(false);
                }
            }

            mLoadingTarget = -1;
            return true;
        }

        mLoadingQuantity += countPerFrame;
        return false;
    }

    /// <summary>
    /// Same five-per-tick pattern as LoadParticles, for the UGUI text list gathered by LoadUGUI.
    /// </summary>
    private bool LoadTexts()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int countPerFrame = 5;
        if (!CPoolerManager.Instance.PreloadTexts(mListText, mLoadingQuantity, countPerFrame))
        {
            mLoadingTarget = -1;
            return true;
        }

        mLoadingQuantity += countPerFrame;
        return false;
    }

    /// <summary>
    /// Same five-per-tick pattern, for line renderers.
    /// </summary>
    private bool LoadLineRenderers()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int countPerFrame = 5;
        if (!CPoolerManager.Instance.PreloadLineRenderers(mListLineRenderer, mLoadingQuantity, countPerFrame))
        {
            mLoadingTarget = -1;
            return true;
        }

        mLoadingQuantity += countPerFrame;
        return false;
    }

    /// <summary>
    /// Same five-per-tick pattern, for state machine preloads.
    /// </summary>
    private bool LoadFSM()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int countPerFrame = 5;
        if (!CPoolerManager.Instance.PreloadFSM(mListFSM, mLoadingQuantity, countPerFrame))
        {
            mLoadingTarget = -1;
            return true;
        }

        mLoadingQuantity += countPerFrame;
        return false;
    }

    /// <summary>
    /// Frame 1 clears music and, when the node's BGMusic splits on '|' into at least two names,
    /// starts the first and queues the second, each naming the other as the follow-up. Frame 2
    /// clears effect and voice clips.
    /// </summary>
    private bool LoadAudio()
    {
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = 2;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame == 1)
        {
            CAudioManager.Instance.ClearAllMusicClip();
            string[] musics = CDataManager.Instance.CrusadeMatchInfo.NodeInfo.BGMusic.Split('|');
            if (musics.Length >= 2)
            {
                CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, musics[0], 1, 0, false, CDataManager.BGM_MUSIC_BASE_PATH, musics[1]);
                CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, musics[1], 0, 1, true, CDataManager.BGM_MUSIC_BASE_PATH, musics[0]);
            }
        }
        else if (mLoadingFrame == 2)
        {
            CAudioManager.Instance.ClearAllSFXClip();
            CAudioManager.Instance.ClearAllVoiceClip();
        }

        ++mLoadingFrame;
        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Creates the user input entity and merges the "default" particle preloads into the particle
    /// list.
    /// </summary>
    private bool LoadUserInput()
	{
		CEntityManager.Instance.CreateObject(
			MOBA.EEntityType.UserInput, "input", string.Empty,
			true, true, false,
			0, string.Empty);
		List<CPoolerManager.PreloadItem> particles = CDataManager.Instance.GetPreloadParticles("default");
		CDataManager.Instance.MergePreloadList(mListParticle, particles);

		return true;
	}

	private bool StartRecording()
    {
        CReplayManager.Instance.Record();
        return true;
    }

    /// <summary>
    /// Builds the key from the quality setting's ratio; only when the gameplay config has that key
    /// is its value parsed and applied as the main camera's field of view.
    /// </summary>
    private void AdjustCameraFOV()
    {
    	string key = string.Format(mCameraFOWKEY, JAutoQualitySetting.GetInstance().Ratio);
		if (CDataManager.Instance.GameplayConfig.IsFieldExit(key))
		{
			float fieldOfView = float.Parse(CDataManager.Instance.GameplayConfig.GetField(key));
			Camera.main.fieldOfView = fieldOfView;
		}
    }

	/// <summary>
	/// Runs one loading stage per call, and a stage moves on only when its loader returns true.
	/// Beginning resets all loading state, and Ending switches the match to playing.
	/// </summary>
	private void _UpdateLoading()
	{
		switch (mMatchLoading)
		{
			//	BEGINNING OF MATCH
			case MOBA.EMatchLoading.Beginning:
			{
                // The match's random seed is set before any entity is created.
                CGameUtility.SetRandomSeed(CDataManager.Instance.CrusadeMatchInfo.RandomSeed);
                mListCharID = new List<string>();
				mListFSM = new List<CPoolerManager.PreloadItem>();
				mListParticle = new List<CPoolerManager.PreloadItem>();
				mListText = new List<CPoolerManager.PreloadItem>();
				mListLineRenderer = new List<CPoolerManager.PreloadItem>();
				mListCharacterSounds = new List<CPoolerManager.PreloadItem>();
				mLoadingFrame = -1;
				mLoadingTarget = -1;
				mMatchLoading = MOBA.EMatchLoading.Config;
				mCharAddedSkillIDDic = new Dictionary<ushort, List<uint>>();
                // Same three-digit padding as the crusade report, taken from this profile: 5
                // becomes "005".
                m_CDAccountLevel = CDataManager.Instance.FakeProfile.Level < 10 ? "00" + CDataManager.Instance.FakeProfile.Level.ToString() : CDataManager.Instance.FakeProfile.Level.ToString();
                m_CDAccountLevel = (CDataManager.Instance.FakeProfile.Level >= 10) && (CDataManager.Instance.FakeProfile.Level < 100) ? "0" + CDataManager.Instance.FakeProfile.Level.ToString() : m_CDAccountLevel;
                m_CDChars = new List<JCharacter>();

                CReplayManager.Instance.Init();
				//	REPORT MATCH INFO
				_GatherReplayMetaInfo();
			}
			break;
			//	LOAD CONFIG
			case MOBA.EMatchLoading.Config:
			{
				if (LoadConfig())
				{
					mMatchLoading = MOBA.EMatchLoading.Map;
				}
			}
			break;
			//	LOAD MAP
			case MOBA.EMatchLoading.Map:
			{
				if (LoadMap())
				{
					mMatchLoading = MOBA.EMatchLoading.CharTeamA;
				}
			}
			break;
			//	LOAD CHARACTER TEAM A
			case MOBA.EMatchLoading.CharTeamA:
			{
				if (LoadCharacterTeamA())
				{
					mMatchLoading = MOBA.EMatchLoading.CharTeamB;
				}
			}
			break;
			//	LOAD CHARACTER TEAM B
			case MOBA.EMatchLoading.CharTeamB:
			{
				if (LoadCharacterTeamB())
				{
					mMatchLoading = MOBA.EMatchLoading.SpecialObject;
				}
			}
			break;
			//	LOAD SPECIAL OBJECTS
			case MOBA.EMatchLoading.SpecialObject:
			{
				if (LoadSpecialObjects())
				{
					mMatchLoading = MOBA.EMatchLoading.LoadSkillConfig;
				}
			}
			break;
            //  LOAD SKILL CONFIG
            case MOBA.EMatchLoading.LoadSkillConfig:
            {
                if (LoadSkillConfig())
                {
                    mMatchLoading = MOBA.EMatchLoading.Skill;
                }
            }
            break;
			//	LOAD SKILL & PASSIVE ABILITIES
			case MOBA.EMatchLoading.Skill:
			{
				if (LoadSkillForCharacters())
				{
					mMatchLoading = MOBA.EMatchLoading.ExtraSkill;
				}
			}
			break;
            // LOAD EXTRA SKILL NOT INCLUDE IN CHAR DATA E.X GEM
            case MOBA.EMatchLoading.ExtraSkill:
            {
                if (LoadExtraSkillForOwnerHeroes())
                {
                    mMatchLoading = MOBA.EMatchLoading.PassiveSkill;
                }
            }
            break;
			//	INIT PASSIVE ONLY
			case MOBA.EMatchLoading.PassiveSkill:
			{
                if (LoadPassiveSkill())
                {
                    mMatchLoading = MOBA.EMatchLoading.UGUI;
                }
			}
			break;
			//	LOAD UGUI
			case MOBA.EMatchLoading.UGUI:
			{
				if (LoadUGUI())
				{
					mMatchLoading = MOBA.EMatchLoading.Projectile;
				}
			}
			break;
			//	LOAD PROJECTILE
			case MOBA.EMatchLoading.Projectile:
			{
                if (LoadProjectiles())
                {
                    mMatchLoading = MOBA.EMatchLoading.Particle;
                }
			}
			break;
			//	LOAD PARTICLE
			case MOBA.EMatchLoading.Particle:
			{
				if (LoadParticles())
				{
					mMatchLoading = MOBA.EMatchLoading.Text;
				}
			}
			break;
			//	LOAD TEXT
			case MOBA.EMatchLoading.Text:
			{
				if (LoadTexts())
				{
					mMatchLoading = MOBA.EMatchLoading.LineRenderer;
				}
			}
			break;
			//	LOAD LINE RENDERER
			case MOBA.EMatchLoading.LineRenderer:
			{
				if (LoadLineRenderers())
				{
					mMatchLoading = MOBA.EMatchLoading.FSM;
				}
			}
			break;
			//	LOAD FSM
			case MOBA.EMatchLoading.FSM:
			{
				if (LoadFSM())
				{
					mMatchLoading = MOBA.EMatchLoading.Audio;
				}
			}
			break;
			//	LOAD AUDIO
			case MOBA.EMatchLoading.Audio:
			{
				if (LoadAudio())
				{
					mMatchLoading = MOBA.EMatchLoading.UserInput;
				}
			}
			break;
			//	LOAD USER INPUT
			case MOBA.EMatchLoading.UserInput:
			{
				if (LoadUserInput())
				{
					mMatchLoading = MOBA.EMatchLoading.Recording;
				}
			}
			break;
			//	START RECORDING
			case MOBA.EMatchLoading.Recording:
			{
				if (StartRecording())
				{
					mMatchLoading = MOBA.EMatchLoading.Ending;
				}
			}
			break;
			//	END OF MATCH
			case MOBA.EMatchLoading.Ending:
			{
				AdjustCameraFOV();

				mPlayPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
				mPlayPanel.HideBackground(1.0f);
				mPlayPanel.SetQuit(CMatchManager.Instance.Quit);
				mMatchPlaying = MOBA.EMatchPlaying.Beginning;
				mMatchState = MOBA.EMatchState.Playing;

				CReplayManager.Instance.OnMatchStart();
			}
			break;
		}
	}

	/// <summary>
	/// Records each selected hero as "ID|Level|Grade|Star|0". It runs in Beginning, before
	/// LoadCharacterTeamA overwrites level and star with profile values.
	/// </summary>
	private void _GatherReplayMetaInfo()
	{
		CCrusadeMatchInfo matchInfo = CDataManager.Instance.CrusadeMatchInfo;
        CReplayManager.EReplayGameType gameType = CReplayManager.EReplayGameType.Crusade;
        string roomID = matchInfo.NodeInfo._ID.ToString();
		
		Dictionary<string, object> metaInfo = new Dictionary<string, object>();
        List<string> teamA = new List<string>();
        for (int i = 0; i < matchInfo.SelectedHeroes.Count; ++i)
        {
            CNodeCharacterInfo charInfo = matchInfo.SelectedHeroes[i];
            string heroInfo = string.Format("{0}|{1}|{2}|{3}|{4}", charInfo.Base.ID, charInfo.Base.Level, charInfo.Base.Grade, charInfo.Base.Star, 0);

            teamA.Add(heroInfo);
        }
        metaInfo["teamA"] = teamA;

        CReplayManager.Instance.OnMatchInfo(gameType, roomID, JCore.MiniJSON.Json.Serialize(metaInfo));
	}

    #endregion

    #region PAUSE

    /// <summary>
    /// Read by _UpdatePause; setting it to Beginning together with State = Pause opens the pause
    /// popup on the next tick.
    /// </summary>
    public MOBA.EMatchPause MatchPause
    {
        get { return this.mMatchPause; }
        set { this.mMatchPause = value; }
    }

    /// <summary>
    /// Restores the time scale that pausing set to zero before leaving for the crusade map.
    /// </summary>
    private void _ClickButtonQuit()
	{
		Time.timeScale = 1.0f;
		CAudioManager.Instance.OnActionpharseEnd();
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CrusadeMapPanel"), true);
	}
	/// <summary>
	/// MatchPause stays at Pause here, so the next pause needs it set back to Beginning from
	/// outside.
	/// </summary>
	private void _ClickResume()
	{
		Time.timeScale = 1.0f;
		mMatchState = MOBA.EMatchState.Playing;
	}

	/// <summary>
	/// Beginning opens the pause popup with quit and resume actions and freezes time; Pause waits
	/// for one of those actions.
	/// </summary>
	private void _UpdatePause()
	{
		switch (mMatchPause)
		{
			case MOBA.EMatchPause.Beginning:
			{
				CPausePopup pause = (CPausePopup)CUGUIManager.Instance.ShowPopup("PopupPause");
				pause.SetAction(_ClickButtonQuit, _ClickResume);
				Time.timeScale = 0.0f;
				mMatchPause = MOBA.EMatchPause.Pause;
			}
			break;
			case MOBA.EMatchPause.Pause:
			{
				//	DO NOTHING
			}
			break;
		}
	}

    #endregion

    #region PLAYING

    public MOBA.EMatchPlaying MatchPlaying
    {
        get { return this.mMatchPlaying; }
    }

	/// <summary>
	/// Slow-motion scale from the campaign settings, applied when a side is decided.
	/// </summary>
	private void _SpeedDown()
	{
		Time.timeScale = CDataManager.Instance.GeneralInfo.Campaign.SlowSpeed;
	}
	private void _SpeedReset()
	{
		Time.timeScale = mOriginSpeed;
	}

	/// <summary>
	/// The int cast comes before the division: a TimeMatch of 180000 and a piece time of 45500
	/// leave 134500, shown as 134 seconds.
	/// </summary>
	private void UpdateUITime(float curPieceTime)
	{
		int secs = (int)(CDataManager.Instance.GameplayConfig.TimeMatch - curPieceTime) / 1000;
		mPlayPanel.SetTime(CGameUtility.ConvertTime(secs));
	}

	/// <summary>
	/// Checks each configured enemy's conditional buffs against its entity at the same index. The
	/// list is walked backwards so RemoveAt does not skip entries, and a met buff is applied once
	/// and removed from the node config itself.
	/// </summary>
	private void UpdateBuff(float curPieceTime)
	{
		List<CCharacter> entities = CEntityManager.Instance.EnemyCharacters;
		if (entities != null)
		{
			CNodeCharacterInfo[] nodes = CDataManager.Instance.CrusadeNodeConfig.Enemies;
			CNodeCharacterInfo nodeCharacterInfo;
			CCharacter entity;
			int buffSize;
			//	UPDATE CHARACTERS
		    for (int i = 0; i < nodes.Length; ++i)
	        {
	        	nodeCharacterInfo = nodes[i];
	        	entity = entities[i];
	        	if(entity == null || nodeCharacterInfo == null || nodeCharacterInfo.ListBuff == null)
	        	{
	        		continue;
	        	}

        		buffSize = nodeCharacterInfo.ListBuff.Count;
        		for (int j = buffSize - 1; j >= 0; j--)
	            {
	            	CNodeCharacterInfo.BuffInfo data = nodeCharacterInfo.ListBuff[j];
	            	bool conditionSuccess = false;
	            	switch(data.Condition)
	            	{
	            		case CNodeCharacterInfo.ConditionType.HP: conditionSuccess = entity.UnityGameObject.activeSelf && entity.GetHealth() <= data.ConditionValueInt; break;
						// With a ConditionValueFloat of 0.3 and max HP 1000, the buff fires at 300
						// health or less; BeingKilled is the only condition that also holds for
						// inactive entities.
						case CNodeCharacterInfo.ConditionType.HPPercent: conditionSuccess = entity.UnityGameObject.activeSelf && entity.GetHealth() <= data.ConditionValueFloat * entity.GetCharacterData().GetHP(); break;
						case CNodeCharacterInfo.ConditionType.Time: conditionSuccess = entity.UnityGameObject.activeSelf && curPieceTime >= data.ConditionValueInt; break;
	                    case CNodeCharacterInfo.ConditionType.Hit: conditionSuccess = entity.UnityGameObject.activeSelf && entity.GetHealth() > 0 && entity.CountHit >= data.ConditionValueInt; break;
	                    case CNodeCharacterInfo.ConditionType.BeingKilled: conditionSuccess = entity.GetHealth() <= 0; break;
	                    case CNodeCharacterInfo.ConditionType.BeingCrownControl: conditionSuccess = entity.UnityGameObject.activeSelf && (entity.IsStun() || entity.IsSleep() || entity.IsTie()); break;
                        // Fires when any active owner character's object name is in the
                        // '|'-separated list; if none matches on this check, the buff is removed
                        // without being applied.
                        case CNodeCharacterInfo.ConditionType.CharacterAppear:
                            {
                                List<string> list = new List<string>();
                                list.AddRange(data.ConditionValueString.Split('|'));
                                for (int k = 0, max = CEntityManager.Instance.OwnerCharacters.Count; k < max; ++k)
                                {
                                    if (CEntityManager.Instance.OwnerCharacters[k].UnityGameObject.activeSelf && list.Contains(CEntityManager.Instance.OwnerCharacters[k].UnityGameObject.name))
                                    {
                                        conditionSuccess = true;
                                        break;
                                    }
                                }
                                if (!conditionSuccess)
                                {
	            					nodeCharacterInfo.ListBuff.RemoveAt(j);
	            				}
                            }
                            break;
	            	}
	            	
	            	if(conditionSuccess)
	            	{
	            		JCore.JLog.Log(JCore.JLog.ELogTag.MATCH, "Buff Condition \"" + data.ConditionFunction + "\" VALID");
	            		entity.AddBuffs(data.ID, data.Value);
	            		nodeCharacterInfo.ListBuff.RemoveAt(j);
	            	}
	            }
	        }
		}
	}
	/// <summary>
	/// Runs once when play begins. If no enemy is both active and alive, every timed entry at or
	/// after the earliest pending entry time is moved earlier by that time. With pending times
	/// 30000 and 50000, they become 1 (since 0 is raised to 1) and 20000.
	/// </summary>
	private void AdjustAppearnce()
	{
		List<CCharacter> entities = CEntityManager.Instance.EnemyCharacters;
		if (entities != null)
		{
			bool everyDead = true;
			int eventTime = CDataManager.Instance.GeneralInfo.Crusade.MacthTimeMs;
			CNodeCharacterInfo[] nodes = CDataManager.Instance.CrusadeNodeConfig.Enemies;
			CNodeCharacterInfo nodeCharacterInfo;
			CEntity entity;
		    for (int i = 0; i < nodes.Length; ++i)
	        {
	        	entity = entities[i];
	        	// The first active, living enemy ends the scan, and nothing is shifted.
	        	if (entity.UnityGameObject.activeSelf && entity.GetHealth() > 0)
	        	{
	        		everyDead = false;
	        		break;
	        	}

	        	nodeCharacterInfo = nodes[i];
	        	// The earliest pending time only counts positive entry times below the match
	        	// length on enemies with health left.
	        	if(nodeCharacterInfo.Extra.EnteredTime > 0 && nodeCharacterInfo.Extra.EnteredTime < eventTime && entity.GetHealth() > 0)
	        	{
	        		eventTime = nodeCharacterInfo.Extra.EnteredTime;
	        	}
	        }
	        if (everyDead)
	        {
	        	for (int i = 0; i < nodes.Length; ++i)
		        {
		        	nodeCharacterInfo = nodes[i];
		        	if (nodeCharacterInfo.Extra.EnteredTime >= eventTime)
		        	{
		        		nodeCharacterInfo.Extra.SetEnteredTime(nodeCharacterInfo.Extra.EnteredTime - eventTime);
		        		if (nodeCharacterInfo.Extra.EnteredTime <= 0)
		        		{
		        			nodeCharacterInfo.Extra.SetEnteredTime(1);
		        		}
		        	}
		        }
	        }
		}
	}
	/// <summary>
	/// Runs about once per second of timer time. An enemy at or below its RecallHP activates each
	/// inactive, living entity in its recall list, and a waiting enemy with health appears once the
	/// piece time reaches its positive entry time.
	/// </summary>
	private void UpdateAppearance(float curPieceTime)
	{
		List<CCharacter> entities = CEntityManager.Instance.EnemyCharacters;
		if (entities != null)
		{
			CNodeCharacterInfo[] nodes = CDataManager.Instance.CrusadeNodeConfig.Enemies;
			CNodeCharacterInfo nodeCharacterInfo;
			CEntity mainEntity, recallEntity;
			//	UPDATE CHARACTERS
		    for (int i = 0; i < nodes.Length; ++i)
	        {
	        	nodeCharacterInfo = nodes[i];
	        	mainEntity = entities[i];
	        	if(mainEntity.GetHealth() <= nodeCharacterInfo.Extra.RecallHP)
				{
					for (int j = 0; j < nodeCharacterInfo.Extra.RecallIndexes.Length; ++j)
					{
						recallEntity = CEntityManager.Instance.FindEntityByIndex(nodeCharacterInfo.Extra.RecallIndexes[j]);
						if (recallEntity != null && !recallEntity.UnityGameObject.activeSelf && recallEntity.GetHealth() > 0)
						{
							CPoolerManager.Instance.UseParticle(recallEntity, "312");
							recallEntity.UnityGameObject.SetActive(true);
						}
					}
				}
				if(!mainEntity.UnityGameObject.activeSelf && mainEntity.GetHealth() > 0 && nodeCharacterInfo.Extra.EnteredTime > 0 && curPieceTime >= nodeCharacterInfo.Extra.EnteredTime)
				{
					CPoolerManager.Instance.UseParticle(mainEntity, "312");
					mainEntity.UnityGameObject.SetActive(true);
				}
	        }
		}
	}

	/// <summary>
	/// Runs once when play begins. It places two marker objects at the arena's x and z plus the
	/// configured corners, using the configured height as is, rotates both by the third vector, and
	/// gives them to every living character's boundary list.
	/// </summary>
	private void UpdateBehaviourBoundary()
	{
		GameObject arenaPieceGO = m_ArenaPiece;
		if (arenaPieceGO == null)
		{
			return;
		}

		List<Vector3> scaleList = GetBehaviourBoundary();
		if (scaleList.Count == 0)
		{
			return;
		}

		var leftBotX = arenaPieceGO.transform.position.x + scaleList[0].x;
		var leftBotY = scaleList[0].y;
		var leftBotZ = arenaPieceGO.transform.position.z + scaleList[0].z;
		var rightTopX = arenaPieceGO.transform.position.x + scaleList[1].x;
		var rightTopY = scaleList[1].y;
		var rightTopZ = arenaPieceGO.transform.position.z + scaleList[1].z;
		var offsetX = scaleList[2].x;
		var offsetY = scaleList[2].y;
		var offsetZ = scaleList[2].z;

		Vector3 leftBotPos = new Vector3(leftBotX, leftBotY, leftBotZ);
		Vector3 rightTopPos = new Vector3(rightTopX, rightTopY, rightTopZ);

		// Markers are created only once; later calls leave the existing markers and boundary lists
		// alone.
		if (mLeftBotGO == null && mRightTopGO == null)
		{
			mLeftBotGO = new GameObject();
			mRightTopGO = new GameObject();

			mLeftBotGO.name = "LeftBotPos";
			mLeftBotGO.transform.position = leftBotPos;
			mLeftBotGO.transform.localScale = new Vector3(20, 20, 20);
			mLeftBotGO.transform.rotation = Quaternion.identity;
			mLeftBotGO.transform.Rotate(new Vector3(offsetX, offsetY, offsetZ));

			mRightTopGO.name = "RightTopPos";
			mRightTopGO.transform.position = rightTopPos;
			mRightTopGO.transform.localScale = new Vector3(20, 20, 20);
			mRightTopGO.transform.rotation = Quaternion.identity;
			mRightTopGO.transform.Rotate(new Vector3(offsetX, offsetY, offsetZ));

			List<CCharacter> ownCharacters = CEntityManager.Instance.OwnerCharacters;
			for (int i = 0; i < ownCharacters.Count; i++)
			{
				if (ownCharacters[i].GetHealth() > 0)
				{
					ownCharacters[i].CharController.RadaComponent.BoundaryList.Clear();
					ownCharacters[i].CharController.RadaComponent.BoundaryList.Add(mLeftBotGO);
					ownCharacters[i].CharController.RadaComponent.BoundaryList.Add(mRightTopGO);
				}
			}

			List<CCharacter> enemyCharacters = CEntityManager.Instance.EnemyCharacters;
			for (int i = 0; i < enemyCharacters.Count; i++)
			{
				if (enemyCharacters[i].GetHealth() > 0)
				{
					enemyCharacters[i].CharController.RadaComponent.BoundaryList.Clear();
					enemyCharacters[i].CharController.RadaComponent.BoundaryList.Add(mLeftBotGO);
					enemyCharacters[i].CharController.RadaComponent.BoundaryList.Add(mRightTopGO);
				}
			}
		}
	}

	/// <summary>
	/// Config keys are "W:H" ratios matched to the screen within 0.01, so "16:9" is 1.777 and
	/// matches 1920x1080. Values are three "x_y_z" groups split by '|': lower-left, upper-right and
	/// rotation. The first match returns three vectors; with no match the list is empty and no
	/// boundary is built.
	/// </summary>
	private List<Vector3> GetBehaviourBoundary()
	{
		Dictionary<string, object> behaviourBoundaryDic = CDataManager.Instance.GameplayConfig.APBehaviourBoundary;
		List<Vector3> res = new List<Vector3>();
		float aspectRatio = Screen.width / (float)Screen.height;

		foreach (var item in behaviourBoundaryDic)
		{
			string[] ratios = item.Key.Split(':');
			float ratioX = float.Parse(ratios[0]);
			float ratioY = float.Parse(ratios[1]);
			float ratio = ratioX / ratioY;

			if (JCore.JMathHelper.IsEqualFloat(aspectRatio, ratio, 0.01f))
			{
				string[] listLBRTO = item.Value.ToString().Split('|');

				string[] listLBStr = listLBRTO[0].Split('_');
				float leftBotX = float.Parse(listLBStr[0]);
				float leftBotY = float.Parse(listLBStr[1]);
				float leftBotZ = float.Parse(listLBStr[2]);
				Vector3 leftBot = new Vector3(leftBotX, leftBotY, leftBotZ);

				string[] listRTStr = listLBRTO[1].Split('_');
				var rightTopX = float.Parse(listRTStr[0]);
				var rightTopY = float.Parse(listRTStr[1]);
				var rightTopZ = float.Parse(listRTStr[2]);
				Vector3 rightTop = new Vector3(rightTopX, rightTopY, rightTopZ);

				string[] listOStr = listLBRTO[2].Split('_');
				var offsetX = float.Parse(listOStr[0]);
				var offsetY = float.Parse(listOStr[1]);
				var offsetZ = float.Parse(listOStr[2]);
				Vector3 offset = new Vector3(offsetX, offsetY, offsetZ);

				res.Add(leftBot);
				res.Add(rightTop);
				res.Add(offset);
				return res;
			}
		}

		return res;
	}

    /// <summary>
    /// Runs once when play begins. Each fate entry lists owner names, enemy names and abilities;
    /// when every listed name is found among living characters on its side, each of those
    /// characters gets the abilities it does not have yet and passives are initialized for the new
    /// slots only.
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
        List<CCharacter> enemyCharacters = CEntityManager.Instance.EnemyCharacters;

        List<List<string>> listFateTeamA = CDataManager.Instance.FateInfoConfig.FateTeamAList;
        List<List<string>> listFateTeamB = CDataManager.Instance.FateInfoConfig.FateTeamBList; 
        List<List<uint>> listFateAbility = CDataManager.Instance.FateInfoConfig.FateAbilityList; 

        List<CCharacter> requiedChar = new List<CCharacter>();
        int lastSkillComponentSize = 0;
        List<uint> abilityList = null;
        for (int i = 0; i < listFateTeamA.Count; ++i)
        {
            List<string> teamA = listFateTeamA[i];
            List<string> teamB = listFateTeamB[i];
            int mathedCharCount = 0;
            int requiedCharCount = teamA.Count + teamB.Count;
            requiedChar.Clear();
            for (int j = 0; j < teamA.Count; ++j)
            {
                for (int k = 0; k < ownerCharacters.Count; ++k)
                {
                    if(ownerCharacters[k] == null)
                    {
                        continue;
                    }
                    if (ownerCharacters[k].GetHealth() <= 0)
                    {
                        continue;
                    }
                    if (teamA[j].Equals(ownerCharacters[k].Name))
                    {
                        requiedChar.Add(ownerCharacters[k]);
                        ++mathedCharCount;
                    }
                }
            }

            for (int j = 0; j < teamB.Count; ++j)
            {
                for (int k = 0; k < enemyCharacters.Count; ++k)
                {
                    if(enemyCharacters[k] == null)
                    {
                        continue;
                    }
                    if (enemyCharacters[k].GetHealth() <= 0)
                    {
                        continue;
                    }
                    if (teamB[j].Equals(enemyCharacters[k].Name))
                    {
                        requiedChar.Add(enemyCharacters[k]);
                        ++mathedCharCount;
                    }
                }
            }
            
            // The count is per matching character, so a fate needing "x" and "y" on the owner side
            // and nothing on the enemy side applies only when both are alive.
            if(mathedCharCount == requiedCharCount)
            {
                for(int k = 0; k < requiedChar.Count; ++k)
                {
                    CCharacter entity = requiedChar[k];
                    CCharacterController controller = entity.CharController;
                    if(entity == null || controller == null)
                    {
                        continue;
                    }

                    if (!mCharAddedSkillIDDic.ContainsKey(entity.UDID))
                    {
                        mCharAddedSkillIDDic.Add(entity.UDID, new List<uint>());
                    }

				    lastSkillComponentSize = entity.SkillComponentDataList.Count;
                    abilityList = listFateAbility[i];
                    for(int l = 0; l < abilityList.Count; ++l)
                    {
                        for (int m = 0; m < CDataManager.Instance.ListSkillComponentData.Count; ++m)
					    {
						    if (CDataManager.Instance.ListSkillComponentData[m].SkillID == abilityList[l])
						    {
                                CSkillComponentData skillComponent = CDataManager.Instance.ListSkillComponentData[m];
                                List<uint> addedList = mCharAddedSkillIDDic[entity.UDID];
                                if(addedList != null && !addedList.Contains(skillComponent.SkillID))
                                {
                                    addedList.Add(skillComponent.SkillID);
                                    // A slot is appended only for a skill not yet recorded for
                                    // this UDID.
                                    entity.SkillComponentDataList.Add(null);
                                    entity.SetSkillComponent(l + lastSkillComponentSize, skillComponent, 1);
                                }
													    
						    }
					    }
                    }

				    // Starting at the old list size initializes only the slots added here.
				    controller.InitPassiveSkill(lastSkillComponentSize);
                }
            }
        }
    }

	/// <summary>
	/// Win is checked first, so if both sides fall in the same check the result is Win. Either
	/// outcome slows time, sets the post-match delay (2 seconds for a win, 1.5 for a loss) and adds
	/// the piece time to the node total.
	/// </summary>
	private void UpdateEndMatch(float curPieceTime)
	{
		if (CheckTeamEnemyDie())
		{
			_SpeedDown();
			mTimerPlaying.SetCountDown(2);
			mMatchPlaying = MOBA.EMatchPlaying.StopRecording;
			SetResult(MOBA.EMatchResult.Win);
			mTotalNodeTime += curPieceTime;
		}
		else if (CheckOverTime(curPieceTime) || CheckTeamOwnerDie())
		{
			_SpeedDown();
			mTimerPlaying.SetCountDown(1.5f);
			mMatchPlaying = MOBA.EMatchPlaying.StopRecording;
			SetResult(MOBA.EMatchResult.Lose);
			mTotalNodeTime += curPieceTime;
		}
	}

	/// <summary>
	/// Converts each living enemy's position into each marker's local space: negative x or z
	/// against the lower-left marker means left or bottom, and positive x or z against the
	/// upper-right marker means right or top. Only the first matching side is warned, for 3
	/// seconds.
	/// </summary>
	private void UpdateWarning()
	{
        List<CCharacter> entities = CEntityManager.Instance.EnemyCharacters;

        if (mLeftBotGO == null || mRightTopGO == null)
		{
			return;
		}
		for (int i = 0; i < entities.Count; i++)
		{
			if (entities[i].GetHealth() > 0)
			{
				Vector3 posInWorld = entities[i].UnityGameObject.transform.position;
				Vector3 posFromLBMesh = mLeftBotGO.transform.InverseTransformPoint(posInWorld);
				Vector3 posFromRTMesh = mRightTopGO.transform.InverseTransformPoint(posInWorld);

				if (posFromLBMesh.x < 0)
				{
					mPlayPanel.SetWarningV2("left", 3.0f);
				}
				else if (posFromLBMesh.z < 0)
				{
					mPlayPanel.SetWarningV2("bot", 3.0f);
				}
				else if (posFromRTMesh.x > 0)
				{
					mPlayPanel.SetWarningV2("right", 3.0f);
				}
				else if (posFromRTMesh.z > 0)
				{
					mPlayPanel.SetWarningV2("top", 3.0f);
				}
			}
		}
	}

	private bool CheckOverTime(float curPieceTime)
	{
		// The time limit is exceeded only when the piece time is strictly greater than it.
		return curPieceTime > CDataManager.Instance.GeneralInfo.Crusade.MacthTimeMs;
	}
	/// <summary>
	/// Returns true for an empty owner list as well.
	/// </summary>
	private bool CheckTeamOwnerDie()
	{
		List<CCharacter> entities = CEntityManager.Instance.OwnerCharacters;
		for (int i = 0; i < entities.Count; i++)
		{
			if (entities[i].GetHealth() > 0)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// A living ancient on ancient nodes or a living tower on tower nodes blocks the win. A
	/// summoned monster counts only after it has been summoned, while every other configured enemy
	/// counts while it has health, even if it has not appeared yet.
	/// </summary>
	private bool CheckTeamEnemyDie()
	{
		if(CDataManager.Instance.CrusadeMatchInfo.NodeInfo.Type == MOBA.ENodeType.Crusade_Ancient &&
			mAncient != null && mAncient.GetHealth() > 0)
		{
			return false;
		}
		if(CDataManager.Instance.CrusadeMatchInfo.NodeInfo.Type == MOBA.ENodeType.Crusade_Tower &&
			mTower != null && mTower.GetHealth() > 0)
		{
			return false;
		}
		List<CCharacter> entities = CEntityManager.Instance.EnemyCharacters;
		if(entities != null)
		{
			CNodeCharacterInfo[] monsters = CDataManager.Instance.CrusadeNodeConfig.Enemies;
			for (int i = 0; i < monsters.Length; ++i)
			{
				if(monsters[i].Extra.IsSummonedMonster)
				{
					if(monsters[i].Extra.IsSummoned && entities[i].GetHealth() > 0)
					{
						return false;
					}
				}
				else
				{
					if (entities[i].GetHealth() > 0)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true, so WaitToSendMatch moves on after one tick.
	/// </summary>
	private bool CheckSendMatchComplete()
	{
        return true;
	}

	/// <summary>
	/// Acts only while waiting to send the match; it keeps the text starting seven characters past
	/// the first "data" and drops the final two characters.
	/// </summary>
	private void OnUploadedMatch(int status, string res, object data)
    {
        if (mMatchPlaying == MOBA.EMatchPlaying.WaitToSendMatch)
        {
			int index = res.IndexOf("data") + 7;
			mUploadFile = res.Substring(index, res.Length - index - 2);
            mPlayingStep = 1;
        }
    }

    /// <summary>
    /// Returns true, so the loading indicator is hidden on the first wait-for-result tick.
    /// </summary>
    private bool CheckReceiveResultComplete(float dt)
	{
        return true;
    }

    /// <summary>
    /// Replies are "code.rest". Code 2 starts a one-second retry timer and sets step 6, and code
    /// 201 stores the part after the first dot as the ticket and sets step 3. Other codes are
    /// ignored.
    /// </summary>
    private void OnReceivedTicket(int status, string res, object data)
    {
        int code;
        if (mMatchPlaying == MOBA.EMatchPlaying.WaitToReceiveResult && int.TryParse(res.Split('.')[0], out code))
        {
            if (code == 2)
            {
                mTimerRequest.SetCountDown(1);
                mPlayingStep = 6;
                Debug.Log("OnReceivedTicket(): " + res + " [ServerBusy]");
            }
            else if (code == 201)
            {
                mTicket = res.Split('.')[1];
                mPlayingStep = 3;
                Debug.Log("OnReceivedTicket(): " + res + " [Ticket=" + mTicket + "]");
            }
        }
    }
    /// <summary>
    /// Code 210 is only logged, 211 stores the reply, and 212 stores it and marks the result as
    /// Error; replies are ignored outside the wait-for-result step.
    /// </summary>
    private void OnReceivedResult(int status, string res, object data)
    {
        if (mMatchPlaying == MOBA.EMatchPlaying.WaitToReceiveResult)
        {
            int code = -1;
            if(int.TryParse(res.Split('.')[0], out code))
            {
                if (code == 210)
                {
                    Debug.Log("OnReceivedResult(): " + res + " [ResultsNotYetComputed]");
                }
                else if (code == 212)
                {
                    Debug.Log("OnReceivedResult(): " + res + " [ResultIncorrect]");
                    mResult = res;
                    mPlayingStep = 1;
                    SetResult(MOBA.EMatchResult.Error);
                }
                else if (code == 211)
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
    }

	/// <summary>
	/// Notifies every owner and enemy character that the match ended, then returns true.
	/// </summary>
	private bool OnEndMatch()
	{
		List<CCharacter> entities = CEntityManager.Instance.OwnerCharacters;
        for (int i = 0; i < entities.Count; ++i)
        {
            entities[i].OnEndMatch();
        }

        entities = CEntityManager.Instance.EnemyCharacters;
        for (int i = 0; i < entities.Count; ++i)
        {
            entities[i].OnEndMatch();
        }

        return true;
	}

	/// <summary>
	/// Beginning prepares timers and runs the one-time appearance, boundary and fate setup. Playing
	/// steps the simulation, and the remaining states step it with zero delta while recording
	/// stops, the event runs and the post-match delay passes.
	/// </summary>
	private void _UpdatePlaying(float dt)
	{
		switch (mMatchPlaying)
		{
			//	BEGINNING OF MATCH
			case MOBA.EMatchPlaying.Beginning:
			{
				// Requires the main camera to have a parent, which is moved to the configured
				// camera position.
				Camera.main.transform.parent.localPosition = CDataManager.Instance.GameplayConfig.Only1PieceCameraPosition;
				mTimerRequest = new JCore.JTimer();
            	mTimerPlaying = new JCore.JTimer();
                mCountTimerPlaying = 0;
            	mTimerPlaying.SetCountDown(0.25f);
                mIsReceiveResultComplete = false;
                // Entry times are shifted before the first appearance check reads them.
                AdjustAppearnce();
				mMatchPlaying = MOBA.EMatchPlaying.Playing;

				UpdateBehaviourBoundary();
				UpdateFateBuff();
			}
			break;
			//	PLAYING
			case MOBA.EMatchPlaying.Playing:
			{
				CMOBA.Instance.FixedUpdate(dt);

				mTimerPlaying.Update(dt);
				if (mTimerPlaying.IsJustDone())
				{
					float curPieceTime = CMOBA.Instance.GetSimulateTime();
					// Over four 0.25 second ticks, ticks 0 and 2 check buffs, tick 1 checks the
					// end, and tick 3 updates the clock and appearances and checks the end, so the
					// end is checked every half second; warnings run on every tick.
					if (mCountTimerPlaying == 0 || mCountTimerPlaying == 2)
					{
						UpdateBuff(curPieceTime);
					}
					else if (mCountTimerPlaying == 1)
					{
						UpdateEndMatch(curPieceTime);
					}
					else if (mCountTimerPlaying == 3)
					{
                        UpdateUITime(curPieceTime);
                        UpdateAppearance(curPieceTime);
						UpdateEndMatch(curPieceTime);
					}
					UpdateWarning();
					mCountTimerPlaying = (mCountTimerPlaying + 1) % 4;
					mTimerPlaying.SetCountDown(0.25f);
				}
			}
			break;
			//	STOP RECORDING
			case MOBA.EMatchPlaying.StopRecording:
			{
				CMOBA.Instance.FixedUpdate(0);	//	STILL SIMULATING UNTIL RECORDING IS STOPPED

				CReplayManager.Instance.Stop(false, string.Empty);
				mMatchPlaying = MOBA.EMatchPlaying.OnEndMatch;
			}
			break;
			//	ON END MATCH
			case MOBA.EMatchPlaying.OnEndMatch:
			{
				CMOBA.Instance.FixedUpdate(0);
				if(OnEndMatch())
				{
					// Control passes to the event phase, which later returns here at
					// WaitToSendMatch.
					mMatchEvent = MOBA.EMatchEvent.Beginning;
					mMatchState = MOBA.EMatchState.Event;
				}
			}
			break;
			//	WAIT TO SEND MATCH
			case MOBA.EMatchPlaying.WaitToSendMatch:
			{
				CMOBA.Instance.FixedUpdate(0);	//	FORCE SIMULATING TO HAVE MORE RESULT INFORMATION
				if (CheckSendMatchComplete())
				{
					mMatchPlaying = MOBA.EMatchPlaying.WaitToReceiveResult;
				}
			}
			break;
			//	WAIT TO RECEIVE RESULT
			case MOBA.EMatchPlaying.WaitToReceiveResult:
			{
				CMOBA.Instance.FixedUpdate(0);
				if (!mIsReceiveResultComplete && CheckReceiveResultComplete(dt))
				{
					mIsReceiveResultComplete = true;
                    CUGUIManager.Instance.HideLoading();
				}

				mTimerPlaying.Update(dt);
				// IsDone, not IsJustDone, is used because the delay from UpdateEndMatch may have
				// run out during earlier states.
				if (mIsReceiveResultComplete && mTimerPlaying.IsDone())
				{
					mMatchEnding = MOBA.EMatchEnding.Beginning;
					mMatchState = MOBA.EMatchState.Ending;
				}
			}
			break;
		}
	}

    #endregion

    /// <summary>
    /// External code sets this, e.g. to Pause, to switch the handler FixedUpdate runs.
    /// </summary>
    public MOBA.EMatchState State
    {
        get { return mMatchState; }
        set { mMatchState = value; }
    }
    /// <summary>
    /// Accumulated simulation time of decided match ends since StartMatch reset it.
    /// </summary>
    public float TotalNodeTime
    {
        get { return mTotalNodeTime; }
    }

    /// <summary>
    /// Created lazily on first access; StartMatch replaces it with the instance it is called on.
    /// </summary>
    public static CCrusadeMode Instance
    {
        get
        {
            if (m_pInstance == null)
            {
                m_pInstance = new CCrusadeMode();
            }
            return m_pInstance;
        }
    }

    /// <summary>
    /// Makes this instance the singleton, switches the simulation to single mode and enters
    /// loading; the other sub-states and steps keep whatever values they already had.
    /// </summary>
    public void StartMatch()
    {
		m_pInstance = this;
        CMOBA.Instance.IsSingleMode = true;

		mMatchLoading = MOBA.EMatchLoading.Beginning;
		mMatchState = MOBA.EMatchState.Loading;
        mTotalNodeTime = 0;
    }

    /// <summary>
    /// Posts a "crusade_begin" request to "/match" with the node ID and the comma-joined hero IDs;
    /// the caller's callback travels in CustomData and is invoked by
    /// _OnCrusadeRequestMatchComplete.
    /// </summary>
    internal void OnCrusadeRequestMatch(int nodeID, string[] selectedHeroes, System.Action<int, JClientV2.JResponse> callback)
    {
        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.MOBARequestMatch;
        JClientV2.JGMManagerClient.GMRequest gmRequest = new JClientV2.JGMManagerClient.GMRequest();
        gmRequest.Callback = _OnCrusadeRequestMatchComplete;
        gmRequest.RequestPath = "/match";
        gmRequest.Payload["method"] = "crusade_begin";
        gmRequest.Payload["nodeId"] = nodeID.ToString();
        gmRequest.Payload["selectedHero"] = JCore.JTextHelper.JoinString(selectedHeroes, ',');
        gmRequest.Payload["selectedPet"] = string.Empty;
        gmRequest.CustomData = callback;
        JClientV2.JGMManagerClient.GetInstance().AddRequest(gmRequest);
    }

    /// <summary>
    /// The callback gets the transport error code with null on a failed request, -1 with null when
    /// the response does not parse, and response.Error with null when its data is not a dictionary.
    /// Otherwise it gets response.Error with the response, and each call is skipped if no callback
    /// was given.
    /// </summary>
    private void _OnCrusadeRequestMatchComplete(JClientV2.JGMManagerClient.GMResponse obj)
    {
        System.Action<int, JClientV2.JResponse> callback = obj.Request.CustomData as System.Action<int, JClientV2.JResponse>;

        if (obj.ErrorCode != JClientV2.JGMManagerClient.GMResponse.EGMResponse.Success)
        {
            if (callback != null)
            {
                callback((int)obj.ErrorCode, null);
            }
            return;
        }
        
        JClientV2.JResponse response = JClientV2.JResponse.Parse(obj.Response);
        if (response == null)
        {
            if (callback != null)
            {
                callback(-1, null);
            }
            return;
        }
        Dictionary<string, object> userInfoData = response.DecodeDataAsDic();
        if (userInfoData == null)
        {
            if (callback != null)
            {
                callback(response.Error, null);
            }
            return;
        }

        if (callback != null)
        {
            callback(response.Error, response);
        }
    }

    /// <summary>
    /// Posts a "campaign_end" request to "/match" with the match ID and replay data; the bool
    /// callback travels in CustomData.
    /// </summary>
    internal void EndCampaignMode(string matchID, string replayData, System.Action<bool> callback)
    {
        JClientV2.JGMManagerClient.GMRequest gmRequest = new JClientV2.JGMManagerClient.GMRequest();
        gmRequest.Callback = _OnCampaignEndComplete;
        gmRequest.RequestPath = "/match";
        gmRequest.Payload["method"] = "campaign_end";
        gmRequest.Payload["matchID"] = matchID;
        gmRequest.Payload["replayData"] = replayData;
        gmRequest.CustomData = callback;
        JClientV2.JGMManagerClient.GetInstance().AddRequest(gmRequest);
    }

    /// <summary>
    /// The callback gets true only when the request succeeded, the response parsed and its data
    /// decoded to a dictionary, and false at the first failed check.
    /// </summary>
    private void _OnCampaignEndComplete(JClientV2.JGMManagerClient.GMResponse obj)
    {
        System.Action<bool> callback = obj.Request.CustomData as System.Action<bool>;

        if (obj.ErrorCode != JClientV2.JGMManagerClient.GMResponse.EGMResponse.Success)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        
        JClientV2.JResponse response = JClientV2.JResponse.Parse(obj.Response);
        if (response == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        Dictionary<string, object> userInfoData = response.DecodeDataAsDic();
        if (userInfoData == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        if (callback != null)
        {
            callback(true);
        }
    }

	/// <summary>
	/// Entry point called once per fixed tick; the loading and pause handlers ignore dt.
	/// </summary>
	public void FixedUpdate(float dt)
	{
		switch (mMatchState)
		{
			case MOBA.EMatchState.Playing:	{ _UpdatePlaying(dt); }							break;
			case MOBA.EMatchState.Event:	{ _UpdateEvent(dt); }							break;
			case MOBA.EMatchState.Ending:	{ _UpdateEnding(dt); }							break;
			case MOBA.EMatchState.Loading:	{ _UpdateLoading(); }							break;
			case MOBA.EMatchState.Pause:	{ _UpdatePause(); }								break;
		}
	}

    /// <summary>
    /// Backing field for Instance, shared by the lazy getter and StartMatch.
    /// </summary>
    private static CCrusadeMode m_pInstance = null;
}
