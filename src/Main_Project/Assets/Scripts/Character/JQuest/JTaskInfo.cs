using System.Collections.Generic;

/// <summary>
///  A task (quest, achievement) as configured: Configs/Database/TaskInfo, or the individual
///  tasks of an achievement event (JEventManager).
/// </summary>
public class JTaskInfo
{
	private string mID = string.Empty;
	private string mType = string.Empty;
	private string mTitle = string.Empty;
	private string mDes = string.Empty;
	private string mRewardRankLabel = string.Empty;
	private int mTurn;
	private int mReward = -1;
	private Dictionary<string, object> mRawReward = null;
	private JTimeConfig mTimeCondition = null;
	private JTimeConfig mAppearTime = null;

	public JTaskInfo()
	{
	}

	public string ID
	{
		get { return mID; }
	}

	/// <summary>
	///  "daily", "achievement", ... or "event"
	/// </summary>
	public string Type
	{
		get { return mType; }
	}

	public string Title
	{
		get { return mTitle; }
	}

	public string Des
	{
		get { return mDes; }
	}

	public string RewardRankLabel
	{
		get { return mRewardRankLabel; }
	}

	/// <summary>
	///  How many times the task must be done
	/// </summary>
	public int Turn
	{
		get { return mTurn; }
	}

	/// <summary>
	///  JRewardInfo ID, -1 when the reward is given as RawReward
	/// </summary>
	public int Reward
	{
		get { return mReward; }
	}

	/// <summary>
	///  Reward given directly (currency -> quantity, "ListItem" -> "itemID@quantity|..."); may be null
	/// </summary>
	public Dictionary<string, object> RawReward
	{
		get { return mRawReward; }
	}

	/// <summary>
	///  A task done by being there during its time windows (e.g. the daily free energy)
	/// </summary>
	public bool IsTimeConditionTask()
	{
		return mTimeCondition != null;
	}

	public bool IsInTimeActiveRange()
	{
		return mTimeCondition != null && mTimeCondition.IsAvailable();
	}

	/// <summary>
	///  True when the task has no appear time or the server time is inside it
	/// </summary>
	public bool IsAppeared()
	{
		return mAppearTime == null || mAppearTime.IsAvailable();
	}

	public void LoadJson(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_ID"))
		{
			mID = data["_ID"].ToString();
		}
		if (data.ContainsKey("Type") && data["Type"] != null)
		{
			mType = data["Type"].ToString();
		}
		if (data.ContainsKey("Title") && data["Title"] != null)
		{
			mTitle = data["Title"].ToString();
		}
		if (data.ContainsKey("Des") && data["Des"] != null)
		{
			mDes = data["Des"].ToString();
		}
		if (data.ContainsKey("RewardRankLabel") && data["RewardRankLabel"] != null)
		{
			mRewardRankLabel = data["RewardRankLabel"].ToString();
		}
		if (data.ContainsKey("Turn") && data["Turn"] != null)
		{
			mTurn = int.Parse(data["Turn"].ToString());
		}
		if (data.ContainsKey("Reward") && data["Reward"] != null)
		{
			string reward = data["Reward"].ToString();
			mReward = (reward == string.Empty || reward == "null") ? -1 : int.Parse(reward);
		}
		if (data.ContainsKey("RawReward"))
		{
			mRawReward = data["RawReward"] as Dictionary<string, object>;
		}
		if (data.ContainsKey("TimeConditon"))
		{
			mTimeCondition = _ParseDailyTime(data["TimeConditon"]);
		}
		if (data.ContainsKey("AppearTime"))
		{
			mAppearTime = _ParseDailyTime(data["AppearTime"]);
		}
	}

	// "from-to|from-to" in milliseconds of the day; null when empty
	JTimeConfig _ParseDailyTime(object value)
	{
		if (value == null || value.ToString() == string.Empty || value.ToString() == "null")
		{
			return null;
		}

		JTimeConfig config = new JTimeConfig();
		string[] ranges = value.ToString().Split('|');
		for (int i = 0; i < ranges.Length; i++)
		{
			string[] range = ranges[i].Split('-');
			if (range.Length == 2)
			{
				config.AddTimeRange(JTimeConfig.TimeMode.Daily, range[0], range[1]);
			}
		}
		return config.ListTimeRange.Count > 0 ? config : null;
	}
}
