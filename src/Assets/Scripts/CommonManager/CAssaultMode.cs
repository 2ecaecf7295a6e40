/*
 * Runs one tactical-arena match as a singleton state machine that FixedUpdate advances once per
 * tick. Loading builds the match in small per-frame steps, Playing runs the simulation and checks
 * for win or loss, and Ending reports the result to the server, shows a popup and queues
 * analytics. Loading reads the selected attacker team and the defender's node from CDataManager,
 * spawns characters through CEntityManager, and fills shared preload lists that the later pool
 * stages consume, so the stage order matters. The multi-frame Load* steps share mLoadingFrame,
 * mLoadingTarget and mLoadingQuantity, and leave mLoadingTarget at -1 when they finish so the next
 * step knows to initialise.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JCore;
using JCore.MiniJSON;
using JClientV2;

/// <summary>
/// Chế độ Vòng đấu chiến thuật
/// </summary>
public class CAssaultMode
{
	#region VARIABLE
	
    // Kết thúc
    private MOBA.EMatchEnding mMatchEnding;
    /// <summary>
    /// A value of -1 means LoadResult has not started. It then counts 4 → 3 → 2 → 1 and goes back
    /// to -1 once the result popup is shown. Step 2 is a pure wait that only
    /// _OnAssaultEndMatchComplete ends, by setting the step to 1.
    /// </summary>
    private int mEndingStep = -1;

    // Kết quả trận đấu
    private MOBA.EMatchResult mMatchResult;

    // Số lượng quân thủ thành, không tính hỗ trợ
    private int mNumRealDefender;

    // Trạng thái của các tướng
    private List<JCharacterStatus> mListAttackerStatus;
    /// <summary>
    /// Both status lists are rebuilt at LoadResult step 4 and sent as the "mc" and "npc" arrays of
    /// the end-match payload. _OnClickRetry resends these same lists, so they must not be cleared
    /// while a retry is still possible.
    /// </summary>
    private List<JCharacterStatus> mListDefenderStatus;

    // Thông báo kết thúc chiến dịch
    private bool mIsEndCampaign;

    // Lấy thông tin cho Popup kết quả
    private string mMyName;
    /// <summary>
    /// These name, avatar, league and rank fields are filled at LoadResult step 3 only when
    /// CDataManager.Instance.IsMyGame is true. They are read only by the victory popup at step 1.
    /// </summary>
    private string mEnemyName;
    private int mMyAvatar;
    private int mEnemyAvatar;
    private int mLeagueID;
    /// <summary>
    /// Set at LoadResult step 3. For the player's own game it is replaced by JUserProfile's
    /// Assault.Rank when the campaign-end response succeeds, which can happen after step 3 has
    /// already run.
    /// </summary>
    private int mNewRank;
    private int mOldRank;

    // Đường dẫn đến Key Camera FOW
    private string mCameraFOWKEY = "CameraFOW_Moba_{0}";

    // Loading
    private MOBA.EMatchLoading mMatchLoading;
    /// <summary>
    /// Position inside the current loading step. Fixed-length steps count from 1. The batched skill
    /// steps count from 0, one frame per batch of five characters.
    /// </summary>
    private int mLoadingFrame;
    /// <summary>
    /// -1 means no step is in progress. A step's first call sets it to a frame total, a batch
    /// count, or just 1 as a started flag, and the step sets it back to -1 when it returns true.
    /// </summary>
    private int mLoadingTarget;
    /// <summary>
    /// Index of the next item for the batched steps. It advances by 5 per frame for the pool
    /// preload steps and by one per visited character in the skill steps.
    /// </summary>
    private int mLoadingQuantity;

    /// <summary>
    /// Fetched when loading ends. It is later used for the timer text, assistant warnings and the
    /// intro background fade, so the Playing stage must not run before the loading Ending step.
    /// </summary>
    private CPlayPanel mPlayPanel;

    // Danh sách đang lưu những tướng đã được load tinh thể
    private List<string> mListCharID;

    // Danh sách đang lưu những tướng đã được load 
    private List<int> mListDefenseAssistant;
    /// <summary>
    /// Kept in step with mListDefenseAssistant: entry i is the spawn position for assistant i,
    /// taken from the direction of the node that supplies it.
    /// </summary>
    private List<Vector3> mListPosDefenseAssistant;

    // Danh sách đang lưu những prefab đã được load
    private List<CPoolerManager.PreloadItem> mListFSM;
    /// <summary>
    /// Each of these lists is merged per character in _LoadCharacter, so team loading must finish
    /// before the Particle, LineRenderer and FSM stages read them. mListText is instead replaced
    /// wholesale by LoadUGUI.
    /// </summary>
    private List<CPoolerManager.PreloadItem> mListParticle;
    private List<CPoolerManager.PreloadItem> mListText;
    private List<CPoolerManager.PreloadItem> mListLineRenderer;

    /// <summary>
    /// Gets one entry per character: a hero adds its full ID, and any other unit adds the part of
    /// its ID before the first underscore.
    /// </summary>
    private List<CPoolerManager.PreloadItem> mListCharacterSounds;

    // GameObject sàn thi đấu
    private GameObject m_AssaultPiece;

    // Dictionary chứa danh sách những skill đã tặng cho nhân vật này
    private Dictionary<ushort, List<uint>> mCharAddedSkillIDDic;

    // String Analytic
    private string m_CDAccountLevel;
    /// <summary>
    /// Holds the JCharacter data of attacker heroes and pets loaded in LoadTeamAttack. The
    /// assistants list and the opponents list below feed the same analytics reports; opponents come
    /// from LoadTeamDefense only, so tower, cannon and assistant units never appear there.
    /// </summary>
    private List<JCharacter> m_CDAttackChars;
    private List<JCharacter> m_CDAttackAssistants;
    private List<JCharacter> m_CDOpponentChars;

    // Đang chơi
    private MOBA.EMatchPlaying mMatchPlaying;

    // Đếm giờ
    private JTimer mTimerPlaying;

    // Đang là lúc full process
    private bool mIsFullProcess;

    // Thông tin được bố trí của bên thủ thành
    private JAssaultDefenseInfo mDefenseInfo;

    // Số đơn vị kiểm tra lũ
    private int mNumCheck;	//dem toi bao nhieu cai thi check

    // Vị trị lũ trong danh sách đã được bố trí
    private int mAssistantIndex;

    // Tổng số đơn vị
    private int mTotalUnit;

    // Số đơn vị kiểm tra tại hiện tại
    private int mLocalNumCheck;

    // Số đồng đội đã chết
    private int mNumDeadTeammate;

    /// <summary>
    /// Both boundary markers are created together by UpdateBehaviourBoundary. While both are null,
    /// every intro frame tries again.
    /// </summary>
    private GameObject mLeftBotGO;
    private GameObject mRightTopGO;

    // Trạng thái của trận đấu
    private MOBA.EMatchState mMatchState;

    #endregion
	
    #region UTILITY

    /// <summary>
    /// FixedUpdate reads this on every tick, so assigning it from outside switches which sub-update
    /// runs next.
    /// </summary>
    public MOBA.EMatchState State
    {
        get { return mMatchState; }
        set { mMatchState = value; }
    }
    #endregion
    #region INITIALIZE
    /// <summary>
    /// StartMatch overwrites this with the object it is called on, so a separately constructed
    /// instance becomes the shared one.
    /// </summary>
    private static CAssaultMode mInstance = null;

    /// <summary>
    /// Creates a new CAssaultMode on first access when none exists.
    /// </summary>
    public static CAssaultMode Instance
    {
        get
        {
            if (mInstance == null)
                mInstance = new CAssaultMode();

            return mInstance;
        }
    }
	
    // Khởi động
    public void StartMatch()
    {
        // Setting loading to Beginning makes the next FixedUpdate rebuild every per-match list and
        // reset the loading counters. Call this before ticking a new match.
        mInstance = this;

        mMatchLoading = MOBA.EMatchLoading.Beginning;
        mMatchState = MOBA.EMatchState.Loading;
    }
    #endregion
    #region PROCESS
    /// <summary>
    /// Queues a NewArenaStartMatch action on JAccount and flushes it. The selected hero indexes go
    /// out as one string, built by CGameUtility with '|' as the separator. The callback receives
    /// the flush's bool outcome.
    /// </summary>
    public void OnAssaultRequestMatch(string mainMatchID, string targetNode, int[] selectedIndexes, Action<bool> callback)
    {
        // Update thông tin
        JOnlineAction onlineAction = new JOnlineAction();
        onlineAction.Action = EOnlineAction.NewArenaStartMatch;
        onlineAction.Data["targetNode"] = targetNode;
        onlineAction.Data["selectedHeros"] = CGameUtility.ConvertArrayIntToString(selectedIndexes, '|');
        JAccount.Instance.AddOnlineAction(onlineAction);
        JAccount.Instance.FlushAction(callback);
    }
    /// <summary>
    /// Exactly one sub-update runs per tick, chosen by mMatchState, and any other state does
    /// nothing. dt reaches playing and ending only; loading ignores it and advances one step per
    /// call, so loading takes a number of frames rather than a span of time.
    /// </summary>
    public void FixedUpdate(float dt)
    {
        switch (mMatchState)
        {
            case MOBA.EMatchState.Playing:
                _UpdatePlaying(dt);
                break;
            case MOBA.EMatchState.Ending:
                _UpdateEnding(dt);
                break;
            case MOBA.EMatchState.Loading:
                _UpdateLoading();
                break;
        }
    }
    #endregion
    #region ENDING
    /// <summary>
    /// Called from UpdateEndGame while the match is still Playing. The ShowResult value it sets is
    /// acted on only after WaitToEnding switches mMatchState to Ending. Stopping 2D and 3D effects
    /// first silences combat sounds before the result flow starts.
    /// </summary>
    private void SetResult(MOBA.EMatchResult gameResult)
    {
        CAudioManager.Instance.StopAllSFX2D();
        CAudioManager.Instance.StopAllSFX3D();

        mMatchResult = gameResult;
        mMatchEnding = MOBA.EMatchEnding.ShowResult;
    }
    private MOBA.EMatchResult GetResult()
    {
        return mMatchResult;
    }
    /// <summary>
    /// Advances the result flow by one step per call and returns true once the popup has been
    /// shown. The dt argument is not read. The -1 block and step 4 can both run on the same first
    /// call, because step 4 is a separate if rather than part of the else-if chain.
    /// </summary>
    private bool LoadResult(float dt)
    {
        if (mEndingStep == -1)
        {
            // Chỉ ra chiến dịch vừa kết thúc chưa
            mIsEndCampaign = false;
            // Starting from false means only a later server callback can turn on the victory-popup
            // path.
            mEndingStep = 4;
        }

        // Snapshots each surviving character's health and fury as a fraction of the base values
        // from its character data, rounded by CGameUtility.Round to two places. The statuses come
        // from the match profile keyed by character index, so _LoadCharacter can later rebuild a
        // unit from the same fractions.
        if (mEndingStep == 4)
        {
            mEndingStep--;

            // Lấy thông tin trạng thái của các vị tướng

            mListAttackerStatus = new List<JCharacterStatus>();
            mListDefenderStatus = new List<JCharacterStatus>();

            JAssaultMatch match = CDataManager.Instance.FakeProfile.AssaultMatch;
            JCharacterStatus status;
            CCharacter character;

            for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; i++)
            {
                character = CEntityManager.Instance.OwnerCharacters[i];
                status = match.Attacker.GetCharacterStatus(character.Index);
                status.SetHP(CGameUtility.Round(character.GetHealth() / character.GetCharacterData().GetHP(), 2));
                status.SetFury(CGameUtility.Round(character.GetFury() / character.GetCharacterData().GetFury(), 2));
                mListAttackerStatus.Add(status);
            }
            for (int i = 0; i < CEntityManager.Instance.EnemyCharacters.Count; i++)
            {
                character = CEntityManager.Instance.EnemyCharacters[i];
                status = match.Defender.GetCharacterStatus(character.Index);
                status.SetHP(CGameUtility.Round(character.GetHealth() / character.GetCharacterData().GetHP(), 2));
                status.SetFury(CGameUtility.Round(character.GetFury() / character.GetCharacterData().GetFury(), 2));
                mListDefenderStatus.Add(status);
            }
        }
        // Update kết quả phòng thủ, rank mới và rank cũ
        else if (mEndingStep == 3)
        {
            // Only the player's own game talks to the server. Otherwise the flow jumps straight to
            // step 1 and shows the popup on the next call.
            if (CDataManager.Instance.IsMyGame)
            {
                // Tên mình và đối phương
                mMyName = CDataManager.Instance.FakeProfile.AssaultMatch.Attacker.Name;
                mEnemyName = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.Name;

                // LeagueID của mình
                mLeagueID = JUserProfile.Instance.Assault.LeagueID;

                // Avatar của mình và đối phương
                mMyAvatar = CDataManager.Instance.FakeProfile.AssaultMatch.Attacker.AvatarInfo._Index;
                mEnemyAvatar = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.AvatarInfo._Index;

                // Rank
                mOldRank = CDataManager.Instance.FakeProfile.AssaultMatch.Attacker.Rank;
                mNewRank = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.Rank;

                // Moving to step 2 before sending makes the next calls wait until
                // _OnAssaultEndMatchComplete sets step 1.
                mEndingStep--;
                // Gửi lên server
                _OnClickRetry();
            }
            else
            {
                // Skipping to 1 bypasses both the server send and the wait at step 2.
                mEndingStep = 1;
            }
        }

        else if (mEndingStep == 2)
        {

        }
        // Show kết quả
        else if (mEndingStep == 1)
        {
            // Resetting here makes the check at the bottom return true on this same call. A Draw
            // or any other result not listed below ends the flow with no popup.
            mEndingStep = -1;

            if (mMatchResult == MOBA.EMatchResult.Win)
            {
                // mIsEndCampaign is set by _OnAssaultEndMatchComplete or
                // _OnAssaultEndCampaignComplete. If neither has set it by the time step 1 runs, a
                // win shows the plain dialog instead of the statistics popup.
                if (mIsEndCampaign)
                {
                    // Hiện bản thống kê
                    CAssaultVictoryPopup popup = (CAssaultVictoryPopup)CUGUIManager.Instance.ShowPopup("AssaultVictoryPopup", string.Empty);
                    popup.SetInfo(mMyName, mEnemyName, mMyAvatar, mEnemyAvatar, mLeagueID, mNewRank, mOldRank);
                }
                else
                {

                    CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
                    // Dialog texts come from CLanguageManager keys. Closing calls _OnClickClose,
                    // which returns to the flow popped from "AssaultPanel".
                    popup.SetContent(CLanguageManager.LoadKey("_a2_titleWin"), CLanguageManager.LoadKey("_a2_contentWin"), CLanguageManager.LoadKey("_main_btnClose"));
                    popup.SetAction(_OnClickClose);
                }
            }
            else if (mMatchResult == MOBA.EMatchResult.Lose)
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
                popup.SetContent(CLanguageManager.LoadKey("_a2_titleLose"), CLanguageManager.LoadKey("_a2_contentLose"), CLanguageManager.LoadKey("_main_btnClose"));
                popup.SetAction(_OnClickClose);
            }
            else if (mMatchResult == MOBA.EMatchResult.Error)
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
                popup.SetContent(CLanguageManager.LoadKey("_main_titleNetworkError"), CLanguageManager.LoadKey("_main_contentNetworkError"), CLanguageManager.LoadKey("_main_btnClose"));
                popup.SetAction(_OnClickClose);
            }
        }
        // Returns true only after step 1 has reset the step to -1.
        if (mEndingStep < 0)
            return true;
        else
            return false;
    }
    // Thông báo kết thúc trận đấu
    private void OnAssaultEndMatch(string arenaID, string matchID, string defenseNode, List<JCharacterStatus> listAttackerStatus, List<JCharacterStatus> listDefenderStatus, int numRealDefender)
    {
        // The loading overlay shown here is hidden either by _OnAssaultEndCampaignComplete or by
        // _UpdateEnding once LoadResult returns true.
        CUGUIManager.Instance.ShowLoading();

        JOnlineAction onlineAction = new JOnlineAction();
        onlineAction.Action = EOnlineAction.NewArenaEndMatch;
        // The whole match result travels as one JSON string under "result". It is also logged to
        // the network channel, which makes the payload visible when debugging.
        onlineAction.Data["result"] = SerializeMatchData(matchID, listAttackerStatus, listDefenderStatus, numRealDefender);
        JLog.Log(JCore.EChannel.JNetwork, onlineAction.Data["result"].ToString());
        JAccount.Instance.AddOnlineAction(onlineAction);
        JAccount.Instance.FlushAction(_OnAssaultEndMatchComplete);
    }
    /// <summary>
    /// Builds the end-match JSON with the keys mid, mc (attacker statuses), npc (defender
    /// statuses), num_def and replay. Each status entry is whatever that status's SaveJSON returns.
    /// </summary>
    private string SerializeMatchData(string matchID, List<JCharacterStatus> attChars, List<JCharacterStatus> defChars, int numRealDefender)
    {
        Dictionary<string, object> jsonDic = new Dictionary<string, object>();
        List<object> atts = new List<object>();
        List<object> defs = new List<object>();
        List<object> assDef = new List<object>();
        jsonDic["mid"] = matchID;
        jsonDic["mc"] = atts;
        jsonDic["npc"] = defs;
        jsonDic["num_def"] = numRealDefender;
        // The replay key comes from CReplayManager, so the replay upload started in StopRecording
        // is tied to this result.
        jsonDic["replay"] = CReplayManager.Instance.GetLastReplayUploadKey();
        
        // A null list still leaves "mc" or "npc" in the output, as an empty array.
        if (attChars != null)
        {
            for (int i = 0; i < attChars.Count; i++)
            {
                atts.Add(attChars[i].SaveJSON());
            }
        }

        if (defChars != null)
        {
            for (int i = 0; i < defChars.Count; i++)
            {
                defs.Add(defChars[i].SaveJSON());
            }
        }
        return Json.Serialize(jsonDic);
    }
    /// <summary>
    /// Result of the NewArenaEndMatch flush. The bool argument is not read; success is judged from
    /// JAccount's last response instead.
    /// </summary>
    private void _OnAssaultEndMatchComplete(bool res)
    {

        // Setting the step first releases LoadResult from its wait at step 2, whatever the outcome
        // below.
        mEndingStep = 1;
        JResponse lastActionResponse = JAccount.Instance.LastFlushActionResponse;

        // Có lỗi xảy ra
        if (lastActionResponse == null || lastActionResponse.Error != 0)
        {

            // Failure covers both a missing response and a non-zero error code. The Retry button
            // calls _OnClickRetry, which resends the stored statuses.
            if (lastActionResponse != null)
            {
                JLog.Log(EChannel.Error, lastActionResponse.ErrorMessage);
            }
            CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_main_titleNetworkError"), CLanguageManager.LoadKey("_main_contentNetworkError"), CLanguageManager.LoadKey("_main_btnClose"), CLanguageManager.LoadKey("_main_btnRetry"));
            popup.SetAction(_OnClickClose, _OnClickRetry);
        }
        else
        {
            // Profile data
            JTimeManager.SyncOnlineTime(lastActionResponse);
            // The nested profile → m_Data structure is walked with type checks. Note that the
            // indexer on "m_Data" throws a KeyNotFoundException if "profile" lacks that key.
            Dictionary<string, object> data = lastActionResponse.DecodeDataAsDic();

            if (data.ContainsKey("profile"))
            {
                Dictionary<string, object> profile = data["profile"] as Dictionary<string, object>;

                if (profile != null)
                {
                    Dictionary<string, object> inside = profile["m_Data"] as Dictionary<string, object>;

                    if (inside != null)
                    {
                        if (inside.ContainsKey("A2MatchData"))
                        {
                            // A2MatchData refreshes the shared JUserProfile match state, not the
                            // FakeProfile copy this class reads elsewhere.
                            JUserProfile.Instance.AssaultMatch.LoadJSON((Dictionary<string, object>)inside["A2MatchData"]);
                        }

                        // Trường hợp thắng bằng cách phòng thủ 3 lần thành công
                        if (inside.ContainsKey("A2MatchStatus"))
                        {
                            // Any A2MatchStatus other than "win" ends the arena as "lose". When
                            // the key is absent, EndArenaV2 is not called.
                            string matchStatus = inside["A2MatchStatus"].ToString();
                            if (matchStatus == "win")
                            {
                                mIsEndCampaign = true;
                                JServerManager.Instance.ArenaV2Manager.EndArenaV2(JUserProfile.Instance.Assault.CurrentArenaID, "win", _OnAssaultEndCampaignComplete);
                            }
                            else
                            {
                                JServerManager.Instance.ArenaV2Manager.EndArenaV2(JUserProfile.Instance.Assault.CurrentArenaID, "lose", _OnAssaultEndCampaignComplete);
                            }
                        }
                        
                        // Thông tin
                        JAccount.Instance.Notification.ParseJSON(inside);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles the EndArenaV2 reply. Failure means a null response or an Error greater than zero;
    /// it shows a close-only dialog and hides the loading overlay before returning.
    /// </summary>
    private void _OnAssaultEndCampaignComplete(JResponse response)
    {
        // Có lỗi
        if (response == null || response.Error > 0)
        {
            if (response != null)
                JLog.Log(EChannel.Error, response.ErrorMessage);

            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_main_titleNetworkError"), CLanguageManager.LoadKey("_main_contentNetworkError"), CLanguageManager.LoadKey("_main_btnClose"));

            CUGUIManager.Instance.HideLoading();
            return;
        }

        // Thành công

        // Chiến dịch kết thúc
        mIsEndCampaign = true;

        // Profile data
        Dictionary<string, object> data = response.DecodeDataAsDic();

        if (data != null)
        {
            if (data.ContainsKey("profile"))
            {
                Dictionary<string, object> profile = data["profile"] as Dictionary<string, object>;

                if (profile != null)
                {
                    Dictionary<string, object> inside = profile["m_Data"] as Dictionary<string, object>;

                    // Profile, rank, rewards and notifications are applied only for the player's
                    // own game.
                    if (inside != null && CDataManager.Instance.IsMyGame)
                    {
                        // Cập nhật thông tin cá nhân vào Instance
                        JUserProfile.Instance.UpdateProfile(inside);
                        mNewRank = JUserProfile.Instance.Assault.Rank;


                        // list reward
                        if (inside.ContainsKey("ListRewardInfo"))
                        {
                            // The reward list is replaced, not appended. Each entry is cast with
                            // "as", so an entry that is not a dictionary is stored as null.
                            JUserProfile.Instance.ListRewardJson.Clear();
                            var result = inside["ListRewardInfo"] as List<object>;

                            for (int i = 0; i < result.Count; i++)
                            {
                                JUserProfile.Instance.ListRewardJson.Add(result[i] as Dictionary<string, object>);
                            }
                        }

                        // Thông tin
                        JAccount.Instance.Notification.ParseJSON(inside);
                    }
                }
            }
        }

        // Hiding the overlay here covers the success path; the failure path above hides it before
        // returning.
        CUGUIManager.Instance.HideLoading();
    }
    /// <summary>
    /// Ends the audio phase, then shows the panel that CUGUIManager pops from the "AssaultPanel"
    /// flow.
    /// </summary>
    private void _OnClickClose()
    {
        CAudioManager.Instance.OnActionpharseEnd();
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("AssaultPanel"));
    }
    /// <summary>
    /// Resends the end-match action using the arena, match and node IDs from CDataManager. It also
    /// serves as the first send at LoadResult step 3.
    /// </summary>
    private void _OnClickRetry()
    {
        string arenaID = CDataManager.Instance.FakeProfile.Assault.CurrentArenaID;
        string matchID = CDataManager.Instance.AssaultMatchInfo.MatchID;
        string defenseNode = CDataManager.Instance.AssaultMatchInfo.DefenseNode;

        OnAssaultEndMatch(arenaID, matchID, defenseNode, mListAttackerStatus, mListDefenderStatus, mNumRealDefender);
    }
    /// <summary>
    /// Moves ShowResult → Tracking → Ending. Tracking lasts a single tick, so each analytics report
    /// is queued once per match.
    /// </summary>
    private void _UpdateEnding(float dt)
    {
        switch (mMatchEnding)
        {
            case MOBA.EMatchEnding.ShowResult:
                // LoadResult is polled every tick, and it may sit at step 2 for many ticks while
                // the server reply is pending.
                if (LoadResult(dt))
                {
                    // Ẩn loading Background
                    CUGUIManager.Instance.HideLoading();

                    mMatchEnding = MOBA.EMatchEnding.Tracking;
                }
                break;
            case MOBA.EMatchEnding.Tracking:

                SendGameModeAnalyticReport();
                SendCharacterAnalyticReport();
                SendActionAPMoveAnalyticReport();
                SendActionAPCastFuryAnalyticReport();
                mMatchEnding = MOBA.EMatchEnding.Ending;
                break;

            // Ending is the resting state; nothing more happens until StartMatch restarts loading.
            case MOBA.EMatchEnding.Ending:
                // Chờ ... nothing
                break;
        }
    }
    #region ANALYTIC

    /// <summary>
    /// Queues one game-mode report. Each report adds one rule to AnalyticReportActionList and one
    /// item to AnalyticReportDataList in the same order, so index i in one list matches index i in
    /// the other.
    /// </summary>
    private void SendGameModeAnalyticReport()
    {
        CAssaultMatchInfo assaultMatchInfo = CDataManager.Instance.AssaultMatchInfo;

        string gameMode = "GameMode_ArenaV2";
        string gameResult = GetResult().ToString();
        string gameType = string.Empty;
        // The simulate time is truncated to a whole number by the long cast.
        long timeOfPlay = (long)CMOBA.Instance.GetSimulateTime();
        string ID = assaultMatchInfo.NodeInfo._ID.ToString();
        string accLevel = m_CDAccountLevel;
        // The VIP level is padded to two digits: 5 becomes "05" and 12 stays "12".
        string vip = (CDataManager.Instance.FakeProfile.VIP._VIP < 10) ? "0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString() : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();


        string pieceCount = string.Empty;
        string trackID = assaultMatchInfo.NodeInfo.TrackingID;

        // pieceCount lists attacker IDs and then assistant IDs, joined by commas. For example,
        // attackers A and B with assistant C give "A,B,C", and with no assistants "A,B".
        for (int i = 0; i < m_CDAttackChars.Count; i++)
        {
            JCharacter jChar = m_CDAttackChars[i];

            if (i != m_CDAttackChars.Count - 1)
                pieceCount = pieceCount + jChar._ID + ",";
            else
                pieceCount += jChar._ID;
        }

        if (m_CDAttackAssistants.Count > 0)
        {
            pieceCount += ",";

            for (int i = 0; i < m_CDAttackAssistants.Count; i++)
            {
                if (i != m_CDAttackAssistants.Count - 1)
                    pieceCount = pieceCount + m_CDAttackAssistants[i]._ID + ",";
                else
                    pieceCount += m_CDAttackAssistants[i]._ID;
            }
        }
        CGameModeReportData gameModeReportData = new CGameModeReportData(gameMode, gameResult, gameType, timeOfPlay, ID, pieceCount, accLevel, vip, trackID);

        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportGameMode);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(gameModeReportData);
    }
    /// <summary>
    /// Queues one character report per loaded hero or pet, across attackers, attacker assistants
    /// and defenders.
    /// </summary>
    private void SendCharacterAnalyticReport()
    {
        // Common cho mỗi character
        CAssaultMatchInfo assaultMatchInfo = CDataManager.Instance.AssaultMatchInfo;
        string gameResult = GetResult().ToString();
        // The defenders get the opposite result: Lose when the attacker won, and Win for any other
        // attacker result, including Error.
        string refGameResult = (gameResult == MOBA.EMatchResult.Win.ToString()) ? MOBA.EMatchResult.Lose.ToString() : MOBA.EMatchResult.Win.ToString();

        //Khác mỗi Character
        string gameMode = "ArenaModeV2";
        long timePlay = (long)CMOBA.Instance.GetSimulateTime();
        string gameNode = assaultMatchInfo.NodeInfo._ID.ToString();
        string accLevel = m_CDAccountLevel;
        string vipLevel = (CDataManager.Instance.FakeProfile.VIP._VIP < 10) ? "0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString() : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();

        // Attack Team
        ReportAnalyticCharacters(m_CDAttackChars, "Attacker(s)", gameResult, gameMode, gameNode, timePlay, accLevel, vipLevel);

        // Attack team suport
        if (m_CDAttackAssistants.Count > 0)
            ReportAnalyticCharacters(m_CDAttackAssistants, "Attacker's Assistant(s)", gameResult, gameMode, gameNode, timePlay, accLevel, vipLevel);

        // Defense Team
        ReportAnalyticCharacters(m_CDOpponentChars, "Defender(s)", refGameResult, gameMode, gameNode, timePlay, accLevel, vipLevel);
    }
    /// <summary>
    /// Adds one report pair per character. Names are prefixed with "Char_", and the tracking ID is
    /// left empty when the character has no Info.
    /// </summary>
    private void ReportAnalyticCharacters(List<JCharacter> characterList, string side, string winOrLose, string gameMode, string nodeID, long playTime, string accountLevel, string vipLevel)
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            //Khác mỗi Character
            string name = characterList[i]._ID;
            string level = characterList[i].Level.ToString();
            string grade = characterList[i].Grade.ToString();
            string star = characterList[i].Star.ToString();
            string trackID = string.Empty;

            if (characterList[i].Info != null)
                trackID = characterList[i].Info.TrackingID;

            name = "Char_" + name;

            CCharacterReportData charReportData = new CCharacterReportData();
            charReportData.AssignValue(name, winOrLose, gameMode, playTime, nodeID, level, grade, star, accountLevel, vipLevel, trackID, side);

            CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharacter);
            CAnalyticReportManager.Instance.AnalyticReportDataList.Add(charReportData);
        }
    }

    /// <summary>
    /// Reports how many move actions were recorded. The count is read from the input controller of
    /// the first owner character only. Nothing is queued when there are no owner characters or that
    /// controller is null.
    /// </summary>
    private void SendActionAPMoveAnalyticReport()
    {
        List<CCharacter> characters = CEntityManager.Instance.OwnerCharacters;
        CAssaultMatchInfo assaultMatchInfo = CDataManager.Instance.AssaultMatchInfo;

        if (characters.Count > 0)
        {
            CInputController inputController = (CInputController)characters[0].InputController;
            if (inputController != null)
            {
                string actionType = "Action_AP";
                string actionName = "Move";
                string gameMode = "ArenaV2";
                long pieceCount = inputController.GetNumOfMoveAction();
                string ID = assaultMatchInfo.NodeInfo._ID.ToString();
                string accLevel = m_CDAccountLevel;
                string vip = (CDataManager.Instance.FakeProfile.VIP._VIP < 10) ? "0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString() : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();
                string trackID = assaultMatchInfo.NodeInfo.TrackingID;
                // The time is sent as the string form of the simulate time, not truncated as in
                // the game-mode report.
                string time = CMOBA.Instance.GetSimulateTime().ToString();

                CActionAPMoveReportData cActionAPMoveReport = new CActionAPMoveReportData(actionType, actionName, gameMode, pieceCount, ID, accLevel, vip, trackID, time);

                CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPMove);
                CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cActionAPMoveReport);

            }
        }
    }

    /// <summary>
    /// Same shape as the move report, but counts cast-fury actions from the same first owner
    /// character's input controller.
    /// </summary>
    private void SendActionAPCastFuryAnalyticReport()
    {
        List<CCharacter> characters = CEntityManager.Instance.OwnerCharacters;
        CAssaultMatchInfo assaultMatchInfo = CDataManager.Instance.AssaultMatchInfo;

        if (characters.Count > 0)
        {
            CInputController inputController = (CInputController)characters[0].InputController;
            if (inputController != null)
            {
                string actionType = "Action_AP";
                string actionName = "CastFury";
                string gameMode = "ArenaV2";
                long pieceCount = inputController.GetNumOfCastFuryAction();
                string ID = assaultMatchInfo.NodeInfo._ID.ToString();
                string accLevel = m_CDAccountLevel;
                string vip = (CDataManager.Instance.FakeProfile.VIP._VIP < 10) ? "0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString() : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();
                string trackID = assaultMatchInfo.NodeInfo.TrackingID;
                string time = CMOBA.Instance.GetSimulateTime().ToString();

                CActionAPCastFuryReportData cActionAPMoveReport = new CActionAPCastFuryReportData(actionType, actionName, gameMode, pieceCount, ID, accLevel, vip, trackID, time);

                CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPCastFury);
                CAnalyticReportManager.Instance.AnalyticReportDataList.Add(cActionAPMoveReport);

            }
        }
    }

    #endregion

    #endregion
    #region LOADING
    /// <summary>
    /// Loads three configs over three calls: gameplay config, then skill config, then the logic
    /// node for the match's LogicID. Later steps such as AdjustCamera, LoadSkill and the fate buff
    /// read these configs, so this step must come first.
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
            CDataManager.Instance.LoadSkillConfig();
        }
        else if (mLoadingFrame == 3)
        {
            CDataManager.Instance.LoadLogicNode(CDataManager.Instance.AssaultMatchInfo.NodeInfo.LogicID);
        }

        mLoadingFrame++;

        if (mLoadingFrame > mLoadingTarget)
        {
            // mListCharID is dropped once config loading ends, right after Beginning created it.
            mListCharID = null;
            mLoadingTarget = -1;

            return true;
        }

        return false;
    }
    /// <summary>
    /// Finishes in a single call. It fetches the path-finding graph named after the node's SceneID
    /// and finds the arena object, whose position later anchors the behaviour boundary.
    /// </summary>
    private bool LoadMap()
    {
        PathFindSystem.GetInstance("NodeGraph_" + CDataManager.Instance.AssaultMatchInfo.NodeInfo.SceneID);
        // If no "arena_2" object exists, m_AssaultPiece is null and UpdateBehaviourBoundary
        // returns early every frame.
        m_AssaultPiece = GameObject.Find("arena_2");

        return true;
    }
    /// <summary>
    /// Spawns one unit, applies its data, level, skills and saved health and fury, then merges its
    /// preload needs into the shared lists and registers it with the replay. Callers decide which
    /// entity-manager team lists to add it to.
    /// </summary>
    private CCharacter _LoadCharacter(ushort index, JCharacter charData, CCharacterData logicData, JCharacterStatus charStatus,
        MOBA.ETeam team, Vector3 pos, Vector3 lookAt, bool isAutoActiveSkill, bool isActive = false)
    {
        CCharacter character = (CCharacter)CEntityManager.Instance.CreateObject(MOBA.EEntityType.Character, charData._ID,
          string.Empty, false, true, true, index, logicData.GetModel(), (short)0, (short)0, false);
        // Thiết lập team
        character.SetTeam(team);

        // Nạp dữ liệu logic
        character.SetCharacterData(logicData);

        // Thiết lập vị trí
        character.SetPosition(pos);
        // The move target starts at the spawn point itself.
        character.SetTargetPoint(pos);
        character.SetAutoPlaySkill(isAutoActiveSkill);

        // Nạp level và star
        character.ApplyLevelUp(charData.Level, charData.Star);

        // Thiết lập skill
        character.SetSkillLevelData(charData.GetSkillLevels());

        // Attributes combine the quality bonus from the logic data with the grade and item bonuses
        // from the JCharacter.
        CGameUtility.ApplyAttributes(
          character,
          character.GetCharacterData().GetQualityBonus(charData.Quality),
          charData.GetGradeBonus(),
          charData.GetItemBonus());
        // Health and fury come from the base values in logicData times the saved fractions,
        // truncated by the int cast. For example, a base HP of 2000 with a status of 0.5 gives
        // 1000.
        character.SetHealth((int)(logicData.GetHP() * charStatus.HP));
        character.SetFury((int)(logicData.GetFury() * charStatus.Fury));

        // Every caller passes Vector3.zero, so each unit faces the world origin. Inactive units,
        // such as defense assistants, stay hidden until UpdateAssistant activates them.
        character.UnityGameObject.transform.LookAt(lookAt);
        character.UnityGameObject.SetActive(isActive);

        character.CharController.RadaComponent.CurrentTeam = character.GetTeam();

        // Lọc các thành phần dùng chung, gộp vào list tổng

        /// Tách vụ nạp particle ra door truyền list
        List<CPoolerManager.PreloadItem> listSkillParticle = CDataManager.Instance.GetPreloadParticles(charData._ID);
        List<CPoolerManager.PreloadItem> listSkillLine = CDataManager.Instance.GetPreloadLineRenderer(charData._ID);
        List<CPoolerManager.PreloadItem> listChar = new List<CPoolerManager.PreloadItem>();

        // Merging, rather than adding, lets units that share an ID contribute their preload items
        // without each one appending its own copy.
        CDataManager.Instance.MergePreloadList(mListParticle, listSkillParticle);
        CDataManager.Instance.MergePreloadList(mListLineRenderer, listSkillLine);

        CDataManager.Instance.MergePreloadList(mListFSM, CDataManager.Instance.GetPreloadFSM(charData._ID));

        CPoolerManager.PreloadItem temp;
        // Sound preloading is keyed by ID. A non-hero unit uses only the part of its ID before the
        // first '_', so variants with the same prefix share sounds.
        temp = new CPoolerManager.PreloadItem();

        // Lũ dùng sound với Prefix
        temp.ID = character.IsHero() ? charData._ID : charData._ID.Split('_')[0];
        listChar.Add(temp);
        CDataManager.Instance.MergePreloadList(mListCharacterSounds, listChar);

        // The replay event records a constant "s" of 1 plus the unit's level and star as JSON.
        Dictionary<string, object> logData = new Dictionary<string, object>();
        logData["s"] = 1;
        logData["lv"] = charData.Level;
        logData["star"] = charData.Star;
        string eventData = Json.Serialize(logData);

        CReplayManager.Instance.OnCreateEntity(character, 
            1, charData._ID, 
            string.Empty, index, logicData.GetModel(), false, eventData);
        return character;
    }
    /// <summary>
    /// Loads one selected attacker per call, using selection slot mLoadingFrame-1. An empty
    /// selection finishes on the first call.
    /// </summary>
    private bool LoadTeamAttack()
    {
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = CDataManager.Instance.AssaultMatchInfo.ListSelectedIndex.Count;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame <= mLoadingTarget)
        {
            int selectedIndex = mLoadingFrame - 1;
            int characterIndex = CDataManager.Instance.AssaultMatchInfo.ListSelectedIndex[selectedIndex];
            bool isAssistant = false;
            JCharacter charData = CDataManager.Instance.FakeProfile.AssaultMatch.Attacker.GetCharacterData(characterIndex, out isAssistant);
            JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.AssaultMatch.Attacker.GetCharacterStatus(characterIndex);
            // Positions are indexed by selection slot, so a skipped dead unit leaves its spawn
            // point unused rather than shifting the others.
            Vector3 pos = CDataManager.Instance.AssaultNodeConfig.ListPosAttacker[selectedIndex];

            // Units whose saved HP fraction is 0 or less are not spawned, and are missing from
            // OwnerCharacters and analytics.
            if (charStatus.HP > 0f)
            {
                CCharacterData logicData = CDataManager.Instance.GetCharacterData(charData.Info.CharLogicID);
                CCharacter character = _LoadCharacter((ushort)characterIndex, charData, logicData, charStatus, MOBA.ETeam.TeamA, pos, Vector3.zero, false, true);

                CEntityManager.Instance.OwnerCharacters.Add(character);

                if (character.IsHero())
                {
                    CEntityManager.Instance.OwnerHeroes.Add(character);
                }
                else
                {
                    CEntityManager.Instance.OwnerPets.Add(character);
                }

                // The health-bar prefab follows the unit's scale: below 1 uses the small bar,
                // above 1 the large bar, and exactly 1 the normal bar.
                if (character.ScaleRatio < 1f)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
                }
                else if (character.ScaleRatio > 1f)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
                }
                else
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
                }

                // Tính năng trả lại bóng cho nhân vật
                JShadowManager.Instance.CreateShadow((CEntity)character);
                
                // Analytics split heroes and pets by the isAssistant flag that GetCharacterData
                // returns.
                if (character.IsHero() || character.IsPet())
                {
                    if (isAssistant)
                        m_CDAttackAssistants.Add(charData);
                    else
                        m_CDAttackChars.Add(charData);
                }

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
    /// Loads one entry of the defender's node per call. Defenders spawn with auto skill casting on
    /// and are active from the start.
    /// </summary>
    private bool LoadTeamDefense()
    {
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetNode(CDataManager.Instance.AssaultMatchInfo.DefenseNode).ListCharacterIndex.Count;
            mLoadingFrame = 1;
        }

        if (mLoadingFrame <= mLoadingTarget)
        {
            int defenseIndex = mLoadingFrame - 1;
            // Only indexes below 100 are loaded as defenders here. Larger entries still use up a
            // frame and their position slot.
            int characterIndex = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetNode(CDataManager.Instance.AssaultMatchInfo.DefenseNode).ListCharacterIndex[defenseIndex];

            // Thủ thành
            if (characterIndex < 100)
            {
                bool isAssistant = false;
                JCharacter charData = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetCharacterData(characterIndex, out isAssistant);

				JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetCharacterStatus(characterIndex);
                Vector3 pos = CDataManager.Instance.AssaultNodeConfig.ListPosDefender[defenseIndex];

                // A missing status is treated like a dead unit and skipped.
                if (charStatus != null && charStatus.HP > 0f)
                {
                    CCharacterData logicData = CDataManager.Instance.GetCharacterData(charData.Info.CharLogicID);
                    CCharacter character = _LoadCharacter((ushort)characterIndex, charData, logicData, charStatus, MOBA.ETeam.TeamB, pos, Vector3.zero, true, true);

                    CEntityManager.Instance.EnemyCharacters.Add(character);

                    if (character.IsHero())
                    {
                        CEntityManager.Instance.EnemyHeroes.Add(character);
                    }
                    else
                    {
                        CEntityManager.Instance.EnemyPets.Add(character);
                    }

                    if (character.ScaleRatio < 1f)
                    {
                        CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
                    }
                    else if (character.ScaleRatio > 1f)
                    {
                        CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
                    }
                    else
                    {
                        CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
                    }

                    JShadowManager.Instance.CreateShadow((CEntity)character);

                    if (character.IsHero() || character.IsPet())
                    {
                        m_CDOpponentChars.Add(charData);
                    }
                }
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
    /// The first call gathers assistants from every node listed in AssistByNodes for the defender's
    /// level and returns false. The second call loads nothing. Each later call spawns one
    /// assistant. For example, three assistants set the target to 4 and load at frames 2, 3 and 4,
    /// so the step takes five calls.
    /// </summary>
    private bool LoadTeamDefenseAssistant()
    {
        if (mLoadingTarget < 0)
        {
            JAssaultDefenseInfo.DefenseNodeInfo netInfo = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetNode(CDataManager.Instance.AssaultMatchInfo.DefenseNode).GetDefenseNodeInfo(CDataManager.Instance.FakeProfile.AssaultMatch.Defender.Level);

            if (netInfo.AssistByNodes != null)
            {
                for (int i = 0; i < netInfo.AssistByNodes.Length; i++)
                {
                    // A listed node that GetNode cannot find contributes no assistants, but its
                    // direction's position is still looked up.
                    JAssaultNode assistNode = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetNode(netInfo.AssistByNodes[i].Node);
                    string direction = netInfo.AssistByNodes[i].Direction;
                    Vector3 pos = CDataManager.Instance.AssaultNodeConfig.GetPosAssistant(direction);
                    if (assistNode != null)
                    {
						// From each assisting node, every character index except the last one in
						// its list is taken.
						int count = assistNode.ListCharacterIndex.Count - 1;
						for (int j = 0; j < count; j++)
                        {
							mListDefenseAssistant.Add(assistNode.ListCharacterIndex[j]);

                            mListPosDefenseAssistant.Add(pos);
                        }
                    }
                }
            }

            mLoadingTarget = mListDefenseAssistant.Count + 1;
            mLoadingFrame = 1;
            return false;
        }
        else
        {
            if (mLoadingFrame > 1 && mLoadingFrame <= mLoadingTarget)
            {
                int selectedIndex = mLoadingFrame - 2;
                int characterIndex = mListDefenseAssistant[selectedIndex];
                bool isAssistant = false;
                JCharacter charData = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetCharacterData(characterIndex, out isAssistant);

				JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetCharacterStatus(characterIndex);
                Vector3 pos = mListPosDefenseAssistant[selectedIndex];

                if (charStatus.HP > 0f)
                {
                    CCharacterData logicData = CDataManager.Instance.GetCharacterData(charData.Info.CharLogicID);
                    // Assistants spawn inactive and go into EnemyAssistants instead of
                    // EnemyCharacters. They stay out of the end-game checks and mNumRealDefender
                    // until UpdateAssistant brings them in.
                    CCharacter character = _LoadCharacter((ushort)characterIndex, charData, logicData, charStatus, MOBA.ETeam.TeamB, pos, Vector3.zero, true, false);

                    CEntityManager.Instance.EnemyAssistants.Add(character);

                    if (character.IsHero())
                    {
                        CEntityManager.Instance.EnemyHeroes.Add(character);
                    }
                    else
                    {
                        CEntityManager.Instance.EnemyPets.Add(character);
                    }

                    if (character.ScaleRatio < 1f)
                    {
                        CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
                    }
                    else if (character.ScaleRatio > 1f)
                    {
                        CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
                    }
                    else
                    {
                        CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
                    }

                    JShadowManager.Instance.CreateShadow((CEntity)character);
                }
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
    /// Takes two calls: frame 1 spawns the tower and frame 2 the cannon, each only when its level
    /// is above 0. Both join EnemyCharacters, so they count as defenders for winning and for
    /// mNumRealDefender.
    /// </summary>
    private bool LoadSpecial()
    {
        if (mLoadingTarget < 0)
        {
            mLoadingTarget = 2;
            mLoadingFrame = 1;
        }

        JAssaultNode node = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetNode(CDataManager.Instance.AssaultMatchInfo.DefenseNode);

        // Tháp
        if (mLoadingFrame == 1 && node.TowerLevel > 0)
        {
            JAssaultInfo.UpgradeExtraInfo extraInfo = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(node.TowerLevel);
            CCharacterData logicData = CDataManager.Instance.GetCharacterData(extraInfo.LogicID);

            JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetCharacterStatus(node.TowerIndex);
            // The unit's JCharacter is built from the upgrade info's logic ID, star and level, not
            // read from the profile.
            JCharacter charData = new JCharacter(extraInfo.LogicID, extraInfo.LogicStar, 1, extraInfo.LogicLevel);
            Vector3 pos = CDataManager.Instance.AssaultNodeConfig.PosTower;

            if (charStatus.HP > 0f)
            {
                CCharacter character = _LoadCharacter((ushort)node.TowerIndex, charData, logicData, charStatus, MOBA.ETeam.TeamB, pos, Vector3.zero, true, true);

                CEntityManager.Instance.EnemyCharacters.Add(character);

                if (character.ScaleRatio < 1f)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
                }
                else if (character.ScaleRatio > 1f)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
                }
                else
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
                }

                JShadowManager.Instance.CreateShadow((CEntity)character);
            }
        }

        // Pháo đài
        if (mLoadingFrame == 2 && node.CannonLevel > 0)
        {
            JAssaultInfo.UpgradeExtraInfo extraInfo = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(node.CannonLevel);
            CCharacterData logicData = CDataManager.Instance.GetCharacterData(extraInfo.LogicID);

            JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.AssaultMatch.Defender.GetCharacterStatus(node.CannonIndex);
            JCharacter charData = new JCharacter(extraInfo.LogicID, extraInfo.LogicStar, 1, extraInfo.LogicLevel);
            Vector3 pos = CDataManager.Instance.AssaultNodeConfig.PosCannon;

            if (charStatus.HP > 0f)
            {
                CCharacter character = _LoadCharacter((ushort)node.CannonIndex, charData, logicData, charStatus, MOBA.ETeam.TeamB, pos, Vector3.zero, true, true);

                CEntityManager.Instance.EnemyCharacters.Add(character);

                if (character.ScaleRatio < 1f)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
                }
                else if (character.ScaleRatio > 1f)
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
                }
                else
                {
                    CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
                }

                JShadowManager.Instance.CreateShadow((CEntity)character);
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
    /// Attaches skill component data to every character in batches of five, one batch per call. For
    /// example, 12 characters give a target of 12/5 = 2, so frames 0, 1 and 2 cover indexes 0–4,
    /// 5–9 and 10–11, and the fourth call returns true. With no skill component data, the step
    /// finishes at once.
    /// </summary>
    private bool LoadSkill()
    {
        if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
            return true;

        int onceLimit = 5;
        if (mLoadingTarget == -1)
        {
            CPoolerSkill.GetInstance();

            // CPoolerSkill's instance is fetched before the first batch.
            mLoadingTarget = (int)CEntityManager.Instance.Characters.Count / onceLimit;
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

        int endIndex = mLoadingQuantity + onceLimit;
        if (endIndex > CEntityManager.Instance.Characters.Count)
            endIndex = CEntityManager.Instance.Characters.Count;

        List<uint> skillID = null;
        CCharacter character = null;
        CCharacterController characterController = null;

        for (int i = mLoadingQuantity; i < endIndex; i++)
        {
            character = CEntityManager.Instance.Characters[i];

            if (character == null)
            {
                mLoadingQuantity++;
                continue;
            }

            characterController = (CCharacterController)character.CharController;

            if (characterController == null)
            {
                mLoadingQuantity++;
                continue;
            }

            // Each skill ID gets a null placeholder, then every matching component is set into
            // slot j. If several components share an ID, the last match wins; if none matches, the
            // slot stays null.
            skillID = (List<uint>)character.GetCharacterData().GetSkillID();

            for (int j = 0; j < skillID.Count; j++)
            {
                character.SkillComponentDataList.Add(null);

                for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
                {
                    if (CDataManager.Instance.ListSkillComponentData[k].SkillID == skillID[j])
                        character.SetSkillComponent(j, CDataManager.Instance.ListSkillComponentData[k]);
                }
            }
            mLoadingQuantity++;
        }
        return false;
    }
    /// <summary>
    /// Appends gem-tablet abilities to owner heroes in batches of five, with the same frame
    /// arithmetic as LoadSkill. Heroes with no profile entry or no gem data are skipped but still
    /// counted toward the batch.
    /// </summary>
    private bool LoadExtraSkill()
    {
        if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
            return true;

        int onceLimit = 5;
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = (int)CEntityManager.Instance.OwnerHeroes.Count / onceLimit;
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

        int endIndex = mLoadingQuantity + onceLimit;
        if (endIndex > CEntityManager.Instance.OwnerHeroes.Count)
            endIndex = CEntityManager.Instance.OwnerHeroes.Count;

        int lastIndex = 0;
        List<uint> data = null;
        List<ushort> dataLevel = null;
        CCharacter character = null;

        for (int i = mLoadingQuantity; i < endIndex; i++)
        {
            character = CEntityManager.Instance.OwnerHeroes[i];

            if (character == null)
            {
                mLoadingQuantity++;
                continue;
            }
            if (CDataManager.Instance.FakeProfile.GetCharacter(character.Name) == null)
            {
                mLoadingQuantity++;
                continue;
            }

            if (CDataManager.Instance.FakeProfile.GetCharacter(character.Name).GemTabletData == null)
            {
                mLoadingQuantity++;
                continue;
            }

            // New abilities go after the components LoadSkill already added, at slot j plus this
            // count, each with its own ability level.
            lastIndex = character.SkillComponentDataList.Count;
            JCharacter charData = CDataManager.Instance.FakeProfile.AssaultMatch.Attacker.GetCharacterData(character.Name);            
            if (charData != null)
            {
                data = charData.GemTabletData.ListAbilityID;
                dataLevel = charData.GemTabletData.ListAbilityLevel;

                for (int j = 0; j < data.Count; j++)
                {
                    character.SkillComponentDataList.Add(null);
                    for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++)
                    {
                        if (CDataManager.Instance.ListSkillComponentData[k].SkillID == data[j])
                        {
                            CSkillComponentData sc = CDataManager.Instance.ListSkillComponentData[k];
                            character.SetSkillComponent(j + lastIndex, sc, dataLevel[j]);
                        }
                    }
                }
            }

            mLoadingQuantity++;
        }
        return false;
    }
    /// <summary>
    /// Initialises passive skills from component index 0 on every character, in the same
    /// five-per-frame batches. It must follow LoadSkill and LoadExtraSkill so both sets of
    /// components are in place.
    /// </summary>
    private bool LoadPassiveSkill()
    {
        if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
            return true;

        int onceLimit = 5;
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = (int)CEntityManager.Instance.Characters.Count / onceLimit;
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

        int endIndex = mLoadingQuantity + onceLimit;
        if (endIndex > CEntityManager.Instance.Characters.Count)
            endIndex = CEntityManager.Instance.Characters.Count;

        CCharacter character = null;
        CCharacterController characterController = null;

        for (int i = mLoadingQuantity; i < endIndex; i++)
        {
            character = CEntityManager.Instance.Characters[i];

            if (character == null)
            {
                mLoadingQuantity++;
                continue;
            }

            characterController = (CCharacterController)character.CharController;

            if (characterController == null)
            {
                mLoadingQuantity++;
                continue;
            }

            characterController.InitPassiveSkill(0);

            mLoadingQuantity++;
        }

        return false;
    }
    /// <summary>
    /// Creates the projectile pool and asks JParticleUtility for default projectile info and entity
    /// in a single call.
    /// </summary>
    private bool LoadProjectile()
    {
        // Tạo pool sử dụng riêng
        CPoolerProjectile.GetInstance();

        // Khởl tạo một số thông tin mặc định
        JParticleUtility.GetInfoProjectile(0); //0 Melee; 1 Ranged
        JParticleUtility.GetEntityProjectile("0");

        return true;
    }
    /// <summary>
    /// Replaces mListText with the preload list for UI text, which LoadTexts consumes.
    /// </summary>
    private bool LoadUGUI()
    {
        mListText = CDataManager.Instance.GetPreloadUGUI();
        return true;
    }
    /// <summary>
    /// Preloads five particle entries per call starting at mLoadingQuantity. It keeps going while
    /// PreloadParticles returns true, and finishes when that call returns false.
    /// </summary>
    private bool LoadParticles()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int onceLimit = 5;
        if (!CPoolerManager.Instance.PreloadParticles(mListParticle, mLoadingQuantity, onceLimit))
        {
            JAutoQualitySetting.EEnviromentParticles level = JAutoQualitySetting.GetInstance().QualityEnviromentParticlesLevel;
            // At environment particle quality Level3, the scene object named "Effect" is
            // deactivated once preloading ends.
            if (level == JAutoQualitySetting.EEnviromentParticles.Level3)
            {
                GameObject mWind = GameObject.Find("Effect");
                if (mWind != null)
                    mWind.SetActive(false);
            }

            mLoadingTarget = -1;

            return true;
        }

        mLoadingQuantity += onceLimit;

        return false;
    }
    /// <summary>
    /// The AP text list is loaded once on the first call; the UI text entries are then preloaded
    /// five per call, like particles.
    /// </summary>
    private bool LoadTexts()
    {
        if (mLoadingTarget == -1)
        {
            CDataManager.Instance.LoadListTextAP();

            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int onceLimit = 5;
        if (!CPoolerManager.Instance.PreloadTexts(mListText, mLoadingQuantity, onceLimit))
        {
            mLoadingTarget = -1;

            return true;
        }

        mLoadingQuantity += onceLimit;
        return false;
    }
    /// <summary>
    /// Same five-per-call preload loop as LoadParticles, over the line renderers merged from each
    /// character.
    /// </summary>
    private bool LoadLineRenderers()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int onceLimit = 5;
        if (!CPoolerManager.Instance.PreloadLineRenderers(mListLineRenderer, mLoadingQuantity, onceLimit))
        {
            mLoadingTarget = -1;

            return true;
        }

        mLoadingQuantity += onceLimit;

        return false;
    }
    /// <summary>
    /// Same five-per-call preload loop, over the FSM items merged from each character.
    /// </summary>
    private bool LoadFSM()
    {
        if (mLoadingTarget == -1)
        {
            mLoadingTarget = 1;
            mLoadingQuantity = 0;
        }

        int onceLimit = 5;
        if (!CPoolerManager.Instance.PreloadFSM(mListFSM, mLoadingQuantity, onceLimit))
        {
            mLoadingTarget = -1;

            return true;
        }

        mLoadingQuantity += onceLimit;

        return false;
    }
    /// <summary>
    /// Takes two calls. The first clears music clips and starts background music; the second clears
    /// SFX and voice clips.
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
            // BGMusic holds track names separated by '|'. With at least two names, the first plays
            // now and the second is queued through PlayNextMusic2D, each naming the other as its
            // partner track. With fewer than two names, no music starts.
            string[] listMusic = CDataManager.Instance.AssaultMatchInfo.NodeInfo.BGMusic.Split('|');
            if (listMusic.Length >= 2)
            {
                CAudioManager.Instance.PlayMusic2D(
                    CDataManager.BGM_MUSIC_BASE_PATH,
                    listMusic[0],
                    1.0f, 0, false, CDataManager.BGM_MUSIC_BASE_PATH, listMusic[1]);

                CAudioManager.Instance.PlayNextMusic2D(
                    CDataManager.BGM_MUSIC_BASE_PATH,
                    listMusic[1],
                    0f, 1f, true, CDataManager.BGM_MUSIC_BASE_PATH, listMusic[0]);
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
    /// Creates the single user-input entity and merges the "default" particle preload list into
    /// mListParticle.
    /// </summary>
    private bool LoadUserInput()
    {
        // Tạo player
        CEntityManager.Instance.CreateObject(MOBA.EEntityType.UserInput, "input",
          string.Empty, true, true, false,
          (ushort)0, string.Empty, (short)0, (short)0, false);

        // Lọc các thành phần dùng chung, gộp vào list tổng
        List<CPoolerManager.PreloadItem> listUserInputParticle = CDataManager.Instance.GetPreloadParticles("default");
        CDataManager.Instance.MergePreloadList(mListParticle, listUserInputParticle);

        return true;
    }
    /// <summary>
    /// Starts replay recording as the last loading step, after every unit has been registered with
    /// the replay through _LoadCharacter.
    /// </summary>
    private bool StartRecording()
    {
        CReplayManager.Instance.Record();
        return true;
    }
    /// <summary>
    /// Places the camera rig at the config's single-piece position. The field of view is overridden
    /// only when the gameplay config has a key for the current screen ratio, formatted from
    /// mCameraFOWKEY, and the value is parsed as a float.
    /// </summary>
    private void AdjustCamera()
    {
        Camera.main.transform.parent.localPosition = CDataManager.Instance.GameplayConfig.Only1PieceCameraPosition;

        // Adjust Camera
        string key = string.Format(mCameraFOWKEY, JAutoQualitySetting.GetInstance().Ratio);

        if (CDataManager.Instance.GameplayConfig.IsFieldExit(key))
        {
            float fieldOfView = float.Parse(CDataManager.Instance.GameplayConfig.GetField(key));
            Camera.main.fieldOfView = fieldOfView;
        }
    }
    /// <summary>
    /// Runs one loading stage per call and moves to the next when the stage returns true. The order
    /// is required: configs before units, units before skills and pool preloads, and recording
    /// last.
    /// </summary>
    private void _UpdateLoading()
    {
        switch (mMatchLoading)
        {
            case MOBA.EMatchLoading.Beginning:

                // The random seed is set from the match info before any unit is created.
                CGameUtility.SetRandomSeed(CDataManager.Instance.AssaultMatchInfo.RandomSeed);

                CAudioManager.Instance.StopAllSFX2D();
                CAudioManager.Instance.StopAllSFX3D();

                // Khởi tạo mListCharID:
                mListCharID = new List<string>();
                mListDefenseAssistant = new List<int>();
                mListPosDefenseAssistant = new List<Vector3>();
                mListFSM = new List<CPoolerManager.PreloadItem>();
                mListParticle = new List<CPoolerManager.PreloadItem>();
                mListText = new List<CPoolerManager.PreloadItem>();
                mListLineRenderer = new List<CPoolerManager.PreloadItem>();
                mListCharacterSounds = new List<CPoolerManager.PreloadItem>();

                // Analytic 
                m_CDAttackChars = new List<JCharacter>();
                m_CDOpponentChars = new List<JCharacter>();
                m_CDAttackAssistants = new List<JCharacter>();
                mCharAddedSkillIDDic = new Dictionary<ushort, List<uint>>();

                // The account level is padded to three digits: 7 becomes "007", 42 becomes "042",
                // and 150 stays "150".
                m_CDAccountLevel = (CDataManager.Instance.FakeProfile.Level < 10) ? "00" + CDataManager.Instance.FakeProfile.Level.ToString() : CDataManager.Instance.FakeProfile.Level.ToString();
                m_CDAccountLevel = (CDataManager.Instance.FakeProfile.Level >= 10 && CDataManager.Instance.FakeProfile.Level < 100) ? "0" + CDataManager.Instance.FakeProfile.Level.ToString() : m_CDAccountLevel;

                // Setup thông tin mặc định
                mLoadingFrame = -1;
                mLoadingTarget = -1;
                mMatchLoading = MOBA.EMatchLoading.Config;

                // The replay is initialised and given the match meta info before any unit is
                // created, since each created unit is reported to it.
                CReplayManager.Instance.Init();
                _GatherReplayMetaInfo();
                break;

            case MOBA.EMatchLoading.Config:
                if (LoadConfig())
                {
                    mMatchLoading = MOBA.EMatchLoading.Map;
                }
                break;

            case MOBA.EMatchLoading.Map:
                if (LoadMap())
                {
                    mMatchLoading = MOBA.EMatchLoading.CharTeamA;
                }
                break;

            case MOBA.EMatchLoading.CharTeamA:
                if (LoadTeamAttack())
                {
                    mMatchLoading = MOBA.EMatchLoading.CharTeamB;
                }
                break;

            case MOBA.EMatchLoading.CharTeamB:
                if (LoadTeamDefense())
                {
                    mMatchLoading = MOBA.EMatchLoading.AsisstTeamB;
                }
                break;

            case MOBA.EMatchLoading.AsisstTeamB:
                if (LoadTeamDefenseAssistant())
                {
                    mMatchLoading = MOBA.EMatchLoading.SpecialObject;
                }
                break;

            case MOBA.EMatchLoading.SpecialObject:
                if (LoadSpecial())
                {

                    mMatchLoading = MOBA.EMatchLoading.Skill;
                }
                break;

            case MOBA.EMatchLoading.Skill:
                if (LoadSkill())
                {
                    mMatchLoading = MOBA.EMatchLoading.ExtraSkill;
                }
                break;

            case MOBA.EMatchLoading.ExtraSkill:
                if (LoadExtraSkill())
                {
                    mMatchLoading = MOBA.EMatchLoading.PassiveSkill;
                }
                break;

            case MOBA.EMatchLoading.PassiveSkill:
                if (LoadPassiveSkill())
                {
                    mMatchLoading = MOBA.EMatchLoading.UGUI;
                }
                break;

            case MOBA.EMatchLoading.UGUI:
                if (LoadUGUI())
                {
                    mMatchLoading = MOBA.EMatchLoading.Projectile;
                }
                break;
            case MOBA.EMatchLoading.Projectile:
                if (LoadProjectile())
                {
                    mMatchLoading = MOBA.EMatchLoading.Particle;
                }
                break;
            case MOBA.EMatchLoading.Particle:
                if (LoadParticles())
                {
                    mMatchLoading = MOBA.EMatchLoading.Text;
                }
                break;
            case MOBA.EMatchLoading.Text:
                if (LoadTexts())
                {
                    mMatchLoading = MOBA.EMatchLoading.LineRenderer;
                }
                break;

            case MOBA.EMatchLoading.LineRenderer:
                if (LoadLineRenderers())
                {
                    mMatchLoading = MOBA.EMatchLoading.FSM;
                }
                break;

            case MOBA.EMatchLoading.FSM:
                if (LoadFSM())
                {
                    mMatchLoading = MOBA.EMatchLoading.Audio;
                }
                break;

            case MOBA.EMatchLoading.Audio:
                if (LoadAudio())
                {
                    mMatchLoading = MOBA.EMatchLoading.UserInput;
                }
                break;

            case MOBA.EMatchLoading.UserInput:
                if (LoadUserInput())
                {
                    mMatchLoading = MOBA.EMatchLoading.Recording;
                }
                break;

            case MOBA.EMatchLoading.Recording:
                if (StartRecording())
                {
                    mMatchLoading = MOBA.EMatchLoading.Ending;
                }
                break;

            // The last stage finishes setup in one call and switches mMatchState to Playing, so
            // _UpdatePlaying starts on the next tick.
            case MOBA.EMatchLoading.Ending:
                AdjustCamera();
                mPlayPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
                mPlayPanel.SetQuit(null);
                // Counted before any defense assistant joins EnemyCharacters, so it covers
                // defenders, tower and cannon only.
                mNumRealDefender = CEntityManager.Instance.EnemyCharacters.Count;
                mMatchPlaying = MOBA.EMatchPlaying.Beginning;
                mMatchState = MOBA.EMatchState.Playing;

                CReplayManager.Instance.OnMatchStart();

                break;
        }
    }
    #endregion
    #region TESTING
    /// <summary>
    /// Sends CReplayManager the game type, the node ID and a JSON list of attacker summaries, one
    /// per selection slot, with the index passed to GetCharacterData.
    /// </summary>
    private void _GatherReplayMetaInfo()
    {
        var info = CDataManager.Instance.AssaultMatchInfo;
        CReplayManager.EReplayGameType gameType = CReplayManager.EReplayGameType.Assault;
        string defLevel = info.NodeInfo._ID.ToString();
        Dictionary<string, object> teamA = new Dictionary<string, object>();

        const string PATTERN = "{0}|{1}|{2}|{3}|{4}";

        List<string> listTeamA = new List<string>();
        for (int i = 0; i < info.ListSelectedIndex.Count; i++)
        {
            var character = CDataManager.Instance.FakeProfile.AssaultMatch.Attacker.GetCharacterData(i);
            // Each summary is "ID|level|grade|star|quality".
            string charInfo = string.Format(PATTERN, character._ID, character.Level, character.Grade, character.Star, character.Quality);
            listTeamA.Add(charInfo);
        }
        teamA["teamA"] = listTeamA;

        CReplayManager.Instance.OnMatchInfo(gameType, defLevel, Json.Serialize(teamA));
    }
    #endregion
    #region COMBAT
    /// <summary>
    /// Shows the time left on the play panel.
    /// </summary>
    private void UpdateUITime(float curTime)
    {
        // The cast applies to the difference, which is then divided by 1000 with integer division.
        // For example, 180000 − 45500 = 134500 gives 134.
        int time = (int)(CDataManager.Instance.GameplayConfig.TimeMatch - curTime)/1000;

        mPlayPanel.SetTime(CGameUtility.ConvertTime(time));

    }
    /// <summary>
    /// A wiped defense is checked first, so it wins even when time runs out or the attackers die on
    /// the same check. A win waits 2 seconds and a loss 1.5 seconds; that countdown is consumed
    /// later in WaitToEnding.
    /// </summary>
    private void UpdateEndGame(float curTime)
    {
        // This check also refreshes mNumDeadTeammate, which UpdateAssistant reads. Since
        // UpdateAssistant runs before this in the same tick, it sees the count from the previous
        // check.
        if (_CheckTeamDefenseDie())
        {
            mTimerPlaying.SetCountDown(2f);
            mMatchPlaying = MOBA.EMatchPlaying.StopRecording;
            SetResult(MOBA.EMatchResult.Win);
        }
        else if (_CheckEndTime(curTime) || _CheckTeamAttackDie())
        {
            mTimerPlaying.SetCountDown(1.5f);
            mMatchPlaying = MOBA.EMatchPlaying.StopRecording;
            SetResult(MOBA.EMatchResult.Lose);
        }
    }
    /// <summary>
    /// Brings in the pre-spawned defense assistants one at a time, in list order. Each call counts
    /// one check, and every CheckingTime calls one chance roll is made for the next assistant. Once
    /// the index reaches the end of either list, nothing more happens.
    /// </summary>
    private void UpdateAssistant()
    {
        // Xuất hiện các trợ thủ phe thủ thành
        if (mAssistantIndex < mDefenseInfo.ListAssistanceInfo.Count && mAssistantIndex < CEntityManager.Instance.EnemyAssistants.Count)
        {
            mNumCheck++;
            if (mNumCheck == mDefenseInfo.CheckingTime)
            {
                mNumCheck = 0;
                mLocalNumCheck++;

                // Kiểm tra xem có nên hỗ trợ không
                JAssaultDefenseInfo.AssistanceInfo assistanceInfo = mDefenseInfo.ListAssistanceInfo[mAssistantIndex];
                // mTotalUnit is recomputed here but does not enter the chance.
                mTotalUnit = CEntityManager.Instance.OwnerCharacters.Count + CEntityManager.Instance.EnemyCharacters.Count;

                // Cơ bản, không tính các unit chết, số lượng unit càng nhiều, xác suất tham gia càng cao
                float chance = (float)assistanceInfo.PercentOrigin + (float)mLocalNumCheck * (float)assistanceInfo.PercentPerNumCheck + (float)mNumDeadTeammate * (float)assistanceInfo.PercentPerDeadTeammate;
                // The chance grows with failed rolls and dead defenders. For example, a base of
                // 10, 3 rolls since the last arrival at 5 each, and 2 dead at 10 each give 10 + 15
                // + 20 = 45. A success resets the roll count for the next assistant.
                if (CGameUtility.LogicalRandomChance(chance) == 1)
                {
                    CCharacter character = (CCharacter)CEntityManager.Instance.EnemyAssistants[mAssistantIndex];
                    // Joining EnemyCharacters makes the assistant count toward the end-game checks
                    // and the fate buff lists.
                    CEntityManager.Instance.EnemyCharacters.Add(character);

                    CPoolerManager.Instance.UseParticle((CEntity)character, "312", (short)0);
                    character.UnityGameObject.SetActive(true);

                    // The warning side comes from the spawn position: x below -200 is left, above
                    // 200 is right, and then z above 0 is top. Anything left has z at or below 0,
                    // so the last test always picks bot.
                    if (character.GetPosition().x < -200)
                    {
                        mPlayPanel.SetWarning("left", 3f);
                    }
                    else if (character.GetPosition().x > 200)
                    {
                        mPlayPanel.SetWarning("right", 3f);
                    }
                    else if (character.GetPosition().z > 0)
                    {
                        mPlayPanel.SetWarning("top", 3f);
                    }
                    else if (character.GetPosition().z < 3)
                    {
                        mPlayPanel.SetWarning("bot", 3f);
                    }

                    mLocalNumCheck = 0;
                    mAssistantIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Builds the two boundary markers once, offset from the arena object by the ratio-matched
    /// config, and gives them to the radar of every character alive at that moment. Defense
    /// assistants that have not yet joined EnemyCharacters do not receive them.
    /// </summary>
    private void UpdateBehaviourBoundary()
    {
        GameObject assaultPiece = m_AssaultPiece;
        if (assaultPiece == null)
            return;
        List<Vector3> boundaryList = GetBehaviourBoundary();
        // Fewer than three entries means no aspect ratio in the config matched, so no boundary is
        // set.
        if (boundaryList.Count < 3)
            return;
        // x and z are offsets from the arena object's position, while y is taken as an absolute
        // height.
        float leftBotPosX = assaultPiece.transform.position.x + boundaryList[0].x;
        float leftBotPosY = boundaryList[0].y;
        float leftBotPosZ = assaultPiece.transform.position.z + boundaryList[0].z;

        float rightTopPosX = assaultPiece.transform.position.x + boundaryList[1].x;
        float rightTopPosY = boundaryList[1].y;
        float rightTopPosZ = assaultPiece.transform.position.z + boundaryList[1].z;

        float rotationX = boundaryList[2].x;
        float rotationY = boundaryList[2].y;
        float rotationZ = boundaryList[2].z;

        Vector3 leftBotPos = new Vector3(leftBotPosX, leftBotPosY, leftBotPosZ);
        Vector3 rightTopPos = new Vector3(rightTopPosX, rightTopPosY, rightTopPosZ);

        if (mLeftBotGO == null && mRightTopGO == null)
        {
            mLeftBotGO = new GameObject();
            mRightTopGO = new GameObject();

            mLeftBotGO.name = "LeftBotPos";
            mLeftBotGO.transform.position = leftBotPos;
            mLeftBotGO.transform.localScale = new Vector3(20f, 20f, 20f);
            mLeftBotGO.transform.Rotate(new Vector3(rotationX, rotationY, rotationZ));

            mRightTopGO.name = "RightTopPos";
            mRightTopGO.transform.position = rightTopPos;
            mRightTopGO.transform.localScale = new Vector3(20f, 20f, 20f);
            mRightTopGO.transform.Rotate(new Vector3(rotationX, rotationY, rotationZ));

            List<CCharacter> attacks = CEntityManager.Instance.OwnerCharacters;
            for (int i = 0; i < attacks.Count; i++)
            {
                if (attacks[i].GetHealth() > 0)
                {
                    attacks[i].CharController.RadaComponent.BoundaryList.Clear();
                    attacks[i].CharController.RadaComponent.BoundaryList.Add(mLeftBotGO);
                    attacks[i].CharController.RadaComponent.BoundaryList.Add(mRightTopGO);
                }
            }

            List<CCharacter> defenses = CEntityManager.Instance.EnemyCharacters;
            for (int i = 0; i < defenses.Count; i++)
            {
                if (defenses[i].GetHealth() > 0)
                {
                    defenses[i].CharController.RadaComponent.BoundaryList.Clear();
                    defenses[i].CharController.RadaComponent.BoundaryList.Add(mLeftBotGO);
                    defenses[i].CharController.RadaComponent.BoundaryList.Add(mRightTopGO);
                }
            }
        }
    }

    /// <summary>
    /// Reads APBehaviourBoundary, whose keys are aspect ratios such as "16:9" and whose values are
    /// three x_y_z triples separated by '|': the left-bottom point, the right-top point and a
    /// rotation. A 1920×1080 screen has ratio 1.777…, which matches "16:9" within the 0.01
    /// tolerance passed to IsEqualFloat.
    /// </summary>
    private List<Vector3> GetBehaviourBoundary()
    {
        Dictionary<string, object> APBehaviourBoundaryDictionary = CDataManager.Instance.GameplayConfig.APBehaviourBoundary;
        List<Vector3> boundaryList = new List<Vector3>();
        float ratio = (float)Screen.width / (float)Screen.height;
        foreach (KeyValuePair<string, object> entry in APBehaviourBoundaryDictionary)
        {
            string[] splittedEntry = entry.Key.Split(':');
            float aspectRatioWidth = float.Parse(splittedEntry[0]);
            float aspectRatioHeight = float.Parse(splittedEntry[1]);
            float boundaryRatio = aspectRatioWidth / aspectRatioHeight;
            // The first matching key wins. Without a match the list comes back empty.
            if (JMathHelper.IsEqualFloat(ratio, boundaryRatio, 0.01f))
            {
                string[] positionList = entry.Value.ToString().Split('|');
                string[] position1 = positionList[0].Split('_');
                float posX1 = float.Parse(position1[0]);
                float posY1 = float.Parse(position1[1]);
                float posZ1 = float.Parse(position1[2]);
                Vector3 pos1 = new Vector3(posX1, posY1, posZ1);

                string[] position2 = positionList[1].Split('_');
                float posX2 = float.Parse(position2[0]);
                float posY2 = float.Parse(position2[1]);
                float posZ2 = float.Parse(position2[2]);
                Vector3 pos2 = new Vector3(posX2, posY2, posZ2);

                string[] rotation = positionList[2].Split('_');
                float rotX = float.Parse(rotation[0]);
                float rotY = float.Parse(rotation[1]);
                float rotZ = float.Parse(rotation[2]);
                Vector3 rot = new Vector3(rotX, rotY, rotZ);

                boundaryList.Add(pos1);
                boundaryList.Add(pos2);
                boundaryList.Add(rot);
                return boundaryList;
            }
        }
        return boundaryList;
    }

    /// <summary>
    /// Grants fate abilities when every named member of a pair set is alive. Team A names are
    /// matched against owner characters and team B names against enemy characters. It runs on every
    /// intro frame, so mCharAddedSkillIDDic stops a character from receiving the same skill twice.
    /// The team B and ability lists are indexed by the same pair-set index as team A, so they need
    /// at least as many entries.
    /// </summary>
    private void UpdateFateBuff()
    {
        if (CDataManager.Instance.ListSkillComponentData == null) return;
        if (CDataManager.Instance.ListSkillComponentData.Count == 0) return;

        List<CCharacter> attCharacters = CEntityManager.Instance.OwnerCharacters;
        List<CCharacter> defCharacters = CEntityManager.Instance.EnemyCharacters;
        List<List<string>> teamAList = CDataManager.Instance.FateInfoConfig.FateTeamAList;
        List<List<string>> teamBList = CDataManager.Instance.FateInfoConfig.FateTeamBList;
        List<List<uint>> fateAbilityList = CDataManager.Instance.FateInfoConfig.FateAbilityList;
        List<CCharacter> fateGroup = new List<CCharacter>();
        int lastIndex = 0;
        List<uint> listBuffID = null;
        for (int pairSetIndex = 0; pairSetIndex < teamAList.Count; pairSetIndex++)
        {
            List<string> teamA = teamAList[pairSetIndex];
            List<string> teamB = teamBList[pairSetIndex];
            int count = 0;
            int totalCount = teamA.Count + teamB.Count;
            fateGroup.Clear();

            for (int indexA = 0; indexA < teamA.Count; indexA++)
            {
                for (int attCharIndex = 0; attCharIndex < attCharacters.Count; attCharIndex++)
                {
                    if (attCharacters[attCharIndex] == null) continue;
                    if (attCharacters[attCharIndex].GetHealth() <= 0) continue;

                    if (teamA[indexA].Equals(attCharacters[attCharIndex].Name))
                    {
                        fateGroup.Add(attCharacters[attCharIndex]);
                        count++;
                    }
                }
            }
            for (int indexB = 0; indexB < teamB.Count; indexB++)
            {
                for (int defCharIndex = 0; defCharIndex < defCharacters.Count; defCharIndex++)
                {
                    if (defCharacters[defCharIndex] == null) continue;
                    if (defCharacters[defCharIndex].GetHealth() <= 0) continue;

                    if (teamB[indexB].Equals(defCharacters[defCharIndex].Name))
                    {
                        fateGroup.Add(defCharacters[defCharIndex]);
                        count++;
                    }
                }
            }
            // The counter counts matched living units, so a set applies only when the matches
            // equal the total of listed names. For example, one name on each side with both alive
            // gives 2 of 2.
            if (count == totalCount)
            {
                for (int fateCharIndex = 0; fateCharIndex < fateGroup.Count; fateCharIndex++)
                {
                    CCharacter character = fateGroup[fateCharIndex];
                    CCharacterController characterController = character.CharController;

                    if (character == null || characterController == null) continue;

                    //  Check xem coi constellation da add cho toi tuong do truoc do hay chua -----BAT DAU----

                    if (!mCharAddedSkillIDDic.ContainsKey(character.UDID))
                    {
                        // Each character gets its own list of granted skill IDs the first time it
                        // qualifies, keyed by UDID.
                        mCharAddedSkillIDDic.Add(character.UDID, new List<uint>());
                    }

                    // ---------------------------------------------------------------------KET THUC----
                    
                    lastIndex = character.SkillComponentDataList.Count;
                    // New abilities go after the existing components, at slot index plus this
                    // count.
                    listBuffID = (List<uint>)fateAbilityList[pairSetIndex];
                    int temp = lastIndex;
                    for (int fateAbilityIndex = 0; fateAbilityIndex < listBuffID.Count; fateAbilityIndex++)
                    {
                        for (int scDataIndex = 0; scDataIndex < CDataManager.Instance.ListSkillComponentData.Count; scDataIndex++)
                        {
                            if (CDataManager.Instance.ListSkillComponentData[scDataIndex].SkillID == listBuffID[fateAbilityIndex])
                            {
                                CSkillComponentData sc = CDataManager.Instance.ListSkillComponentData[scDataIndex];

                                List<uint> addedSkillIDList = mCharAddedSkillIDDic[character.UDID];

                                // A skill ID already granted to this character is skipped, so no
                                // slot is appended for it.
                                if (addedSkillIDList != null && !addedSkillIDList.Contains(sc.SkillID))
                                {
                                    addedSkillIDList.Add(sc.SkillID);
                                    character.SkillComponentDataList.Add(null);
                                    character.SetSkillComponent(fateAbilityIndex + lastIndex, sc, 1);
                                }
                            }
                        }
                    }
                    // Passive initialisation starts from the component count as it was before this
                    // set's additions.
                    characterController.InitPassiveSkill(temp);
                }
            }
        }
    }
    /// <summary>
    /// The match is over once simulate time reaches TimeMatch from the gameplay config.
    /// </summary>
    private bool _CheckEndTime(float curTime)
    {
        if (curTime >= CDataManager.Instance.GameplayConfig.TimeMatch)
            return true;

        return false;
    }
    /// <summary>
    /// True when no owner character has health above 0, which includes an empty list.
    /// </summary>
    private bool _CheckTeamAttackDie()
    {
        List<CCharacter> list = CEntityManager.Instance.OwnerCharacters;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetHealth() > 0)
                return false;
        }

        return true;
    }
    /// <summary>
    /// True when no enemy character has health above 0, which includes an empty list. Dead enemies
    /// are counted into mNumDeadTeammate on the way.
    /// </summary>
    private bool _CheckTeamDefenseDie()
    {
        bool Result = true;
        mNumDeadTeammate = 0;

        List<CCharacter> list = CEntityManager.Instance.EnemyCharacters;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetHealth() > 0) Result = false;
            else mNumDeadTeammate++;
        }
        return Result;
    }
    /// <summary>
    /// Notifies every owner and enemy character that the match ended; defense assistants that never
    /// joined are not included. It finishes in one call.
    /// </summary>
    private bool OnEndMatch()
    {
        List<CCharacter> list = CEntityManager.Instance.OwnerCharacters;

        for (int i = 0; i < list.Count; i++)
        {
            list[i].OnEndMatch();
        }

        list = CEntityManager.Instance.EnemyCharacters;

        for (int i = 0; i < list.Count; i++)
        {
            list[i].OnEndMatch();
        }

        return true;
    }

    // Sử lý logic
    private void _UpdatePlaying(float dt)
    {
        // Sub-states run Beginning → Playing → StopRecording → (wait for upload) → OnEndMatch →
        // WaitToEnding. The non-Playing states step the simulation with a zero delta instead of
        // dt.
        switch (mMatchPlaying)
        {
            case MOBA.EMatchPlaying.Beginning:
                // The first frame shows the full time, reads the defense info and starts a
                // 1.5-second intro; later frames count it down.
                if (mTimerPlaying == null)
                {
                    UpdateUITime(0);

                    mDefenseInfo = CDataManager.Instance.FakeProfile.AssaultMatch.DefenseInfo;

                    mTimerPlaying = new JTimer();

                    mTimerPlaying.SetCountDown(1.5f);
                }
                else
                {
                    mTimerPlaying.Update(dt);
                    if (mTimerPlaying.IsJustDone())
                    {
                        // A zero-length step runs the simulation once before the background fades
                        // in. Playing then begins with a 0.5-second countdown to the first check.
                        CMOBA.Instance.FixedUpdate(0);

                        // Tạo hiệu ứng xuất hiện
                        mPlayPanel.HideBackground(1);

                        mTimerPlaying.SetCountDown(0.5f);

                        mMatchPlaying = MOBA.EMatchPlaying.Playing;
                    }
                }
                // Boundary and fate setup run on every intro frame, not in Playing.
                UpdateBehaviourBoundary();
                UpdateFateBuff();
                break;

            case MOBA.EMatchPlaying.Playing:
                // The simulation advances by dt every frame. The end-game checks run only when the
                // countdown expires.
                CMOBA.Instance.FixedUpdate(dt);
                mTimerPlaying.Update(dt);

                if (mTimerPlaying.IsJustDone())
                {
                    float curTime = CMOBA.Instance.GetSimulateTime();


                    // With a 1-second countdown, the timer text and assistant rolls run on every
                    // other expiry, while the end-game check runs on each one. mIsFullProcess
                    // starts false, so the first expiry, 0.5 seconds in, only checks for the end.
                    if (mIsFullProcess)// Chạy đủ process
                    {
                        UpdateUITime(curTime);
                        UpdateAssistant();
                    }
                    UpdateEndGame(curTime);

                    mTimerPlaying.SetCountDown(1f);
                    mIsFullProcess = !mIsFullProcess;
                }

                break;

            case MOBA.EMatchPlaying.StopRecording:
                {
                    // Stops recording and starts the replay upload under the ID
                    // "arena.match.node".
                    CMOBA.Instance.FixedUpdate(0);

                    // Stop recroding
                    string arenaID = CDataManager.Instance.FakeProfile.Assault.CurrentArenaID;
                    string matchID = CDataManager.Instance.AssaultMatchInfo.MatchID;
                    string defenseNode = CDataManager.Instance.AssaultMatchInfo.DefenseNode;
                    string replayID = string.Format("{0}.{1}.{2}", arenaID, matchID, defenseNode);
                    CReplayManager.Instance.Stop(true, 
                        replayID,
                        OnUploadReplayComplete);


                    // WaitingToUploadReplay has no case in this switch, so ticks do nothing until
                    // OnUploadReplayComplete moves on to OnEndMatch.
                    mMatchPlaying = MOBA.EMatchPlaying.WaitingToUploadReplay;
                    break;
                }

            case MOBA.EMatchPlaying.OnEndMatch:

                CMOBA.Instance.FixedUpdate(0);

                // After notifying the characters, this falls into WaitToEnding.
                if (OnEndMatch())
                {
                    mMatchPlaying = MOBA.EMatchPlaying.WaitToEnding;
                }
                break;

            case MOBA.EMatchPlaying.UploadReplay:
                {
                    CMOBA.Instance.FixedUpdate(0);
                    mMatchPlaying = MOBA.EMatchPlaying.WaitToEnding;
                }
                break;
            case MOBA.EMatchPlaying.WaitToEnding:

                CMOBA.Instance.FixedUpdate(0);

                // The countdown set in UpdateEndGame is not advanced while recording stops or the
                // upload is pending, so its full 2 or 1.5 seconds run here before the switch to
                // Ending.
                mTimerPlaying.Update(dt);
                if (mTimerPlaying.IsJustDone())
                {
                    mMatchState = MOBA.EMatchState.Ending;
                }
                break;
        }
    }

    /// <summary>
    /// Called by CReplayManager when the upload ends. The replay name is not read.
    /// </summary>
    private void OnUploadReplayComplete(string replayName)
    {
        mMatchPlaying = MOBA.EMatchPlaying.OnEndMatch;
    }
    #endregion
}
