using System;
using System.Collections.Generic;

using JClientV2;
using JCore;

/// <summary>
/// The assault (arena v2) campaign on the server. A campaign starts as a player action
/// (EOnlineAction.NewArenaStartCampaign, flushed through JAccount: the answer carries the profile and
/// its A2MatchData); the running campaign is read and ended by requests on /match
/// (service jmatch, method arena2_get / arena2_end): arena2_get answers the match data itself
/// (JAssaultMatch's JSON, with "status" false once the campaign has timed out).
/// </summary>
public class JArenaV2Manager
{
	/// <summary>
	/// Only one pending start is held: a second StartArenaV2 before the first completes replaces
	/// the callback, and the first caller is never answered.
	/// </summary>
	private Action<JResponse> mStartCallback;

	public JArenaV2Manager()
	{
	}

	#region Public funcs
	/// <summary>
	/// Loads the campaign arenaID; callback gets the answer, or null when it failed.
	/// </summary>
	public void GetArenaV2(string arenaID, Action<JResponse> callback)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jmatch";
		payload["method"]	= "arena2_get";
		payload["arenaID"]	= arenaID ?? string.Empty;

		// Its callers read the match data as soon as the answer is not null: a refused answer comes as null
		_Request(payload, callback, true);
	}

	/// <summary>
	/// Starts a campaign against target with the two attack teams (hero ids joined by '|').
	/// </summary>
	public void StartArenaV2(string target, string teamA1, string teamA2, Action<JResponse> callback)
	{
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.NewArenaStartCampaign;
		onlineAction.Data["targetjid"] = target ?? string.Empty;
		onlineAction.Data["heroTeamA"] = teamA1 ?? string.Empty;
		onlineAction.Data["heroTeamB"] = teamA2 ?? string.Empty;

		JAccount.Instance.AddOnlineAction(onlineAction);

		mStartCallback = callback;
		JAccount.Instance.FlushAction(_OnStartArenaComplete);
	}

	/// <summary>
	/// Ends the campaign arenaID with status "win" or "lose".
	/// </summary>
	public void EndArenaV2(string arenaID, string status, Action<JResponse> callback)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jmatch";
		payload["method"]	= "arena2_end";
		payload["arenaID"]	= arenaID ?? string.Empty;
		payload["status"]	= status;

		_Request(payload, callback, false);
	}
	#endregion

	#region Private funcs
	private void _OnStartArenaComplete(bool isSuccess)
	{
		Action<JResponse> callback = mStartCallback;
		mStartCallback = null;

		if (callback != null)
		{
			// The answer comes from JAccount's last flush, whatever isSuccess says, and may be
			// null.
			callback(JAccount.Instance.LastFlushActionResponse);
		}
	}

	// callback gets the answer, or null when the request failed (or was refused, if isNullOnError)
	private static void _Request(Dictionary<string, string> payload, Action<JResponse> callback, bool isNullOnError)
	{
		bool isSent = JServerConnector.GetInstance().Request("/match", payload, delegate(JServerRequestTypeEnum type, int status, string data)
		{
			_OnRequestComplete(status, data, callback, isNullOnError);
		});

		if (!isSent)
		{
			JLog.Log(0, "[JArenaV2Manager] Not connected: " + payload["method"] + " not sent");
			// Not sent is treated as status 408, so callback gets null through the same path,
			// before this method returns.
			_OnRequestComplete(408, string.Empty, callback, isNullOnError);
		}
	}

	private static void _OnRequestComplete(int status, string data, Action<JResponse> callback, bool isNullOnError)
	{
		if (callback == null)
		{
			return;
		}

		// Any status but 200 gives null. A refused answer is logged, and kept unless
		// isNullOnError.
		JResponse response = (status == 200) ? JResponse.Parse(data) : null;
		if (response != null && !response.IsSuccess())
		{
			JLog.Log(-1, "[JArenaV2Manager] " + response.ErrorMessage);
			if (isNullOnError)
			{
				response = null;
			}
		}

		callback(response);
	}
	#endregion
}
