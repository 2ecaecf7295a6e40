/*
 * Sends guild and guild war requests to the server and tracks when guild data should be fetched
 * again. Each request method builds a JOnlineAction with its EOnlineAction code and parameters,
 * queues it on JAccount.Instance, stores the caller's callback in mActionCallback and flushes.
 * _OnRequestComplete then passes JAccount.Instance.LastFlushActionResponse to that callback.
 * Because the callback lives in one field, a request issued before the previous one completes
 * replaces the earlier callback. The static members hold update flags shared by all instances: a
 * timestamp-based reminder for guild data and a plain boolean for guild war.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using JClientV2;
using JCore;
using JCore.MiniJSON;

using Hashtable = System.Collections.Hashtable;

public class JGuildManager 
{
	/// <summary>
	/// 0 means no update is pending, 1 marks a forced update, and any other value is the server
	/// time RemindUpdate recorded.
	/// </summary>
	private static long mLastWarningUpdateTime = 0;
	
	public JGuildManager()
	{

	}

	/// <summary>
	/// Stores 1 as a marker that IsNeedUpdate treats as due at once, whatever the current time.
	/// </summary>
	public static void ForceUpdate()
	{
		mLastWarningUpdateTime = 1;
	}

	/// <summary>
	/// Records the time only when nothing is pending. Repeated reminders therefore do not push back
	/// the deadline, and a forced update from ForceUpdate is not overwritten.
	/// </summary>
	public static void RemindUpdate()
	{
		if (mLastWarningUpdateTime == 0) {
			mLastWarningUpdateTime = JTimeManager.GetServerTimeNow();
		}
	}

	/// <summary>
	/// Resets to 0, so IsNeedUpdate returns false until the next ForceUpdate or RemindUpdate.
	/// </summary>
	public static void JustUpdated()
	{
		mLastWarningUpdateTime = 0;
	}

	/// <summary>
	/// True for the forced marker 1, or once 300,000 (60*5*1000) units of server time have passed
	/// since the reminder, which is five minutes if GetServerTimeNow counts milliseconds. Example:
	/// a reminder at 1,000,000 gives false at 1,250,000 and true from 1,300,000 on.
	/// </summary>
	public static bool IsNeedUpdate()
	{
		return mLastWarningUpdateTime == 1 || (mLastWarningUpdateTime > 0 && (JTimeManager.GetServerTimeNow() - mLastWarningUpdateTime >= (60 * 5 * 1000)));
	}

	/// <summary>
	/// Guild war flag with no timer. RemindUpdateGuildWar sets it and JustUpdatedGuildWar clears
	/// it.
	/// </summary>
	private static bool mIsUpdateGuildWar = false;

	public static void RemindUpdateGuildWar() 
	{
		mIsUpdateGuildWar = true;
	}

	public static void JustUpdatedGuildWar()
	{
		mIsUpdateGuildWar = false;
	}

	public static bool IsNeedUpdateGuildWar()
	{
		return mIsUpdateGuildWar;
	}
	
	/// <summary>
	/// Every request method follows the same order: add the action, set mActionCallback, then call
	/// FlushAction, so the callback is in place when _OnRequestComplete runs. This one sends only
	/// the access token from JServerConnector.
	/// </summary>
	internal void GetGuild (Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildGet;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;

		JAccount.Instance.AddOnlineAction(onlineAction);

		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// The extra dictionary is serialized to a JSON string with MiniJSON before it is stored in the
	/// action data.
	/// </summary>
	internal void CreateGuild (string name, Dictionary<string, object> data, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildCreate;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["guildName"] = name;
		onlineAction.Data["extra"] = Json.Serialize (data);

		JAccount.Instance.AddOnlineAction(onlineAction);

		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// Approve and reject both send the member's jid under "memberjid" along with the access token;
	/// only the action code differs.
	/// </summary>
	internal void ApproveRequest (string jid, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildApprove;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["memberjid"] = jid;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	internal void RejectRequest (string jid, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildReject;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["memberjid"] = jid;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	/// <summary>
	/// Unlike CreateGuild, extra is passed through as the given string without serializing.
	/// </summary>
	internal void JoinGuild (string name, string extra, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildJoin;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["guildName"] = name;
		onlineAction.Data["extra"] = extra;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	/// <summary>
	/// Kick uses the same "memberjid" key as approve and reject.
	/// </summary>
	internal void KickGuild (string jid, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildKick;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["memberjid"] = jid;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	internal void LeaveGuild (Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildLeave;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;

		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// Sends both the member jid and the role string alongside the token.
	/// </summary>
	internal void SetRoleGuild (string jid, string role, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildSetRole;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["memberjid"] = jid;
		onlineAction.Data["role"] = role;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	/// <summary>
	/// Sends the GuildSetSearch action code, with isRandom stored as a bool and regex stored as
	/// given.
	/// </summary>
	internal void SearchGuild (bool isRandom, string regex, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildSetSearch;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["isRandom"] = isRandom;
		onlineAction.Data["regex"] = regex;

		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// Sends no access token, only isTut as 1 or 0 taken from the tutorial flag.
	/// </summary>
	internal void SuggestGuild (bool isTutorial, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildSuggest;
		onlineAction.Data["isTut"] = isTutorial ? 1 : 0;

		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	/// <summary>
	/// Checking and changing a name both send it under "name" with the token; only the action code
	/// differs.
	/// </summary>
	internal void CheckNameGuild (string name, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildCheckName;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["name"] = name;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	internal void ChangeNameGuild (string name, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildChangeName;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["name"] = name;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// The avatar ID is sent as an int under "avatarID".
	/// </summary>
	internal void ChangeAvatarGuild (int avatar, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildChangeAvatar;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["avatarID"] = avatar;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	/// <summary>
	/// Sends the level limit as "limitLV" and the approval flag as a bool under "isApprove".
	/// </summary>
	internal void UpdateSettingGuild (int limitLv, bool isApprove, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildChangeSetting;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["limitLV"] = limitLv;
		onlineAction.Data["isApprove"] = isApprove;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	internal void UpdateNoticeGuild (string notice, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildChangeNotice;
		onlineAction.Data["token"] = JServerConnector.GetInstance().AccessToken;
		onlineAction.Data["notice"] = notice;

		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// The wish, history, donation and guild war requests from here on add no access token to their
	/// data, only their own parameters.
	/// </summary>
	internal void SendWish (string targetID, int level, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildSendWish;
		onlineAction.Data["targetID"] = targetID;
		onlineAction.Data["levelID"] = level;
		
		JAccount.Instance.AddOnlineAction(onlineAction);

		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}


	internal void RecieveWish (Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildRecieveWish;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	internal void ReplyWish (int level, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildReplyWish;
		onlineAction.Data["levelID"] = level;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// The page number is sent as an int under "page".
	/// </summary>
	internal void GuildHistory (int page, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildHistory;
		onlineAction.Data["page"] = page;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// donateItems is the MiniJSON serialization of jsoninput, sent together with the task ID.
	/// </summary>
	internal void GuildDonateItem (string taskID, Dictionary<string, object> jsoninput,Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildDonate;
		onlineAction.Data["taskID"] = taskID;
		onlineAction.Data["donateItems"] = Json.Serialize (jsoninput);

		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}
	
	/// <summary>
	/// The target ID is sent under the lowercase key "targetid", unlike the "targetID" key that
	/// SendWish uses.
	/// </summary>
	internal void GuildWarStart(string targetid, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarStart;
		onlineAction.Data["targetid"] = targetid;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
	
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);		
	}

	internal void GuildWarEnd(Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarEnd;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	internal void GuildWarBattleInfo(Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarBattleInfo;

		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	internal void GuildWarBattleHistory(Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarBattleHistory;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// Sends the GuildWarBattleQueryDefender action code, with the index under "targetIndex".
	/// </summary>
	internal void GuildWarBattleDefenderInfo(int defendTargetIndex, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarBattleQueryDefender;
		onlineAction.Data["targetIndex"] = defendTargetIndex;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// The team strings are sent as given under heroTeamA and heroTeamB, along with the same
	/// "targetIndex" key that defender queries use.
	/// </summary>
	internal void GuildWarMatchStart(int defendTargetIndex, string teamA, string teamB, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchStart;
		onlineAction.Data["targetIndex"] = defendTargetIndex;
		onlineAction.Data["heroTeamA"] = teamA;
		onlineAction.Data["heroTeamB"] = teamB;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	internal void GuildWarMatchInfo(Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchInfo;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	internal void GuildWarMatchAbandon(Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchAbandon;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// Each potion and revive request sends only the character ID under "charID".
	/// </summary>
	internal void GuildWarMatchUseHealthPotion(string charID, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchUseHealthPotion;
		onlineAction.Data["charID"] = charID;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// Sends EOnlineAction.GuildWarMatchUseFuryPotion for the given character.
	/// </summary>
	internal void GuildWarMatchUseFurryPotion(string charID, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchUseFuryPotion;
		onlineAction.Data["charID"] = charID;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	internal void GuildWarMatchUsePhoenixDown(string charID, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchUsePhoenixDown;
		onlineAction.Data["charID"] = charID;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// selectedIndexes becomes one string through CGameUtility.ConvertArrayIntToString, with '|'
	/// passed as the separator.
	/// </summary>
	internal void GuildWarMatchMissionStart(string targetNode, int[] selectedIndexes, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchMissionStart;
		onlineAction.Data["targetNode"] = targetNode;
		onlineAction.Data["selectedHeros"] = CGameUtility.ConvertArrayIntToString(selectedIndexes, '|');
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// jsonResult is sent under "result" as the given string, with no re-serialization.
	/// </summary>
	internal void GuildWarMatchMissionEnd(string jsonResult, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchMissionEnd;
		onlineAction.Data["result"] = jsonResult;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// status is sent as a bool.
	/// </summary>
	internal void GuildWarMatchEnd(bool status, Action<JClientV2.JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.GuildWarMatchEnd;
		onlineAction.Data["status"] = status;
		
		JAccount.Instance.AddOnlineAction(onlineAction);
		
		mActionCallback = callback;
		JAccount.Instance.FlushAction(_OnRequestComplete);
	}

	/// <summary>
	/// One slot shared by every request method. Each call overwrites it, so only the callback set
	/// last receives a response.
	/// </summary>
	private Action<JClientV2.JResponse> mActionCallback;
	
	/// <summary>
	/// Ignores its bool argument and always forwards JAccount.Instance.LastFlushActionResponse. It
	/// relies on mActionCallback being set, which every request method here does before flushing.
	/// </summary>
	private void _OnRequestComplete(bool obj)
	{
		mActionCallback (JAccount.Instance.LastFlushActionResponse);
	}
}
