using System;
using System.Collections.Generic;

using JClientV2;
using JCore;

/// <summary>
/// Leaderboards kept by the server. The assault (arena v2) league leaderboard is asked on
/// /leaderboard (service jleaderboard, method arena2); the answer's data is the leaderboard's JSON
/// (JArenaLeaderboard.LeaderboardInfo).
/// </summary>
public class JLeaderboardManager
{
	public JLeaderboardManager()
	{
	}

	/// <summary>
	/// Loads the league leaderboard of the player; callback gets it, or null when it could not be loaded.
	/// </summary>
	public void QueryArena2Leaderboard(Action<JArenaLeaderboard.LeaderboardInfo> callback)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jleaderboard";
		payload["method"]	= "arena2";

		// The callback runs on any status; the request type is ignored.
		bool isSent = JServerConnector.GetInstance().Request("/leaderboard", payload, delegate(JServerRequestTypeEnum type, int status, string data)
		{
			_OnArena2LeaderboardComplete(status, data, callback);
		});

		if (!isSent)
		{
			JLog.Log(0, "[JLeaderboardManager] Not connected: leaderboard not queried");
			// When the request could not be sent, completion runs at once, before this method
			// returns, with 408. The callback still runs exactly once, with null.
			_OnArena2LeaderboardComplete(408, string.Empty, callback);
		}
	}

	private static void _OnArena2LeaderboardComplete(int status, string data, Action<JArenaLeaderboard.LeaderboardInfo> callback)
	{
		JArenaLeaderboard.LeaderboardInfo info = null;

		// Any other status gives null without a log. A 200 whose answer failed or whose data is
		// not a JSON object is logged.
		if (status == 200)
		{
			JResponse response = JResponse.Parse(data);
			Dictionary<string, object> leaderboard = response.IsSuccess() ? response.DecodeDataAsDic() : null;
			if (leaderboard != null)
			{
				info = new JArenaLeaderboard.LeaderboardInfo();
				info.LoadJSON(leaderboard);
			}
			else
			{
				JLog.Log(-1, "[JLeaderboardManager] Leaderboard not loaded: " + response.ErrorMessage);
			}
		}

		if (callback != null)
		{
			callback(info);
		}
	}
}
