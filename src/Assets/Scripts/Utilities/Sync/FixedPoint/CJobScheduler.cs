/*
 * Runs timed callbacks on the simulation tick. RegisterCallback wraps an Action in a CallBackItem,
 * and FixedUpdate advances every item by the tick's milliseconds and then drops the finished ones.
 * Each item fires its callback once per cycle, when its elapsed time reaches the delay. Looping
 * items wait an optional offset between cycles and raise OnCompleteCircle and OnBeginNewCircle.
 * Before each callback, the item's argument string is copied into the static Args so the callback
 * can read it.
 */
using System;
using System.Collections.Generic;

public class CJobScheduler
{

	private List<CallBackItem> m_lsCallBackItem;

	public CJobScheduler ()
	{
        m_lsCallBackItem = new List<CallBackItem>();
	}

    private static object s_SingletonLock = new object();
    private static CJobScheduler s_Instance = null;
    /// <summary>
    /// Shared slot set just before each callback runs; it holds the args of whichever item fired
    /// last.
    /// </summary>
    public static string Args = string.Empty;
    public static CJobScheduler Instance
    {
        get
        {
            lock (s_SingletonLock)
            {
                if (s_Instance == null)
                {
                    s_Instance = new CJobScheduler();
                }
                return s_Instance;
            }
        }
    }

    public static void DestroyInstance()
    {
        s_Instance = null;
    }
	
	/// <summary>
	/// Every item is advanced first and removals happen only afterwards. The removal loop walks
	/// backwards so RemoveAt does not shift items not yet visited. The first loop rereads Count, so
	/// an item registered from inside a callback is advanced in the same pass.
	/// </summary>
	public void FixedUpdate (float dt)
	{
        for (int i = 0; i < m_lsCallBackItem.Count; i++)
        {
            m_lsCallBackItem[i].Update(dt);
        }
		
        for (int i = m_lsCallBackItem.Count - 1; i >= 0; i--)
        {
            if (m_lsCallBackItem[i].isDone)
                m_lsCallBackItem.RemoveAt(i);
        }
	}
	
	public CallBackItem RegisterCallback(int totalMiliseconds, int delayMiliseconds, System.Action callBack, bool isLoop = false, string extraArgs = "")
	{
		CallBackItem result = new CallBackItem(totalMiliseconds, delayMiliseconds, callBack, isLoop, extraArgs);
		m_lsCallBackItem.Add(result);
		
		return result;
	}
	
	/// <summary>
	/// This form uses the delay as the whole cycle length.
	/// </summary>
	public CallBackItem RegisterCallback(int delayMiliseconds, System.Action callBack, bool isLoop = false, string extraArgs = "")
	{
		CallBackItem result = new CallBackItem(delayMiliseconds, callBack, isLoop, extraArgs);
		m_lsCallBackItem.Add(result);
		
		return result;
	}
	
	/// <summary>
	/// Clears the item's delegates first, so a leftover reference to the item does nothing; returns
	/// false if the item was not in the list.
	/// </summary>
	public bool UnRegisterCallback(CallBackItem item)
	{
        item.Clean();
		return m_lsCallBackItem.Remove(item);
	}
	
	/// <summary>
	/// Matches through Compare, meaning the same delegate and delay rather than the same reference,
	/// and edits only the first match.
	/// </summary>
	public void UpdateCallback(CallBackItem item, int totalMiliseconds, int delayMiliseconds, int circleOffset = 0)
	{
		foreach(CallBackItem i in m_lsCallBackItem)
		{
			if (i.Compare(item))
			{
				i.UpdateCircleOffset(circleOffset);
				i.Edit(totalMiliseconds, delayMiliseconds);
				break;
			}
		}
	}
}

public class CallBackItem
{
	
	
	int m_nTotalMiliseconds;
	
	int m_nDelayMiliseconds;
	
	/// <summary>
	/// Milliseconds elapsed in the current cycle; it counts up toward m_nTotalMiliseconds.
	/// </summary>
	int m_nCurMiliseconds = 0;

	/// <summary>
	/// Milliseconds a looping item waits between the end of one cycle and the start of the next.
	/// </summary>
	int m_nCircleOffset;
	
	System.Action  m_pCallBack;
	
	bool m_isLoop;

    /// <summary>
    /// Set once the callback has fired, so it fires at most once per cycle.
    /// </summary>
    bool m_isCallback;

