/*
 * Describes one crusade pack as read from configuration JSON. This covers display texts, a daily
 * availability window, hero and reward icon lists, an unlock table, rune effects and the pack's
 * levels. LoadJSON fills everything, turning delimited strings into lists and nested dictionaries
 * into RuneEffect and LevelInfo objects. JCrusade gets a pack from CDataManager and asks it for
 * the LevelInfo of its current level ID.
 */
using System.Collections.Generic;

public class JCrusadePackageInfo
{
    /******************* Member classes *******************/
    public class RuneEffect
    {
        /// <summary>
        /// Value is kept as the raw nested dictionary. A missing Description becomes an empty
        /// string, while a missing ID stays 0 and a missing Value stays null.
        /// </summary>
        public RuneEffect(Dictionary<string, object> data)
        {
            if (data.ContainsKey("ID"))
                this.ID = int.Parse(data["ID"].ToString());
            if (data.ContainsKey("Value"))
                this.Value = (Dictionary<string, object>)data["Value"];
            if (data.ContainsKey("Description"))
                this.Description = data["Description"].ToString();
            else
                this.Description = string.Empty;
        }

        public int ID { get; private set; }
        public Dictionary<string, object> Value { get; private set; }
        public string Description { get; private set; }
    }

    public class LevelInfo
    {
        public LevelInfo(Dictionary<string, object> data)
        {
            if (data.ContainsKey("_LevelID"))
                this._LevelID = int.Parse(data["_LevelID"].ToString());
            if (data.ContainsKey("RequiredLevel"))
                this.RequiredLevel = int.Parse(data["RequiredLevel"].ToString());
            if (data.ContainsKey("HiddenNode"))
                this.IsHiddenNode = bool.Parse(data["HiddenNode"].ToString());

            // RangeNodeID is two integers joined by '_'. "101_105" gives BeginNodeID 101 and
            // EndNodeID 105, and any other part count leaves both at 0.
            if (data.ContainsKey("RangeNodeID"))
            {
                string[] arrayRangeNodeID = data["RangeNodeID"].ToString().Split('_');
                if (arrayRangeNodeID.Length == 2)
                {
                    this.BeginNodeID = int.Parse(arrayRangeNodeID[0]);
                    this.EndNodeID = int.Parse(arrayRangeNodeID[1]);
                }
            }

            if (data.ContainsKey("ListRandomNodeIDs"))
            {
                // Each '|' group becomes its own inner list, converted with '_' as the separator.
                // "1_2|3" gives two groups: the first holds 1 and 2, the second holds 3.
                this.ListRandomNodeIDs = new List<List<int>>();

                string[] randomNodeIDs = data["ListRandomNodeIDs"].ToString().Split('|');
                for (int i = 0; i < randomNodeIDs.Length; ++i)
                {
                    this.ListRandomNodeIDs.Add(new List<int>());
                    this.ListRandomNodeIDs[i].AddRange(CGameUtility.ConvertStringToArrayInt(randomNodeIDs[i], '_'));
                }
            }

            // Without these keys, ListRandomNodeIDs and ListRewardID stay null, whereas the two
            // display lists below are created in every case.
            if (data.ContainsKey("ListRewardID"))
            {
                this.ListRewardID = new List<int>();
                this.ListRewardID.AddRange(CGameUtility.ConvertStringToArrayInt(data["ListRewardID"].ToString(), '_'));
            }

            this.ListDetailRewardAvatar = new List<string>();
            this.ListDetailRewardQuantity = new List<string>();
            if (data.ContainsKey("RewardDisplay"))
            {
                // Entries are icon@quantity pairs separated by '|'. "gem@10|coin" adds gem and
                // coin to the avatar list, and "10" and an empty string to the quantity list. This
                // keeps both lists the same length with matching positions.
                string[] rewardDetail = data["RewardDisplay"].ToString().Split('|');
                for (int i = 0; i < rewardDetail.Length; ++i)
                {
                    string[] reward = rewardDetail[i].Split('@');
                    this.ListDetailRewardAvatar.Add(reward[0]);
                    if (reward.Length == 2)
                        this.ListDetailRewardQuantity.Add(reward[1]);
                    else
                        this.ListDetailRewardQuantity.Add(string.Empty);
                }
            }
        }

        public int _LevelID { get; private set; }
        public int RequiredLevel { get; private set; }
        public bool IsHiddenNode { get; private set; }
        public int BeginNodeID { get; private set; }
        public int EndNodeID { get; private set; }
        public List<List<int>> ListRandomNodeIDs { get; private set; }
        public List<int> ListRewardID { get; private set; }
        public List<string> ListDetailRewardAvatar { get; private set; }
        public List<string> ListDetailRewardQuantity { get; private set; }
    }

