using UnityEngine;
using System.Collections.Generic;

using MOBA;
using JCore;
using JClientV2;
using JCore.MiniJSON;

/* --- CGuildWarMode.cs --- */

public class CGuildWarMode
{
    private EMatchEnding	    mMatchEnding;
	private int					mEndingStep		= -1;
    private EMatchResult        mMatchResult;
    private int                 mNumRealDefender;

    private string              mNotifyTitle;
    private string              mNotifyContent;

    // For invoke end campagin
    private List<JCharacterStatus> mListAttackerStatus;
    private List<JCharacterStatus> mListDefenderStatus;

    // Đồng bộ kết thúc
    private EMatchLoading       mMatchLoading;

    private int                 mLoadingFrame;
    private int                 mLoadingTarget;
    private int                 mLoadingQuantity;
    private CPlayPanel          mPlayPanel;

	private List<string>		mListCharID;					// Danh sach ID cua cac tuong. Dung load prefab model tuong truoc.
	private List<int>			mListDefenseAssistant;			// Danh sach Index cua cac quan bac
	private List<Vector3>		mListPosDefenseAssistant;		// Danh sach Position cua cac quan bac

	private List<CPoolerManager.PreloadItem>
								mListFSM;						// Danh sach FSM can preload
	private List<CPoolerManager.PreloadItem>
								mListParticle;					// Danh sach Particle can preload
	private List<CPoolerManager.PreloadItem>
								mListText;						// Danh sach Text can preload
	private List<CPoolerManager.PreloadItem>
								mListLineRenderer;				// Danh sach LineRenderer can preload
	private List<CPoolerManager.PreloadItem>
								mListCharacterSounds;			// Danh sách Sound của nhân vật cần preload

	private	string				mCameraFOWKEY = "CameraFOW_Moba_{0}";

    #region Tracking Variable
    
    List<JCharacter>    m_CDAttackChars;
    List<JCharacter>    m_CDAttackAssistants;
    List<JCharacter>    m_CDOpponentChars;
    
    string              m_CDAccountLevel;
    
    // moi field deu la report data cua user trong tracking
    
    #endregion Tracking Variable

    // Mấy cái liên quan đến việc mô phỏng gameplay
    private EMatchPlaying				mMatchPlaying;
    private JTimer						mTimerPlaying;
    private bool						mIsFullProcess;
    private JAssaultDefenseInfo		    mDefenseInfo;	        // Config gameplay hợp quân tiếp viện
    private int						    mNumCheck;		        // Đếm số lần Check. Hợp quân mỗi X lần hoặc mỗi X giây Check một lần
    private int						    mAssistantIndex;        // Index của quân tiếp viện
    private int						    mTotalUnit;		        // Tổng số Unit trong trận
    private int						    mLocalNumCheck;         // Số lần Check tính riêng cho mỗi Unit tiếp viện
    private int						    mNumDeadTeammate;       // Số tướng Team bị loại

    // Trạng thái của CGuildWarMode
    private EMatchState					mMatchState;

    static CGuildWarMode mInstance = null;

    public static CGuildWarMode Instance
    {
        get
        {
            // The instance is created on first access and is not thread-safe.
            if (mInstance == null)
                mInstance = new CGuildWarMode();
            return mInstance;
        }
    }

    public EMatchState State
    {
        get { return mMatchState; }
        set { mMatchState = value; }
    }

    public void StartMatch()
    {
        // StartMatch replaces the shared instance with this object, even if Instance already
        // created another one.
        mInstance = this;
        mMatchLoading = EMatchLoading.Beginning;
        mMatchState = EMatchState.Loading;
    }

    public void FixedUpdate(float dt)
    {
        switch (mMatchState)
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
        }
    }

