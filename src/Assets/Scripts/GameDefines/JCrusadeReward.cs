/*
 * Holds a crusade reward as two currency totals and a flat list of item IDs. Whenever the IDs
 * change through AddReward or LoadJSON, a per-item count list is rebuilt from them. Rewards are
 * merged by adding another reward's totals and IDs. SaveJSON and LoadJSON move the same three
 * values through a string-keyed dictionary, with the IDs packed into one '|'-separated string.
 */
using UnityEngine;
using System.Collections.Generic;

public class JCrusadeReward{
    #region Inner class
    /// <summary>
    /// One distinct item ID and the number of times it appears in the ID list; only _ParseItemInfo
    /// builds these.
    /// </summary>
    public class ItemInfo {
        public string ID;
        public int Quantity;

        public ItemInfo(string id, int quantity)
    {
            ID = id;
            Quantity = quantity;
        }
    }
    #endregion

    private int mGold;
    private int mMGold;

    /// <summary>
    /// Raw IDs, one entry per unit received, so duplicates are expected; ListItemInfo is the
    /// grouped form of this list.
    /// </summary>
    private List<string> mListItemID = new List<string>();
    private List<ItemInfo> mListItemInfo = new List<ItemInfo>();

    public JCrusadeReward()
    {
    }

    public JCrusadeReward(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    public int Gold
    {
        get { return mGold; }
        set { mGold = value; }
    }

    public int MGold
    {
        get { return mMGold; }
        set { mMGold = value; }
    }

    /// <summary>
    /// Returns the live list; adding to it directly does not update ListItemInfo until AddReward or
    /// LoadJSON rebuilds it.
    /// </summary>
    public List<string> ListItemID
    {
        get { return mListItemID; }
    }

    public List<ItemInfo> ListItemInfo
    {
        get { return mListItemInfo; }
    }

    /// <summary>
    /// Adds both currency totals and appends the other reward's IDs, then regroups everything so
    /// the counts cover old and new items together.
    /// </summary>
    public void AddReward(JCrusadeReward reward)
    {
        mGold += reward.Gold;
        mMGold += reward.mMGold;

        mListItemID.AddRange(reward.ListItemID);

        _ParseItemInfo();
    }

    private void _ParseItemInfo()
    {
        mListItemInfo.Clear();

        // Regroups mListItemID from scratch: each ID either bumps an existing entry or appends a
        // new one with quantity 1, keeping first-seen order. For example, A, B, A gives A×2 then
        // B×1.
        for (int i = mListItemID.Count, j = 0; j < i; ++j)
        {
            string itemID = mListItemID[j];
            bool found = false;

            // increment count
            for (int itemIndex = 0; itemIndex < mListItemInfo.Count; ++itemIndex)
            {
                if(mListItemInfo[itemIndex].ID == itemID)
                {
                    mListItemInfo[itemIndex].Quantity += 1;
                    found = true;
                    break;
                }
            }

            // add new
            if (!found)
            {
                mListItemInfo.Add(new ItemInfo(itemID, 1));
            }
        }
    }

    public Dictionary<string, object> SaveJSON()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data["Gold"] = mGold;
        data["MGold"] = mMGold;
        data["ListItemID"] = CGameUtility.ConvertArrayStringToString(mListItemID.ToArray(), '|');

        return data;
    }

    public void LoadJSON(Dictionary<string, object> data)
    {
        // Gold
        if (data.ContainsKey("Gold") && data["Gold"] != null)
        {
            mGold = int.Parse(data["Gold"].ToString());
        }

        // MGold
        if (data.ContainsKey("MGold") && data["MGold"] != null)
        {
            mMGold = int.Parse(data["MGold"].ToString());
        }

        // ListItemID
        if (data.ContainsKey("ListItemID"))
        {
            mListItemID.Clear();
            // Empty pieces are dropped, so an empty string or a doubled '|' adds no IDs. The list
            // is replaced only when the key exists; otherwise the earlier IDs and counts stay.
            mListItemID.AddRange(data["ListItemID"].ToString().Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries));
            _ParseItemInfo();
        }
    }
}
