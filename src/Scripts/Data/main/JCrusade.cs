/*
 * Holds the player's state in a crusade: the current level, the chosen rune effect, the ancient
 * and sentry flags, the selected characters with their HP and fury, the map nodes and the rewards
 * earned. Package and level data are fetched from CDataManager when read and then cached. They are
 * fetched again once the current level ID points to another pack or level. SaveJSON and LoadJSON
 * turn the state into nested dictionaries, lists and strings. Reset clears only the flags, rune
 * effect and rewards, and keeps the level, characters and nodes.
 */
using System.Collections.Generic;

public class JCrusade
{
    /******************* Member variables *******************/
    private int mAccountLevel = 1;
    private int mCurrentLevelID;
    /// <summary>
    /// -1 means no rune effect is chosen; Reset returns it to this value.
    /// </summary>
    private int mCurrentRuneEffectIndex = -1;
    private bool mCurrentActiveAncient;
    private bool mCurrentActiveSentry;

    private JCrusadePackageInfo mPackageInfo;
    private JCrusadePackageInfo.LevelInfo mLevelInfo;

    private List<string> mListSelectedCharacterID = new List<string>();
    /// <summary>
    /// Player-side statuses matched by string ID; each node keeps its own index-keyed statuses in
    /// JCrusadeNode.
    /// </summary>
    private List<JCharacterStatus> mListCharacterStatus = new List<JCharacterStatus>();
    private List<JCrusadeNode> mListNode = new List<JCrusadeNode>();
    /// <summary>
    /// GetLastReward reads the end of this list and GetTotalReward combines all of it.
    /// </summary>
    private List<JCrusadeReward> mListReward = new List<JCrusadeReward>();

    /******************* Constructor *******************/
    public JCrusade()
    {
    }

    /******************* Properties *******************/
    public JCrusadePackageInfo PackageInfo
    {
        get
        {
            // The cached package is kept while its _Pack equals the level ID divided by 100 with
            // integer division. Level 305 maps to pack 3, so moving from 305 to 312 keeps the
            // cache, while moving to 401 fetches pack 4.
            if (mPackageInfo == null || mPackageInfo._Pack != this.mCurrentLevelID / 100)
                this.mPackageInfo = CDataManager.Instance.GetCrusadePackageInfo(this.mCurrentLevelID);

            return mPackageInfo;
        }
    }

    public JCrusadePackageInfo.LevelInfo LevelInfo
    {
        get
        {
            // Cached per level ID and looked up in PackageInfo, which may refetch first.
            // GetLevelInfo returns null when the package has no level with this ID, and a null
            // cache is looked up again on the next read.
            if (mLevelInfo == null || this.mLevelInfo._LevelID != this.mCurrentLevelID)
                this.mLevelInfo = this.PackageInfo.GetLevelInfo(this.mCurrentLevelID);

            return this.mLevelInfo;
        }
    }

    public int AccountLevel
    {
        get
        {
            return this.mAccountLevel;
        }
    }

    public int CurrentLevelID
    {
        get
        {
            return this.mCurrentLevelID;
        }
    }

    public int CurrentRuneEffectIndex
    {
        get
        {
            return this.mCurrentRuneEffectIndex;
        }
    }

    public bool CurrentActiveAncient
    {
        get
        {
            return this.mCurrentActiveAncient;
        }
    }

    public bool CurrentActiveSentry
    {
        get
        {
            return this.mCurrentActiveSentry;
        }
    }

    public List<string> ListSelectedCharacterID
    {
        get
        {
            return this.mListSelectedCharacterID;
        }
    }

    public List<JCharacterStatus> ListCharacterStatus
    {
        get
        {
            return this.mListCharacterStatus;
        }
    }

    public List<JCrusadeNode> ListNode
    {
        get
        {
            return this.mListNode;
        }
    }

    public List<JCrusadeReward> ListReward
    {
        get
        {
            return this.mListReward;
        }
    }

    /******************* Member methods *******************/
    public void Reset()
    {
        this.mCurrentActiveAncient = false;
        this.mCurrentActiveSentry = false;
        this.mCurrentRuneEffectIndex = -1;
        this.mListReward.Clear();
    }

    public void SetAccountLevel(int level)
    {
        this.mAccountLevel = level;
    }

