/*
 * Holds an energy quantity and a begin time loaded from a dictionary. Also fetches the "Energy"
 * currency settings lazily from CDataManager and caches them after the first non-null result.
 */
using UnityEngine;
using System.Collections.Generic;

public class JEnergy
{
    private JCurrencyInfo   mInfo;
    
    private long            mBeginTime;
    private int             mQuantity;

    public JEnergy()
    {
    }

    /// <summary>
    /// Info
    /// </summary>
    public JCurrencyInfo Info
    {
        get
        {
            if (mInfo == null)
            {
                mInfo = CDataManager.Instance.GetCurrencyInfo("Energy");
            }

            return mInfo;
        }
    }

    /// <summary>
    /// Quantity
    /// </summary>
    public int Quantity
    {
        get { return mQuantity; }
        set { mQuantity = value; }
    }
    
    /// <summary>
    /// BeginTime
    /// </summary>
    public long BeginTime
    {
        get { return mBeginTime; }
        set { mBeginTime = value; }
    }

    /// <summary>
    /// Load
    /// </summary>
    /// <param name="data">The data.</param>
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Keys are optional and keep the old value when absent; a present value must parse as a
        // number or Parse throws.
        if (data.ContainsKey("Quantity"))
        {
            mQuantity = int.Parse(data["Quantity"].ToString());
        }
        if (data.ContainsKey("BeginTime"))
        {
            mBeginTime = long.Parse(data["BeginTime"].ToString());
        }
    }
}