#region Match Ending

    // void SetResult(EMatchResult gameResult)
    //  + gameResult : Kết quả của trận mô phỏng
    //  Kết thúc trận đấu và hiển thị kết quả cho user xem. Sẽ có 1 số mode đặc biệt bỏ qua bước hiển thị kết quả
    private void SetResult(EMatchResult gameResult)
    {
        CAudioManager.Instance.StopAllSFX2D();
        CAudioManager.Instance.StopAllSFX3D(null);

        mNotifyTitle    = string.Empty;
        mNotifyContent  = string.Empty;

        mMatchResult    = gameResult;
        // Arming ShowResult here makes the Ending state start the result flow in LoadResult.
        mMatchEnding    = EMatchEnding.ShowResult;
    }

    // EMatchResult GetResult()
    //
    private EMatchResult GetResult()
    {
        return mMatchResult;
    }

    // bool LoadResult(float dt)
    //  Hiển thị kết quả sau một trận đấu. Nếu là game của user thì cũng thông báo cho server biết kết quả. Nếu
    //  là game của hệ thống thì bỏ qua bước này. Trả về true nếu mọi thứ OK, false nếu còn phải làm thứ gì đó
    private bool LoadResult(float dt)
    {
        // Kick start
		if (mEndingStep == -1)
			mEndingStep = 4;

        // Ending steps are 4 (snapshot statuses), 3 (send to server or skip to 1), 2 (wait for the
        // server callback to set 1), and 1 (show the result popup, then -1). Each call does one
        // step, and the method returns true only after step 1.
        if (mEndingStep == 4)
        {
            mEndingStep --;

            // Khởi tạo dữ liệu cho Campaign
            mListAttackerStatus = new List<JCharacterStatus>();
            mListDefenderStatus = new List<JCharacterStatus>();

            JAssaultMatch matchData = CDataManager.Instance.FakeProfile.GuildWar.MatchData;
            JCharacterStatus status;

            // Lấy trạng thái nhân vật HP Fury (vì số liệu bị đổi trong lúc mô phỏng gameplay)
            CCharacter character;
            for (int i = 0; i < CEntityManager.Instance.OwnerCharacters.Count; ++i)
            {
                character = CEntityManager.Instance.OwnerCharacters[i];
                status = matchData.Attacker.GetCharacterStatus(character.Index);
                // The float cast avoids integer division. HP and fury are stored as fractions of
                // the base values rounded to 2 places. Example: 750 of 1000 HP gives 0.75. A
                // fraction of 0 makes the loaders skip that character in a later match.
                status.SetHP(CGameUtility.Round((float)character.GetHealth() / character.GetCharacterData().GetHP(), 2));
                status.SetFury(CGameUtility.Round((float)character.GetFury() / character.GetCharacterData().GetFury(), 2));

                mListAttackerStatus.Add(status);
            }

            for (int i = 0; i < CEntityManager.Instance.EnemyCharacters.Count; ++ i)
            {
                character = CEntityManager.Instance.EnemyCharacters[i];
                status = matchData.Defender.GetCharacterStatus(character.Index);
                status.SetHP(CGameUtility.Round((float)character.GetHealth() / character.GetCharacterData().GetHP(), 2));
                status.SetFury(CGameUtility.Round((float)character.GetFury() / character.GetCharacterData().GetFury(), 2));

                mListDefenderStatus.Add(status);
            }
        }
        else if (mEndingStep == 3)
        {
            // Kiểm tra xem trận đấu có phải của user hay không. Nếu phải thì gọi server kết thúc game
            if (CDataManager.Instance.IsMyGame)
            {
                mEndingStep --;

                // Tạo parameter gửi cho server
                string arenaID = CDataManager.Instance.FakeProfile.Assault.CurrentArenaID;
                string matchID = CDataManager.Instance.GuildWarMatchInfo.MatchID;
                string defenseNode = CDataManager.Instance.GuildWarMatchInfo.DefenseNode;

                OnGuildWarEndMatch(arenaID, matchID, defenseNode, mListAttackerStatus, mListDefenderStatus, mNumRealDefender);
            }
            else
                mEndingStep = 1;
        }
        else if (mEndingStep == 2)
        {

        }
        else if (mEndingStep == 1)
        {
            mEndingStep = -1;

            // Hiển thị thông báo
            if (mMatchResult == EMatchResult.Win)
            {
                CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);

                // Chuẩn bị nội dung thông tin hiển thị
                dialog.SetContent("YOU WIN", "Strong, so strong!!!", "Close");
                dialog.SetAction(_OnClickClose);
            }
            else if (mMatchResult == EMatchResult.Lose)
            {
                CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);

                // Chuẩn bị nội dung thông tin hiển thị
                dialog.SetContent("YOU LOSE", "Your team has destroyed", "Close");
                dialog.SetAction(_OnClickClose);
            }
            else if (mMatchResult == EMatchResult.Error)
            {
                CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);

                // Chuẩn bị nội dung thông tin hiển thị
                dialog.SetContent("SOMETHING WRONG", "You hacked or My code failed", "Close");
                dialog.SetAction(_OnClickClose);
            }
        }

		// Return
		if (mEndingStep < 0)
            return true;
		else
			return false;
    }

    // void OnGuildWarEndMatch
	private void OnGuildWarEndMatch(
		string arenaID,
		string matchID,
        string defenseNode,
		List<JCharacterStatus> listAttackerStatus,
        List<JCharacterStatus> listDefenderStatus,
        int numRealDefender)
	{
		CUGUIManager.Instance.ShowLoading();
		string matchData = SerializeMatchData(matchID, listAttackerStatus, listDefenderStatus, numRealDefender);
		JServerManager.Instance.GuildManager.GuildWarMatchMissionEnd(matchData, _OnGuildWarEndMatchComplete);
	}

    // string SerializeMatchData(string matchID, List<JCharacterStatus> attChars, List<JCharacterStatus> defChars, int numRealDefender)
    //	+	attChars : Thông tin Character của team tấn công
    //	+	defChars : Thông tin Character của team phòng thủ
    //
	private string SerializeMatchData(string matchID, List<JCharacterStatus> attChars, List<JCharacterStatus> defChars, int numRealDefender)
    {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		List<object> listAttacker = new List<object>();
		List<object> listDefender = new List<object>();

		// The lists are stored by reference before they are filled, so the items added below are
		// included in the JSON. A null input list is sent as an empty array.
		dict["mid"]		= matchID;
		dict["mc"]		= listAttacker;
		dict["npc"]     = listDefender;
		dict["num_def"] = numRealDefender;

        // Xử lý dữ liệu bên Team tấn công
		if (attChars != null)
		{
			for (int i=0; i<attChars.Count; ++i)
				listAttacker.Add(attChars[i].SaveJSON());
		}

        // Xử lý dữ liệu bên Team phòng thủ
		if (defChars != null)
		{
			for (int i=0; i<defChars.Count; ++i)
				listDefender.Add(defChars[i].SaveJSON());
		}

		return Json.Serialize(dict);
    }

	// void _OnGuildWarEndMatchComplete(JResponse response)
	//	+	response : Dữ liệu trả về từ server
	//
	private void _OnGuildWarEndMatchComplete(JResponse response)
	{
		// The step is set to 1 before the error check, so on the next tick the result popup opens
		// whether or not the request succeeded. On failure the network-error popup is shown as
		// well.
		mEndingStep = 1;

		if (response == null || response.Error != 0)
		{
			if (response != null)
				JLog.Log(-1, response.ErrorMessage);

			CDialog2ButtonsPopup dialog = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
			dialog.SetContent
			(
				CLanguageManager.LoadKey("_main_titleNetworkError"),
				CLanguageManager.LoadKey("_main_contentNetworkError"),
				CLanguageManager.LoadKey("_main_btnClose"),
				CLanguageManager.LoadKey("_main_btnRetry")
			);

			dialog.SetAction(_OnClickClose, _OnClickRetry);
		}
		else
		{
			JTimeManager.SyncOnlineTime(response);
			Dictionary<string, object> data = response.DecodeDataAsDic();
            
			if (data.ContainsKey("profile"))
			{
				Dictionary<string, object> profile = data["profile"] as Dictionary<string, object>;
				if (profile != null)
				{
					// Cập nhật lại thông tin phiên làm việc với assault
					Dictionary<string, object> profileData = profile["m_Data"] as Dictionary<string, object>;
					if (profileData != null)
					{
                        // Load thông tin lại GWMatchData để lấy random seed
                        if (profileData.ContainsKey("GWMatchData"))
                        {
                            JUserProfile.Instance.GuildWar.LoadMatch((Dictionary<string, object>)profileData["GWMatchData"]);
                        }

						// Lấy thông tin kết thúc trận đánh
						if (profileData.ContainsKey("GWMatchStatus"))
						{
							string matchResult = profileData["GWMatchStatus"].ToString();
							// Only the exact string "win" counts as a win. Any other status is
							// sent as a loss.
							bool isWin = matchResult == "win";
							// The loading overlay shown by OnGuildWarEndMatch stays up until
							// _OnGuildWarEndCampaign hides it.
							JServerManager.Instance.GuildManager.GuildWarMatchEnd(isWin, _OnGuildWarEndCampaign);
						}

						// Load thông tin Notification
						JAccount.Instance.Notification.ParseJSON(profileData);
					}
				}
			}
		}
	}

    // void _OnGuildWarEndCampaign(JResponse response)
	//	+	response : Dữ liệu trả về từ server
	//
    private void _OnGuildWarEndCampaign(JResponse response)
    {
        if (response == null || response.Error > 0)
        {
            if (response != null)
                JLog.Log(-1, response.ErrorMessage);

			CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
			dialog.SetContent
			(
				CLanguageManager.LoadKey("_main_titleNetworkError"),
				CLanguageManager.LoadKey("_main_contentNetworkError"),
				CLanguageManager.LoadKey("_main_btnClose")
			);

            CUGUIManager.Instance.HideLoading();
        }
        else
        {
            // Cập nhật lại thông tin phiên làm việc với assault
            Dictionary<string, object> data = response.DecodeDataAsDic();
            if (data != null)
            {
                if (data.ContainsKey("profile"))
                {
                    Dictionary<string, object> profile = data["profile"] as Dictionary<string, object>;
                    if (profile != null)
                    {
                        Dictionary<string, object> profileData = profile["m_Data"] as Dictionary<string, object>;
                        if (profileData != null)
                        {
                            // The returned profile is applied only for the user's own game.
                            if (CDataManager.Instance.IsMyGame)
                            {
                                JUserProfile.Instance.UpdateProfile(profileData);

                                if (profileData.ContainsKey("GWBattle"))
                                    JUserProfile.Instance.GuildWar.LoadJSON(profileData["GWBattle"] as Dictionary<string, object>);
                                
                                if (profileData.ContainsKey("GWMatchData"))
                                    JUserProfile.Instance.GuildWar.LoadMatch(profileData["GWMatchData"] as Dictionary<string, object>);
                                
                                if (profileData.ContainsKey("ListRewardInfo"))
                                {
                                    // The reward list is replaced, not appended to. Entries that
                                    // are not dictionaries are stored as null.
                                    JUserProfile.Instance.ListRewardJson.Clear();
                                    List<object> listRewradInfo = profileData["ListRewardInfo"] as List<object>;
                                    for (int i = 0; i < listRewradInfo.Count; i++)
                                    {
                                        JUserProfile.Instance.ListRewardJson.Add(listRewradInfo[i] as Dictionary<string, object>);
                                    }
                                }
                                
                                // Thông tin Notification
                                JAccount.Instance.Notification.ParseJSON(profileData);
                            }


                        }
                    }
                }
            }

            CUGUIManager.Instance.HideLoading();
        }
    }

	private void _OnClickClose()
	{
		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("GuildWarPanel"), true);
	}

	private void _OnClickRetry()
	{
		string arenaID = CDataManager.Instance.FakeProfile.Assault.CurrentArenaID;
		string matchID = CDataManager.Instance.GuildWarMatchInfo.MatchID;
        string defenseNode = CDataManager.Instance.GuildWarMatchInfo.DefenseNode;

		// This resends the status lists captured in ending step 4, so a retry sends the same data.
		OnGuildWarEndMatch(arenaID, matchID, defenseNode, mListAttackerStatus, mListDefenderStatus, mNumRealDefender);
	}

	// void _UpdateEnding(float dt)
	//	+	dt : Khoảng thời gian giữa 2 lần FixedUpdate liên tiếp
	//	Cập nhật khi trận đấu kết thúc, sẽ hiển thị kết quả lên các panel và mọi thứ gì cần phài làm lúc này
    private void _UpdateEnding(float dt)
    {
        switch (mMatchEnding)
        {
            case EMatchEnding.ShowResult:
                if (LoadResult(dt))
                {
                    CUGUIManager.Instance.HideLoading();
                    // Tracking runs once, on the tick after the result flow finishes, and then the
                    // state rests at Ending.
                    mMatchEnding = EMatchEnding.Tracking;
                }
                break;

            case EMatchEnding.Tracking:
                SendGameModeAnalyticReport();
                SendCharacterAnalyticReport();
                SendActionAPMoveAnalyticReport();
                SendActionAPCastFuryAnalyticReport();
                mMatchEnding = EMatchEnding.Ending;
                break;

            case EMatchEnding.Ending:

                break;
        }
    }

    private void SendGameModeAnalyticReport()
    {
        // REPORT GAME MODE TO Server

        CGuildWarMatchInfo arenaMatchInfo = CDataManager.Instance.GuildWarMatchInfo;

        string reportName = "GameMode_ArenaV2";
        string win = GetResult().ToString();
        string lose = "";
        long playTime = (long)CMOBA.Instance.GetSimulateTime();
        string arenaNode = arenaMatchInfo.NodeInfo._ID.ToString();
        string accountLevel = m_CDAccountLevel;
        // The VIP level is padded to two digits. Example: 7 gives "07" and 12 gives "12".
        string vipLvel = CDataManager.Instance.FakeProfile.VIP._VIP < 10 ? ("0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString()) : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();
        string allChar = "";
        string trackingID = arenaMatchInfo.NodeInfo.TrackingID;
        for (int i = 0; i < m_CDAttackChars.Count; i++)
        {
            JCharacter charData = m_CDAttackChars[i];
            if (i != m_CDAttackChars.Count - 1)
                allChar += charData._ID + ",";
            else
                allChar += charData._ID;
        }
        if (m_CDAttackAssistants.Count > 0)
        {
            allChar += ",";
            for (int i = 0; i < m_CDAttackAssistants.Count; i++)
            {
                if (i != m_CDAttackAssistants.Count - 1)
                    allChar += m_CDAttackAssistants[i]._ID + ",";
                else
                    allChar += m_CDAttackAssistants[i]._ID;
            }
        }        

        CGameModeReportData arenaGMReport = new CGameModeReportData(reportName, win, lose, playTime, arenaNode, allChar, accountLevel, vipLvel, trackingID);
        // Each report adds one rule and one data entry, so the two lists stay the same length.
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportGameMode);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(arenaGMReport);
    }

    private void SendCharacterAnalyticReport()
    {
        // REPORT CHARACTER TO SERVER

        CGuildWarMatchInfo arenaMatchInfo = CDataManager.Instance.GuildWarMatchInfo;

        string win = GetResult().ToString();
        // Any result other than Win, including Error, is reported as a defender win.
        string lose = (win == EMatchResult.Win.ToString()) ? EMatchResult.Lose.ToString() : EMatchResult.Win.ToString();
        string gameMode = "ArenaModeV2";
        long playTime = (long)CMOBA.Instance.GetSimulateTime();
        string arenaNode = arenaMatchInfo.NodeInfo._ID.ToString();
        string accountLevel = m_CDAccountLevel;
        string vipLevel = CDataManager.Instance.FakeProfile.VIP._VIP < 10 ? ("0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString()) : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();

        ReportAnalyticCharacters(m_CDAttackChars, "Attacker(s)", win, gameMode, arenaNode, playTime, accountLevel, vipLevel);
        if (m_CDAttackAssistants.Count > 0)
        {
            ReportAnalyticCharacters(m_CDAttackAssistants, "Attacker's Assistant(s)", win, gameMode, arenaNode, playTime, accountLevel, vipLevel);           
        }
        ReportAnalyticCharacters(m_CDOpponentChars, "Defender(s)", lose, gameMode, arenaNode, playTime, accountLevel, vipLevel);        
    }

    private void ReportAnalyticCharacters(List<JCharacter> characterList, string side, string winOrLose, string gameMode, string nodeID, long playTime, string accountLevel, string vipLevel)
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            string charID = characterList[i]._ID;
            string charLevel = characterList[i].Level.ToString();
            string charGrade = characterList[i].Grade.ToString();
            string charStar = characterList[i].Star.ToString();

            string trackingID = "";
            if (characterList[i].Info != null)
                trackingID = characterList[i].Info.TrackingID;
            charID = "Char_" + charID;
            CCharacterReportData newCharacterReport = new CCharacterReportData();
            newCharacterReport.AssignValue(
                    charID,
                    winOrLose,
                    gameMode,
                    playTime,
                    nodeID,
                    charLevel,
                    charGrade,
                    charStar,
                    accountLevel,
                    vipLevel,
                    trackingID,
                    side
                );

            CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharacter);
            CAnalyticReportManager.Instance.AnalyticReportDataList.Add(newCharacterReport);
        }
    }

    private void SendActionAPMoveAnalyticReport()
    {
       // REPORT MOVE STATISTIC TO SERVER

        List<CCharacter> ownCharacter = CEntityManager.Instance.OwnerCharacters;
        CGuildWarMatchInfo arenaMatchInfo = CDataManager.Instance.GuildWarMatchInfo;

        if (ownCharacter.Count > 0)
        {
            // Only the first owner character's input controller is read.
            CInputController inputController = ownCharacter[0].InputController;
            if (inputController != null)
            {
                string actionKey = "Action_AP";
                string actionName = "Move";
                string gameMode = "ArenaV2";
                // This field carries the number of move actions, not a duration.
                long playTime = inputController.GetNumOfMoveAction();
                string arenaNode = arenaMatchInfo.NodeInfo._ID.ToString();
                string accountLevel = m_CDAccountLevel;
                string vipLevel = CDataManager.Instance.FakeProfile.VIP._VIP < 10 ? ("0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString()) : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();
                string trackingID = arenaMatchInfo.NodeInfo.TrackingID;
                string matchTime = CMOBA.Instance.GetSimulateTime().ToString();

                CActionAPMoveReportData newMoveActionAP = new CActionAPMoveReportData(actionKey, actionName, gameMode, playTime, arenaNode, accountLevel, vipLevel, trackingID, matchTime);

                CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPMove);
                CAnalyticReportManager.Instance.AnalyticReportDataList.Add(newMoveActionAP);
            }
        }
    }

    private void SendActionAPCastFuryAnalyticReport()
    {
       // REPORT CAST FURY SKILL STATISTIC TO SERVER

        List<CCharacter> ownCharacter = CEntityManager.Instance.OwnerCharacters;
        CGuildWarMatchInfo arenaMatchInfo = CDataManager.Instance.GuildWarMatchInfo;

        if (ownCharacter.Count > 0)
        {
            CInputController inputController = ownCharacter[0].InputController;
            if (inputController != null)
            {
                string actionKey = "Action_AP";
                string actionName = "CastFury";
                string gameMode = "ArenaV2";
                long playTime = inputController.GetNumOfCastFuryAction();
                string arenaNode = arenaMatchInfo.NodeInfo._ID.ToString();
                string accountLevel = m_CDAccountLevel;
                string vipLevel = CDataManager.Instance.FakeProfile.VIP._VIP < 10 ? ("0" + CDataManager.Instance.FakeProfile.VIP._VIP.ToString()) : CDataManager.Instance.FakeProfile.VIP._VIP.ToString();
                string trackingID = arenaMatchInfo.NodeInfo.TrackingID;
                string matchTime = CMOBA.Instance.GetSimulateTime().ToString();

                CActionAPCastFuryReportData actionAPCastFury = new CActionAPCastFuryReportData(actionKey, actionName, gameMode, playTime, arenaNode, accountLevel, vipLevel, trackingID, matchTime);

                CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportActionAPCastFury);
                CAnalyticReportManager.Instance.AnalyticReportDataList.Add(actionAPCastFury);
            }
        }
    }

