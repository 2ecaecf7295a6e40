/*
 * Holds one side of an assault: the player's name, avatar, level and rank, the nodes of its
 * layout, and two character lists, one of live status (such as HP) and one of fixed character
 * data, each entry carrying a character index. Nodes refer to characters only by those indexes, so
 * queries such as GetListCharacterByIndex and GetAliveCharacterIndex go from node to index to the
 * matching entries in the two lists. LoadJSON builds nodes, statuses and data from nested
 * dictionaries. SaveJSON writes back the level and the three lists but not the name, avatar or
 * rank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  封包交戰隊伍
/// </summary>
public class JAssaultTeam
{
    private string mName;
    private int mAvatar;
    /// <summary>
    /// Read by JAssaultMatch.DefenseInfo to pick the defense table, so changing it through SetLevel
    /// or LoadJSON changes which table that property returns.
    /// </summary>
    private int mLevel = 0;
    private int mRank = 0;
    private JAccountAvatarInfo mAvatarInfo;
    private List<JAssaultNode> mListNode = new List<JAssaultNode>();
    private List<JCharacterStatus> mListCharacterStatus = new List<JCharacterStatus>();
    private List<JCharacterFixedData> mListCharacterData = new List<JCharacterFixedData>();

    private Dictionary<string, object> mJsonData;

    /************************************************************************/
    /* Functions                                                            */
    /************************************************************************/

    /// <summary>
    ///  建構
    /// </summary>
    public JAssaultTeam()
    {
    }

    /// <summary>
    ///  玩家姓名
    /// </summary>
    public string Name
    {
        get
        {
            return mName;
        }
    }

    /// <summary>
    ///  隊長等級
    /// </summary>
    public int Level
    {
        get
        {
            return mLevel;
        }
    }

    /// <summary>
    ///  名次
    /// </summary>
    public int Rank
    {
        get
        {
            return mRank;
        }
    }

    /// <summary>
    ///  玩家頭像
    /// </summary>
    public JAccountAvatarInfo AvatarInfo
    {
        get
        {
            // Cached, and fetched again only when the avatar number no longer matches the cached
            // entry's index.
            if (mAvatarInfo == null || mAvatarInfo._Index != mAvatar)
            {
                mAvatarInfo = CDataManager.Instance.GetAccountAvatarInfo(mAvatar);
            }
            return mAvatarInfo;
        }
    }

    /// <summary>
    ///  節點清單
    /// </summary>
    public List<JAssaultNode> ListNode
    {
        get
        {
            return mListNode;
        }
    }

    /// <summary>
    ///  角色狀態清單
    /// </summary>
    public List<JCharacterStatus> ListCharacterStatus
    {
        get
        {
            return mListCharacterStatus;
        }
    }

    /// <summary>
    ///  角色資料清單
    /// </summary>
    public List<JCharacterFixedData> ListCharacterData
    {
        get
        {
            return mListCharacterData;
        }
    }

    /// <summary>
    ///  清除
    /// </summary>
    public void Clear()
    {
        // Resets the level to 1, not to the field's initial 0; the name, avatar and rank are kept.
        mLevel = 1;
        mListNode.Clear();
        mListCharacterStatus.Clear();
        mListCharacterData.Clear();
    }

    /// <summary>
    ///  設定等級
    /// </summary>
    public void SetLevel(int level)
    {
        mLevel = level;
    }

    /// <summary>
    ///  取得節點
    /// </summary>
    public JAssaultNode GetNode(string node)
    {
        // Linear search by node name; returns the first match, or null when no node has that name.
        for (int i = 0, count = mListNode.Count; i < count; ++i)
        {
            if (mListNode[i]._Node == node)
            {
                return mListNode[i];
            }
        }
        return null;
    }

    /// <summary>
    ///  取得角色狀態
    /// </summary>
    public JCharacterStatus GetCharacterStatus( int index )
    {
        // Fast path for lists stored in index order: index 3 is tried at position 3 and taken only
        // if that entry's Index is 3; otherwise the loop searches every entry. Index 0 skips the
        // fast path, but the loop still finds it.
        if (index > 0 && index < mListCharacterStatus.Count && mListCharacterStatus[index].Index == index)
        {
            return mListCharacterStatus[index];
        }
        for (int i = 0; i < mListCharacterStatus.Count; ++i )
        {
            if( mListCharacterStatus[i].Index == index )
            {
                return mListCharacterStatus[i];
            }
        }
        return null;
    }

    /// <summary>
    ///  取得角色資料
    /// </summary>
    public JCharacter GetCharacterData(int index)
    {
        // Same position-then-scan lookup as GetCharacterStatus; returns null when no entry has the
        // index.
        if (index >= 0 && index < mListCharacterData.Count && mListCharacterData[index].Index == index)
        {
            return mListCharacterData[index].Data;
        }
        for (int i = 0; i < mListCharacterData.Count; ++i)
        {
            if (mListCharacterData[i].Index == index)
            {
                return mListCharacterData[i].Data;
            }
        }
        return null;
    }

    /// <summary>
    ///  由ID取得角色資料
    /// </summary>
    public JCharacter GetCharacterData(string id)
    {
        // Compares each character's _ID and returns the first match, or null.
        for (int i = 0; i < mListCharacterData.Count; ++i)
        {
            if (mListCharacterData[i].Data._ID == id)
            {
                return mListCharacterData[i].Data;
            }
        }
        return null;
    }

    /// <summary>
    ///  取得角色資料及是否為助戰
    /// </summary>
    public JCharacter GetCharacterData(int index, out bool isAssistant)
    {
        // Set to false first so the out value is defined even when null is returned.
        isAssistant = false;
        if (index >= 0 && index < mListCharacterData.Count && mListCharacterData[index].Index == index)
        {
            isAssistant = mListCharacterData[index].IsAssistant;
            return mListCharacterData[index].Data;
        }
        for (int i = 0; i < mListCharacterData.Count; ++i)
        {
            if (mListCharacterData[i].Index == index)
            {
                isAssistant = mListCharacterData[i].IsAssistant;
                return mListCharacterData[i].Data;
            }
        }
        return null;
    }

    /// <summary>
    ///  由節點取得角色資料清單
    /// </summary>
    public List<JCharacter> GetListCharacterByIndex(string node, List<JCharacterStatus> listStatus = null)
    {
        List<JCharacter> listChar = new List<JCharacter>();
        JAssaultNode assaultNode = GetNode(node);
        if (assaultNode != null)
        {
            // The result follows the order of the character data list, not the order of indexes on
            // the node. When listStatus is given, it gets one entry per character at the same
            // position, and that entry is null if the index has no status.
            for (int i = 0, count = mListCharacterData.Count; i < count; ++i)
            {
                if (assaultNode.ListCharacterIndex.Contains(mListCharacterData[i].Index))
                {
                    listChar.Add(mListCharacterData[i].Data);
                    if (listStatus != null)
                    {
                        listStatus.Add(GetCharacterStatus(mListCharacterData[i].Index));
                    }
                }
            }
        }
        return listChar;
    }

    /// <summary>
    ///  取得角色的配置索引
    /// </summary>
    public List<int> GetAliveCharacterIndex(string node)
    {
        List<int> list = new List<int>();
        JAssaultNode assaultNode = GetNode(node);
        if (assaultNode != null)
        {
            JCharacterStatus status;
            int index;
            // Follows the node's own index order; an index with no status entry is treated as dead
            // and left out, as is any status with HP of 0 or below.
            for(int i=0; i<assaultNode.ListCharacterIndex.Count; ++i)
            {
                index = assaultNode.ListCharacterIndex[i];
                status = GetCharacterStatus(index);
                if(status != null && status.HP > 0.0f)
                {
                    list.Add(index);
                }
            }
        }
        return list;
    }

    /// <summary>
    ///  角色索引
    /// </summary>
    public int GetCharacterIndex(string id)
    {
        for (int i = 0; i < mListCharacterData.Count; ++i)
        {
            if (mListCharacterData[i].Data._ID == id)
            {
                return mListCharacterData[i].Index;
            }
        }
        // -1 means no character has that ID.
        return -1;
    }

    /// <summary>
    ///  是否全部戰死
    /// </summary>
    public bool CheckAllDie()
    {
        // Pairs statuses and data by list position rather than by Index, so it relies on both
        // lists having the same length and order. An empty data list returns true.
        for (int i = 0, count = mListCharacterData.Count; i < count; ++i)
        {
            if (mListCharacterStatus[i].HP > 0.0f)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    ///  保存為JSON
    /// </summary>
    public Dictionary<string, object> SaveJSON()
    {
        // The same dictionary is reused and cleared on each call, so a result returned earlier is
        // overwritten by the next SaveJSON on this team.
        if (mJsonData == null)
        {
            mJsonData = new Dictionary<string, object>();
        }

        mJsonData.Clear();

        mJsonData["Level"] = mLevel;
        List<object> listNode = new List<object>();
        int count = mListNode.Count;
        for (int i = 0; i < count; ++i)
        {
            // Each node returns its own reused dictionary, so these entries also change if that
            // node is saved again.
            listNode.Add(mListNode[i].SaveJSON());
        }
        mJsonData["ListNode"] = listNode;

        List<object> listCharStatus = new List<object>();
        count = mListCharacterStatus.Count;
        for (int i = 0; i < count; ++i)
        {
            listCharStatus.Add(mListCharacterStatus[i].SaveJSON());
        }
        mJsonData["ListCharacterStatus"] = listCharStatus;

        List<object> listCharacter = new List<object>();
        count = mListCharacterData.Count;
        for (int i = 0; i < count; ++i)
        {
            listCharacter.Add(mListCharacterData[i].SaveJSON());
        }
        mJsonData["ListCharacterData"] = listCharacter;
        return mJsonData;
    }

    /// <summary>
    ///  從JSON讀取
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("Name"))
        {
            mName = data["Name"].ToString();
        }
        else
        {
            // Placeholder used when no name is sent; the avatar, level and rank keep their
            // previous values when missing.
            mName = "???";
        }
        if (data.ContainsKey("Avatar"))
        {
            mAvatar = int.Parse(data["Avatar"].ToString());
        }
        if (data.ContainsKey("Level"))
        {
            mLevel = int.Parse(data["Level"].ToString());
        }
        if (data.ContainsKey("Rank"))
        {
            mRank = int.Parse(data["Rank"].ToString());
        }
        if (data.ContainsKey("ListNode"))
        {
            // A list is replaced only when its key is present; a dictionary without "ListNode"
            // leaves the old nodes in place.
            mListNode.Clear();
            List<object> listData = (List<object>)data["ListNode"];
            for (int i = 0, count = listData.Count; i < count; ++i)
            {
                mListNode.Add(new JAssaultNode((Dictionary<string, object>)listData[i]));
            }
        }
        if (data.ContainsKey("ListCharacterStatus"))
        {
            mListCharacterStatus.Clear();
            List<object> listData = (List<object>)data["ListCharacterStatus"];
            for (int i = 0, count = listData.Count; i < count; ++i)
            {
                mListCharacterStatus.Add(new JCharacterStatus((Dictionary<string, object>)listData[i]));
            }
        }
        if (data.ContainsKey("ListCharacterData"))
        {
            mListCharacterData.Clear();
            List<object> listData = (List<object>)data["ListCharacterData"];
            for (int i = 0, count = listData.Count; i < count; ++i)
            {
                mListCharacterData.Add(new JCharacterFixedData((Dictionary<string, object>)listData[i]));
            }
        }
    }
}
