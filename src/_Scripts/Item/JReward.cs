/*
 * Parses a reward payload dictionary into account and character experience, item lists, currency
 * amounts and tickets. LoadJSON splits packed strings on '|' into entries and on '_' or '@' into
 * fields, and turns item ids into item info through CDataManager. When a numeric key is absent,
 * LoadJSON resets that amount to 0, so a reused instance does not carry old amounts over.
 * GetItemStatistical and GetGraduatedItemStatistical count the parsed item lists by id, so they
 * depend on a prior LoadJSON that included the matching key.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class JReward
{
    public JReward()
    {
    }

    /// <summary>
    /// Filled from an "AccountExp" value of the form PreLevel_NewLevel_IncExp.
    /// </summary>
    public class AccountExpReward
    {
        public int PreLevel;
        public int NewLevel;
        public int IncExp;
    }
    private AccountExpReward mAccountExp;
    public AccountExpReward AccountExp
    {
        get
        {
            return mAccountExp;
        }
    }

    /// <summary>
    /// One entry of "ListCharacterExp", parsed from id_PreLevel_NewLevel_IncExp.
    /// </summary>
    public class CharacterExpReward
    {
        public string _ID;
        public int PreLevel;
        public int NewLevel;
        public int IncExp;
    }
    private List<CharacterExpReward> mListCharacterExp;
    public List<CharacterExpReward> ListCharacterExp
    {
        get
        {
            return mListCharacterExp;
        }
    }

    /// <summary>
    /// Holds one entry per unit, so an item granted three times appears three times; null when the
    /// payload had no "ListItemID".
    /// </summary>
    private List<JItemInfo> mListItemInfo;
    public List<JItemInfo> ListItemInfo
    {
        get
        {
            return mListItemInfo;
        }
    }

    /// <summary>
    /// Same layout as ListItemInfo but built from "GraduatedItem"; null when that key is absent.
    /// </summary>
    private List<JItemInfo> mListGraduatedItemInfo;
    public List<JItemInfo> ListGraduatedItemInfo
    {
        get
        {
            return mListGraduatedItemInfo;
        }
    }

    /// <summary>
    /// Replaced by a new list on every load, so it is empty rather than null when "ListCharacterID"
    /// is absent.
    /// </summary>
    private List<string> mListCharacter;
    public List<string> ListCharacter
    {
        get
        {
            return mListCharacter;
        }
    }

    private int mExp;
    public int Exp
    {
        get
        {
            return mExp;
        }
    }

    private int mGold;
    public int Gold
    {
        get
        {
            return mGold;
        }
        set
        {
            mGold = value;
        }
    }

    private int mAGold;
    public int AGold
    {
        get
        {
            return mAGold;
        }
        set
        {
            mAGold = value;
        }
    }

    private int mMGold;
    public int MGold
    {
        get
        {
            return mMGold;
        }
        set
        {
            mMGold = value;
        }
    }

    private int mDiamond;
    public int Diamond
    {
        get
        {
            return mDiamond;
        }
        set
        {
            mDiamond = value;
        }
    }

    private int mEnergy;
    public int Energy
    {
        get 
        {
            return mEnergy;
        }
        set
        {
            mEnergy = value;
        }
    }

    private int mGuildPoint;
    public int GuildPoint
    {
        get
        {
            return mGuildPoint;
        }

        set
        {
            mGuildPoint = value;
        }
    }

    private int mGuildCoin;
    public int GuildCoin
    {
        get
        {
            return mGuildCoin;
        }

        set
        {
            mGuildCoin = value;
        }
    }

    private int mRaidTicket;
    public int RaidTicket
    {
        get{
            return mRaidTicket;
        }

        set
        {
            mRaidTicket = value;
        }
    }

    private int mLGTicket;
    public int LGTicket
    {
        get
        {
            return mLGTicket;
        }
    }

    private int mLDTicket;
    public int LDTicket
    {
        get
        {
            return mLDTicket;
        }
    }

    /// <summary>
    /// Read from the payload key "ArenaTicket".
    /// </summary>
    private int mAssaultTicket;
    public int AssaultTicket
    {
        get
        {
            return mAssaultTicket;
        }
    }

    private int mCrusadeTicket;
    public int CrusadeTicket
    {
        get
        {
            return mCrusadeTicket;
        }
    }

    private int mCrusadeSpecialTicket;
    public int CrusadeSpecialTicket
    {
        get
        {
            return mCrusadeSpecialTicket;
        }
    }

    /// <summary>
    /// Not reset when "TrackingID" is absent, so it keeps the value from an earlier load.
    /// </summary>
    private string mTrackingID;
    public string TrackingID
    {
        get
        {
            return mTrackingID;
        }
    }

    public void LoadJSON(Dictionary<string, object> data)
    {
        // A null payload leaves every field as it was.
        if (data == null)
            return;

        if (data.ContainsKey("AccountExp"))
        {
            // "3_4_150" gives PreLevel 3, NewLevel 4 and IncExp 150; any other number of parts
            // leaves mAccountExp as it was before.
            String[] strAccountExp = data["AccountExp"].ToString().Split('_');
            if (strAccountExp.Length == 3)
            {
                if (mAccountExp == null)
                    mAccountExp = new AccountExpReward();
                mAccountExp.PreLevel = int.Parse(strAccountExp[0]);
                mAccountExp.NewLevel = int.Parse(strAccountExp[1]);
                mAccountExp.IncExp = int.Parse(strAccountExp[2]);
            }
        }
        else
            mAccountExp = null;

        if (data.ContainsKey("ListCharacterExp"))
        {
            if (mListCharacterExp == null)
                mListCharacterExp = new List<CharacterExpReward>();
            else
                mListCharacterExp.Clear();
            // "h1_5_6_200|h2_5_5_80" yields two entries; a piece that does not split into exactly
            // four parts is skipped.
            String[] strListCharacterExp = data["ListCharacterExp"].ToString().Split('|');
            for (int i = 0; i < strListCharacterExp.Length; i++)
            {
                String[] strCharacterExp = strListCharacterExp[i].Split('_');
                if (strCharacterExp.Length == 4)
                {

                    CharacterExpReward characterExp = new CharacterExpReward();
                    characterExp._ID = strCharacterExp[0];
                    characterExp.PreLevel = int.Parse(strCharacterExp[1]);
                    characterExp.NewLevel = int.Parse(strCharacterExp[2]);
                    characterExp.IncExp = int.Parse(strCharacterExp[3]);

                    mListCharacterExp.Add(characterExp);
                }
            }
        }
        else
            mListCharacterExp = null;

        if (data.ContainsKey("ListItemID"))
        {
            if (mListItemInfo == null)
                mListItemInfo = new List<JItemInfo>();
            else
                mListItemInfo.Clear();
            String[] strListItemID = data["ListItemID"].ToString().Split('|');

            for (int i = 0; i < strListItemID.Length; i++)
            {
                // "itemA@3" adds the same info three times, and an id without '@' counts once; ids
                // that CDataManager does not resolve are dropped.
                int count = 1;
                if (strListItemID[i].Contains("@"))
                {
                    string[] strItemInfo = strListItemID[i].Split('@');
                    strListItemID[i] = strItemInfo[0];
                    count = int.Parse(strItemInfo[1]);
                }

                JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(strListItemID[i]);
                if (itemInfo != null)
                {
                    for (int j = 0; j < count; j++)
                        mListItemInfo.Add(CDataManager.Instance.GetItemInfo(strListItemID[i]));
                }
            }
        }
        else
            mListItemInfo = null;

        if (data.ContainsKey("GraduatedItem"))
        {
            if (mListGraduatedItemInfo == null)
                mListGraduatedItemInfo = new List<JItemInfo>();
            else
                mListGraduatedItemInfo.Clear();

            String[] strListGraduatedItemID = data["GraduatedItem"].ToString().Split('|');

            for (int i = 0; i < strListGraduatedItemID.Length; i++)
            {
                // Unlike ListItemID, every entry here is read with a count after '@'.
                string[] strItemInfo = strListGraduatedItemID[i].Split('@');
                
                JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(strItemInfo[0]);

                if (itemInfo != null)
                {
                    for (int j = 0; j < int.Parse(strItemInfo[1]); j++)
                        mListGraduatedItemInfo.Add(itemInfo);
                }
            }
        }
        else
            mListGraduatedItemInfo = null;

        // Absent amounts reset to 0 so that values from an earlier payload do not leak into this
        // one.
        if (data.ContainsKey("Exp"))
            mExp = int.Parse(data["Exp"].ToString());
        else
            mExp = 0;

        if (data.ContainsKey("Gold"))
            mGold = int.Parse(data["Gold"].ToString());
        else
            mGold = 0;

        if (data.ContainsKey("AGold"))
            mAGold = int.Parse(data["AGold"].ToString());
        else
            mAGold = 0;
        
        if (data.ContainsKey("MGold"))
            mMGold = int.Parse(data["MGold"].ToString());
        else
            mMGold = 0;

        if (data.ContainsKey("Diamond"))
            mDiamond = int.Parse(data["Diamond"].ToString());
        else
            mDiamond = 0;

        if (data.ContainsKey("Energy"))
            mEnergy = int.Parse(data["Energy"].ToString());
        else
            mEnergy = 0;

        if (data.ContainsKey("GuildPoint"))
            mGuildPoint = int.Parse(data["GuildPoint"].ToString());
        else
            mGuildPoint = 0;

        if (data.ContainsKey("GuildCoin"))
            mGuildCoin = int.Parse(data["GuildCoin"].ToString());
        else
            mGuildCoin = 0;

        if (data.ContainsKey("RaidTicket"))
            mRaidTicket = int.Parse(data["RaidTicket"].ToString());
        else
            mRaidTicket = 0;

        if (data.ContainsKey("LGTicket"))
            mLGTicket = int.Parse(data["LGTicket"].ToString());
        else
            mLGTicket = 0;

        if (data.ContainsKey("LDTicket"))
            mLDTicket = int.Parse(data["LDTicket"].ToString());
        else
            mLDTicket = 0;

        if (data.ContainsKey("ArenaTicket"))
            mAssaultTicket = int.Parse(data["ArenaTicket"].ToString());
        else
            mAssaultTicket = 0;

        if (data.ContainsKey("CrusadeTicket"))
            mCrusadeTicket = int.Parse(data["CrusadeTicket"].ToString());
        else
            mCrusadeTicket = 0;

        if (data.ContainsKey("CrusadeSpecialTicket"))
            mCrusadeSpecialTicket = int.Parse(data["CrusadeSpecialTicket"].ToString());
        else
            mCrusadeSpecialTicket = 0;

        // Each id between '|' separators is added as-is.
        mListCharacter = new List<string>();
        if (data.ContainsKey("ListCharacterID"))
        {
            String[] strListCharacterID = data["ListCharacterID"].ToString().Split('|');
            foreach (String character in strListCharacterID)
            {
                mListCharacter.Add(character.ToString());
            }
        }

        if (data.ContainsKey("TrackingID"))
            mTrackingID = data["TrackingID"].ToString();
    }

    /// <summary>
    /// Clears the caller's dictionary and fills it with counts per item id; for the list [A, A, B]
    /// it gives A=2 and B=1. It needs ListItemInfo to be non-null, which holds only when the last
    /// load contained ListItemID.
    /// </summary>
    public void GetItemStatistical(Dictionary<string, int> output)
    {
        output.Clear();
        for (int i = 0; i < mListItemInfo.Count; i++)
        {
            string id = mListItemInfo[i]._ID;
            if (output.ContainsKey(id))
                ++output[id];
            else
                output[id] = 1;
        }
    }

    /// <summary>
    /// Counts the graduated items the same way and needs the last load to have contained
    /// GraduatedItem.
    /// </summary>
    public void GetGraduatedItemStatistical(Dictionary<string, int> output)
    {
        output.Clear();
        for (int i = 0; i < mListGraduatedItemInfo.Count; i++)
        {
            string id = mListGraduatedItemInfo[i]._ID;
            if (output.ContainsKey(id))
                ++output[id];
            else
                output[id] = 1;
        }
    }
}