    /******************* Member variables *******************/
    private int mPack;
    private string mName;
    private string mTime;
    private string mCondition;
    private string mDescription;
    private string mType;
    private string mHint;
    private string mBG;
    private string mElementalsAvatar;
    private string mCurrency;

    private JTimeConfig mAvailableTime;
    private List<string> mListRewardAvatar = new List<string>();
    private List<string> mListRequiredHero = new List<string>();
    private List<string> mListSuggestedHero = new List<string>();
    /// <summary>
    /// Indexed by the slot number given in ListUnlockedIndex. Slots skipped in the data hold null.
    /// </summary>
    private List<int[]> mListUnlockedIndex = new List<int[]>();
    private List<RuneEffect> mListRuneEffect = new List<RuneEffect>();
    private List<LevelInfo> mListLevelInfo = new List<LevelInfo>();

    /******************* Constructor *******************/
    public JCrusadePackageInfo()
    {
    }

    /******************* Properties *******************/
    public int _Pack
    {
        get
        {
            return this.mPack;
        }
    }

    public string Name
    {
        get
        {
            return this.mName;
        }
    }

    public string Time
    {
        get
        {
            return this.mTime;
        }
    }

    public string Condition
    {
        get
        {
            return this.mCondition;
        }
    }

    public string Description
    {
        get
        {
            return this.mDescription;
        }
    }

    public string Type
    {
        get
        {
            return this.mType;
        }
    }

    public string Hint
    {
        get
        {
            return this.mHint;
        }
    }

    public string BG
    {
        get
        {
            return this.mBG;
        }
    }

    public string ElementalsAvatar
    {
        get
        {
            return this.mElementalsAvatar;
        }
    }

    public JTimeConfig AvailableTime
    {
        get
        {
            return this.mAvailableTime;
        }
    }

    public List<string> ListRewardAvatar
    {
        get
        {
            return this.mListRewardAvatar;
        }
    }

    public List<string> ListRequiredHero
    {
        get
        {
            return this.mListRequiredHero;
        }
    }

    public List<string> ListSuggestedHero
    {
        get
        {
            return this.mListSuggestedHero;
        }
    }

    public List<RuneEffect> ListRuneEffect
    {
        get
        {
            return this.mListRuneEffect;
        }
    }

    public List<LevelInfo> ListLevelInfo
    {
        get
        {
            return this.mListLevelInfo;
        }
    }
    
    public int NodeQuantity
    {
        get
        {
            // Counts nodes from the first level's inclusive range only: 101 to 105 gives 5, and no
            // levels gives 0.
            if (this.mListLevelInfo != null && this.mListLevelInfo.Count > 0)
                return this.mListLevelInfo[0].EndNodeID - this.mListLevelInfo[0].BeginNodeID + 1;
            
            return 0;
        }
    }
    
    /******************* Member methods *******************/
    public LevelInfo GetLevelInfo(int levelID)
    {
        // Linear search; returns null when no level has this ID.
        for (int i = 0, count = this.mListLevelInfo.Count; i < count; ++i)
        {
            if (mListLevelInfo[i]._LevelID == levelID)
                return mListLevelInfo[i];
        }

        return null;
    }
    
    public int[] GetUnlockedNodeIDs(int index)
    {
        // Returns null past the end of the table, and also for padded slots that LoadJSON filled
        // with null.
        if (index < this.mListUnlockedIndex.Count)
            return this.mListUnlockedIndex[index];
    
        return null;
    }
    
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Each text key is optional, and an absent key leaves its field unchanged, which is null
        // on a new pack.
        if (data.ContainsKey("_Pack"))
            this.mPack = int.Parse(data["_Pack"].ToString());
        if (data.ContainsKey("Name"))
            this.mName = data["Name"].ToString();
        if (data.ContainsKey("Time"))
            this.mTime = data["Time"].ToString();
        if (data.ContainsKey("Condition"))
            this.mCondition = data["Condition"].ToString();
        if (data.ContainsKey("Description"))
            this.mDescription = data["Description"].ToString();
        if (data.ContainsKey("Type"))
        {
            this.mType = data["Type"].ToString();
            // Any type beginning with event, such as "event_x", is stored as plain "event".
            if (this.mType.StartsWith("event"))
                this.mType = "event";
        }
        if (data.ContainsKey("Hint"))
            this.mHint = data["Hint"].ToString();
        if (data.ContainsKey("Background"))
            this.mBG = data["Background"].ToString();
        if (data.ContainsKey("ElementalsAvatar"))
            this.mElementalsAvatar = data["ElementalsAvatar"].ToString();
        if (data.ContainsKey("Currency"))
            this.mCurrency = data["Currency"].ToString();

