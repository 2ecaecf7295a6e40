/*
 * Records an elite campaign node's ID and its turn and reset counters. It is built either from a
 * dictionary or from the values that JCampaign.LoadJSON parses. Info fetches the node's details
 * from CDataManager by ID on first use.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  戰役菁英節點
/// </summary>
public class JCampaignEliteNode
{
    private JNodeInfo mNodeInfo;
    private int mID;
    private int mTurn;
    private int mResetTimes;

    /************************************************************************/
    /* 建構                                                                  */
    /************************************************************************/

    /// <summary>
    ///  建構
    /// </summary>
    public JCampaignEliteNode(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    /// <summary>
    ///  建構
    /// </summary>
    public JCampaignEliteNode(int nodeID , int turn, int resetTimes)
    {
        mID = nodeID;
        mTurn = turn;
        mResetTimes = resetTimes;
    }

    /// <summary>
    ///  節點資訊
    /// </summary>
    public JNodeInfo Info
    {
        get
        {
            // Fetched once and cached; setting _ID afterwards does not refresh it, so Info keeps
            // describing the ID it was first read for.
            if ( mNodeInfo == null )
            {
                mNodeInfo = CDataManager.Instance.GetNodeInfo(mID);
            }
            return mNodeInfo;
        }
    }

    public int _ID
    {
        get
        {
            return mID;
        }
        set
        {
            mID = value;
        }
    }

    public int Turn
    {
        get
        {
            return mTurn;
        }
        set
        {
            mTurn = value;
        }
    }

    public int ResetTimes
    {
        get
        {
            return mResetTimes;
        }
        set
        {
            mResetTimes = value;
        }
    }

    /// <summary>
    ///  保存為JSON
    /// </summary>
    public Dictionary<string, object> SaveJSON( Dictionary<string, object> data )
    {
        // Writes into the caller's dictionary and returns that same dictionary, so the call can be
        // chained.
        data[ "_ID"] = mID;
        data[ "Turn"] = mTurn;
        data["ResetTimes"] = mResetTimes;
        return data;
    }

    /// <summary>
    ///  從JSON讀取
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Missing keys leave the current values, so loading over an existing node updates only the
        // keys present.
        if( data.ContainsKey( "_ID"))
        {
            mID = int.Parse( data[ "_ID"].ToString() );
        }
        if ( data.ContainsKey( "Turn" ) )
        {
            mTurn = int.Parse( data[ "Turn"].ToString() );
        }
        if (data.ContainsKey("ResetTimes"))
        {
            mResetTimes = int.Parse(data["ResetTimes"].ToString());
        }
    }
}
