using System.Collections.Generic;

/// <summary>
///  The player's progress on one task (JUserProfile "ListTask" and "ListEvTask"):
///  {"_ID", "Count", "Status": "doing" | "done" | "rewarded", "TargetCount" (optional)}.
/// </summary>
public class JTask
{
	public const string STATUS_DOING = "doing";
	public const string STATUS_DONE = "done";
	public const string STATUS_REWARDED = "rewarded";

	private string mQuestID = string.Empty;
	private int mCount;
	private int mTargetCount = -1;
	private string mStatus = STATUS_DOING;
	private JTaskInfo mInfo = null;

	public JTask()
	{
	}

	public string QuestID
	{
		get { return mQuestID; }
	}

	public int Count
	{
		get { return mCount; }
	}

	/// <summary>
	///  The count that completes the task: sent by the server, or else the info's Turn
	/// </summary>
	public int TargetCount
	{
		get
		{
			if (mTargetCount >= 0)
			{
				return mTargetCount;
			}
			return (Info != null) ? Info.Turn : 0;
		}
	}

	/// <summary>
	///  The task's config: from TaskInfo, or else from the achievement events; null when unknown
	/// </summary>
	public JTaskInfo Info
	{
		get
		{
			if (mInfo == null && mQuestID != string.Empty)
			{
				mInfo = CDataManager.Instance.GetTaskByID(mQuestID);
				if (mInfo == null && JServerManager.Instance != null && JServerManager.Instance.EventManager != null)
				{
					mInfo = JServerManager.Instance.EventManager.GetTaskInfo(mQuestID);
				}
			}
			return mInfo;
		}
	}

	/// <summary>
	///  Done and its reward not yet collected
	/// </summary>
	public bool IsQuestDone()
	{
		if (mStatus == STATUS_REWARDED)
		{
			return false;
		}
		if (mStatus == STATUS_DONE)
		{
			return true;
		}
		int target = TargetCount;
		return target > 0 && mCount >= target;
	}

	/// <summary>
	///  Its reward has been collected
	/// </summary>
	public bool isQuestReward()
	{
		return mStatus == STATUS_REWARDED;
	}

	/// <summary>
	///  Shown in the achievement lists: known, not collected yet, and inside its appear time
	/// </summary>
	public bool IsDisplayQuest()
	{
		return Info != null && !isQuestReward() && Info.IsAppeared();
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_ID"))
		{
			string id = data["_ID"].ToString();
			if (id != mQuestID)
			{
				mInfo = null;
			}
			mQuestID = id;
		}
		if (data.ContainsKey("Count"))
		{
			mCount = int.Parse(data["Count"].ToString());
		}
		if (data.ContainsKey("TargetCount"))
		{
			mTargetCount = int.Parse(data["TargetCount"].ToString());
		}
		if (data.ContainsKey("Status"))
		{
			mStatus = data["Status"].ToString();
		}
	}
}
