/*
 * Singleton that tracks how many of the profile's tasks can be collected and which task types they
 * belong to. OnQuestListRefresh takes the profile's ListTask list by reference and recomputes both
 * values, so it must be called whenever that list changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class JQuestManager
{
    private List<JTask> mQuestList = new List<JTask>();

    public int NumTaskCanCollect
    {
        get; private set;
    }
    public List<string> TaskDoneType
    {
        get; private set;
    }

    // ============================Singleton=============================
    static JQuestManager s_Instance;

    public static JQuestManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new JQuestManager();
            return s_Instance;
        }
    }
    // ============================Singleton End=============================

    JQuestManager()
    {
        TaskDoneType = new List<string>();
    }

    public void OnQuestListRefresh()
    {
        mQuestList = JUserProfile.Instance.ListTask;
        _UpdateTaskCanCollect();
    } 

    private void _UpdateTaskCanCollect()
    {
        TaskDoneType.Clear();

        NumTaskCanCollect = 0;

        for (int i = 0; i < mQuestList.Count; ++i)
        {
            JTask task = mQuestList[i];

            // A task without Info adds "event" to the list whether or not it is done, with no
            // duplicate check.
            if (task.Info == null)
            {
                if (task.IsQuestDone())
                    ++NumTaskCanCollect;

                TaskDoneType.Add("event");

                continue;
            }

            // Time-condition tasks are never counted, even when done.
            if (task.Info.IsTimeConditionTask())
            {
                continue;
            }

            if (task.IsQuestDone())
            {
                ++NumTaskCanCollect;
                // Each type is listed once, however many of its tasks are done.
                if (!TaskDoneType.Contains(task.Info.Type)) 
                    TaskDoneType.Add(task.Info.Type);
            }
        }
    }
}
