// The plain stand-in of the game's HTTP server: the daily sign-in, each player's days signed in and last day signed, answered at the profile load.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameServices
	{
		private class DailySignIn
		{
			public int DaysSigned;
			public DateTime LastDay;								// the day (UTC) of the last sign-in, none at first
		}

		private readonly Dictionary<Player, DailySignIn> m_DailySignIns = new Dictionary<Player, DailySignIn>();
		private JsonObject m_DailyData;							// Data/Daily.json

		#region Daily sign-in
		// The profile load signs the player in, once a day: the first load of a day counts a day more and answers
		// "dailyLogin": true in etc (JNotification: the main menu shows the daily popup by itself). The answer's
		// m_Data._Stat._sum.dailyBonus is the place of the last day signed in the DailySignIn table (CDailyPopup marks
		// the days up to it and starts its count at 0); the day's reward is added to the profile kept and to the answer's.
		private JsonObject _DailySignIn(Player player, JsonObject data)
		{
			DailySignIn signIn;
			if (!m_DailySignIns.TryGetValue(player, out signIn))
			{
				signIn = new DailySignIn();
				m_DailySignIns[player] = signIn;
			}

			DateTime today = DateTime.UtcNow.Date;
			bool isFirstToday = signIn.LastDay != today;
			if (isFirstToday)
			{
				signIn.DaysSigned++;
				signIn.LastDay = today;
			}

			JsonObject mData = (JsonObject)data["profile"]["m_Data"];
			if (!(mData["_Stat"] is JsonObject))
			{
				mData["_Stat"] = new JsonObject();
			}
			JsonObject stat = (JsonObject)mData["_Stat"];
			if (!(stat["_sum"] is JsonObject))
			{
				stat["_sum"] = new JsonObject();
			}
			stat["_sum"]["dailyBonus"] = signIn.DaysSigned - 1;
			if (isFirstToday)
			{
				_GiveDailyReward(player, signIn.DaysSigned - 1, mData);
			}

			JsonObject etc = new JsonObject();
			etc["dailyLogin"] = isFirstToday;
			return etc;
		}

		// The reward of the day's row of the DailySignIn table (the popup's day, going round the table): its numbers, the
		// Quantity of a regenerating one, and its items; mData gets each field changed as the profile now holds it
		private void _GiveDailyReward(Player player, int day, JsonObject mData)
		{
			if (m_DailyData == null)
			{
				m_DailyData = (JsonObject)_ReadData("Daily");
			}
			JsonArray days = (JsonArray)m_DailyData["SignIn"];
			JsonObject reward = (JsonObject)m_DailyData["Rewards"][_Text(days[day % days.Count])];

			JsonObject numbers = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> pair in reward)
			{
				if (pair.Key != "MaxItem" && pair.Key != LIST_ITEM)
				{
					numbers[pair.Key] = pair.Value.DeepClone();
				}
			}
			JsonObject given = new JsonObject();
			_GiveGuildReward(player, null, null, numbers, given);
			_AddItems(player, _DrawCampaignDrops(reward, m_RaidRandom), given);
			foreach (KeyValuePair<string, JsonNode> pair in given)
			{
				mData[pair.Key] = player.Profile[pair.Key].DeepClone();
			}
		}
		#endregion
	}
}
