/*
 * Tracks a player's campaign progress: the highest chapter and node reached, the unlocked normal
 * nodes with their stars, and the elite nodes with their turn and reset counts. LoadJSON accepts
 * normal nodes in two shapes: a list of node dictionaries under "ListActivedNode", or a map of
 * node ID to star count under "ListNode". Elite nodes come from a map of node ID to counters under
 * "Status". Lookups such as GetNode, GetEliteNode and GetNextEliteNode search these lists, and
 * each node's Info supplies its details from CDataManager. SaveJSON writes the list form and the
 * status map into a dictionary that the caller passes in.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  戰役
/// </summary>
public class JCampaign
{
    /************************************************************************/
    /* Members                                                              */
    /************************************************************************/

    // 最大章別
    private int mHighestChapter;

    // 最高節點ID
    private int mHighestNodeID;

    // 最新節點清單
    private List<JCampaignNode> mListActivedNode;

    // 菁英節點清單
    private List<JCampaignEliteNode> mListEliteActiveNode;

    /// <summary>
    ///  建構
    /// </summary>
    public JCampaign()
    {
    }

    /************************************************************************/
    /* Properties                                                           */
    /************************************************************************/

    /// <summary>
    ///  最大章別
    /// </summary>
    public int HighestChapter
    {
        get
        {
            return mHighestChapter;
        }
    }

    /// <summary>
    ///  最高節點ID
    /// </summary>
    public int HighestNodeID
    {
        get
        {
            return mHighestNodeID;
        }
    }

    /// <summary>
    ///  最新節點清單
    /// </summary>
    public List<JCampaignNode> ListAvailableNode
    {
        get
        {
            // Null until LoadJSON has seen a node key, so callers must handle null; the lookups in
            // this class return null in that case.
            return mListActivedNode;
        }
    }

    /// <summary>
    ///  菁英節點清單
    /// </summary>
    public List<JCampaignEliteNode> ListEliteActvieNode
    {
        get
        {
            return mListEliteActiveNode;
        }
    }

    /************************************************************************/
    /* Functions                                                            */
    /************************************************************************/

    /// <summary>
    ///  設定最大章別
    /// </summary>
    public void SetHighestChapter(int chapter)
    {
        mHighestChapter = chapter;
    }

    /// <summary>
    ///  設定最高節點ID
    /// </summary>
    public void SetHighestNodeID(int nodeID)
    {
        mHighestNodeID = nodeID;
    }

    /// <summary>
    ///  取得節點
    /// </summary>
    public JCampaignNode GetNode(int nodeID)
    {
        if (mListActivedNode == null)
        {
            return null;
        }

        // Fast path that assumes the list is ordered by ID starting at 20001: node 20005 is tried
        // at position 4 and accepted only if its _ID matches; otherwise the loop below scans every
        // entry.
        int id = nodeID - 20001;
        if (id >= 0 && id < mListActivedNode.Count && mListActivedNode[id]._ID == nodeID)
        {
            return mListActivedNode[id];
        }

        for (int i = 0; i < mListActivedNode.Count; ++i)
        {
            if (mListActivedNode[i]._ID == nodeID)
            {
                return mListActivedNode[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 取得菁英ID相同的NodeID
    /// </summary>
    public JCampaignNode GetNormalNodeOfEliteNode(int eliteNodeID)
    {
        if (mListActivedNode == null)
        {
            return null;
        }

        // Returns the first normal node whose info lists this elite ID; each node's Info is
        // fetched from CDataManager the first time it is read here.
        for (int i = 0; i < mListActivedNode.Count; ++i)
        {
            List<int> temps = mListActivedNode[i].Info.EliteNodeIDList;
            for (int j = 0; j < temps.Count; j++)
            {
                if (temps[j] == eliteNodeID)
                {
                    return mListActivedNode[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    ///  取得菁英節點
    /// </summary>
    public JCampaignEliteNode GetEliteNode(int nodeID)
    {
        if (mListEliteActiveNode == null)
        {
            return null;
        }

        for (int i = 0; i < mListEliteActiveNode.Count; ++i)
        {
            if (mListEliteActiveNode[i]._ID == nodeID)
            {
                return mListEliteActiveNode[i];
            }
        }

        return null;
    }

    /// <summary>
    ///  取得後一個菁英節點
    /// </summary>
    public JCampaignNode GetNextEliteNode(int curEliteNodeID)
    {
        if (mListActivedNode == null)
        {
            return null;
        }

        // The given ID is looked up in the normal node list. The next node is the first ID in that
        // node's unlock list, also looked up there. The result is null when either node is missing
        // from the list or the unlock list is empty.
        JCampaignNode curNode = this.GetNode(curEliteNodeID);
        JCampaignNode nextNode = null;
        if (curNode == null)
        {
            return null;
        }
        List<int> temp = curNode.Info.NodeUnlockList;
        if (temp != null && temp.Count > 0)
        {
            nextNode = this.GetNode(curNode.Info.NodeUnlockList[0]);
        }

        return nextNode;
    }

    /// <summary>
    ///  保存為JSON
    /// </summary>
    public Dictionary<string, object> SaveJSON(Dictionary<string, object> data)
    {
        data["HighestChapter"] = mHighestChapter;
        data["HighestNodeID"] = mHighestNodeID;
        List<object> list = new List<object>();
        // A null list is saved as an empty list, so loading the result gives an empty list instead
        // of null.
        for (int i = 0; mListActivedNode != null && i < mListActivedNode.Count; ++i)
        {
            Dictionary<string, object> node = new Dictionary<string, object>();
            mListActivedNode[i].SaveJSON(node);
            list.Add(node);
        }
        data["ListActivedNode"] = list;

        Dictionary<string, object> status = new Dictionary<string, object>();

        // Elite nodes are saved as a map keyed by the ID's text; status.Add throws if two elite
        // entries share an ID.
        for (int i = 0; mListEliteActiveNode != null && i < mListEliteActiveNode.Count; ++i )
        {
            Dictionary<string, object> eliteNode = new Dictionary<string, object>();
            eliteNode.Add("Turn", mListEliteActiveNode[i].Turn);
            eliteNode.Add("ResetTimes", mListEliteActiveNode[i].ResetTimes);
            status.Add(mListEliteActiveNode[i]._ID.ToString(), eliteNode);
        }

        data["Status"] = status;

        return data;
    }

    /// <summary>
    ///  從JSON讀取
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("HighestChapter"))
        {
            mHighestChapter = int.Parse(data["HighestChapter"].ToString());
        }
        if (data.ContainsKey("HighestNodeID"))
        {
            mHighestNodeID = int.Parse(data["HighestNodeID"].ToString());
        }
        // When both "ListActivedNode" and "ListNode" are present, the later "ListNode" block
        // replaces the list, so its data is kept.
        if (data.ContainsKey("ListActivedNode"))
        {
            mListActivedNode = new List<JCampaignNode>();
            List<object> listData = (List<object>)data["ListActivedNode"];
            for (int i = 0; i < listData.Count; ++i)
            {
                mListActivedNode.Add(new JCampaignNode((Dictionary<string, object>)listData[i]));
            }
        }
        if (data.ContainsKey("ListNode"))
        {
            mListActivedNode = new List<JCampaignNode>();
            Dictionary<string, object> dataNode = (Dictionary<string, object>)data["ListNode"];
            foreach (KeyValuePair<string, object> node in dataNode)
            {
                // Each pair maps a node ID key to its star count; for example, "20003": 2 gives
                // node 20003 with 2 stars.
                mListActivedNode.Add(new JCampaignNode(int.Parse(node.Key.ToString()), int.Parse(node.Value.ToString())));
            }
        }
        if (data.ContainsKey("Status"))
        {
            mListEliteActiveNode = new List<JCampaignEliteNode>();
            Dictionary<string, object> status = (Dictionary<string, object>)data["Status"];
            foreach (KeyValuePair<string, object> node in status)
            {
                Dictionary<string, object> statusData = (Dictionary<string, object>)node.Value;
                // Turn and ResetTimes default to 0 when a status entry lacks them.
                int turn = 0;
                int resetTimes = 0;
                if (statusData.ContainsKey("Turn"))
                {
                    turn = int.Parse(statusData["Turn"].ToString());
                }
                if (statusData.ContainsKey("ResetTimes"))
                {
                    resetTimes = int.Parse(statusData["ResetTimes"].ToString());
                }

                mListEliteActiveNode.Add(new JCampaignEliteNode(int.Parse(node.Key.ToString()), turn, resetTimes));
            }
        }
    }
}