    /// <summary>
    /// Stores the level ID without touching the caches. PackageInfo and LevelInfo compare against
    /// it on their next read and refetch then.
    /// </summary>
    public void SetCurrentLevelID(int pack)
    {
        this.mCurrentLevelID = pack;
    }

    public void SetCurrentRuneEffectIndex(int index)
    {
        this.mCurrentRuneEffectIndex = index;
    }

    public void SetCurrentActiveAncient(bool isActive)
    {
        this.mCurrentActiveAncient = isActive;
    }

     public void SetCurrentActiveSentry(bool isActive)
    {
        this.mCurrentActiveSentry = isActive;
    }

    public JCrusadeReward GetTotalReward()
    {
        // Combines every stored reward into a fresh JCrusadeReward through AddReward. An empty
        // list gives null rather than an empty reward.
        if (this.mListReward.Count > 0)
        {
            JCrusadeReward totalReward = new JCrusadeReward();
            for (int i = 0; i < this.mListReward.Count; ++i)
                totalReward.AddReward(this.mListReward[i]);

            return totalReward;
        }

        return null;
    }

    public JCrusadeReward GetLastReward()
    {
        // Returns the most recently added reward, or null when none are stored.
        if (this.mListReward.Count > 0)
            return this.mListReward[this.mListReward.Count - 1];

        return null;
    }

    /******************* Member methods - List Selected Character *******************/
    public void SetListSelectedCharacterID(string[] charIDs)
    {
        // Replaces the whole selection and keeps any duplicates in the array.
        // AddSelectedCharacterID, by contrast, skips an ID that is already present.
        this.mListSelectedCharacterID.Clear();
        this.mListSelectedCharacterID.AddRange(charIDs);
    }

    public void AddSelectedCharacterID(string charID)
    {
        if (!this.mListSelectedCharacterID.Contains(charID))
            this.mListSelectedCharacterID.Add(charID);
    }

    public void RemoveSelectedCharacterID(string charID)
    {
        // Removes only the first match; an absent ID is ignored.
        this.mListSelectedCharacterID.Remove(charID);
    }

    /******************* Member methods - List Character Status *******************/
    public void ClearListCharacter()
    {
        this.mListCharacterStatus.Clear();
    }

    public void AddCharacterStatus(string id, float hp, float fury)
    {
        this.mListCharacterStatus.Add(new JCharacterStatus(id, hp, fury));
    }

    /// <summary>
    /// Updates the first status with this ID through SetValues, which caps both values at 1. When
    /// no ID matches it appends a new status, and the constructor stores that status's hp and fury
    /// as given, without the cap.
    /// </summary>
    public void SetCharacterStatus(string id, float hp, float fury)
    {
        for (int i = 0; i < this.mListCharacterStatus.Count; ++i)
        {
            if (this.mListCharacterStatus[i].ID == id)
            {
                this.mListCharacterStatus[i].SetValues(hp, fury);
                return;
            }
        }

        this.AddCharacterStatus(id, hp, fury);
    }
    
    /// <summary>
    /// Linear search by ID; returns null when absent.
    /// </summary>
    public JCharacterStatus GetCharacterStatus(string id)
    {
        for (int i = 0; i < this.mListCharacterStatus.Count; ++i)
        {
            if (this.mListCharacterStatus[i].ID == id)
                return this.mListCharacterStatus[i];
        }

        return null;
    }

    /******************* Member methods - List Node *******************/
    public void SetListNode(List<JCrusadeNode> listNode)
    {
        // Keeps a reference to the caller's list instead of copying it, so changes made through
        // either side show in both. LoadJSON later clears and refills that same list object.
        this.mListNode = listNode;
    }

