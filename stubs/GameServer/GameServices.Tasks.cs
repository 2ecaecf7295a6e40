// The plain stand-in of the game's HTTP server: the tasks (daily tasks, achievements, collections and event tasks) a player claims, task_complete and event_task_complete.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// A claimed task stays claimed on the player kept: its Status in the profile's ListTask (ListEvTask for an event task) goes from
	/// "done" to "rewarded", and its reward is added to the profile. The client adds no reward itself: it reads the new totals from
	/// the answer's profile, the claimed task from its ListTask / ListEvTask, and the reward shown (JReward) from its ListRewardInfo.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_TASK_NOT_DONE = 400;		// a task not finished yet, already claimed, or unknown

		private const string TASK_DONE = "done";
		private const string TASK_REWARDED = "rewarded";

		private JsonObject m_TaskRewards;				// Data/Tasks.json: the reward of each task of TaskInfo

		// task_complete / event_task_complete {"taskID"}: false when the task is not "done" (nothing changes then)
		private bool _CompleteTask(Player player, bool isEventTask, string taskID, JsonObject extra)
		{
			string listName = isEventTask ? "ListEvTask" : "ListTask";
			JsonObject task = _FindTask(player.Profile[listName] as JsonArray, taskID);
			JsonObject reward = isEventTask ? _EventTaskReward(taskID) : _TaskReward(taskID);
			if (task == null || task["Status"]?.ToString() != TASK_DONE || reward == null)
			{
				return false;
			}

			task["Status"] = TASK_REWARDED;
			_AnswerList(extra, listName).Add(task.DeepClone());

			// A reward holds numbers of the profile (Gold, Diamond, RaidTicket...) and ListItem ("itemID@quantity|itemID")
			JsonObject rewardInfo = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> pair in reward)
			{
				if (pair.Key == "ListItem")
				{
					_AddItems(player, pair.Value.ToString(), extra);
					rewardInfo["ListItemID"] = pair.Value.ToString();
				}
				else
				{
					_AddCurrency(player, pair.Key, pair.Value, extra);
					rewardInfo[pair.Key] = pair.Value.DeepClone();
				}
			}
			_AnswerList(extra, "ListRewardInfo").Add(rewardInfo);
			return true;
		}

		private JsonObject _TaskReward(string taskID)
		{
			if (m_TaskRewards == null)
			{
				m_TaskRewards = (JsonObject)_ReadData("Tasks");
			}
			return m_TaskRewards[taskID] as JsonObject;
		}

		// The reward of a task of an achievement event of EVENT_CONFIG (as JEventManager reads its logic's tasks), or null
		private JsonObject _EventTaskReward(string taskID)
		{
			JsonArray events = _ReadData("Config/EVENT_CONFIG", false)?["EventAchievement"] as JsonArray ?? new JsonArray();
			foreach (JsonNode achievement in events)
			{
				JsonArray tasks = achievement?["logic"]?["tasks"] as JsonArray ?? new JsonArray();
				foreach (JsonNode task in tasks)
				{
					if (task?["id"]?.ToString() == taskID)
					{
						return task["reward"] as JsonObject;
					}
				}
			}
			return null;
		}

		private static JsonObject _FindTask(JsonArray tasks, string taskID)
		{
			foreach (JsonNode task in tasks ?? new JsonArray())
			{
				if (task?["_ID"]?.ToString() == taskID)
				{
					return task as JsonObject;
				}
			}
			return null;
		}

		// The list of the answer's profile that claims add to
		private static JsonArray _AnswerList(JsonObject extra, string name)
		{
			JsonArray list = extra[name] as JsonArray;
			if (list == null)
			{
				list = new JsonArray();
				extra[name] = list;
			}
			return list;
		}

		private static int _Number(JsonNode value)
		{
			return (value != null && int.TryParse(value.ToString(), out int n)) ? n : 0;
		}
	}
}