	public System.Action OnCompleteCircle;
	public System.Action OnBeginNewCircle;
	
    string m_pArgs;
	
	bool m_isEndCircle = false;
	int m_nCircleWaiting = 0;
	
	public CallBackItem (int totalMiliseconds, int delayMiliseconds, System.Action  callBack, bool isLoop, string args)
	{
        // A zero or negative delay is raised to 1 ms.
        if (delayMiliseconds <= 0)
            delayMiliseconds = 1;
		
		m_nTotalMiliseconds = totalMiliseconds;
		m_nDelayMiliseconds = delayMiliseconds;
		m_nCurMiliseconds = 0;
		m_nCircleOffset = 0;
		
		m_pCallBack = callBack;
		m_isLoop = isLoop;
        m_isCallback = false;

        m_pArgs = args;
	}
	
	public CallBackItem (int delayMiliseconds, System.Action  callBack, bool isLoop, string args)
	{
        if (delayMiliseconds <= 0)
            delayMiliseconds = 1;

        m_nTotalMiliseconds = delayMiliseconds;
		m_nDelayMiliseconds = delayMiliseconds;
		m_nCurMiliseconds = 0;
		m_nCircleOffset = 0;
		
		m_pCallBack = callBack;
		m_isLoop = isLoop;
        m_isCallback = false;

        m_pArgs = args;
	}

    /// <summary>
    /// A non-looping item is done once the delay is reached, so the scheduler drops it after the
    /// tick that fired it even if the total has not been reached.
    /// </summary>
    public bool isDone
    {
        get { return (!m_isLoop && m_nCurMiliseconds >= m_nDelayMiliseconds); }
    }

    public void Clean()
    {
        OnCompleteCircle = null;
        OnBeginNewCircle = null;
        m_pCallBack = null;
    }
	
	public void UpdateCircleOffset(int offset)
	{
		m_nCircleOffset = offset;
	}
	
	public bool Compare(CallBackItem item)
	{
		if (m_pCallBack == item.m_pCallBack && m_nDelayMiliseconds == item.m_nDelayMiliseconds)
			return true;
		
		return false;
	}

	/// <summary>
	/// Scales the current progress by the ratio of new to old total, so the item keeps its relative
	/// position. For example, 300 ms into a 1000 ms cycle becomes 600 ms when the total changes to
	/// 2000.
	/// </summary>
	public void Edit(int totalMiliseconds, int delayMiliseconds)
	{
		float ratio = (float)totalMiliseconds / (float)m_nTotalMiliseconds;
		
		m_nCurMiliseconds = (int)(m_nCurMiliseconds * ratio);
		m_nTotalMiliseconds = totalMiliseconds;
		m_nDelayMiliseconds = delayMiliseconds;
	}
	
	/// <summary>
	/// Example with total 1000, delay 500 and 100 ms ticks: the callback fires on the fifth tick,
	/// the count reaches 1000 on the tenth, and a looping item completes its cycle on the eleventh.
	/// </summary>
	public void Update (float dt)
	{
        if (m_nCurMiliseconds < m_nTotalMiliseconds)
        {
            // dt is turned into whole milliseconds by truncation, so 0.0333 s adds 33.
            m_nCurMiliseconds += (int)(dt*1000f);

            if (m_isCallback == false && m_nCurMiliseconds >= m_nDelayMiliseconds)
            {
                CJobScheduler.Args = m_pArgs;
                m_pCallBack();
                m_isCallback = true;
            }
        }
        else if (m_isLoop == true)
        {
            // On the first tick past the total, OnCompleteCircle fires and the offset is loaded;
            // later ticks count it down. With an offset of 0, the restart happens in that same
            // tick.
            if (m_isEndCircle == false)
            {
                if (OnCompleteCircle != null)
                    OnCompleteCircle();
                m_isEndCircle = true;
                m_nCircleWaiting = m_nCircleOffset;
            }
            else
            {
                m_nCircleWaiting -= (int)(dt * 1000f);
            }

            if (m_nCircleWaiting <= 0)
            {
                m_nCurMiliseconds = 0;
                m_isCallback = false;

                m_isEndCircle = false;
                m_nCircleWaiting = 0;

                if (OnBeginNewCircle != null)
                    OnBeginNewCircle();
            }
        }
    }
}