        if (data.ContainsKey("AvailableTime"))
        {
            // AvailableTime is a start and an end separated by '-'. The end is capped at 86400000
            // before a daily range is added to a new JTimeConfig. Any other part count leaves
            // AvailableTime unchanged, which is null on a new pack, and a non-numeric end makes
            // long.Parse throw.
            string[] arrayAvailableTime = data["AvailableTime"].ToString().Split('-');
            if (arrayAvailableTime.Length == 2)
            {
                if (long.Parse(arrayAvailableTime[1].ToString()) > 86400000)
                        arrayAvailableTime[1] = "86400000";
                this.mAvailableTime = new JTimeConfig();
                this.mAvailableTime.AddTimeRange(JTimeConfig.TimeMode.Daily, arrayAvailableTime[0], arrayAvailableTime[1]);
            }
        }

        if (data.ContainsKey("ListRewardAvatar"))
        {
            // Split keeps empty entries, so an empty string adds one empty name.
            this.mListRewardAvatar = new List<string>();
            this.mListRewardAvatar.AddRange(data["ListRewardAvatar"].ToString().Split('|'));
        }
        if (data.ContainsKey("ListRequiredHero"))
        {
            this.mListRequiredHero = new List<string>();
            // The literal text "null" yields an empty list instead of one entry named null.
            if (!data["ListRequiredHero"].ToString().Equals("null"))
                this.mListRequiredHero.AddRange(data["ListRequiredHero"].ToString().Split('|'));
        }

        // HintHeroIcon is read only when ListSuggestedHero is absent. With neither key present,
        // the list is reset to empty.
        if (data.ContainsKey("ListSuggestedHero"))
        {
            this.mListSuggestedHero = new List<string>();
            if (!data["ListSuggestedHero"].ToString().Equals("null"))
                this.mListSuggestedHero.AddRange(data["ListSuggestedHero"].ToString().Split('|'));
        }
        else if (data.ContainsKey("HintHeroIcon"))
        {
            this.mListSuggestedHero = new List<string>();
            if (!data["HintHeroIcon"].ToString().Equals("null"))
                this.mListSuggestedHero.AddRange(data["HintHeroIcon"].ToString().Split('|'));
        }
        else {
            this.mListSuggestedHero = new List<string>() { };
        }

        if (data.ContainsKey("ListUnlockedIndex"))
        {
            this.mListUnlockedIndex = new List<int[]>();
            if (!data["ListUnlockedIndex"].ToString().Equals("null"))
            { 
                // Entries have the form index_values, with the values joined by '&'. An entry with
                // no second part, or an empty one, is skipped.
                string[] unlockedIndex = data["ListUnlockedIndex"].ToString().Split('|');
                string[] array = null;
                int index;
                for (int i = 0; i < unlockedIndex.Length; ++i)
                {
                    array = unlockedIndex[i].Split('_');
                    if (array.Length < 2 || array[1] == string.Empty)
                        continue;
                    index = int.Parse(array[0]);
                    // Pads with null until the list length equals the index, so the values land at
                    // that position. "0_1&2|2_5" gives slot 0 = {1,2}, slot 1 = null and slot 2 =
                    // {5}.
                    while(index > this.mListUnlockedIndex.Count)
                        this.mListUnlockedIndex.Add(null);
                    this.mListUnlockedIndex.Add(CGameUtility.ConvertStringToArrayInt(array[1], '&'));
                }
            }
        }

        if (data.ContainsKey("ListRuneEffect"))
        {
            this.mListRuneEffect = new List<RuneEffect>();
            // A "null" text value leaves an empty list; otherwise the value must be a list of
            // dictionaries.
            if (!data["ListRuneEffect"].ToString().Equals("null"))
            {
                List<object> listData = (List<object>)data["ListRuneEffect"];
                for (int i = 0; i < listData.Count; ++i)
                    this.mListRuneEffect.Add(new RuneEffect((Dictionary<string, object>)listData[i]));
            }
        }

        if (data.ContainsKey("ListLevel"))
        {
            // Levels are replaced only when ListLevel is present. Their order here is the order
            // that NodeQuantity and GetLevelInfo see.
            this.mListLevelInfo = new List<LevelInfo>();
            List<object> listLevel = (List<object>)data["ListLevel"];
            for (int i = 0; i < listLevel.Count; ++i)
                this.mListLevelInfo.Add(new LevelInfo((Dictionary<string, object>)listLevel[i]));
        }
    }
}
