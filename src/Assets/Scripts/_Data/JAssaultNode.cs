/*
 * Describes one node of an assault layout: its name, the characters and hero, pet and friend
 * counts placed on it, tower and cannon levels and placement indexes, whether it is destroyed, and
 * which other nodes attack or assist it. SaveJSON and LoadJSON convert it to and from a flat
 * dictionary in which lists are joined with '|' and default values are left out. The two mirror
 * each other: each key SaveJSON drops because it holds a default (zero count, index -1, not
 * destroyed, empty list) is restored to that same default by LoadJSON, so a save followed by a
 * load keeps the node as it was. Defense details for the node come from CDataManager through
 * GetDefenseNodeInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  封包交戰節點
/// </summary>
public class JAssaultNode
{
    private string mNode = string.Empty;
    private List<string> mListCharacterID = new List<string>();
    private int mNumHero;
    private int mNumPet;
    private int mNumFriend;
    private int mTowerLevel;
    private int mCannonLevel;
    private bool mIsDestroyed;
    /// <summary>
    /// -1 means no placement; SaveJSON skips the key for any negative index and LoadJSON puts -1
    /// back when the key is absent.
    /// </summary>
    private int mTowerIndex = -1;
    private int mCannonIndex = -1;
    private List<int> mListCharacterIndex = new List<int>();
    /// <summary>
    /// Names of nodes this node is attacked from, kept free of duplicates by
    /// AddListBeAttackedByNode.
    /// </summary>
    private List<string> mListBeAttackedByNode = new List<string>();
    /// <summary>
    /// Names of nodes this node is assisted from; AddListBeAssistedByNode never adds a name that is
    /// already in the attacked-from list.
    /// </summary>
    private List<string> mListBeAssistedByNode = new List<string>();

    /// <summary>
    /// Reused by every SaveJSON call, so a dictionary returned earlier is cleared and refilled by
    /// the next call on the same node.
    /// </summary>
    private Dictionary<string, object> mJsonData;

    /************************************************************************/
    /* Functions                                                            */
    /************************************************************************/

    /// <summary>
    ///  建構
    /// </summary>
    public JAssaultNode(string node, bool isDestroyed = false)
    {
        mNode = node;
        mIsDestroyed = isDestroyed;
    }

    /// <summary>
    ///  建構
    /// </summary>
    public JAssaultNode(Dictionary<string, object> data)
    {
        // Unlike the other constructor, a dictionary without "_Node" leaves the name as the empty
        // string from the field initializer.
        LoadJSON(data);
    }

    /// <summary>
    ///  節點
    /// </summary>
    public string _Node
    {
        get
        {
            return mNode;
        }
    }

    /// <summary>
    ///  英雄數
    /// </summary>
    public int NumHero
    {
        get
        {
            return mNumHero;
        }
    }

    /// <summary>
    ///  寵物數
    /// </summary>
    public int NumPet
    {
        get
        {
            return mNumPet;
        }
    }

    /// <summary>
    ///  助戰數
    /// </summary>
    public int NumFriend
    {
        get
        {
            return mNumFriend;
        }
    }

    /// <summary>
    ///  箭塔等級
    /// </summary>
    public int TowerLevel
    {
        get
        {
            return mTowerLevel;
        }
    }

    /// <summary>
    ///  加農等級
    /// </summary>
    public int CannonLevel
    {
        get
        {
            return mCannonLevel;
        }
    }


    /// <summary>
    ///  角色ID
    /// </summary>
    public List<string> ListCharacterID
    {
        get
        {
            return mListCharacterID;
        }
    }

    /// <summary>
    ///  被毀否
    /// </summary>
    public bool IsDestroyed
    {
        get
        {
            return mIsDestroyed;
        }
    }

    /// <summary>
    ///  箭塔配置索引
    /// </summary>
    public int TowerIndex
    {
        get
        {
            return mTowerIndex;
        }
    }

    /// <summary>
    ///  加農配置索引
    /// </summary>
    public int CannonIndex
    {
        get
        {
            return mCannonIndex;
        }
    }

    /// <summary>
    ///  角色配置索引
    /// </summary>
    public List<int> ListCharacterIndex
    {
        get
        {
            return mListCharacterIndex;
        }
    }

    /// <summary>
    ///  受攻擊
    /// </summary>
    public List<string> ListBeAttackedByNode
    {
        get
        {
            return mListBeAttackedByNode;
        }
    }

    /// <summary>
    ///  受輔助
    /// </summary>
    public List<string> ListBeAssistedByNode
    {
        get
        {
            return mListBeAssistedByNode;
        }
    }

    /// <summary>
    ///  取得防守者資訊
    /// </summary>
    public JAssaultDefenseInfo.DefenseNodeInfo GetDefenseNodeInfo(int defenseLevel)
    {
        // Looks up the defense table for the given level and then the entry keyed by this node's
        // name; the level comes from the caller, so the caller decides which table applies.
        JAssaultDefenseInfo assaultDefenseInfo = CDataManager.Instance.GetArenaDefenseInfo(defenseLevel);
        return assaultDefenseInfo.GetDefenseNodeInfo(mNode);
    }
    /// <summary>
    ///  設定英雄數
    /// </summary>
    public void SetNumHero(int quantity)
    {
        mNumHero = quantity;
    }

    /// <summary>
    ///  設定寵物數
    /// </summary>
    public void SetNumPet(int quantity)
    {
        mNumPet = quantity;
    }

    /// <summary>
    ///  設定助戰數
    /// </summary>
    public void SetNumFriend(int quantity)
    {
        mNumFriend = quantity;
    }

    /// <summary>
    ///  設定箭塔等級
    /// </summary>
    public void SetTowerLevel(int level)
    {
        mTowerLevel = level;
    }

    /// <summary>
    ///  設定加農等級
    /// </summary>
    public void SetCannonLevel(int level)
    {
        mCannonLevel = level;
    }

    /// <summary>
    ///  設定角色ID
    /// </summary>
    public void SetListCharacterID(string[] charIDs)
    {
        // Clearing first makes this a replace, not an append; a null array leaves the list empty.
        mListCharacterID.Clear();
        if( charIDs != null )
        {
            mListCharacterID.AddRange(charIDs);
        }
    }

    /// <summary>
    ///  設定被毀否
    /// </summary>
    public void SetDestroyed(bool isDestroyed)
    {
        mIsDestroyed = isDestroyed;
    }

    /// <summary>
    ///  設定箭塔配置索引
    /// </summary>
    public void SetTowerIndex(int index)
    {
        mTowerIndex = index;
    }

    /// <summary>
    ///  設定加農配置索引
    /// </summary>
    public void SetCannonIndex(int index)
    {
        mCannonIndex = index;
    }

    /// <summary>
    ///  加入角色配置索引
    /// </summary>
    public void AddCharacterIndex(int index)
    {
        mListCharacterIndex.Add(index);
    }

    /// <summary>
    ///  加入受攻擊
    /// </summary>
    public void AddListBeAttackedByNode(List<string> listNode)
    {
        // Each name is added once: passing ["A","B"] and then ["B","C"] leaves the list as A, B,
        // C.
        for (int i = 0; i < listNode.Count; ++i)
        {
            if (!mListBeAttackedByNode.Contains(listNode[i]))
            {
                mListBeAttackedByNode.Add(listNode[i]);
            }
        }
    }

    /// <summary>
    ///  加入受輔助
    /// </summary>
    public void AddListBeAssistedByNode(List<string> listNode)
    {
        for (int i = 0; i < listNode.Count; ++i)
        {
            // Attack takes priority: if "A" is already an attacker, passing ["A","D"] adds only
            // "D". Adding an attacker later does not remove it from this list, so the order of the
            // two Add calls affects the result.
            if (!mListBeAttackedByNode.Contains(listNode[i]) && !mListBeAssistedByNode.Contains(listNode[i]))
            {
                mListBeAssistedByNode.Add(listNode[i]);
            }
        }
    }
    
    /// <summary>
    ///  保存為JSON
    /// </summary>
    public Dictionary<string, object> SaveJSON()
    {
        if (mJsonData == null)
        {
            mJsonData = new Dictionary<string, object>();
        }

        // Clearing drops keys left from an earlier save, such as "IsDestroyed" after the node was
        // set back to not destroyed.
        mJsonData.Clear();

        mJsonData[ "_Node"] = mNode;
        // Zero and negative counts and levels are left out; LoadJSON reads a missing key as 0, so
        // nothing is lost.
        if (mNumHero > 0)
        {
            mJsonData[ "NumHero"] = mNumHero;
        }
        if (mNumPet > 0)
        {
            mJsonData[ "NumPet"] = mNumPet;
        }
        if (mNumFriend > 0)
        {
            mJsonData[ "NumFriend"] = mNumFriend;
        }
        if (mTowerLevel > 0)
        {
            mJsonData[ "TowerLevel"] = mTowerLevel;
        }
        if (mCannonLevel > 0)
        {
            mJsonData[ "CannonLevel"] = mCannonLevel;
        }
        if (mListCharacterID != null && mListCharacterID.Count > 0)
        {
            // Entries are joined with '|' and split on '|' again by LoadJSON, so an ID that itself
            // contains '|' would come back as two entries.
            mJsonData["CharacterIDs"] = CGameUtility.ConvertArrayStringToString( mListCharacterID.ToArray(), '|');
        }
        if (mIsDestroyed)
        {
            mJsonData["IsDestroyed"] = true;
        }
        if (mTowerIndex >= 0)
        {
            mJsonData[ "TowerIndex"] = mTowerIndex;
        }
        if (mCannonIndex >= 0)
        {
            mJsonData[ "CannonIndex"] = mCannonIndex;
        }
        if (mListCharacterIndex != null && mListCharacterIndex.Count > 0)
        {
            // Parsed back by CGameUtility.ConvertStringToArrayInt in LoadJSON with the same
            // separator.
            mJsonData["CharacterIndexes"] = CGameUtility.ConvertArrayIntToString(mListCharacterIndex.ToArray(), '|');
        }
        if (mListBeAttackedByNode != null && mListBeAttackedByNode.Count > 0)
        {
            mJsonData[ "BeAttackedByNodes"] = CGameUtility.ConvertArrayStringToString(mListBeAttackedByNode.ToArray(), '|');
        }
        if (mListBeAssistedByNode != null && mListBeAssistedByNode.Count > 0)
        {
            mJsonData[ "BeAssistedByNodes"] = CGameUtility.ConvertArrayStringToString(mListBeAssistedByNode.ToArray(), '|');
        }
        return mJsonData;
    }

    /// <summary>
    ///  從JSON讀取
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        // A missing "_Node" keeps the current name, while every other field below is reset to its
        // default when its key is missing.
        if (data.ContainsKey("_Node"))
        {
            mNode = data["_Node"].ToString();
        }
        if (data.ContainsKey("NumHero"))
        {
            mNumHero = int.Parse(data["NumHero"].ToString());
        }
        else
        {
            mNumHero = 0;
        }
        if (data.ContainsKey("NumPet"))
        {
            mNumPet = int.Parse(data["NumPet"].ToString());
        }
        else
        {
            mNumPet = 0;
        }
        if (data.ContainsKey("NumFriend"))
        {
            mNumFriend = int.Parse(data["NumFriend"].ToString());
        }
        else
        {
            mNumFriend = 0;
        }
        if (data.ContainsKey("TowerLevel"))
        {
            mTowerLevel = int.Parse(data["TowerLevel"].ToString());
        }
        else
        {
            mTowerLevel = 0;
        }
        if (data.ContainsKey("CannonLevel"))
        {
            mCannonLevel = int.Parse(data["CannonLevel"].ToString());
        }
        else
        {
            mCannonLevel = 0;
        }
        mListCharacterID.Clear();
        // The empty-string check matters because splitting "" on '|' yields one empty entry, which
        // would otherwise become a blank character ID.
        if (data.ContainsKey("CharacterIDs") && !data["CharacterIDs"].ToString().Equals(string.Empty))
        {
            mListCharacterID.AddRange(data["CharacterIDs"].ToString().Split('|'));
        }
        if (data.ContainsKey("IsDestroyed"))
        {
            // bool.Parse ignores case, so it accepts the "True" text that a boxed true written by
            // SaveJSON produces.
            mIsDestroyed = bool.Parse( data["IsDestroyed"].ToString());
        }
        else
        {
            mIsDestroyed = false;
        }
        if (data.ContainsKey("TowerIndex"))
        {
            mTowerIndex = int.Parse(data["TowerIndex"].ToString());
        }
        else
        {
            mTowerIndex = -1;
        }
        if (data.ContainsKey("CannonIndex"))
        {
            mCannonIndex = int.Parse(data["CannonIndex"].ToString());
        }
        else
        {
            mCannonIndex = -1;
        }
        // Each list is cleared before reading, so an absent key leaves an empty list rather than
        // entries from an earlier load.
        mListCharacterIndex.Clear();
        if (data.ContainsKey("CharacterIndexes") && !data["CharacterIndexes"].ToString().Equals(string.Empty))
        {
            mListCharacterIndex.AddRange(CGameUtility.ConvertStringToArrayInt(data["CharacterIndexes"].ToString(),'|'));
        }
        mListBeAttackedByNode.Clear();
        if (data.ContainsKey("BeAttackedByNodes") && !data["BeAttackedByNodes"].ToString().Equals(string.Empty))
        {
            mListBeAttackedByNode.AddRange(data["BeAttackedByNodes"].ToString().Split('|'));
        }
        mListBeAssistedByNode.Clear();
        if (data.ContainsKey("BeAssistedByNodes") && !data["BeAssistedByNodes"].ToString().Equals(string.Empty))
        {
            mListBeAssistedByNode.AddRange(data["BeAssistedByNodes"].ToString().Split('|'));
        }
    }
}
