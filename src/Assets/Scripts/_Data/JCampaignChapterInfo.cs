/*
 * Describes one campaign chapter read from a dictionary: its number, its name and the inclusive
 * range of node IDs it covers, from which NodeQuantity is computed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  戰役章別
/// </summary>
public class JCampaignChapterInfo
{
    private int mChapter;
    private string mName;
    private int mBeginNodeID;
    private int mEndNodeID;

    /// <summary>
    ///  建構
    /// </summary>
    public JCampaignChapterInfo()
    {
    }

    /************************************************************************/
    /* 屬性相關                                                              */
    /************************************************************************/

    /// <summary>
    ///  章別
    /// </summary>
    public int _Chapter
    {
        get
        {
            return mChapter;
        }
    }

    /// <summary>
    ///  名稱
    /// </summary>
    public string Name
    {
        get
        {
            return mName;
        }
    }

    /// <summary>
    ///  節點數量
    /// </summary>
    public int NodeQuantity
    {
        get
        {
            // Both ends count: nodes 101 to 110 give 110 - 101 + 1 = 10. With neither ID loaded,
            // both are 0 and the result is 1.
            return mEndNodeID - mBeginNodeID + 1;
        }
    }

    /// <summary>
    ///  起始節點
    /// </summary>
    public int BeginNodeID
    {
        get
        {
            return mBeginNodeID;
        }
    }

    /// <summary>
    ///  結尾節點
    /// </summary>
    public int EndNodeID
    {
        get
        {
            return mEndNodeID;
        }
    }

    /// <summary>
    ///  讀取JSON
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Fields keep their previous values when a key is missing; a value that is not integer
        // text makes int.Parse throw.
        if (data.ContainsKey("_Chapter"))
        {
            mChapter = int.Parse(data["_Chapter"].ToString());
        }
        if (data.ContainsKey("Name"))
        {
            mName = data["Name"].ToString();
        }
        if (data.ContainsKey("BeginNodeID"))
        {
            mBeginNodeID = int.Parse(data["BeginNodeID"].ToString());
        }
        if (data.ContainsKey("EndNodeID"))
        {
            mEndNodeID = int.Parse(data["EndNodeID"].ToString());
        }
    }
}
