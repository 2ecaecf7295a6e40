/*
 * Records a normal campaign node's ID and star count, loaded from a dictionary or given directly.
 * Info fetches its details from CDataManager by ID on first use.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  戰役節點
/// </summary>
public class JCampaignNode
{
    private JNodeInfo mNodeInfo;
    private int mID;
    private int mStar;

    /************************************************************************/
    /* 建構                                                                  */
    /************************************************************************/

    /// <summary>
    ///  建構
    /// </summary>
    public JCampaignNode(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    /// <summary>
    ///  建構
    /// </summary>
    public JCampaignNode( int nodeID , int star )
    {
        mID = nodeID;
        mStar = star;
    }

    /// <summary>
    ///  節點資訊
    /// </summary>
    public JNodeInfo Info
    {
        get
        {
            // Cached on first read; a later change through _ID does not fetch it again.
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

    public int Star
    {
        get
        {
            return mStar;
        }
        set
        {
            mStar = value;
        }
    }

    /// <summary>
    ///  保存為JSON
    /// </summary>
    public void SaveJSON( Dictionary<string, object> data )
    {
        // Writes the "_ID" and "Star" keys that LoadJSON and the dictionary constructor read back.
        data[ "_ID"] = mID;
        data[ "Star"] = mStar;
    }

    /// <summary>
    ///  從JSON讀取
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Absent keys keep the current values rather than resetting them.
        if( data.ContainsKey( "_ID"))
        {
            mID = int.Parse( data[ "_ID"].ToString() );
        }
        if ( data.ContainsKey( "Star" ) )
        {
            mStar = int.Parse( data[ "Star"].ToString() );
        }
    }
}
