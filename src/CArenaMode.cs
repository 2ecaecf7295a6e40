/*
 * Runs one arena match as a frame-by-frame state machine: FixedUpdate picks loading, playing,
 * pause or ending work from the match state, and each of those advances its own step enum over
 * successive calls. Loading spreads its work across frames using the shared counters
 * mLoadingFrame, mLoadingTarget and mLoadingQuantity, and most steps reset them to -1 or 0 when
 * they finish so the next step's start check sees fresh values. The step order matters because the
 * skill and passive steps read the characters that the team steps created. Playing advances the
 * simulation, checks for a win or loss once per timer countdown, and then stops the replay. Ending
 * reports the result to the server, shows a popup after the reply arrives, and queues analytics
 * events; both server calls carry the caller's callback in the request's CustomData.
 */
using UnityEngine;
using System.Collections.Generic;
using MOBA;
using JCore;

/// <summary>
/// Holds all per-match state; the static Instance property and StartMatch decide which object is
/// the shared one.
/// </summary>
public class CArenaMode
{
    /// <summary>
    /// Drives _UpdateEnding; SetResult sets it to ShowResult, and it then moves on to Tracking and
    /// stays at Ending.
    /// </summary>
    private EMatchEnding m_eEndingStep;
    private string m_sNotifyTitle;
    private string m_sNotifyContent;

    private EMatchLoading mMatchLoading;
    /// <summary>
    /// Shared by every loading step: mLoadingFrame counts calls, mLoadingTarget is the last frame
    /// (or -1 when idle) and mLoadingQuantity is the next item index for batched steps.
    /// </summary>
    private int mLoadingFrame, mLoadingTarget, mLoadingQuantity;
    private CPlayPanel mPlayPanel;
    private List<string> mListCharID;
    /// <summary>
    /// Preload lists that _LoadCharacter merges each character's entries into; the later Particle,
    /// LineRenderer and FSM loading steps then consume them in batches.
    /// </summary>
    private List<CPoolerManager.PreloadItem> mListFSM;
    private List<CPoolerManager.PreloadItem> mListParticle;
    private List<CPoolerManager.PreloadItem> mListText;
    private List<CPoolerManager.PreloadItem> mListLineRenderer;
    private List<CPoolerManager.PreloadItem> mListCharacterSound;
    /// <summary>
    /// Player level as a zero-padded three-digit string, set in the Beginning loading step and
    /// reused by both analytics reports.
    /// </summary>
    private string m_CDAccountLevel;
    /// <summary>
    /// Filled during character loading with the profile data of each hero or pet on each side; the
    /// character analytics report reads them.
    /// </summary>
    private List<JCharacter> m_CDAttackChars;
    private List<JCharacter> m_CDDefenseChars;

    private EMatchPause mMatchPause;
    private float mPrePauseScaleTime;

    private EMatchPlaying mMatchPlaying;
    private JTimer m_pCheckTimer;

    private EMatchState mGameState;
    private EMatchResult m_eGameResult;

    /// <summary>
    /// Sum of the simulation time at each end check that decided the match, added in UpdateEndGame
    /// and cast to a whole number for analytics.
    /// </summary>
    private float mTotalNodeTime;

    /// <summary>
    /// Format pattern whose {0} is filled with the quality setting's Ratio to look up a camera
    /// field-of-view override in the gameplay config.
    /// </summary>
    private string mCameraFOWKEY = "CameraFOW_Arena_{0}";

    #region Singleton

    /// <summary>
    /// Set lazily by Instance or directly by StartMatch, so whichever object starts a match becomes
    /// the shared one.
    /// </summary>
    private static CArenaMode m_pInstance = null;

    #endregion

    #region Ending
    /// <summary>
    /// Stops all 2D and 3D sound effects, stores the result both locally and on the shared match
    /// info, and arms the ending state machine by setting the step to ShowResult.
    /// </summary>
    private void SetResult(EMatchResult gameResult)
    {
        CAudioManager.Instance.StopAllSFX2D();
        CAudioManager.Instance.StopAllSFX3D(null);
        m_eGameResult = gameResult;
        CArenaMatchInfo pMatchInfo = CDataManager.Instance.ArenaMatchInfo;
        pMatchInfo.TeamAttackResult = gameResult;

        switch (gameResult)
        {
            case EMatchResult.Lose:
                pMatchInfo.TeamAttackRankUp = 0;
                break;

            case EMatchResult.Win:
                // A win stores own rank minus opponent rank; for example own rank 50 against
                // opponent rank 20 stores 30. Loss and any other result store 0.
                pMatchInfo.TeamAttackRankUp = JUserProfile.Instance.Arena.Rank - pMatchInfo.OpponentInfo.Arena.Rank;
                break;

            default:
                pMatchInfo.TeamAttackRankUp = 0;
                break;
        }

        m_sNotifyTitle = string.Empty;
        m_sNotifyContent = string.Empty;

        m_eEndingStep = EMatchEnding.ShowResult;
    }

    private EMatchResult GetResult()
    {
        return m_eGameResult;
    }

    /// <summary>
    /// Sub-step of ShowResult: -1 idle, 3 send the result, 2 wait for the server, 1 reply received
    /// and the popup can be shown.
    /// </summary>
    private int m_nEndingStep = -1;
    /// <summary>
    /// Returns true only on the call that shows the outcome popup (or on a result without a popup),
    /// which lets _UpdateEnding hide the loading screen and move on. Between sending and the reply
    /// it keeps returning false.
    /// </summary>
    private bool ShowResult(float dt)
    {
        if (m_nEndingStep == -1)
        {
            m_nEndingStep = 3;
        }

        if (m_nEndingStep == 3)
        {
            CUGUIManager.Instance.ShowLoading();
            // Reports "win" only for a Win result; Lose, Error and any other value are all sent as
            // "lose". The completion handler moves the sub-step to 1.
            OnArenaRequestResult(CDataManager.Instance.ArenaMatchInfo.MatchID, string.Empty, m_eGameResult == EMatchResult.Win ? "win" : "lose", this._OnArenaRequestResultComplete);
            // Moves to 2, where the method idles each frame until _OnArenaRequestResultComplete
            // sets the step to 1.
            m_nEndingStep--;
        }
        else if (m_nEndingStep == 2)
        {
        }
        else if (m_nEndingStep == 1)
        {
            // Resets to -1 before returning so a later match starts again from the send step.
            m_nEndingStep = -1;

            switch (m_eGameResult)
            {
                case EMatchResult.Win:
                    return CaseWin(dt);

                case EMatchResult.Lose:
                    return CaseLose(dt);

                case EMatchResult.Error:
                    return CaseCheckingWrong();

                default:
                    return true;
            }
        }

        // Reached while waiting on the server; keeps _UpdateEnding in the ShowResult step.
        return false;
    }

