/*
 * Describes one reward bundle loaded from a config dictionary: fixed amounts of experience,
 * currencies and tickets, plus a list of item entries that each carry a percent value and an item
 * ID. LoadJSON fills the typed fields and, alongside them, mMetaData, a name-to-amount map. That
 * map holds most currency amounts and the per-item totals from both item-list formats. The lookup
 * helpers then read either the item list (entry counts, or the first item's avatar through
 * CDataManager's item info) or the metadata (the first positive currency-like entry and its avatar
 * from the general avatar table).
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class JRewardInfo
{
    private int mID;
    private string mName;
    private string mDescription;
    private int mAccountExp;
    private int mHeroExp;
    private int mGold;
    private int mSkillPoint;
    private int mAGold;
    private int mMGold;
    private int mDiamond;
    private int mEnergy;
    private int mGuildPoint;
    private int mRaidTicket;
    private int mAssaultTicket;
    private int mCrusadeTicket;
    private int mMaxItem;
    /// <summary>
    /// Item entries from both ListItem and ListGraduatedItem end up here in parse order; the public
    /// setter accepts null, which the helper methods below check for.
    /// </summary>
    private List<JRewardInfo.Item> mListItem;

    /// <summary>
    /// Also exposed through MetaData. Keys are currency names such as "Gold" or "AssaultTicket" and
    /// raw item IDs; values are amounts, or item counts and quantities.
    /// </summary>
    public Dictionary<string, int> mMetaData = new Dictionary<string, int>();

    /// <summary>
    /// One item entry: the percent read before '%' in the config string and the item ID read after
    /// it.
    /// </summary>
    public class Item
    {
        private int mPercent;
        private string mID;

        public Item(int percent, string id)
        {
            this.mPercent = percent;
            this.mID = id;
        }

        public int Percent
        {
            get
            {
                return this.mPercent;
            }
        }

        public string ID
        {
            get
            {
                return this.mID;
            }
        }
    }

    /// <summary>
    /// Starts from an empty reward so that LoadJSON only has to overwrite the keys present in the
    /// data.
    /// </summary>
    public JRewardInfo()
    {
        this.mID = 0;
        this.mName = string.Empty;
        this.mDescription = string.Empty;
        this.mAccountExp = 0;
        this.mHeroExp = 0;
        this.mGold = 0;
        this.mSkillPoint = 0;
        this.mAGold = 0;
        this.mMGold = 0;
        this.mDiamond = 0;
        this.mEnergy = 0;
        this.mGuildPoint = 0;
        this.mRaidTicket = 0;
        this.mAssaultTicket = 0;
        this.mCrusadeTicket = 0;
        this.mMaxItem = 0;
        this.mListItem = new List<JRewardInfo.Item>();
    }

    public int _ID
    {
        get
        {
            return this.mID;
        }
        set
        {
            this.mID = value;
        }
    }

    public string Name
    {
        get
        {
            return this.mName;
        }
        set
        {
            this.mName = value;
        }
    }

    public string Description
    {
        get
        {
            return this.mDescription;
        }
        set
        {
            this.mDescription = value;
        }
    }

    public int AccountExp
    {
        get
        {
            return this.mAccountExp;
        }
        set
        {
            this.mAccountExp = value;
        }
    }

    public int HeroExp
    {
        get
        {
            return this.mHeroExp;
        }
        set
        {
            this.mHeroExp = value;
        }
    }

    public int Gold
    {
        get
        {
            return this.mGold;
        }
        set
        {
            this.mGold = value;
        }
    }

    public int SkillPoint
    {
        get
        {
            return this.mSkillPoint;
        }
        set
        {
            this.mSkillPoint = value;
        }
    }

    public int AGold
    {
        get
        {
            return this.mAGold;
        }
        set
        {
            this.mAGold = value;
        }
    }

    public int MGold
    {
        get
        {
            return this.mMGold;
        }
        set
        {
            this.mMGold = value;
        }
    }

    public int Diamond
    {
        get
        {
            return this.mDiamond;
        }
        set
        {
            this.mDiamond = value;
        }
    }

    public int Energy
    {
        get
        {
            return this.mEnergy;
        }
        set
        {
            this.mEnergy = value;
        }
    }

    public int GuildPoint
    {
        get
        {
            return this.mGuildPoint;
        }
        set
        {
            this.mGuildPoint = value;
        }
    }

    public int RaidTicket
    {
        get
        {
            return this.mRaidTicket;
        }
        set
        {
            this.mRaidTicket = value;
        }
    }

    public int AssaultTicket
    {
        get
        {
            return this.mAssaultTicket;
        }
        set
        {
            this.mAssaultTicket = value;
        }
    }

    public int CrusadeTicket
    {
        get
        {
            return this.mCrusadeTicket;
        }
        set
        {
            this.mCrusadeTicket = value;
        }
    }

    public int MaxItem
    {
        get
        {
            return this.mMaxItem;
        }
        set
        {
            this.mMaxItem = value;
        }
    }

    public List<JRewardInfo.Item> ListItem
    {
        get
        {
            return this.mListItem;
        }
        set
        {
            this.mListItem = value;
        }
    }

    public Dictionary<string, int> MetaData
    {
        get
        {
            return this.mMetaData;
        }
    }

    /// <summary>
    /// Reads only the keys present in data, so absent ones keep their earlier values. Numeric
    /// fields go through int.Parse on the value's text, so a non-numeric value throws
    /// FormatException; AccountExp alone turns an empty string into 0. _ID, Name, Description,
    /// HeroExp and MaxItem are never copied into mMetaData.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_ID"))
        {
            this.mID = int.Parse(data["_ID"].ToString());
        }
        if (data.ContainsKey("Name"))
        {
            this.mName = data["Name"].ToString();
        }
        if (data.ContainsKey("Description"))
        {
            this.mDescription = data["Description"].ToString();
        }
        if (data.ContainsKey("AccountExp"))
        {
            string text = data["AccountExp"].ToString();
            if (text == null || text == string.Empty)
            {
                this.mAccountExp = 0;
            }
            else
            {
                this.mAccountExp = int.Parse(data["AccountExp"].ToString());
            }
            this.mMetaData.Add("AccountExp", this.mAccountExp);
        }
        if (data.ContainsKey("HeroExp"))
        {
            this.mHeroExp = int.Parse(data["HeroExp"].ToString());
        }
        if (data.ContainsKey("Gold"))
        {
            this.mGold = int.Parse(data["Gold"].ToString());
            this.mMetaData.Add("Gold", this.mGold);
        }
        if (data.ContainsKey("SkillPoint"))
        {
            this.mSkillPoint = int.Parse(data["SkillPoint"].ToString());
            this.mMetaData.Add("SkillPoint", this.mSkillPoint);
        }
        if (data.ContainsKey("AGold"))
        {
            this.mAGold = int.Parse(data["AGold"].ToString());
            this.mMetaData.Add("AGold", this.mAGold);
        }
        if (data.ContainsKey("MGold"))
        {
            this.mMGold = int.Parse(data["MGold"].ToString());
            this.mMetaData.Add("MGold", this.mMGold);
        }
        if (data.ContainsKey("Diamond"))
        {
            this.mDiamond = int.Parse(data["Diamond"].ToString());
            this.mMetaData.Add("Diamond", this.mDiamond);
        }
        if (data.ContainsKey("Energy"))
        {
            this.mEnergy = int.Parse(data["Energy"].ToString());
            this.mMetaData.Add("Energy", this.mEnergy);
        }
        if (data.ContainsKey("GuildPoint"))
        {
            this.mGuildPoint = int.Parse(data["GuildPoint"].ToString());
            this.mMetaData.Add("GuildPoint", this.mGuildPoint);
        }
        if (data.ContainsKey("RaidTicket"))
        {
            this.mRaidTicket = int.Parse(data["RaidTicket"].ToString());
            this.mMetaData.Add("RaidTicket", this.mRaidTicket);
        }
        // The config key is "ArenaTicket", but the value lands in mAssaultTicket and is recorded
        // in mMetaData under "AssaultTicket".
        if (data.ContainsKey("ArenaTicket"))
        {
            this.mAssaultTicket = int.Parse(data["ArenaTicket"].ToString());
            this.mMetaData.Add("AssaultTicket", this.mAssaultTicket);
        }
        if (data.ContainsKey("CrusadeTicket"))
        {
            this.mCrusadeTicket = int.Parse(data["CrusadeTicket"].ToString());
            this.mMetaData.Add("CrusadeTicket", this.mCrusadeTicket);
        }
        if (data.ContainsKey("MaxItem"))
        {
            this.mMaxItem = int.Parse(data["MaxItem"].ToString());
        }
        // Expects "percent%itemID" entries joined by '|'. For "50%I01|30%I02|20%I01" this adds
        // Items (50,I01), (30,I02) and (20,I01), and leaves mMetaData["I01"] = 2 and
        // mMetaData["I02"] = 1, because each occurrence adds one to the item's count.
        if (data.ContainsKey("ListItem"))
        {
            if (this.mListItem == null)
            {
                this.mListItem = new List<JRewardInfo.Item>();
            }
            // A value with no '%' anywhere adds nothing to the list or the metadata.
            if (data["ListItem"].ToString().Contains("%"))
            {
                string[] array = data["ListItem"].ToString().Split(new char[]
                {
                    '|'
                });
                for (int i = 0; i < array.Length; i++)
                {
                    string[] array2 = array[i].Split(new char[]
                    {
                        '%'
                    });
                    // Segments that do not split into exactly two parts, such as an empty segment
                    // after a trailing '|', are skipped.
                    if (array2.Length == 2)
                    {
                        // Here the percent must be an integer string; a decimal such as "12.5"
                        // throws, unlike in the graduated list below.
                        int percent = int.Parse(array2[0]);
                        string text2 = array2[1];
                        this.mListItem.Add(new JRewardInfo.Item(percent, text2));
                        if (!this.mMetaData.ContainsKey(text2))
                        {
                            this.mMetaData[text2] = 0;
                        }
                        // A new key was just created at 0, so the first occurrence of an item
                        // yields a count of 1.
                        this.mMetaData[text2]++;
                    }
                }
            }
        }
        // Expects "percent%itemID@quantity" entries joined by '|'. The percent is parsed as an
        // invariant-culture float and truncated by the cast, so "12.5%I03@4" adds Item (12, I03)
        // and adds 4 to mMetaData["I03"], on top of any count already left there by ListItem.
        if (data.ContainsKey("ListGraduatedItem"))
        {
            if (this.mListItem == null)
            {
                this.mListItem = new List<JRewardInfo.Item>();
            }
            if (data["ListGraduatedItem"].ToString().Contains("%"))
            {
                string[] array3 = data["ListGraduatedItem"].ToString().Split(new char[]
                {
                    '|'
                });
                for (int j = 0; j < array3.Length; j++)
                {
                    string[] array4 = array3[j].Split(new char[]
                    {
                        '%'
                    });
                    if (array4.Length == 2)
                    {
                        float num = float.Parse(array4[0], System.Globalization.CultureInfo.InvariantCulture);
                        string[] array5 = array4[1].Split(new char[]
                        {
                            '@'
                        });
                        // Anything after a second '@' is ignored, and a segment without any '@' is
                        // skipped.
                        if (array5.Length >= 2)
                        {
                            this.mListItem.Add(new JRewardInfo.Item((int)num, array5[0]));
                            if (this.mMetaData.ContainsKey(array5[0]))
                            {
                                this.mMetaData[array5[0]] += int.Parse(array5[1]);
                            }
                            else
                            {
                                this.mMetaData.Add(array5[0], int.Parse(array5[1]));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts list entries with this ID, one per occurrence; graduated quantities held in mMetaData
    /// are not added in.
    /// </summary>
    public int CountByItemNumber(string itemID)
    {
        int num = 0;
        for (int i = 0; i < this.mListItem.Count; i++)
        {
            if (this.mListItem[i].ID == itemID)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Gives the number of item entries, or 0 when the list has been set to null.
    /// </summary>
    public int GetQuantityItem()
    {
        if (this.mListItem != null)
        {
            return this.mListItem.Count;
        }
        return 0;
    }

    /// <summary>
    /// Returns the avatar of the first listed item. It returns null when there is no list, when the
    /// list is empty, or when CDataManager has no item info for that ID.
    /// </summary>
    public string GetFirstAvatarItemReward()
    {
        if (this.mListItem != null)
        {
            if (this.mListItem.Count > 0)
            {
                if (CDataManager.Instance.GetItemInfo(this.mListItem[0].ID) != null)
                {
                    return CDataManager.Instance.GetItemInfo(this.mListItem[0].ID).AvatarID;
                }
                return null;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Looks up itemID directly, whether or not it appears in the list; the list check only guards
    /// the null case.
    /// </summary>
    public string GetAvatarItemReward(string itemID)
    {
        if (this.mListItem != null)
        {
            return CDataManager.Instance.GetItemInfo(itemID).AvatarID;
        }
        return null;
    }

    /// <summary>
    /// Walks mMetaData in the dictionary's enumeration order. It returns the avatar for the first
    /// entry with a positive value whose key contains one of the listed names, or null when nothing
    /// qualifies. Matching is by substring, so "AGold" and "MGold" already match "Gold", and an
    /// item ID that contains any listed name also matches.
    /// </summary>
    public string GetFirstAvatarReward()
    {
        foreach (KeyValuePair<string, int> current in this.mMetaData)
        {
            if (current.Key.Contains("AccountExp") || current.Key.Contains("HeroExp") || current.Key.Contains("Gold") || current.Key.Contains("SkillPoint") || current.Key.Contains("AGold") || current.Key.Contains("MGold") || current.Key.Contains("Diamond") || current.Key.Contains("Energy") || current.Key.Contains("RaidTicket") || current.Key.Contains("LGTicket") || current.Key.Contains("LDTicket") || current.Key.Contains("ArenaTicket"))
            {
                if (current.Value > 0)
                {
                    return CDataManager.Instance.GeneralInfo.Avatar.Avatar[current.Key];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same filter and order as GetFirstAvatarReward but returns that entry's amount
    /// instead of its avatar, or 0 when nothing qualifies.
    /// </summary>
    public int GetFirstQuantityReward()
    {
        foreach (KeyValuePair<string, int> current in this.mMetaData)
        {
            if (current.Key.Contains("AccountExp") || current.Key.Contains("HeroExp") || current.Key.Contains("Gold") || current.Key.Contains("SkillPoint") || current.Key.Contains("AGold") || current.Key.Contains("MGold") || current.Key.Contains("Diamond") || current.Key.Contains("Energy") || current.Key.Contains("RaidTicket") || current.Key.Contains("LGTicket") || current.Key.Contains("LDTicket") || current.Key.Contains("ArenaTicket"))
            {
                if (current.Value > 0)
                {
                    return current.Value;
                }
            }
        }
        return 0;
    }
}