#endregion

#region Match Loading
    // bool LoadConfig()
	//	+	Load config file AI, load game setting, load Skill và Special Skill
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
            // Tải file cấu hình Logic node từ assault zipstreaming
			CDataManager.Instance.LoadLogicNode(CDataManager.Instance.GuildWarMatchInfo.NodeInfo.LogicID);
		}

		mLoadingFrame ++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mListCharID = null;

			mLoadingTarget = -1;
			return true;
		}

        return false;
    }

    // bool LoadMap()
	//	+	Tải Map, hiện tại phiên bản này chưa có load map
    private bool LoadMap()
    {
        PathFindSystem.GetInstance("NodeGraph_" + CDataManager.Instance.GuildWarMatchInfo.NodeInfo.SceneID);

        return true;
    }

	// CCharacter _LoadCharacter(...)
	//	+	index			: Index của Character
	//	+	charData		: Thông tin sạch (do người chơi nhập vào)
	//	+	logicData		: Thông tin logic (do nhóm Logic nhập vào)
	//	+	charStatus		: Trạng thái Character (nhóm Logic nhập vào, do logic mô phỏng khi người chơi diễn biến trận đấu)
	//	+	team			: Thông tin team (ETeam.TeamA hoặc ETeam.TeamB)
	//	+	pos				: Vị trí tọa độ (x, y, z)
	//	+	lookAt			: Hướng nhìn của Character
	//	+	isActive		: Character có xuất hiện ngay lúc bắt đầu mục.
	//	Tạo ra một Character, thiết lập thông số kỹ năng, trang bị, vị trí xuất hiện và hướng nhìn ban đầu.
	private CCharacter _LoadCharacter(ushort index, JCharacter charData, CCharacterData logicData, JCharacterStatus charStatus, ETeam team, Vector3 pos, Vector3 lookAt, bool isAutoActiveSkill, bool isActive = false)
	{
		CCharacter character = (CCharacter)CEntityManager.Instance.CreateObject(EEntityType.Character, charData._ID, string.Empty, false, true, true, index, logicData.GetModel());
		character.SetTeam(team);
		character.SetCharacterData(logicData);
		character.SetPosition(pos);
		character.SetTargetPoint(pos);
		character.SetAutoPlaySkill(isAutoActiveSkill);

		// Lv, star
		character.ApplyLevelUp(charData.Level, charData.Star);

		// Skill
		character.SetSkillLevelData(charData.GetSkillLevels());

        // Combat attribute
        CGameUtility.ApplyAttributes(
                character, 
                character.GetCharacterData().GetQualityBonus(charData.Quality),
                charData.GetGradeBonus(), 
                charData.GetItemBonus());
        
        // This restores the fraction saved by LoadResult against the same base value, truncating
        // toward zero. Example: 2000 * 0.75 = 1500. Attribute bonuses applied above do not change
        // this base.
        character.SetHealth((int)(logicData.GetHP() * charStatus.HP));
        character.SetFury((int)(logicData.GetFury() * charStatus.Fury));

		// Lookat
		character.UnityGameObject.transform.LookAt(lookAt);

		// Active
		character.UnityGameObject.SetActive(isActive);

        // Rada
        character.CharController.RadaComponent.CurrentTeam = character.GetTeam();

		// Lưu lại danh sách Prefab ParticleSystem của Character này
		List<CPoolerManager.PreloadItem> particles = CDataManager.Instance.GetPreloadParticles(charData._ID);
		List<CPoolerManager.PreloadItem> lines = CDataManager.Instance.GetPreloadLineRenderer(charData._ID);
        List<CPoolerManager.PreloadItem> characterSounds = new List<CPoolerManager.PreloadItem>();

		CDataManager.Instance.MergePreloadList(mListParticle, particles);
		CDataManager.Instance.MergePreloadList(mListLineRenderer, lines);
		CDataManager.Instance.MergePreloadList(mListFSM, CDataManager.Instance.GetPreloadFSM(charData._ID));

        CPoolerManager.PreloadItem item;
        item = new CPoolerManager.PreloadItem();
        // Heroes use their full ID for the sound key. Other units use the part before the first
        // '_'. Example: "abc_2" gives "abc".
        item.ID = character.IsHero() ? charData._ID : charData._ID.Split('_')[0];
        characterSounds.Add(item);
       
		CDataManager.Instance.MergePreloadList(mListCharacterSounds, characterSounds);

        Dictionary<string, object> infoA = new Dictionary<string,object>();
        infoA["s"] = 1;
        infoA["lv"] = charData.Level;
        infoA["star"] = charData.Star;

        string infoB = Json.Serialize(infoA);
        // The replay info is {"s":1,"lv":level,"star":star}.
        CReplayManager.Instance.OnCreateEntity(character, 1, charData._ID, string.Empty, index, logicData.GetModel(), false, infoB);
		
        return character;
	}

	// bool LoadTeamAttack()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load một Character của phe tấn công
	//	+	User đóng vai trò là phe tấn công
	private bool LoadTeamAttack()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = CDataManager.Instance.GuildWarMatchInfo.ListSelectedIndex.Count;
			mLoadingFrame = 1;
		}
			
		if (mLoadingFrame <= mLoadingTarget)
		{
			int idxArray = mLoadingFrame - 1;
			int charIndex   = CDataManager.Instance.GuildWarMatchInfo.ListSelectedIndex[idxArray];

			// Tạo dữ liệu sạch (user nhập, user nhìn thấy)
			bool isAsisstant = false;
			JCharacter charData = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Attacker.GetCharacterData(charIndex, out isAsisstant);

			// Tạo dữ liệu logic (dùng trong lòng)
			JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Attacker.GetCharacterStatus(charIndex);

			// Tạo CCharacter
			Vector3 pos = CDataManager.Instance.AssaultNodeConfig.ListPosAttacker[idxArray];

			// Characters with no HP left are not spawned, but the frame still advances, so
			// positions stay tied to selection order.
			if (charStatus.HP > 0f)
			{
				CCharacterData logicData = CDataManager.Instance.GetCharacterData(charData.Info.CharLogicID, true);
				CCharacter character = _LoadCharacter((ushort)charIndex, charData, logicData, charStatus, ETeam.TeamA, pos, Vector3.zero, false, true);

				CEntityManager.Instance.OwnerCharacters.Add(character);

				if (character.IsHero())
					CEntityManager.Instance.OwnerHeroes.Add(character);
				else
					CEntityManager.Instance.OwnerPets.Add(character);


				if (character.ScaleRatio < 1f)
					CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
				else if (character.ScaleRatio > 1f)
					CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
				else
					CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");

				// Tao shadow
				JShadowManager.Instance.CreateShadow(character);

				if (character.IsHero() || character.IsPet())
				{
					if (isAsisstant)
						m_CDAttackAssistants.Add(charData);
					else
						m_CDAttackChars.Add(charData);
				}
			}
		}

		mLoadingFrame ++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}

		return false;
    }

	// bool LoadTeamDefense()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load một Character của phe phòng thủ
	//	+	AI đóng vai trò là phe phòng thủ
	private bool LoadTeamDefense()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetNode(
					CDataManager.Instance.GuildWarMatchInfo.DefenseNode).ListCharacterIndex.Count;
			mLoadingFrame = 1;
		}
			
		if (mLoadingFrame <= mLoadingTarget)
		{
			// Bắt đầu tải từ node nào
			int idxArray = mLoadingFrame - 1;
			JAssaultNode startNode = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetNode(
					CDataManager.Instance.GuildWarMatchInfo.DefenseNode);
			int charIndex = startNode.ListCharacterIndex[idxArray];

			// Indices of 100 or more are not loaded as defenders here, though their frame is still
			// used.
			if (charIndex < 100)
			{
				// Tạo dữ liệu sạch (user nhập, user nhìn thấy)
				bool isAsisstant;
				JCharacter charData = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetCharacterData(charIndex, out isAsisstant);

				// Tạo dữ liệu logic (dùng trong lòng), người chơi có thể đã auto skill trước& auto tháo gỡ hoặc trang bị phù hiệu
				JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetCharacterStatus(charIndex);

				// Tạo CCharacter
				Vector3 pos = CDataManager.Instance.AssaultNodeConfig.ListPosDefender[idxArray];
				// Only this loader tolerates a null status. The attacker, assistant and special
				// loaders read HP directly.
				if (charStatus != null && charStatus.HP > 0f)
				{
					CCharacterData logicData = CDataManager.Instance.GetCharacterData(charData.Info.CharLogicID, true);
					CCharacter character = _LoadCharacter((ushort)charIndex, charData, logicData, charStatus, ETeam.TeamB, pos, Vector3.zero, true, true);

					CEntityManager.Instance.EnemyCharacters.Add(character);

					if (character.IsHero())
						CEntityManager.Instance.EnemyHeroes.Add(character);
					else
						CEntityManager.Instance.EnemyPets.Add(character);

					// FilledChase effect
					if (character.ScaleRatio < 1f)
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
					else if (character.ScaleRatio > 1f)
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
					else
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");

					// Tao shadow
					JShadowManager.Instance.CreateShadow(character);

					// Tracking
					if (character.IsHero() || character.IsPet())
					{
						m_CDOpponentChars.Add(charData);
					}
				}
			}
		}

		mLoadingFrame ++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}

		return false;
    }

	// bool LoadTeamDefenseAssistant()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load một Character của phe phòng thủ
	//	+	AI đóng vai trò là phe phòng thủ và là mọi quân bác tiếp viện
	private bool LoadTeamDefenseAssistant()
	{
		if (mLoadingTarget < 0)
		{
			// Xác định toàn bộ các Node được liên kết với nhau, Mỗi Node có tường thuật khoảng cách hợp quân tiếp viện riêng
			JAssaultDefenseInfo.DefenseNodeInfo defenseInfo = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetNode(
					CDataManager.Instance.GuildWarMatchInfo.DefenseNode).GetDefenseNodeInfo(CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.Level);

			// Với từng Node liên kết, xác định quân hỗ trợ
			if (defenseInfo.AssistByNodes != null)
			{
				for (int i=0; i<defenseInfo.AssistByNodes.Length; ++i)
				{
					// Set hợp quân dựa trên ListAssistantNode
					JAssaultNode node	= CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetNode(defenseInfo.AssistByNodes[i].Node);
					string direction	= defenseInfo.AssistByNodes[i].Direction;

					// Position quân hỗ trợ
					Vector3 pos = CDataManager.Instance.AssaultNodeConfig.GetPosAssistant(direction);
					if (node != null)
					{
						// add quân bác từ node kề
						for (int k = node.ListCharacterIndex.Count-1, j=0; j<k; ++j)
						{
							mListDefenseAssistant.Add(node.ListCharacterIndex[j]);
							mListPosDefenseAssistant.Add(pos);
						}
					}
				}
			}

			// Every later tick loads one assistant, plus one idle tick, so the target is the queue
			// size plus one. Example: 3 queued assistants give a target of 4, and the stage takes
			// this setup tick, one idle tick and three loading ticks.
			mLoadingTarget = mListDefenseAssistant.Count + 1;
			mLoadingFrame = 1;
			return false;
		}
			
		// Frame 1 is the idle tick, so frames 2..target map to queue positions 0..Count-1 through
		// the -2 offset. An empty queue gives a target of 1 and the stage ends after that idle
		// tick.
		if (mLoadingFrame > 1 && mLoadingFrame <= mLoadingTarget)
		{
			// Bắt đầu tải từ node nào
			int idxArray		= mLoadingFrame - 2;
			int charIndex   	= mListDefenseAssistant[idxArray];
		
			// Tạo dữ liệu sạch (user nhập, user nhìn thấy)
			bool isAsisstant;
			JCharacter charData = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetCharacterData(charIndex, out isAsisstant);

			// Tạo dữ liệu logic (dùng trong lòng)
			JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetCharacterStatus(charIndex);

			// Tạo CCharacter
            Vector3 pos = mListPosDefenseAssistant[idxArray];
			if (charStatus.HP > 0f)
			{
				CCharacterData logicData = CDataManager.Instance.GetCharacterData(charData.Info.CharLogicID, true);
				CCharacter character = _LoadCharacter((ushort)charIndex, charData, logicData, charStatus, ETeam.TeamB, pos, Vector3.zero, true, false);

				CEntityManager.Instance.EnemyAssistants.Add(character);

				if (character.IsHero())
					CEntityManager.Instance.EnemyHeroes.Add(character);
				else
					CEntityManager.Instance.EnemyPets.Add(character);

				// FilledChase effect
				if (character.ScaleRatio < 1f)
					CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
				else if (character.ScaleRatio > 1f)
					CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
				else
					CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");

				// Tao shadow
				JShadowManager.Instance.CreateShadow(character);

				// Không cần tracking quân hỗ trợ
			}
		}

		mLoadingFrame ++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}

		return false;
    }

	// bool LoadSpecial()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load một Character Special
	//	+	Character Special là : pháo và Tru Tiên Trận.
	//	+	Load Character special luôn thuộc team phòng thủ
	private bool LoadSpecial()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = 2;
			mLoadingFrame = 1;
		}

		JAssaultNode node = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetNode(
			CDataManager.Instance.GuildWarMatchInfo.DefenseNode);

		// Tower
		if (mLoadingFrame == 1)
		{
			// A level of 0 means the node has no tower, and the frame is used with nothing
			// created.
			if (node.TowerLevel > 0)
			{
				// Tạo dữ liệu sạch (user nhập, user nhìn thấy)
				JAssaultInfo.UpgradeExtraInfo towerInfo = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(node.TowerLevel);
				CCharacterData logicData = CDataManager.Instance.GetCharacterData(towerInfo.LogicID, true);

				// Tạo dữ liệu logic (dùng trong lòng)
				JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetCharacterStatus(node.TowerIndex);
				JCharacter charData = new JCharacter(towerInfo.LogicID, towerInfo.LogicStar, 1, towerInfo.LogicLevel);

				// Tạo CCharacter
				Vector3 pos = CDataManager.Instance.AssaultNodeConfig.PosTower;

				if (charStatus.HP > 0f)
				{
					CCharacter character = _LoadCharacter((ushort)node.TowerIndex, charData, logicData, charStatus, ETeam.TeamB, pos, Vector3.zero, true, true);
					// Tower and cannon go only into EnemyCharacters, not the hero or pet lists or
					// tracking. They still count toward defense wipe and num_def.
					CEntityManager.Instance.EnemyCharacters.Add(character);

					// FilledChase effect
					if (character.ScaleRatio < 1f)
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
					else if (character.ScaleRatio > 1f)
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
					else
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");

					// Shadow
					JShadowManager.Instance.CreateShadow(character);
				}
			}
		}
        // Cannon
		else if (mLoadingFrame == 2)
		{
			if (node.CannonLevel > 0)
			{
				// Tạo dữ liệu sạch (user nhập, user nhìn thấy)
				JAssaultInfo.UpgradeExtraInfo cannonInfo = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(node.CannonLevel);
				CCharacterData logicData = CDataManager.Instance.GetCharacterData(cannonInfo.LogicID, true);

				// Tạo dữ liệu logic (dùng trong lòng)
				JCharacterStatus charStatus = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Defender.GetCharacterStatus(node.CannonIndex);
				JCharacter charData = new JCharacter(cannonInfo.LogicID, cannonInfo.LogicStar, 1, cannonInfo.LogicLevel);

				// Tạo CCharacter
				Vector3 pos = CDataManager.Instance.AssaultNodeConfig.PosCannon;

				if (charStatus.HP > 0f)
				{
					CCharacter character = _LoadCharacter((ushort)node.CannonIndex, charData, logicData, charStatus, ETeam.TeamB, pos, Vector3.zero, true, true);
					CEntityManager.Instance.EnemyCharacters.Add(character);

					// FilledChase effect
					if (character.ScaleRatio < 1f)
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
					else if (character.ScaleRatio > 1f)
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
					else
						CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");

					// Shadow
					JShadowManager.Instance.CreateShadow(character);
				}
			}
		}

		mLoadingFrame ++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}

		return false;
	}

	// bool LoadSkill()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load một một load vài kỹ năng
	//	+	Kỹ năng gồm: kỹ năng chính (WSK), kỹ năng thụ động, buff, hồi máu, các loại hiệu ứng khác
	private bool LoadSkill()
	{
		if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
		{
			return true;
		}
		int step = 5;

		if (mLoadingTarget == -1)
		{
			CPoolerSkill.GetInstance();
			// There are target+1 batches of 5. Example: 12 characters give target 2, and frames 0,
			// 1 and 2 cover 0-4, 5-9 and 10-11. With exactly 10 characters the last batch is
			// empty.
			mLoadingTarget = CEntityManager.Instance.Characters.Count / step;
			mLoadingFrame = 0;
			mLoadingQuantity = 0;
		}
		else
		{
			mLoadingFrame ++;
		}

		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			mLoadingQuantity = 0;
			return true;
		}

		// Start ID and num load on loop
		int startID = mLoadingQuantity + 0;
		int numLoad = step - 0;
		if (startID + numLoad > CEntityManager.Instance.Characters.Count)
			numLoad = CEntityManager.Instance.Characters.Count - startID + 0;

		List<uint> skillIDs			= null;
		CCharacter character		= null;
		CCharacterController entity	= null;

		for (int i=startID, length= startID + numLoad; i<length; ++i)
		{
			character = CEntityManager.Instance.Characters[i];
			if (character == null)
			{
				// The quantity advances for skipped entries too, so it is always the next index to
				// process.
				mLoadingQuantity ++;
				continue;
			}

			entity = character.CharController;
			if (entity == null)
			{
				mLoadingQuantity ++;
				continue;
			}

            skillIDs = character.GetCharacterData().GetSkillID();
			for (int j = 0; j < skillIDs.Count; ++j)
			{
				// A slot is added for every skill ID even if no component matches, so slot j
				// always belongs to skill j and unmatched skills stay null.
				character.SkillComponentDataList.Add(null);
				for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; ++k)
				{
					if (CDataManager.Instance.ListSkillComponentData[k].SkillID == skillIDs[j])
					{
						character.SetSkillComponent(j, CDataManager.Instance.ListSkillComponentData[k]);
                    }
                }
            }

			mLoadingQuantity ++;
		}

		return false;
    }

    // bool LoadExtraSkill()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load một một load vài kỹ năng
	//	+	Kỹ năng gồm: kỹ năng chính (WSK), kỹ năng thụ động, buff, hồi máu, các loại hiệu ứng khác
    private bool LoadExtraSkill()
    {
        if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
        {
            return true;
        }
        int step = 5;

        if (mLoadingTarget == -1)
        {
			// Only owner heroes get gem tablet abilities.
			mLoadingTarget = CEntityManager.Instance.OwnerHeroes.Count / step;
            mLoadingFrame = 0;
            mLoadingQuantity = 0;
        }
        else
        {
            mLoadingFrame ++;
        }

        if (mLoadingFrame > mLoadingTarget)
        {
            mLoadingTarget = -1;
            mLoadingQuantity = 0;
            return true;
        }

        // Start ID and num load on loop
        int startID = mLoadingQuantity + 0;
        int numLoad = step - 0;
        if (startID + numLoad > CEntityManager.Instance.OwnerHeroes.Count)
            numLoad = CEntityManager.Instance.OwnerHeroes.Count - startID + 0;

		int oldSkillCount           = 0;
		List<uint> listAbilityIDs   = null;
		List<ushort> listAbilityLvl = null;

        CCharacter character = null;
        for (int i = startID, length = startID + numLoad; i < length; ++i)
        {
			character = CEntityManager.Instance.OwnerHeroes[i];
			if (character == null)
			{
				mLoadingQuantity ++;
				continue;
			}

			// The attacker data is looked up by the character's Name. A missing entry or a missing
			// tablet skips the hero.
			JCharacter charData = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Attacker.GetCharacterData(character.Name);
			if (charData == null || charData.GemTabletData == null)
			{
				mLoadingQuantity ++;
				continue;
			}

			// Tablet abilities go after the base skill slots. Example: with 4 base skills, ability
			// 0 goes into slot 4.
			oldSkillCount = character.SkillComponentDataList.Count;
			if (charData != null)
            {
				listAbilityIDs = charData.GemTabletData.ListAbilityID;
				listAbilityLvl = charData.GemTabletData.ListAbilityLevel;
				for (int j = 0; j < listAbilityIDs.Count; ++j)
				{
					character.SkillComponentDataList.Add(null);
					for (int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; ++k)
					{
						if (CDataManager.Instance.ListSkillComponentData[k].SkillID == listAbilityIDs[j])
						{
							CSkillComponentData newComponentData = CDataManager.Instance.ListSkillComponentData[k];
							character.SetSkillComponent(j + oldSkillCount, newComponentData, listAbilityLvl[j]);
						}
					}
				}
            }

            mLoadingQuantity ++;
        }

        return false;
    }



	// bool LoadPassiveSkill()
	//	+	Load kỹ năng thụ động cho toàn bộ Character trong trận đấu
	private bool LoadPassiveSkill()
	{
		if (CDataManager.Instance.ListSkillComponentData == null || CDataManager.Instance.ListSkillComponentData.Count == 0)
		{
			return true;
		}
		int step = 5;

		if (mLoadingTarget == -1)
		{
            mLoadingTarget = CEntityManager.Instance.Characters.Count / step;
			mLoadingFrame = 0;
			mLoadingQuantity = 0;
		}
		else
		{
			mLoadingFrame ++;
		}

		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			mLoadingQuantity = 0;
			return true;
		}


		// Start ID and num load on loop
		int startID = mLoadingQuantity + 0;
		int numLoad = step - 0;
		if (startID + numLoad > CEntityManager.Instance.Characters.Count)
			numLoad = CEntityManager.Instance.Characters.Count - startID + 0;

		CCharacter character		= null;
		CCharacterController entity	= null;

		for (int i=startID, length= startID + numLoad; i<length; ++i)
		{
			character = CEntityManager.Instance.Characters[i];
			if (character == null)
			{
				mLoadingQuantity ++;
				continue;
			}

			entity = character.CharController;
			if (entity == null)
			{
				mLoadingQuantity ++;
				continue;
			}

			entity.InitPassiveSkill(0);
			mLoadingQuantity ++;
		}

		return false;
	}

	// bool LoadProjectile()
	//	+	Tải Pool cho Projectile MOBA.EProjectileType
	private bool LoadProjectile()
	{
		CPoolerProjectile.GetInstance();
		JParticleUtility.GetInfoProjectile(0);
		JParticleUtility.GetEntityProjectile("0");

		return true;
	}

	// bool LoadUGUI()
	//	+	Tải Pool cho Text
	private bool LoadUGUI()
	{
		mListText = CDataManager.Instance.GetPreloadUGUI();

		return true;
	}

	// bool LoadParticles()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load static particles
	//	+	Stastic particles là: Hiệu ứng môi trường và hiệu ứng các nút bấm
	private bool LoadParticles()
	{
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int step = 5;

		// A false return ends the stage. Otherwise the preload window moves forward by 5 items per
		// tick.
		if (!CPoolerManager.Instance.PreloadParticles(mListParticle, mLoadingQuantity, step))
		{
            #region KIEM TRA VAN DE PERFORMANCE CO VAU KHONG
            JAutoQualitySetting.EEnviromentParticles eEnviromentParticles = JAutoQualitySetting.GetInstance().QualityEnviromentParticlesLevel;
            if (eEnviromentParticles == JAutoQualitySetting.EEnviromentParticles.Level3)
            {
                GameObject theEffectObject = GameObject.Find("Effect");
                if (theEffectObject != null)
                {
                    theEffectObject.SetActive(false);
                }
            }
            #endregion
			mLoadingTarget = -1;
			return true;
		}

		mLoadingQuantity += step;
		return false;
	}

	// bool LoadText()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load text
	//	+	Text là các text được lấy từ A.P hoặc D.P lên, gồm: text màu hoặc có thêm decal hoặc mũi tên chỉ hướng hoặc cả 3 kết hợp lại với nhau
	private bool LoadTexts()
	{
		if (mLoadingTarget == -1)
		{
			CDataManager.Instance.LoadListTextAP();

			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int step = 5;

		if (!CPoolerManager.Instance.PreloadTexts(mListText, mLoadingQuantity, step))
		{
			mLoadingTarget = -1;
			return true;
		}

		mLoadingQuantity += step;
		return false;
	}

	// bool LoadLineRenderers()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load line renderers
	//	+	Line renderers là các đường thẳng chỉ hướng
	private bool LoadLineRenderers()
	{
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int step = 5;

		if (!CPoolerManager.Instance.PreloadLineRenderers(mListLineRenderer, mLoadingQuantity, step))
		{
			mLoadingTarget = -1;
			return true;
		}

		mLoadingQuantity += step;
		return false;
	}

	// bool LoadFSM()
	//	+	Tránh lỗi chia khung hình load, mỗi lần chỉ load FSM
	private bool LoadFSM()
	{
		if (mLoadingTarget == -1)
		{
			mLoadingTarget = 1;
			mLoadingQuantity = 0;
		}
		int step = 5;

		if (!CPoolerManager.Instance.PreloadFSM(mListFSM, mLoadingQuantity, step))
		{
			mLoadingTarget = -1;
			return true;
		}

		mLoadingQuantity += step;
		return false;
	}

	// bool LoadAudio()
	//	+	Tránh lộ chia khung hình load, mỗi lần chỉ load một AudioClip
	//	+	AudioClip gồm có: nhạc nền, SFX
	private bool LoadAudio()
	{
		if (mLoadingTarget < 0)
		{
			mLoadingTarget = 2;
			mLoadingFrame = 1;
		}

		if (mLoadingFrame == 1)
		{
			// Hủy tất cả các nhạc cũ
			CAudioManager.Instance.ClearAllMusicClip();

			// Load nhạc nền cấu hình của node
			string[] music = CDataManager.Instance.GuildWarMatchInfo.NodeInfo.BGMusic.Split(new char[] {'|'});
			// BGMusic is '|'-separated and needs at least two names. Old clips are cleared first,
			// so a single name leaves no background music.
			if (music.Length >= 2)
			{
				// Play first music, and then play the rest at full volume
				CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, music[0], 1.0f, 0.0f, false, CDataManager.BGM_MUSIC_BASE_PATH, music[1]);
				CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, music[1], 0.0f, 1.0f, true, CDataManager.BGM_MUSIC_BASE_PATH, music[0]);
			}
		}
		else if (mLoadingFrame == 2)
		{
			CAudioManager.Instance.ClearAllSFXClip();
			CAudioManager.Instance.ClearAllVoiceClip();
		}

		mLoadingFrame ++;
		if (mLoadingFrame > mLoadingTarget)
		{
			mLoadingTarget = -1;
			return true;
		}

		return false;
    }


	// bool LoadUserInput()
	//	+	Tạo ra đối tượng nhận Input từ người dùng
	private bool LoadUserInput()
	{
		CEntityManager.Instance.CreateObject(EEntityType.UserInput, "input", string.Empty, true, true, false, 0, string.Empty);

		List<CPoolerManager.PreloadItem> particles = CDataManager.Instance.GetPreloadParticles("default");
		CDataManager.Instance.MergePreloadList(mListParticle, particles);

		return true;
	}

	// bool StartRecording()
	//	+	Tạo ra đối tượng ReplayManager
	//	+	ReplayManager sẽ record mọi thao tác phức tạp trên đường chay của tướng(nhập Input tướng, diễn biến Skill cooldown, hiệu ứng FOW &Obstacle ăn chướng ngại vật, bẻ góc liên tiếp, thay đổi hướng di chuyển , dừng và di chuyển liên tiếp)
	//	+	ReplayManager sẽ record 1 số sự kiện thay đổi thuộc tính Character CombatAttribute
	private bool StartRecording()
	{
		CReplayManager.Instance.Record();

		return true;
	}

	// void AdjustCamera()
	//	+	Thiết lập góc nhìn của camera
	private void AdjustCamera()
	{
		// Thiết lập góc nhìn của camera
		Camera.main.transform.parent.localPosition = CDataManager.Instance.GameplayConfig.Only1PieceCameraPosition;

		// Thiết lập lại Fog of war
		string key = string.Format(mCameraFOWKEY, JAutoQualitySetting.GetInstance().Ratio);
		// The key is built from the quality ratio. If that key is missing, the field of view stays
		// unchanged.
		if (CDataManager.Instance.GameplayConfig.IsFieldExit(key))
		{
			// float.Parse uses the current culture and throws FormatException on malformed text.
			float distance = float.Parse(CDataManager.Instance.GameplayConfig.GetField(key));
			Camera.main.fieldOfView = (float)distance;
		}
	}

	// void _UpdateLoading()
	//	+	Trình tự loading toàn bộ các thông số của trận đấu. Sau khi load xong, Unity có thể mô phỏng một trận đấu của ngươi dùng mong muốn.
	private void _UpdateLoading()
	{
		switch (mMatchLoading)
		{
			case EMatchLoading.Beginning:
				#region
				CGameUtility.SetRandomSeed(CDataManager.Instance.GuildWarMatchInfo.RandomSeed);

				// Huy moi Audio
				CAudioManager.Instance.StopAllSFX2D();
				CAudioManager.Instance.StopAllSFX3D(null);

				mListCharID						= new List<string>();				// Danh sach ID cua cac tuong, dung load prefab model tuong truoc.
				mListDefenseAssistant			= new List<int>();					// Danh sach Index cua cac quan bac
				mListPosDefenseAssistant		= new List<Vector3>();				// Danh sach Position cua cac quan bac
				mListFSM						= new List<CPoolerManager.PreloadItem>();
				mListParticle					= new List<CPoolerManager.PreloadItem>();
				mListText						= new List<CPoolerManager.PreloadItem>();
				mListLineRenderer				= new List<CPoolerManager.PreloadItem>();
				mListCharacterSounds			= new List<CPoolerManager.PreloadItem>();

                // Tao cac data de tracking
                m_CDAttackChars                 = new List<JCharacter>();
                m_CDOpponentChars               = new List<JCharacter>();
                m_CDAttackAssistants            = new List<JCharacter>();

				// A target of -1 marks a stage that has not started. Each stage sets it back to -1
				// when done, so the next stage initializes itself on its first tick.
				mLoadingFrame					= -1;
				mLoadingTarget					= -1;
				mMatchLoading					= EMatchLoading.Config;

				CReplayManager.Instance.Init();
                _GatherReplayMetaInfo();
				#endregion
				break;

			case EMatchLoading.Config:
				#region
				if (LoadConfig()) { mMatchLoading = EMatchLoading.Map; }
				#endregion
				break;

			case EMatchLoading.Map:
				#region
				if (LoadMap()) { mMatchLoading = EMatchLoading.CharTeamA; }
				#endregion
				break;

			case EMatchLoading.CharTeamA:
				#region
				if (LoadTeamAttack())
					mMatchLoading = EMatchLoading.CharTeamB;
				#endregion
				break;

			case EMatchLoading.CharTeamB:
				#region
				if (LoadTeamDefense())
					mMatchLoading = EMatchLoading.AsisstTeamB;
				#endregion
				break;

			case EMatchLoading.AsisstTeamB:
				#region
				if (LoadTeamDefenseAssistant())
					mMatchLoading = EMatchLoading.SpecialObject;
				#endregion
				break;

			case EMatchLoading.SpecialObject:
				#region
				if (LoadSpecial()) { mMatchLoading = EMatchLoading.Skill; }
				#endregion
				break;

			case EMatchLoading.Skill:
				#region
				// The skill stages walk CEntityManager's character lists, so they must run after
				// every team and the specials have been created.
				if (LoadSkill())
					mMatchLoading = EMatchLoading.ExtraSkill;
				#endregion
				break;

			case EMatchLoading.ExtraSkill:
				#region
				if (LoadExtraSkill())
					mMatchLoading = EMatchLoading.PassiveSkill;
				#endregion
				break;

			case EMatchLoading.PassiveSkill:
				#region
				if (LoadPassiveSkill()) { mMatchLoading = EMatchLoading.UGUI; }
				#endregion
				break;

			case EMatchLoading.UGUI:
				#region
				if (LoadUGUI()) { mMatchLoading = EMatchLoading.Projectile; }
				#endregion
				break;

			case EMatchLoading.Projectile:
				#region
				if (LoadProjectile()) { mMatchLoading = EMatchLoading.Particle; }
				#endregion
				break;

			case EMatchLoading.Particle:
				#region
				if (LoadParticles()) { mMatchLoading = EMatchLoading.Text; }
				#endregion
				break;

			case EMatchLoading.Text:
				#region
				if (LoadTexts()) { mMatchLoading = EMatchLoading.LineRenderer; }
				#endregion
				break;

			case EMatchLoading.LineRenderer:
				#region
				if (LoadLineRenderers()) { mMatchLoading = EMatchLoading.FSM; }
				#endregion
				break;

			case EMatchLoading.FSM:
				#region
				if (LoadFSM()) { mMatchLoading = EMatchLoading.Audio; }
				#endregion
				break;

			case EMatchLoading.Audio:
				#region
				if (LoadAudio()) { mMatchLoading = EMatchLoading.UserInput; }
				#endregion
				break;

			case EMatchLoading.UserInput:
				#region
				if (LoadUserInput()) { mMatchLoading = EMatchLoading.Recording; }
				#endregion
				break;

			case EMatchLoading.Recording:
				#region
				if (StartRecording())
				{
					mMatchLoading = EMatchLoading.Ending;
				}
				#endregion
				break;

			case EMatchLoading.Ending:
				#region
				AdjustCamera();

				mPlayPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
				mPlayPanel.SetQuit(null);

				// This is taken before any assistant is added to EnemyCharacters, so it counts
				// only the defenders, tower and cannon present at the start. That count is sent to
				// the server as "num_def".
				mNumRealDefender = CEntityManager.Instance.EnemyCharacters.Count;
				mMatchPlaying = EMatchPlaying.Beginning;
				mMatchState = EMatchState.Playing;
				CReplayManager.Instance.OnMatchStart();
				#endregion
				break;
		}
	}

    /// <summary>
    /// Tong hop thong tin de ghi vao metainfo cua file replay
    /// </summary>
    private void _GatherReplayMetaInfo()
    {
        CGuildWarMatchInfo matchInfo = CDataManager.Instance.GuildWarMatchInfo;

        CReplayManager.EReplayGameType eReplayGameType = CReplayManager.EReplayGameType.GuildWar;
        string matchTypeWorld = matchInfo.NodeInfo._ID.ToString();
        Dictionary<string, object> aMetaInfo = new Dictionary<string, object>();

        List<string> teamA = new List<string>();
        // Entries are looked up by position 0..n-1, where n is the number of selected characters.
        // Each entry is "ID|Level|Grade|Star|Quality".
        for (int i = 0; i < matchInfo.ListSelectedIndex.Count; i++)
        {
            JCharacter charData = CDataManager.Instance.FakeProfile.GuildWar.MatchData.Attacker.GetCharacterData(i);
            string charInfo = string.Format("{0}|{1}|{2}|{3}|{4}", charData._ID, charData.Level, charData.Grade, charData.Star, charData.Quality);
            teamA.Add(charInfo);
        }
        aMetaInfo["teamA"] = teamA;

        CReplayManager.Instance.OnMatchInfo(eReplayGameType, matchTypeWorld, Json.Serialize(aMetaInfo));
    }

	// void UpdateUITime(float curTime)
	//	+	Hiển thị thời gian trên giao diện
	//	+	curTime			: Thời gian hiện tại của trận đấu
	private void UpdateUITime(float curTime)
	{
		// Times are in milliseconds, and the int cast applies to the difference before the integer
		// division. Example: TimeMatch 180000 and curTime 45500 give 134500 / 1000 = 134 seconds.
		int time = (int)(CDataManager.Instance.GameplayConfig.TimeMatch - curTime) / 1000;
		mPlayPanel.SetTime(CGameUtility.ConvertTime(time));
	}

    // void UpdateEndGame(float curTime)
	//	+	Kiểm tra sự kiện trận đấu kết thúc
	//	+	curTime			: Thời gian hiện tại của trận đấu
	private void UpdateEndGame(float curTime)
	{
		// The loss test comes first, so a tick where the timer runs out or the attackers are wiped
		// while the defenders are also wiped counts as a loss. The countdown set here is only
		// consumed in WaitToEnding, after the replay upload and OnEndMatch.
		if (_CheckEndTime(curTime) || _CheckTeamAttackDie())
		{
			// Phe phòng thủ thắng
			mTimerPlaying.SetCountDown(1.5f);
			mMatchPlaying = EMatchPlaying.StopRecording;

			SetResult(EMatchResult.Lose);
		}
		else if (_CheckTeamDefenseDie())
		{
			// Phe hợp quân thắng
			mTimerPlaying.SetCountDown(2.0f);
			mMatchPlaying = EMatchPlaying.StopRecording;

			SetResult(EMatchResult.Win);
		}
	}

	// void UpdateAssistant()
	//	+	Mỗi X lần Check hoặc mỗi Y giây, 1 Character trong mảng Character của team phòng thủ sẽ hoàn hồn
	private void UpdateAssistant()
	{
		// Assistants arrive strictly in queue order. The index is checked against both the config
		// list and the loaded list, because an assistant with zero HP was never loaded and the two
		// lists can differ in length.
		if (mAssistantIndex < mDefenseInfo.ListAssistanceInfo.Count && mAssistantIndex < CEntityManager.Instance.EnemyAssistants.Count)
		{
			mNumCheck ++;
			// The test is an equality, so a CheckingTime of zero or less never matches and no
			// assistant ever arrives.
			if (mNumCheck == mDefenseInfo.CheckingTime)
			{
				mNumCheck = 0;
				mLocalNumCheck ++;
				JAssaultDefenseInfo.AssistanceInfo assistInfo = mDefenseInfo.ListAssistanceInfo[mAssistantIndex];
				mTotalUnit = CEntityManager.Instance.OwnerCharacters.Count + CEntityManager.Instance.EnemyCharacters.Count;
				// The chance grows with each check since the last arrival and with each dead
				// defender. Example: origin 10, 5 per check and 20 per dead teammate, with 3
				// checks and 1 dead, give 10 + 15 + 20 = 45.
				float probability = assistInfo.PercentOrigin + mLocalNumCheck * assistInfo.PercentPerNumCheck + mNumDeadTeammate * assistInfo.PercentPerDeadTeammate;

				// Tính toán xác suất hoàn hồn của quân bác
				if (CGameUtility.LogicalRandomChance(probability) == 1)
				{
					// Áp dụng hoàn hồn, thêm quân bác vào danh sách để Update và xuất hiện tại zone
					CCharacter assistantCharacter = CEntityManager.Instance.EnemyAssistants[mAssistantIndex];
					// After this add, the assistant counts toward the defense-wipe check and the
					// dead-teammate count on later ticks.
					CEntityManager.Instance.EnemyCharacters.Add(assistantCharacter);
                    CPoolerManager.Instance.UseParticle(assistantCharacter, "312", 0); // Thêm hiệu ứng lúc quân hậu tiếp vien xuất hiện

					assistantCharacter.UnityGameObject.SetActive(true);
					// Positions beyond ±200 on x warn left or right. Otherwise z > 0 warns top,
					// and everything else warns bottom.
					if (assistantCharacter.GetPosition().x < -200f) 
					{
						mPlayPanel.SetWarning("left", 3.0f);
					}
					else if (assistantCharacter.GetPosition().x > 200f)
					{
						mPlayPanel.SetWarning("right", 3.0f);
					}
					else if (assistantCharacter.GetPosition().z > 0f)
					{
						mPlayPanel.SetWarning("top", 3.0f);
					}
					else if (assistantCharacter.GetPosition().z < 3f)
					{
						mPlayPanel.SetWarning("bot", 3.0f);
					}


					// Tính toán lại các giá trị để chờ quân bác tiếp
					mLocalNumCheck = 0;
					// The per-assistant check counter restarts, so each new assistant starts again
					// from PercentOrigin.
					mAssistantIndex ++;
				}
			}
		}
	}

	// bool _CheckEndTime(float curTime)
	//	+	Kiểm tra thời gian trận đấu đã kết thúc hay chưa
	//	+	curTime			: Thời gian hiện tại của trận đấu
    private bool _CheckEndTime(float curTime)
    {
        // This uses the same millisecond scale as UpdateUITime.
        return (curTime >= CDataManager.Instance.GameplayConfig.TimeMatch);
    }

	// bool _CheckTeamAttackDie()
	//	+	Kiểm tra toàn bộ quân phe tấn công đã bị tiêu diệt hay chưa
    private bool _CheckTeamAttackDie()
    {
		List<CCharacter> ownCharacters = CEntityManager.Instance.OwnerCharacters;
		for (int i=0; i<ownCharacters.Count; ++i)
		{
			if (ownCharacters[i].GetHealth() > 0)
				return false;
		}

		// An empty attacker list counts as wiped, so a match with no loaded attackers ends as a
		// loss at the first check.
		return true;
    }

	// bool _CheckTeamDefenseDie()
	//	+	Kiểm tra toàn bộ quân phe phòng thủ đã bị tiêu điệt hay chưa
	private bool _CheckTeamDefenseDie()
	{
		bool result = true;
		// This is recounted from zero on every call. UpdateAssistant runs before UpdateEndGame in
		// the same tick, so it reads the count from the previous check.
		mNumDeadTeammate = 0;

		List<CCharacter> enemyCharacters = CEntityManager.Instance.EnemyCharacters;
		for (int i=0; i<enemyCharacters.Count; ++i)
		{
			if (enemyCharacters[i].GetHealth() > 0)
			{
				result = false;
			}
			else
			{
				mNumDeadTeammate ++;
			}
		}

		// An empty defender list counts as wiped, but the attacker check above is evaluated first.
		return result;
    }

	// void OnUploadReplayComplete
	//	+	Sau khi Replay Manager uploading file replay, thì bắt đầu báo cho Server biết kết quả trận mô phỏng
	private void OnUploadReplayComplete(string replayName)
	{
		// This is the only step that leaves WaitingToUploadReplay.
		mMatchPlaying = EMatchPlaying.OnEndMatch;
    }
	
	// bool OnEndMatch()
	//	+	Gọi hàm OnEndMatch tại các Character để thực hiện nghi thức kết thúc trận đấu (buộc mọi buff phải bay biến)
	private bool OnEndMatch()
	{
		// Only characters in the owner and enemy lists get OnEndMatch. Queued assistants that
		// never arrived are not in EnemyCharacters and are skipped.
		List<CCharacter> ownerCharacters = CEntityManager.Instance.OwnerCharacters;
		for (int i = 0; i < ownerCharacters.Count; i++)
		{
			ownerCharacters[i].OnEndMatch();
		}

		List<CCharacter> enemyCharacters = CEntityManager.Instance.EnemyCharacters;
		for (int i = 0; i < enemyCharacters.Count; i++)
		{
			enemyCharacters[i].OnEndMatch();
		}

		return true;
	}

	// void _UpdatePlaying(float dt)
	//	+	dt			: Khoảng thời gian giữa 2 lần FixedUpdate liên tiếp
	//	+	Trong quá trình mô phỏng thực hiện Update thời gian trên UI, tình trạng kết thúc trận đấu, cập nhật setting của AI
	private void _UpdatePlaying(float dt)
	{
		switch (mMatchPlaying)
		{
			case EMatchPlaying.Beginning:
				#region
				if (mTimerPlaying == null)
				{
					UpdateUITime(0.0f);
					mDefenseInfo = CDataManager.Instance.FakeProfile.GuildWar.MatchData.DefenseInfo;
					mTimerPlaying = new JTimer();
					// A 1.5 s intro delay comes before the first simulation step.
					mTimerPlaying.SetCountDown(1.5f);
				}
				else
				{
					mTimerPlaying.Update(dt);
					if (mTimerPlaying.IsJustDone())
					{
                        // One zero-step simulation update runs after the 1.5 s intro delay, before
                        // the panel background fades and real stepping begins.
                        CMOBA.Instance.FixedUpdate(0f);
						mPlayPanel.HideBackground(1.0f);
						mTimerPlaying.SetCountDown(0.5f);
						mMatchPlaying = EMatchPlaying.Playing;
					}
				}
				#endregion
				break;

			case EMatchPlaying.Playing:
				#region
				CMOBA.Instance.FixedUpdate(dt);
				mTimerPlaying.Update(dt);

				if (mTimerPlaying.IsJustDone())
				{
					// Update simulation time
					float simulateTime = CMOBA.Instance.GetSimulateTime();

					if (mIsFullProcess)
					{
						// Update time
						UpdateUITime(simulateTime);

						// Update assistant
						UpdateAssistant();
					}

					// Update end game
					UpdateEndGame(simulateTime);

					mTimerPlaying.SetCountDown(1.0f);
					// Checks run on a 1-second countdown. The UI clock and assistant checks run
					// every other tick, so every 2 seconds, while the end-game check runs every
					// tick.
					mIsFullProcess = !mIsFullProcess;
				}
				#endregion
				break;

			case EMatchPlaying.StopRecording:
				#region
				CMOBA.Instance.FixedUpdate(0f);

				// Kết thúc replay
				string mode		= "chua bik";
				string postfix = CDataManager.Instance.GuildWarMatchInfo.MatchID;

                string vxID = CDataManager.Instance.GuildWarMatchInfo.DefenseNode;

				string replayNote;
				replayNote = string.Format("{0}.{1}.{2}", mode, postfix, vxID);
				// The note is "mode.MatchID.DefenseNode". WaitingToUploadReplay has no case below,
				// so nothing, not even the simulation, runs until OnUploadReplayComplete moves the
				// state to OnEndMatch.
				CReplayManager.Instance.Stop(true, replayNote, OnUploadReplayComplete);

				// Chuyển lại trạng thái chờ upload file ghi
				mMatchPlaying = EMatchPlaying.WaitingToUploadReplay;
				#endregion
				break;

			case EMatchPlaying.OnEndMatch:
				#region  // Thực hiện kết thúc trận đấu
				CMOBA.Instance.FixedUpdate(0f);

				if (OnEndMatch())
				{
					// Tiếp tục bước ending cho trận đấu
					mMatchPlaying = EMatchPlaying.WaitToEnding;
				}
				#endregion
				break;

			case EMatchPlaying.UploadReplay:
				#region
				CMOBA.Instance.FixedUpdate(0f);

				mMatchPlaying = EMatchPlaying.WaitToEnding;
				#endregion
				break;

			case EMatchPlaying.WaitToEnding:
				#region
				// The simulation keeps getting zero-step updates while the countdown set in
				// UpdateEndGame (1.5 s for a loss, 2.0 s for a win) runs down.
				CMOBA.Instance.FixedUpdate(0f);   // Chủ yếu để đếm thời gian chờ 

				mTimerPlaying.Update(dt);

				if (mTimerPlaying.IsJustDone())
				{
					// Switching to Ending hands control to _UpdateEnding, which runs LoadResult
					// because SetResult already chose ShowResult.
					mMatchState = EMatchState.Ending;
				}
				#endregion
				break;
		}
	}
#endregion
}