    /// <summary>
    /// Each outcome popup has one button wired to _OnClickClose; the dt parameter is not read.
    /// </summary>
    private bool CaseWin(float dt)
    {
        CDialog1ButtonPopup pPopup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
        pPopup.SetContent("YOU WIN", "Strong, so strong!!!", "Close");
        pPopup.SetAction(_OnClickClose);
        return true;
    }

    private bool CaseLose(float dt)
    {
        CDialog1ButtonPopup pPopup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
        pPopup.SetContent("YOU LOSE", "Your team has destroyed", "Close");
        pPopup.SetAction(_OnClickClose);
        return true;
    }

    private bool CaseCheckingWrong()
    {
        CDialog1ButtonPopup pPopup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
        pPopup.SetContent("SOMETHING WRONG", "You hacked or My code failed", "Close");
        pPopup.SetAction(_OnClickClose);
        return true;
    }

    /// <summary>
    /// Queues an "arena_end" request on the /match path with the match ID, replay data, status and
    /// replay key. The caller's callback rides along in CustomData and is invoked by
    /// _OnSendArenaResultMatchComplete.
    /// </summary>
    internal void OnArenaRequestResult(string matchID, string replayData, string status, System.Action<bool> callback, string replayKey = "")
    {
        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.ArenaRequestResult;

        JClientV2.JGMManagerClient.GMRequest request = new JClientV2.JGMManagerClient.GMRequest();
        request.Callback = this._OnSendArenaResultMatchComplete;
        request.RequestPath = "/match";
        request.Payload["method"] = "arena_end";
        request.Payload["matchID"] = matchID;
        request.Payload["replayData"] = replayData;
        request.Payload["status"] = status;
        request.Payload["replayKey"] = replayKey;
        request.CustomData = callback;

        JClientV2.JGMManagerClient.GetInstance().AddRequest(request);
    }

    /// <summary>
    /// Reports false on a transport error, an unparsable response, or data that does not decode to
    /// a dictionary. Otherwise it loads the decoded data into the user profile, syncs the online
    /// time from the response, and reports true.
    /// </summary>
    private void _OnSendArenaResultMatchComplete(JClientV2.JGMManagerClient.GMResponse obj)
    {
        // The callback is recovered from CustomData by type; the early failure paths check it for
        // null before calling.
        System.Action<bool> callback = obj.Request.CustomData as System.Action<bool>;
        if (obj.ErrorCode != JClientV2.JOnlineErrorCode.None)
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

        Dictionary<string, object> dip = response.DecodeDataAsDic();
        if (dip == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        bool va = false;
        // The true argument and the out flag belong to LoadJSON, and the flag's value is not used
        // here.
        JUserProfile.Instance.LoadJSON(dip, out va, true);
        JTimeManager.SyncOnlineTime(response);

        callback(true);
    }

    /// <summary>
    /// Moves ShowResult to its popup step whether or not the request succeeded, so a failed report
    /// still ends the match for the player.
    /// </summary>
    private void _OnArenaRequestResultComplete(bool isOK)
    {
        m_nEndingStep = 1;
        Debug.Log("end send msg to server : hero = "+JUserProfile.Instance.ListHero.Count);
        
    }

    /// <summary>
    /// Ends the action-phase audio, then shows the panel returned by popping the UI flow with
    /// "ArenaOpponentSelectionPanel".
    /// </summary>
    private void _OnClickClose()
    {
        CAudioManager.Instance.OnActionpharseEnd();
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("ArenaOpponentSelectionPanel"), true);
    }

    /// <summary>
    /// ShowResult repeats until it returns true; Tracking then runs exactly once, and Ending is a
    /// resting state.
    /// </summary>
    private void _UpdateEnding(float dt)
    {
        switch (m_eEndingStep)
        {
            case EMatchEnding.ShowResult:
                {
                    if (ShowResult(dt))
                    {
                        CUGUIManager.Instance.HideLoading();
                        m_eEndingStep = EMatchEnding.Tracking;
                    }
                }
                break;

            case EMatchEnding.Tracking:
                {
                    // Both reports only queue entries on the analytics manager; this step does not
                    // send them.
                    SendGameModeAnalyticReport();
                    SendCharacterAnalyticReport();
                    m_eEndingStep = EMatchEnding.Ending;
                }
                break;

            case EMatchEnding.Ending:
                {
                }
                break;
        }
    }