    public JCrusadeNode GetNode(int nodeID)
    {
        for (int i = 0; i < this.mListNode.Count; ++i)
        {
            if (this.mListNode[i]._ID == nodeID)
                return this.mListNode[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the node's position in ListNode, or -1 when no node has this ID.
    /// </summary>
    public int GetNodeIndex(int nodeID)
    {
        for (int i = 0; i < this.mListNode.Count; ++i)
        {
            if (this.mListNode[i]._ID == nodeID)
                return i;
        }

        return -1;
    }

    /******************* Member methods - JSON *******************/
    public Dictionary<string, object> SaveJSON()
    {
        // Rewards, character statuses and nodes are stored as lists of their own dictionaries.
        // Selected character IDs are joined into one '|'-separated string, which is empty when
        // nothing is selected.
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["AccountLevel"] = this.mAccountLevel;
        data["CurrentLevelID"] = this.mCurrentLevelID;
        data["CurrentRuneEffectIndex"] = this.mCurrentRuneEffectIndex;
        data["CurrentActiveAncient"] = this.mCurrentActiveAncient;
        data["CurrentActiveSentry"] = this.mCurrentActiveSentry;

        List<object> listReward = new List<object>();
        for (int i = 0; i < this.mListReward.Count; ++i)
            listReward.Add(this.mListReward[i].SaveJSON());
        data["ListReward"] = listReward;

        if (this.mListSelectedCharacterID.Count > 0)
            data["ListSelectedCharacterID"] = CGameUtility.ConvertArrayStringToString(this.mListSelectedCharacterID.ToArray(), '|');
        else
            data["ListSelectedCharacterID"] = string.Empty;

        List<object> listCharacter = new List<object>();
        for (int i = 0; i < this.mListCharacterStatus.Count; ++i)
            listCharacter.Add(this.mListCharacterStatus[i].SaveJSON());

        data["ListCharacter"] = listCharacter;

        List<object> listNode = new List<object>();
        for (int i = 0; i < this.mListNode.Count; ++i)
            listNode.Add(this.mListNode[i].SaveJSON(new Dictionary<string, object>()));

        data["ListNode"] = listNode;

        return data;
    }

    public void LoadJSON(Dictionary<string, object> data)
    {
        // A missing CurrentLevelID resets the level to 0, while the other scalar keys keep their
        // current values when absent.
        if (data.ContainsKey("CurrentLevelID"))
            this.mCurrentLevelID = int.Parse(data["CurrentLevelID"].ToString());
        else
            this.mCurrentLevelID = 0;

        if (data.ContainsKey("AccountLevel"))
            this.mAccountLevel = int.Parse(data["AccountLevel"].ToString());

        if (data.ContainsKey("CurrentRuneEffectIndex"))
            this.mCurrentRuneEffectIndex = int.Parse(data["CurrentRuneEffectIndex"].ToString());

        if (data.ContainsKey("CurrentActiveAncient"))
            this.mCurrentActiveAncient = bool.Parse(data["CurrentActiveAncient"].ToString());

        if (data.ContainsKey("CurrentActiveSentry"))
            this.mCurrentActiveSentry = bool.Parse(data["CurrentActiveSentry"].ToString());

        if (data.ContainsKey("TotalReward"))
        {
            this.mListReward.Clear();
            List<object> listReward = (List<object>)data["TotalReward"];
            for (int i = 0; i < listReward.Count; ++i)
                this.mListReward.Add(new JCrusadeReward((Dictionary<string, object>)listReward[i]));
        }

        if (data.ContainsKey("ListSelectedCharacterID"))
        {
            // Splitting an empty string yields one empty element, so the check on the first
            // element leaves the selection unchanged for an empty saved value. "a|b" adds a and b
            // to the current selection.
            string[] charIDs = data["ListSelectedCharacterID"].ToString().Split('|');
            if (charIDs.Length >= 1 && charIDs[0].Length > 0)
                this.mListSelectedCharacterID.AddRange(charIDs);
        }

        if (data.ContainsKey("ListCharacter"))
        {
            // The character and node lists are cleared and refilled only when their key is
            // present. Each element must be a dictionary or the cast throws.
            this.mListCharacterStatus.Clear();
            List<object> listCharacter = (List<object>)data["ListCharacter"];
            for (int i = 0; i < listCharacter.Count; ++i)
                this.mListCharacterStatus.Add(new JCharacterStatus((Dictionary<string, object>)listCharacter[i]));
        }

        if (data.ContainsKey("ListNode"))
        {
            this.mListNode.Clear();
            List<object> listNode = (List<object>)data["ListNode"];
            for (int i = 0; i < listNode.Count; ++i)
                this.mListNode.Add(new JCrusadeNode((Dictionary<string, object>)listNode[i]));
        }
    }
}
