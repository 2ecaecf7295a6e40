/*
 * Reads a currency's name, regeneration seconds and daily number from a dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class JCurrencyInfo
{   
    private string  mName;
    private int     mRegenSecond;

    public JCurrencyInfo()
    {
    }

    /// <summary>
    /// Name
    /// </summary>
    public string _Name
    {
        get { return mName; }
    }

    /// <summary>
    /// RegenSecond
    /// </summary>
    public int RegenSecond
    {
        get { return mRegenSecond; }
    }

    /// <summary>
    /// DailyNumber
    /// </summary>
    public int DailyNumber
    {
        get;
        private set;
    }

    /// <summary>
    /// Each key is optional; an absent key leaves the current value, which is null or 0 on a new
    /// instance.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_Name"))
        {
            mName = data["_Name"].ToString();
        }

        if (data.ContainsKey("RegenSecond"))
        {
            // The literal text "null" is stored as int.MaxValue; any other text must parse as an
            // int or int.Parse throws. DailyNumber below follows the same rule.
            if (data["RegenSecond"].ToString() != "null")
            {
                mRegenSecond = int.Parse(data["RegenSecond"].ToString());
            }
            else
            {
                mRegenSecond = int.MaxValue;
            }
        }

        if (data.ContainsKey("DailyNumber"))
        {
            if (data["DailyNumber"].ToString() != "null")
            {
                DailyNumber = int.Parse(data["DailyNumber"].ToString());
            }
            else
            {
                DailyNumber = int.MaxValue;
            }
        }
    }
}