    /// <summary>
    /// Builds one game-mode analytics record from the result name, whole-number play time, node ID
    /// and tracking ID, padded account and VIP levels, and the attacking team's character IDs.
    /// </summary>
    private void SendGameModeAnalyticReport()
    {
        CArenaMatchInfo matchInfo = CDataManager.Instance.ArenaMatchInfo;

        string _event = "GameMode_Arena";
        string _t18 = GetResult().ToString();
        string _t19 = string.Empty;
        long _l23 = (long)mTotalNodeTime;
        string _t29 = matchInfo.NodeInfo._ID.ToString();
        string _t5091 = m_CDAccountLevel;
        // Pads single-digit VIP levels to two characters: VIP 5 becomes "05", VIP 12 stays "12".
        string _t5092 = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string _t30 = string.Empty;
        string _t31 = matchInfo.NodeInfo.TrackingID;

        // Joins the attack team IDs with commas and no trailing comma; IDs a, b, c give "a,b,c",
        // and an empty team gives an empty string.
        for (int i = 0; i < matchInfo.ListCharacterTeamAttack.Count; i++)
        {
            JCharacter character = matchInfo.ListCharacterTeamAttack[i];

            if (i != matchInfo.ListCharacterTeamAttack.Count - 1)
            {
                _t30 = _t30 + character._ID + ",";
            }
            else
            {
                _t30 += character._ID;
            }
        }

        CGameModeReportData gameModeReportData = new CGameModeReportData(_event, _t18, _t19, _l23, _t29, _t30, _t5091, _t5092, _t31);

        // Adds the report rule and its data to two lists, one entry each, so they stay paired by
        // position.
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportGameMode);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(gameModeReportData);
    }

    /// <summary>
    /// Reports attackers with the match result and defenders with the opposite one. Only a Win
    /// result gives defenders "Lose"; Lose and Error both give defenders "Win".
    /// </summary>
    private void SendCharacterAnalyticReport()
    {
        CArenaMatchInfo matchInfo = CDataManager.Instance.ArenaMatchInfo;

        string _t18Win = GetResult().ToString();
        string _t18Lose = _t18Win == EMatchResult.Win.ToString() ? EMatchResult.Lose.ToString() : EMatchResult.Win.ToString();
        string _t16 = "ArenaMode";
        long _l23 = (long)mTotalNodeTime;
        string _t29 = matchInfo.NodeInfo._ID.ToString();
        string _t51 = m_CDAccountLevel;
        string _t52 = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();

        ReportAnalyticCharacters(m_CDAttackChars, "Attacker(s)", _t18Win, _t16, _t29, _l23, _t51, _t52, false);
        ReportAnalyticCharacters(m_CDDefenseChars, "Defender(s)", _t18Lose, _t16, _t29, _l23, _t51, _t52, true);
    }

    /// <summary>
    /// Queues one character record per listed character, with level, grade and star as strings. The
    /// opponent flag is not read in this method.
    /// </summary>
    private void ReportAnalyticCharacters(List<JCharacter> characterList, string side, string winOrLose,
                                          string gameMode, string nodeID, long playTime, string accountLevel,
                                          string vipLevel, bool opponent)
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            string _t17 = characterList[i]._ID;
            string _t21 = characterList[i].Level.ToString();
            string _t25 = characterList[i].Grade.ToString();
            string _t26 = characterList[i].Star.ToString();
            string _t202 = string.Empty;

            // A character without Info is reported with an empty tracking ID.
            if (characterList[i].Info != null)
            {
                _t202 = characterList[i].Info.TrackingID;
            }

            // The reported ID gets a "Char_" prefix, so ID abc is sent as "Char_abc".
            _t17 = "Char_" + _t17;

            CCharacterReportData data = new CCharacterReportData();
            data.AssignValue(_t17, winOrLose, gameMode, playTime, nodeID, _t21, _t25, _t26, accountLevel, vipLevel, _t202, side);

            // As in the game-mode report, one action and one data entry are added together per
            // character.
            CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharacter);
            CAnalyticReportManager.Instance.AnalyticReportDataList.Add(data);
        }
    }

    #endregion

    #region Loading

    /// <summary>
    /// One unit of work per call. Frames 1–3 load the gameplay, skill and logic-node configs, frame
    /// 4 collects the unique character IDs of both teams, and each later frame loads one character.
    /// For example, three attackers and three defenders sharing one ID give 5 unique IDs, so the
    /// target becomes 9, frames 5–9 load indices 0–4, and the method returns true on the ninth
    /// call.
    /// </summary>
    private bool LoadConfigs()
    {
        // Relies on the Beginning step having set mLoadingTarget to -1; this is the only entry
        // point that starts the counter.
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = 4;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame == 1)
        {
            CDataManager.Instance.LoadGameplayConfig();
        }
        else if (mLoadingFrame == 2)
        {
            CDataManager.Instance.LoadSkillConfig();
        }
        else if (mLoadingFrame == 3)
        {
            CDataManager.Instance.LoadLogicNode(CDataManager.Instance.ArenaMatchInfo.NodeInfo.LogicID);
        }
        else if (mLoadingFrame == 4)
        {
            // Reuses the list if it exists; Contains keeps each ID once even when both teams field
            // the same character.
            if (mListCharID == null)
            {
                mListCharID = new System.Collections.Generic.List<string>();
            }
            else
            {
                mListCharID.Clear();
            }

            List<JCharacter> attackChars = CDataManager.Instance.ArenaMatchInfo.ListCharacterTeamAttack;
            for (int i = 0; i < attackChars.Count; i++)
            {
                if (!mListCharID.Contains(attackChars[i]._ID))
                {
                    mListCharID.Add(attackChars[i]._ID);
                }
            }

            List<JCharacter> defenseChars = CDataManager.Instance.ArenaMatchInfo.OpponentInfo.ListDefenseCharacter;
            for (int i = 0; i < defenseChars.Count; i++)
            {
                if (!mListCharID.Contains(defenseChars[i]._ID))
                {
                    mListCharID.Add(defenseChars[i]._ID);
                }
            }
            // Extends the target, so the number of frames depends on how many unique characters
            // were found.
            mLoadingTarget += mListCharID.Count;
        }
        else if (mLoadingFrame > 4)
        {
            // Frame 5 maps to index 0; the bounds check lets frames past the list do nothing.
            int index = mLoadingFrame - 5;
            if (index < mListCharID.Count)
            {
                CDataManager.Instance.LoadCharacter(mListCharID[index]);
            }
        }

        ++mLoadingFrame;
        if (mLoadingFrame > mLoadingTarget)
        {
            // Clears the ID list and returns the target to -1 so the Map and character steps start
            // with fresh counters.
            mListCharID = null;
            mLoadingTarget = -1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets the path-finding system for the node's scene graph by name and completes in one call;
    /// the returned object is not kept.
    /// </summary>
    private bool LoadPathFinding()
    {
        PathFindSystem pfs = PathFindSystem.GetInstance("NodeGraph_" + CDataManager.Instance.ArenaMatchInfo.NodeInfo.SceneID);
        return true;
    }

    /// <summary>
    /// Creates one character entity with its model and applies team, data, level and star, skill
    /// levels, position and facing; the radar component then takes the character's team. The
    /// character's particle, line-renderer and FSM preload entries are merged into the match lists,
    /// plus a sound entry.
    /// </summary>
    private CCharacter _LoadCharacter(string charID, ETeam team, int index, Vector3 pos, Vector3 lookAt, int level, int star, List<ushort> skillLevels)
    {
        CCharacterData pCharacterData = CDataManager.Instance.GetCharacterData(charID, true);
        CCharacter character1 = (CCharacter)CEntityManager.Instance.CreateObject(EEntityType.Character,
                                                                                 charID,
                                                                                 string.Empty,
                                                                                 false,
                                                                                 true,
                                                                                 true,
                                                                                 (ushort)index,
                                                                                 pCharacterData.GetModel());
        character1.SetAutoPlaySkill(true);
        character1.SetTeam(team);
        character1.SetCharacterData(pCharacterData);
        character1.ApplyLevelUp(level, star);
        character1.SetSkillLevelData(skillLevels);
        character1.SetPosition(pos);
        character1.SetTargetPoint(pos);
        // Both team loaders pass Vector3.zero, so every character turns toward the world origin.
        character1.UnityGameObject.transform.LookAt(lookAt);
        character1.CharController.RadaComponent.CurrentTeam = character1.GetTeam();

        List<CPoolerManager.PreloadItem> listParticle = CDataManager.Instance.GetPreloadParticles(charID);
        CDataManager.Instance.MergePreloadList(mListParticle, listParticle);

        List<CPoolerManager.PreloadItem> listLineRenderer = CDataManager.Instance.GetPreloadLineRenderer(charID);
        CDataManager.Instance.MergePreloadList(mListLineRenderer, listLineRenderer);

        CDataManager.Instance.MergePreloadList(mListFSM, CDataManager.Instance.GetPreloadFSM(charID));

        CPoolerManager.PreloadItem itemChar = new CPoolerManager.PreloadItem();
        // The sound preload ID is the model name up to its first underscore; model "abc_01" gives
        // "abc", and a name without an underscore is used whole.
        itemChar.ID = pCharacterData.GetModel().Split('_')[0];
        List<CPoolerManager.PreloadItem> listCharacterSound = new List<CPoolerManager.PreloadItem>();
        listCharacterSound.Add(itemChar);
        CDataManager.Instance.MergePreloadList(mListCharacterSound, listCharacterSound);

        return character1;
    }

    /// <summary>
    /// Loads one attacking character per call, using 1-based frames, so a team of N takes N calls.
    /// An empty team finishes on its first call because frame 1 already exceeds a target of 0.
    /// </summary>
    private bool LoadCharactersTeamAttack()
    {
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = CDataManager.Instance.ArenaMatchInfo.ListCharacterTeamAttack.Count;
            mLoadingFrame = 1;
        }

        // Slot i takes its spawn position from ListPosTeamAttack[i], so the config needs at least
        // as many positions as the team has characters.
        if (mLoadingFrame <= mLoadingTarget)
        {
            int i = mLoadingFrame - 1;
            List<JCharacter> listTeamAttack = CDataManager.Instance.ArenaMatchInfo.ListCharacterTeamAttack;

            JCharacter oCharacter = listTeamAttack[i];
            List<ushort> skillLevel = new List<ushort>();
            oCharacter.SetSkillLevels(skillLevel);
            // A new list is passed to SetSkillLevels and the same list is then given to the new
            // character; the 1-based frame number becomes the entity index.
            CCharacter character = _LoadCharacter(listTeamAttack[i]._ID,
                                                  ETeam.TeamA,
                                                  mLoadingFrame,
                                                  CDataManager.Instance.ArenaNodeConfig.ListPosTeamAttack[i],
                                                  Vector3.zero,
                                                  oCharacter.Level,
                                                  oCharacter.Star,
                                                  skillLevel);

            CGameUtility.ApplyAttributes(character,
                                             character.GetCharacterData().GetQualityBonus(oCharacter.Quality),
                                             oCharacter.GetGradeBonus(),
                                             oCharacter.GetItemBonus());

            CEntityManager.Instance.OwnerCharacters.Add(character);
            if (character.IsHero()) CEntityManager.Instance.OwnerHeroes.Add(character);
            else CEntityManager.Instance.OwnerPets.Add(character);

            // Picks the small, large or normal health-chase UI prefab from whether ScaleRatio is
            // below, above or exactly 1.
            if (character.ScaleRatio < 1)
            {
                CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
            }
            else if (character.ScaleRatio > 1)
            {
                CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
            }
            else
            {
                CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
            }

            // Only heroes and pets go into the analytics list; other characters still join
            // OwnerCharacters and OwnerPets above.
            if (character.IsHero() || character.IsPet())
            {
                m_CDAttackChars.Add(oCharacter);
            }
        }

        // Returning the target to -1 on completion is what lets the defense loader start its own
        // count.
        ++mLoadingFrame;
        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same per-frame flow as the attack loader, for the opponent's defense list. Characters go to
    /// TeamB and the enemy lists and use ListPosTeamDefense for their positions.
    /// </summary>
    private bool LoadCharactersTeamDefense()
    {
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = CDataManager.Instance.ArenaMatchInfo.OpponentInfo.ListDefenseCharacter.Count;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame <= mLoadingTarget)
        {
            int i = mLoadingFrame - 1;
            JCharacter oCharacter = CDataManager.Instance.ArenaMatchInfo.OpponentInfo.ListDefenseCharacter[i];
            List<ushort> skillLevel = new List<ushort>();
            oCharacter.SetSkillLevels(skillLevel);
            CCharacter character = _LoadCharacter(CDataManager.Instance.ArenaMatchInfo.OpponentInfo.ListDefenseCharacter[i]._ID,
                                                  ETeam.TeamB,
                                                  mLoadingFrame,
                                                  CDataManager.Instance.ArenaNodeConfig.ListPosTeamDefense[i],
                                                  Vector3.zero,
                                                  oCharacter.Level,
                                                  oCharacter.Star,
                                                  skillLevel);

            CGameUtility.ApplyAttributes(character,
                                             character.GetCharacterData().GetQualityBonus(oCharacter.Quality),
                                             oCharacter.GetGradeBonus(),
                                             oCharacter.GetItemBonus());

            CEntityManager.Instance.EnemyCharacters.Add(character);
            if (character.IsHero()) CEntityManager.Instance.EnemyHeroes.Add(character);
            else CEntityManager.Instance.EnemyPets.Add(character);

            if (character.ScaleRatio < 1)
            {
                CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
            }
            else if (character.ScaleRatio > 1)
            {
                CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
            }
            else
            {
                CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
            }

            if (character.IsHero() || character.IsPet())
            {
                m_CDDefenseChars.Add(oCharacter);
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
    /// Fills every character's skill slots from the loaded skill component data, five characters
    /// per call. Ten characters give a target of 2: frames 0 and 1 handle indices 0–4 and 5–9,
    /// frame 2 handles none, and the fourth call returns true.
    /// </summary>
    private bool LoadSkill()
    {
        // With no skill component data the step is skipped; the debug log only prints "null".
        if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
        {
            Debug.Log("null");
            return true;
        }

        int countPerFrame = 5;

        // Starts only when the previous step left mLoadingTarget at -1; later calls just advance
        // the frame.
        if (mLoadingTarget == -1)
        {
            CPoolerSkill.GetInstance();
            mLoadingTarget = CEntityManager.Instance.Characters.Count / countPerFrame;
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

        // Caps the batch at the character count, so the last batch may be short or empty.
        int maxQuantity = mLoadingQuantity + countPerFrame;
        if (maxQuantity > CEntityManager.Instance.Characters.Count)
        {
            maxQuantity = CEntityManager.Instance.Characters.Count;
        }

        List<uint> listSkillID = null;

        CCharacter character = null;
        CCharacterController charCtrl = null;

        for (int i = mLoadingQuantity; i < maxQuantity; i++)
        {
            character = CEntityManager.Instance.Characters[i];
            if (character == null)
            {
                mLoadingQuantity++;
                continue;
            }
            charCtrl = character.CharController;
            if (charCtrl == null)
            {
                mLoadingQuantity++;
                continue;
            }

            // For each skill ID, one null slot is appended and then filled by SetSkillComponent
            // for every component whose SkillID matches. If nothing matches, the slot stays null.
            // Slot j lines up with list index j only when the list started empty.
            listSkillID = character.GetCharacterData().GetSkillID();
            for (int j = 0; j < listSkillID.Count; j++)
            {
                character.SkillComponentDataList.Add(null);
                for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
                {
                    if (CDataManager.Instance.ListSkillComponentData[k].SkillID == listSkillID[j])
                    {
                        character.SetSkillComponent(j, CDataManager.Instance.ListSkillComponentData[k]);
                    }
                }
            }
            mLoadingQuantity++;
        }
        return false;
    }

    /// <summary>
    /// Appends gem-tablet abilities to each hero after the slots it already has, five heroes per
    /// call. Owner and enemy heroes are walked as one combined sequence.
    /// </summary>
    private bool LoadExtraSkill()
    {
        if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
        {
            return true;
        }

        int countPerFrame = 5;

        if (mLoadingTarget == -1)
        {
            // The combined hero count divided by five gives the last frame index, using the same
            // batching rule as LoadSkill.
            mLoadingTarget = (CEntityManager.Instance.OwnerHeroes.Count + CEntityManager.Instance.EnemyHeroes.Count) / countPerFrame;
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

        int maxQuantity = mLoadingQuantity + countPerFrame;
        if (maxQuantity > (CEntityManager.Instance.OwnerHeroes.Count + CEntityManager.Instance.EnemyHeroes.Count))
        {
            maxQuantity = CEntityManager.Instance.OwnerHeroes.Count + CEntityManager.Instance.EnemyHeroes.Count;
        }

        int currentHaveSkill = 0;

        List<uint> listSkillID = null;
        List<ushort> listSkillLevel = null;

        CCharacter character = null;

        for (int i = mLoadingQuantity; i < maxQuantity; i++)
        {

            // Indices below the owner count are owner heroes; the rest are shifted into the enemy
            // list, so with 3 owner heroes index 4 is enemy hero 1.
            if (i < CEntityManager.Instance.OwnerHeroes.Count)
            {
                character = CEntityManager.Instance.OwnerHeroes[i];
            }
            else
            {
                character = CEntityManager.Instance.EnemyHeroes[i - CEntityManager.Instance.OwnerHeroes.Count];
            }
            // Counted before the checks below, so skipped heroes still advance the batch position.
            mLoadingQuantity++;
            if (character == null)
            {
                continue;
            }
            // Owner heroes are matched by Name in the user profile; enemy heroes by Name against
            // the defense list's IDs. Heroes with no match or no gem tablet get no extra slots.
            JCharacter profileCharacter = i < CEntityManager.Instance.OwnerHeroes.Count ? JUserProfile.Instance.GetCharacter(character.Name)
                : CDataManager.Instance.ArenaMatchInfo.OpponentInfo.ListDefenseCharacter.Find(c => c._ID == character.Name);
            if (profileCharacter == null)
            {
                continue;
            }
            if (profileCharacter.GemTabletData == null)
            {
                continue;
            }


            // Extra abilities start after the existing slots: a hero with 4 slots and 2 abilities
            // fills slots 4 and 5, each at the level from ListAbilityLevel at the same position.
            currentHaveSkill = character.SkillComponentDataList.Count;

            listSkillID = profileCharacter.GemTabletData.ListAbilityID;
            listSkillLevel = profileCharacter.GemTabletData.ListAbilityLevel;
            for (int j = 0; j < listSkillID.Count; j++)
            {
                character.SkillComponentDataList.Add(null);
                for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
                {
                    if (CDataManager.Instance.ListSkillComponentData[k].SkillID == listSkillID[j])
                    {
                        CSkillComponentData oSC = CDataManager.Instance.ListSkillComponentData[k];
                        character.SetSkillComponent(j + currentHaveSkill, oSC, listSkillLevel[j]);
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Calls InitPassiveSkill(0) on each character controller, five characters per call, with the
    /// same frame and batch rules as LoadSkill. The step is skipped when there is no skill
    /// component data.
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
            mLoadingFrame++;
        }

        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            mLoadingQuantity = 0;
            return true;
        }

        int maxQuantity = mLoadingQuantity + countPerFrame;
        if (maxQuantity > CEntityManager.Instance.Characters.Count)
        {
            maxQuantity = CEntityManager.Instance.Characters.Count;
        }

        CCharacter character = null;
        CCharacterController charCtrl = null;

        for (int i = mLoadingQuantity; i < maxQuantity; i++)
        {
            character = CEntityManager.Instance.Characters[i];
            if (character == null)
            {
                mLoadingQuantity++;
                continue;
            }
            charCtrl = character.CharController;
            if (charCtrl == null)
            {
                mLoadingQuantity++;
                continue;
            }

            charCtrl.InitPassiveSkill(0);
            mLoadingQuantity++;
        }

        return false;
    }

    /// <summary>
    /// Touches the projectile pooler and two projectile lookups once and completes in a single
    /// call.
    /// </summary>
    private bool LoadProjectile()
    {
        CPoolerProjectile.GetInstance();
        JParticleUtility.GetInfoProjectile(0);
        JParticleUtility.GetEntityProjectile("0");
        return true;
    }

    /// <summary>
    /// Preloads up to 30 particle entries per call, starting at mLoadingQuantity. It finishes on
    /// the first call where PreloadParticles returns false, and leaves the counters as they are.
    /// </summary>
    private bool LoadParticle()
    {
        int countPerFrame = 30;

        // Starts from the quantity the passive-skill step reset to 0.
        if (!CPoolerManager.Instance.PreloadParticles(mListParticle, mLoadingQuantity, countPerFrame))
        {
            return true;
        }

        mLoadingQuantity += countPerFrame;
        return false;
    }

    /// <summary>
    /// Fetches the UI text preload list on its first call, then preloads five entries per call
    /// until PreloadTexts returns false. mLoadingTarget is used only as a started flag here.
    /// </summary>
    private bool LoadText()
    {
        if (mLoadingTarget == -1)
        {
            mListText = CDataManager.Instance.GetPreloadUGUI();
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
    /// Preloads the line-renderer list merged during character loading, 15 per call, with the same
    /// started-flag pattern as LoadText.
    /// </summary>
    private bool LoadLineRenderer()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }
        int countPerFrame = 15;

        if (!CPoolerManager.Instance.PreloadLineRenderers(mListLineRenderer, mLoadingQuantity, countPerFrame))
        {
            mLoadingTarget = -1;
            return true;
        }

        mLoadingQuantity += countPerFrame;
        return false;
    }

    /// <summary>
    /// Preloads the merged FSM list, 10 per call, until PreloadFSM returns false.
    /// </summary>
    private bool LoadFSM()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }
        int countPerFrame = 10;

        if (!CPoolerManager.Instance.PreloadFSM(mListFSM, mLoadingQuantity, countPerFrame))
        {
            mLoadingTarget = -1;
            // Also resets mLoadingFrame to -1, which LoadAudio checks to start its own count.
            mLoadingFrame = -1;
            return true;
        }

        mLoadingQuantity += countPerFrame;
        return false;
    }

    /// <summary>
    /// Two calls: the first sets up background music, the second clears the sound-effect and voice
    /// clip caches.
    /// </summary>
    private bool LoadAudio()
    {
        if (mLoadingFrame < 0)
        {
            mLoadingTarget = 2;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame == 1)
        {
            if (CUserCache.GetVolumeMusic() > 0)
            {
                CAudioManager.Instance.ClearAllMusicClip();

                // BGMusic holds track names separated by '|'. With at least two names, the first
                // plays now and the second is queued next with the first named after it; with
                // fewer, nothing plays. Music is skipped entirely when the music volume is 0.
                string[] arrBackground = CDataManager.Instance.ArenaMatchInfo.NodeInfo.BGMusic.Split('|');
                if (arrBackground.Length >= 2)
                {
                    CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH,
                            arrBackground[0],
                            1f,
                            0,
                            false,
                            CDataManager.BGM_MUSIC_BASE_PATH,
                            arrBackground[1]);

                    CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH,
                                                        arrBackground[1],
                                                        0f,
                                                        1f,
                                                        true,
                                                        CDataManager.BGM_MUSIC_BASE_PATH,
                                                        arrBackground[0]);
                }
            }
        }
        else if (mLoadingFrame == 2)
        {
            CAudioManager.Instance.ClearAllSFXClip();
            CAudioManager.Instance.ClearAllVoiceClip();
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
    /// Runs one loading step per fixed update and moves to the next step when that step returns
    /// true, so the order of cases is the load order. The Ending case switches the match to
    /// Playing.
    /// </summary>
    private void _UpdateLoading()
    {
        switch (mMatchLoading)
        {
            case EMatchLoading.Beginning:
                {
                    // Moves the camera's parent back to the origin before anything is placed in
                    // the scene.
                    Camera.main.transform.parent.position = Vector3.zero;

                    // Seeds the shared random generator from the match info before any character
                    // is created, so later random draws follow from that seed.
                    CGameUtility.SetRandomSeed(CDataManager.Instance.ArenaMatchInfo.RandomSeed);
                    mListCharID = new List<string>();
                    mListParticle = new List<CPoolerManager.PreloadItem>();
                    mListText = new List<CPoolerManager.PreloadItem>();
                    mListLineRenderer = new List<CPoolerManager.PreloadItem>();
                    mListFSM = new List<CPoolerManager.PreloadItem>();
                    mListCharacterSound = new List<CPoolerManager.PreloadItem>();
                    mLoadingFrame = -1;
                    mLoadingTarget = -1;

                    mMatchLoading = EMatchLoading.Config;

                    // Pads the level to three digits: 7 becomes "007", 42 becomes "042", and 150
                    // stays "150".
                    m_CDAccountLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
                    m_CDAccountLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : m_CDAccountLevel;
                    m_CDAttackChars = new List<JCharacter>();
                    m_CDDefenseChars = new List<JCharacter>();
                }
                break;

            case EMatchLoading.Config:
                {
                    if (LoadConfigs())
                    {
                        mMatchLoading = EMatchLoading.Map;
                    }
                }
                break;

            case EMatchLoading.Map:
                {
                    if (LoadPathFinding())
                    {
                        mMatchLoading = EMatchLoading.CharTeamA;
                    }
                }
                break;

            case EMatchLoading.CharTeamA:
                {
                    if (LoadCharactersTeamAttack())
                    {
                        mMatchLoading = EMatchLoading.CharTeamB;
                    }
                }
                break;

            case EMatchLoading.CharTeamB:
                {
                    if (LoadCharactersTeamDefense())
                    {
                        mMatchLoading = EMatchLoading.Skill;
                    }
                }
                break;

            case EMatchLoading.Skill:
                {
                    if (LoadSkill())
                    {
                        mMatchLoading = EMatchLoading.ExtraSkill;
                    }
                }
                break;

            case EMatchLoading.ExtraSkill:
                {
                    if (LoadExtraSkill())
                    {
                        mMatchLoading = EMatchLoading.PassiveSkill;
                    }
                }
                break;

            case EMatchLoading.PassiveSkill:
                {
                    if (LoadPassiveSkill())
                    {
                        mMatchLoading = EMatchLoading.Projectile;
                    }
                }
                break;

            case EMatchLoading.Projectile:
                {
                    if (LoadProjectile())
                    {
                        mMatchLoading = EMatchLoading.Particle;
                    }
                }
                break;

            case EMatchLoading.Particle:
                {
                    if (LoadParticle())
                    {
                        mMatchLoading = EMatchLoading.Text;
                    }
                }
                break;

            case EMatchLoading.Text:
                {
                    if (LoadText())
                    {
                        mMatchLoading = EMatchLoading.LineRenderer;
                    }
                }
                break;

            case EMatchLoading.LineRenderer:
                {
                    if (LoadLineRenderer())
                    {
                        mMatchLoading = EMatchLoading.FSM;
                    }
                }
                break;

            case EMatchLoading.FSM:
                {
                    if (LoadFSM())
                    {
                        mMatchLoading = EMatchLoading.Audio;
                    }
                }
                break;

            case EMatchLoading.Audio:
                {
                    if (LoadAudio())
                    {
                        mMatchLoading = EMatchLoading.Ending;
                    }
                }
                break;

            case EMatchLoading.Ending:
                {
                    // Applies any config field-of-view override, takes the play panel, and starts
                    // hiding its background; the piece label is always "1/1" in arena.
                    UpdateCameraFOV();
                    mPlayPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
                    mPlayPanel.HideBackground(1f);
                    mPlayPanel.SetPiece("1/1");

                    mMatchPlaying = EMatchPlaying.Beginning;
                    // From here FixedUpdate runs _UpdatePlaying, starting at its Beginning step.
                    mGameState = EMatchState.Playing;
                    break;
                }
        }
    }

    /// <summary>
    /// Sets the main camera's field of view from the config entry keyed by the current quality
    /// ratio, only when that entry exists. float.Parse throws if the stored text is not a number.
    /// </summary>
    private void UpdateCameraFOV()
    {
        string key = string.Format(mCameraFOWKEY, JAutoQualitySetting.GetInstance().Ratio);

        if (CDataManager.Instance.GameplayConfig.IsFieldExit(key))
        {
            float fow = float.Parse(CDataManager.Instance.GameplayConfig.GetField(key));
            Camera.main.fieldOfView = fow;
        }
    }

    #endregion

    #region Pausing

    /// <summary>
    /// _UpdatePause does nothing while this is Pause, so it has to be set back to Beginning for a
    /// later pause to show the dialog again.
    /// </summary>
    public EMatchPause PauseStep
    {
        get { return mMatchPause; }
        set { mMatchPause = value; }
    }

    /// <summary>
    /// Yes restores normal time scale and leaves for the opponent selection panel.
    /// </summary>
    private void _ClickButtonYes()
    {
        Time.timeScale = 1f;

        CAudioManager.Instance.OnActionpharseEnd();
        CUGUIManager.Instance.ShowPanelOfScene("ArenaOpponentSelectionPanel", true);
    }

    /// <summary>
    /// No restores time scale 1 and resumes play; the pause step itself stays at Pause.
    /// </summary>
    private void _ClickButtonNo()
    {
        Time.timeScale = 1f;
        mGameState = EMatchState.Playing;
    }

    private void _UpdatePause()
    {
        switch (mMatchPause)
        {
            case EMatchPause.Beginning:
                {
                    CDialog2ButtonsPopup pPopup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup");
                    pPopup.SetContent("CONFIRM", "Do you want to quit?", "No", "Yes");
                    pPopup.SetAction(_ClickButtonNo, _ClickButtonYes);

                    // Freezes scaled time while the quit dialog is open; the earlier scale is kept
                    // in mPrePauseScaleTime.
                    mPrePauseScaleTime = Time.timeScale;
                    Time.timeScale = 0f;
                    mMatchPause = EMatchPause.Pause;
                }
                break;

            case EMatchPause.Pause:
                {
                }
                break;
        }
    }

    #endregion

    #region Playing Step
    /// <summary>
    /// Shows the remaining time: the difference from LimitedTime is cast to int and then
    /// integer-divided by 1000. A limit of 90000 at time 30500 shows 59.
    /// </summary>
    private void UpdateUITime(float curTime)
    {
        int time = (int)(CDataManager.Instance.ArenaNodeConfig.LimitedTime - curTime) / 1000;
        mPlayPanel.SetTime(CGameUtility.ConvertTime(time));
    }

    /// <summary>
    /// Loss is checked before win, so running out of time or losing the whole own team ends in a
    /// loss even if the enemies are also all dead. The countdown before switching to Ending is 1
    /// for a loss and 2 for a win.
    /// </summary>
    private void UpdateEndGame(float curTime)
    {
        if (_CheckEndTime(curTime) || _CheckTeamOwnerDie())
        {
            m_pCheckTimer.SetCountDown(1f);
            mMatchPlaying = EMatchPlaying.StopRecording;
            this.SetResult(EMatchResult.Lose);
            // Adds the simulation time at the deciding check to the total reported in analytics.
            mTotalNodeTime += curTime;
        }
        else if (_CheckTeamEnemyDie())
        {
            m_pCheckTimer.SetCountDown(2f);
            mMatchPlaying = EMatchPlaying.StopRecording;
            this.SetResult(EMatchResult.Win);
            mTotalNodeTime += curTime;
        }
    }

    private bool _CheckEndTime(float curTime)
    {
        return curTime >= CDataManager.Instance.ArenaNodeConfig.LimitedTime;
    }

    /// <summary>
    /// Returns false as soon as one owner character has health above 0; an empty list counts as all
    /// dead.
    /// </summary>
    private bool _CheckTeamOwnerDie()
    {
        List<CCharacter> listOwnerChar = CEntityManager.Instance.OwnerCharacters;
        for (int i = 0; i < listOwnerChar.Count; ++i)
        {
            if (listOwnerChar[i].GetHealth() > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same rule for the enemy list; an empty enemy list counts as a win once the own-team check
    /// passes.
    /// </summary>
    private bool _CheckTeamEnemyDie()
    {
        List<CCharacter> listEnemyChar = CEntityManager.Instance.EnemyCharacters;
        for (int i = 0; i < listEnemyChar.Count; ++i)
        {
            if (listEnemyChar[i].GetHealth() > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Beginning sets up the clock and camera; Playing steps the simulation and checks the end
    /// conditions whenever the timer finishes; StopRecording and UploadReplay then pass in turn;
    /// and WaitToEnding keeps the simulation running until the countdown set by UpdateEndGame
    /// finishes, then switches to Ending.
    /// </summary>
    private void _UpdatePlaying(float dt)
    {
        switch (mMatchPlaying)
        {
            case EMatchPlaying.Beginning:
                {
                    // Time 0 shows the full time limit before the first check.
                    UpdateUITime(0);
                    Camera.main.transform.parent.localPosition = CDataManager.Instance.GameplayConfig.Only1PieceCameraPosition;
                    m_pCheckTimer = new JTimer();
                    mMatchPlaying = EMatchPlaying.Playing;
                }
                break;

            // The check timer starts without a countdown set here, so its first IsJustDone depends
            // on JTimer's behaviour; after each check it is armed for another second.
            case EMatchPlaying.Playing:
                {
                    CMOBA.Instance.FixedUpdate(dt);
                    m_pCheckTimer.Update(dt);

                    if (m_pCheckTimer.IsJustDone())
                    {
                        float curTime = CMOBA.Instance.GetSimulateTime();
                        UpdateUITime(curTime);
                        UpdateEndGame(curTime);
                        // Re-arms the check timer even after UpdateEndGame set its own countdown
                        // and switched to StopRecording, so this countdown replaces that one.
                        m_pCheckTimer.SetCountDown(1f);
                    }
                }
                break;

            // Steps the simulation once with zero time, then stops the replay recorder.
            case EMatchPlaying.StopRecording:
                {
                    CMOBA.Instance.FixedUpdate(0);
                    CReplayManager.Instance.Stop(false, string.Empty, null);
                    mMatchPlaying = EMatchPlaying.UploadReplay;
                }
                break;

            case EMatchPlaying.UploadReplay:
                {
                    mMatchPlaying = EMatchPlaying.WaitToEnding;
                }
                break;
            // The simulation keeps running so the final moments stay visible until the countdown
            // ends.
            case EMatchPlaying.WaitToEnding:
                {
                    CMOBA.Instance.FixedUpdate(dt);
                    m_pCheckTimer.Update(dt);

                    if (m_pCheckTimer.IsJustDone())
                    {
                        mGameState = EMatchState.Ending;
                    }
                }
                break;
        }
    }

    #endregion

    public EMatchState State
    {
        get { return mGameState; }
        set { mGameState = value; }
    }

    public float TotalNodeTime
    {
        get { return mTotalNodeTime; }
    }

    /// <summary>
    /// Creates the instance on first access if neither this property nor StartMatch has set one.
    /// </summary>
    public static CArenaMode Instance
    {
        get
        {
            if (m_pInstance == null)
            {
                m_pInstance = new CArenaMode();
            }
            return m_pInstance;
        }
    }

    /// <summary>
    /// Makes this object the shared instance and resets loading, state and total time; the next
    /// FixedUpdate begins loading.
    /// </summary>
    public void StartMatch()
    {
        m_pInstance = this;
        mMatchLoading = MOBA.EMatchLoading.Beginning;
        mGameState = EMatchState.Loading;
        mTotalNodeTime = 0;
    }

    /// <summary>
    /// Queues an "arena_begin" request on the /match path for the target player, with the selected
    /// character IDs joined by commas, for example "a,b".
    /// </summary>
    internal void OnArenaRequestMatch(string targetJID, string[] selectedCharacters, System.Action<int, JClientV2.JResponse> callback)
    {
        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.ArenaRequestMatch;

        JClientV2.JGMManagerClient.GMRequest request = new JClientV2.JGMManagerClient.GMRequest();
        request.Callback = this._OnRequestArenaMatchComplete;
        request.RequestPath = "/match";
        request.Payload["method"] = "arena_begin";
        request.Payload["targetjid"] = targetJID;
        request.Payload["selectedCharacter"] = JTextHelper.JoinString(selectedCharacters, ',');
        request.CustomData = callback;

        JClientV2.JGMManagerClient.GetInstance().AddRequest(request);
    }

    /// <summary>
    /// Reports the transport error code on a network failure, -1 when the response cannot be
    /// parsed, and the response's error with no response when the data is not a dictionary.
    /// Otherwise it reports the response's error together with the parsed response.
    /// </summary>
    private void _OnRequestArenaMatchComplete(JClientV2.JGMManagerClient.GMResponse obj)
    {
        System.Action<int, JClientV2.JResponse> callback = obj.Request.CustomData as System.Action<int, JClientV2.JResponse>;
        if (obj.ErrorCode != JClientV2.JOnlineErrorCode.None)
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

        Dictionary<string, object> dip = response.DecodeDataAsDic();
        if (dip == null)
        {
            if (callback != null)
            {
                callback(response.Error, null);
            }
            return;
        }

        callback(response.Error, response);
    }

    /// <summary>
    /// Called every fixed step; the match state picks the update. The Pause state runs only the
    /// quit dialog and does not step the simulation.
    /// </summary>
    public void FixedUpdate(float dt)
    {
        switch (mGameState)
        {
            case EMatchState.Playing:
                _UpdatePlaying(dt);
                break;

            case EMatchState.Ending:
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

}
