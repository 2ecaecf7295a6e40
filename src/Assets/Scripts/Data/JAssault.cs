/*
 * Holds one player's assault-mode state: league placement, consumable counts, owned attack and
 * defense upgrade ids, and the attack and defense nodes with their character ids and tower and
 * cannon levels. An upgrade is applied by looking up its definition in CDataManager's assault
 * info. The node it targets is created on first use, and an override upgrade then overwrites
 * counts or node slots, while a defense extra upgrade raises tower and cannon levels instead.
 * Power totals find each character in JUserProfile by the ids stored on the defense nodes.
 * SaveJSON and LoadJSON carry the state to and from a string-keyed dictionary, with the upgrade id
 * lists stored as strings separated by '|'.
 */
using System.Collections.Generic;

public class JAssault
{
    private JAssaultInfo mInfo;
    private JAssaultLeagueInfo mLeagueInfo;
    private string mVersion;
    private long mLeagueEndTime;
    private int mLeagueID;
    private int mRank;
    private int mDefenseLevel;
    private int mNumPhoenixDown;
    private int mNumHealthPotion;
    private int mNumFuryPotion;
    private int mHealthPotionLevel;
    /// <summary>
    /// SaveJSON reuses this dictionary on every call, so each returned dictionary is this same
    /// instance and is cleared and refilled by the next save.
    /// </summary>
    private Dictionary<string, object> mJsonData;
    private string mCurrentArenaID = string.Empty;
    private List<int> mListAttackUpgrade = new List<int>();
    private List<int> mListDefenseUpgrade = new List<int>();
    private List<JAssaultNode> mListAttackNode = new List<JAssaultNode>();
    private List<JAssaultNode> mListDefenseNode = new List<JAssaultNode>();

    public JAssault()
    {
    }

    public JAssault(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    /// <summary>
    /// Cached on first read; while the data manager returns null, the lookup runs again on every
    /// read.
    /// </summary>
    public JAssaultInfo Info
    {
        get
        {
            if (mInfo == null)
                mInfo = CDataManager.Instance.AssaultInfo;
            return mInfo;
        }
    }

    /// <summary>
    /// Re-fetched whenever the cached entry's _ID no longer matches mLeagueID, so a new id from
    /// SetLeagueID or LoadJSON takes effect on the next read without any manual reset.
    /// </summary>
    public JAssaultLeagueInfo LeagueInfo
    {
        get
        {
            if (mLeagueInfo == null || mLeagueInfo._ID != mLeagueID)
                mLeagueInfo = CDataManager.Instance.GetAssaultLeagueInfo(mLeagueID);
            return mLeagueInfo;
        }
    }

    public string _Version { get { return mVersion; } }
    public string CurrentArenaID { get { return mCurrentArenaID; } }
    public long LeagueEndTime { get { return mLeagueEndTime; } }
    public int LeagueID { get { return mLeagueID; } }
    public int Rank { get { return mRank; } }
    public int DefenseLevel { get { return mDefenseLevel; } }
    public int NumPhoenixDown { get { return mNumPhoenixDown; } }
    public int NumHealthPotion { get { return mNumHealthPotion; } }
    public int NumFuryPotion { get { return mNumFuryPotion; } }
    public int HealthPotionLevel { get { return mHealthPotionLevel; } }
    public List<int> ListAttackUpgrade { get { return mListAttackUpgrade; } }
    public List<int> ListDefenseUpgrade { get { return mListDefenseUpgrade; } }
    public List<JAssaultNode> ListAttackNode { get { return mListAttackNode; } }
    public List<JAssaultNode> ListDefenseNode { get { return mListDefenseNode; } }

    /// <summary>
    /// Sums the power of every character id on every defense node, recalculating each character
    /// first. Ids not found in the user profile are skipped, tower and cannon power are not
    /// included, and an id placed on two nodes is counted twice.
    /// </summary>
    public int GetTeamDefenseTowerPower()
    {
        int total = 0;
        for (int i = 0; i < mListDefenseNode.Count; i++)
        {
            List<string> ids = mListDefenseNode[i].ListCharacterID;
            for (int j = 0; j < ids.Count; j++)
            {
                JCharacter character = JUserProfile.Instance.GetCharacter(ids[j]);
                if (character == null)
                    continue;
                character.UpdatePower(false);
                total += character.Power;
            }
        }
        return total;
    }

    /// <summary>
    /// Returns the power of the strongest single defense node, which is its character power plus
    /// its tower and cannon bonus. For example, characters of 100 and 200 with a tower power of 50
    /// give 350, which beats a node at 300. Returns 0 when there are no nodes. Powers are
    /// recalculated only when isRecalculate is true; otherwise the cached Power values are used.
    /// </summary>
    public int GetTeamDefenseHighestPower(bool isRecalculate = false)
    {
        int highest = 0;
        for (int i = 0; i < mListDefenseNode.Count; i++)
        {
            int nodePower = 0;
            JAssaultNode node = mListDefenseNode[i];
            List<string> ids = node.ListCharacterID;
            for (int j = 0; j < ids.Count; j++)
            {
                JCharacter character = JUserProfile.Instance.GetCharacter(ids[j]);
                if (character != null)
                {
                    if (isRecalculate)
                        character.UpdatePower(false);
                    nodePower += character.Power;
                }
            }
            // Level 0 means no tower, so no upgrade lookup is made; a missing upgrade entry adds
            // nothing.
            if (node.TowerLevel > 0)
            {
                JAssaultInfo.UpgradeExtraInfo tower = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(node.TowerLevel);
                if (tower != null)
                    nodePower += tower.GetPower();
            }
            if (node.CannonLevel > 0)
            {
                JAssaultInfo.UpgradeExtraInfo cannon = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(node.CannonLevel);
                if (cannon != null)
                    nodePower += cannon.GetPower();
            }
            if (nodePower > highest)
                highest = nodePower;
        }
        return highest;
    }

    public void SetCurrentArenaID(string matchID)
    {
        mCurrentArenaID = matchID;
    }

    public void SetLeagueDeadline(long time)
    {
        mLeagueEndTime = time;
    }

    public void SetLeagueID(int leagueID)
    {
        mLeagueID = leagueID;
    }

    public void SetRank(int rank)
    {
        mRank = rank;
    }

    public void SetNextTime(long time)
    {
        mLeagueEndTime = time;
    }

    public void SetDefenseLevel(int level)
    {
        mDefenseLevel = level;
    }

    /// <summary>
    /// Returns false for an id already owned, an unknown id or a null list. The target node is
    /// created on first reference even when the upgrade is not an override. In the override branch,
    /// only positive values replace the current counts, and the id is then recorded, so a second
    /// call with it returns false.
    /// </summary>
    public bool AddAttackUpgrade(int id)
    {
        if (mListAttackUpgrade == null || mListAttackUpgrade.Contains(id))
            return false;

        JAssaultInfo.UpgradeInfo info = CDataManager.Instance.AssaultInfo.GetAttackUpgradeInfo(id);
        if (info == null)
            return false;

        JAssaultNode node = null;
        // Nodes are matched by their string key; an upgrade with no Node changes only the
        // player-wide counts.
        if (info.Node != null)
        {
            node = GetAttackNode(info.Node);
            if (node == null)
            {
                node = new JAssaultNode(info.Node, false);
                mListAttackNode.Add(node);
            }
        }

        if (info.IsOverride)
        {
            if (info.NumPhoenixDown > 0)
                mNumPhoenixDown = info.NumPhoenixDown;
            if (info.NumHealthPotion > 0)
                mNumHealthPotion = info.NumHealthPotion;
            if (info.NumFuryPotion > 0)
                mNumFuryPotion = info.NumFuryPotion;
            if (info.HealthPotionLevel > 0)
                mHealthPotionLevel = info.HealthPotionLevel;
            if (node != null)
                ApplyNodeOverride(node, info);
            mListAttackUpgrade.Add(id);
        }
        return true;
    }

    /// <summary>
    /// Defense counterpart of AddAttackUpgrade, with the same duplicate and unknown-id checks and
    /// the same creation of the node on first use; DefenseLevel is the only player-wide value an
    /// override sets.
    /// </summary>
    public bool AddDefenseUpgrade(int id)
    {
        if (mListDefenseUpgrade == null || mListDefenseUpgrade.Contains(id))
            return false;

        JAssaultInfo.UpgradeInfo info = CDataManager.Instance.AssaultInfo.GetDefenseUpgradeInfo(id);
        if (info == null)
            return false;

        JAssaultNode node = null;
        if (info.Node != null)
        {
            node = GetDefenseNode(info.Node);
            if (node == null)
            {
                node = new JAssaultNode(info.Node, false);
                mListDefenseNode.Add(node);
            }
        }

        if (info.IsOverride)
        {
            if (info.DefenseLevel > 0)
                mDefenseLevel = info.DefenseLevel;
            if (node != null)
                ApplyNodeOverride(node, info);
            mListDefenseUpgrade.Add(id);
        }
        else if (info.IsExtra && node != null)
        {
            // Extra upgrades add levels rather than set them, and only while the current level is
            // below the player's level. The check runs before the addition, so a tower at level 9
            // with a +3 upgrade and a player at level 10 ends at 12.
            if (info.TowerLevel > 0 && node.TowerLevel < JUserProfile.Instance.Level)
                node.SetTowerLevel(node.TowerLevel + info.TowerLevel);
            if (info.CannonLevel > 0 && node.CannonLevel < JUserProfile.Instance.Level)
                node.SetCannonLevel(node.CannonLevel + info.CannonLevel);
        }
        return true;
    }

    /// <summary>
    /// Overwrites node slots and levels with the upgrade's values and treats zero or negative
    /// values as keeping the current one, so an override can raise or lower a value but never reset
    /// it to zero.
    /// </summary>
    private static void ApplyNodeOverride(JAssaultNode node, JAssaultInfo.UpgradeInfo info)
    {
        if (info.NumHero > 0)
            node.SetNumHero(info.NumHero);
        if (info.NumPet > 0)
            node.SetNumPet(info.NumPet);
        if (info.NumFriend > 0)
            node.SetNumFriend(info.NumFriend);
        if (info.TowerLevel > 0)
            node.SetTowerLevel(info.TowerLevel);
        if (info.CannonLevel > 0)
            node.SetCannonLevel(info.CannonLevel);
    }

    public void AddAttackNode(JAssaultNode node)
    {
        if (mListAttackNode != null)
            mListAttackNode.Add(node);
    }

    /// <summary>
    /// Linear search by node key; returns the first match, or null.
    /// </summary>
    public JAssaultNode GetAttackNode(string node)
    {
        if (mListAttackNode == null)
            return null;
        for (int i = 0; i < mListAttackNode.Count; i++)
        {
            if (mListAttackNode[i]._Node.Equals(node))
                return mListAttackNode[i];
        }
        return null;
    }

    public void AddDefenseNode(JAssaultNode node)
    {
        if (mListDefenseNode != null)
            mListDefenseNode.Add(node);
    }

    public JAssaultNode GetDefenseNode(string node)
    {
        if (mListDefenseNode == null)
            return null;
        for (int i = 0; i < mListDefenseNode.Count; i++)
        {
            if (mListDefenseNode[i]._Node == node)
                return mListDefenseNode[i];
        }
        return null;
    }

    /// <summary>
    /// Writes every field except the version that LoadJSON reads. Upgrade id lists are converted to
    /// strings through CGameUtility with '|' as the separator, and each node writes its own
    /// dictionary.
    /// </summary>
    public Dictionary<string, object> SaveJSON()
    {
        if (mJsonData == null)
            mJsonData = new Dictionary<string, object>();
        mJsonData.Clear();
        mJsonData["CurrentArenaID"] = mCurrentArenaID ?? string.Empty;
        mJsonData["LeagueID"] = mLeagueID;
        mJsonData["Rank"] = mRank;
        mJsonData["LeagueEndTime"] = mLeagueEndTime;
        mJsonData["DefenseLevel"] = mDefenseLevel;
        mJsonData["NumPhoenixDown"] = mNumPhoenixDown;
        mJsonData["NumHealthPotion"] = mNumHealthPotion;
        mJsonData["NumFuryPotion"] = mNumFuryPotion;
        mJsonData["HealthPotionLevel"] = mHealthPotionLevel;
        mJsonData["ListAttackUpgrade"] = CGameUtility.ConvertArrayIntToString(mListAttackUpgrade.ToArray(), '|');
        mJsonData["ListDefenseUpgrade"] = CGameUtility.ConvertArrayIntToString(mListDefenseUpgrade.ToArray(), '|');

        List<object> attackNodes = new List<object>();
        for (int i = 0; i < mListAttackNode.Count; i++)
            attackNodes.Add(mListAttackNode[i].SaveJSON());
        mJsonData["ListAttackNode"] = attackNodes;

        List<object> defenseNodes = new List<object>();
        for (int i = 0; i < mListDefenseNode.Count; i++)
            defenseNodes.Add(mListDefenseNode[i].SaveJSON());
        mJsonData["ListDefenseNode"] = defenseNodes;

        return mJsonData;
    }

    /// <summary>
    /// Only keys present in data overwrite fields, so a partial dictionary updates only part of the
    /// state. Numbers are parsed from their string form, and int.Parse or long.Parse throws on text
    /// that is not numeric.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_version"))
            mVersion = data["_version"].ToString();
        if (data.ContainsKey("LeagueEndTime"))
            mLeagueEndTime = long.Parse(data["LeagueEndTime"].ToString());
        if (data.ContainsKey("LeagueID"))
            mLeagueID = int.Parse(data["LeagueID"].ToString());
        if (data.ContainsKey("Rank"))
            mRank = int.Parse(data["Rank"].ToString());
        if (data.ContainsKey("CurrentArenaID"))
            mCurrentArenaID = data["CurrentArenaID"].ToString();
        if (data.ContainsKey("DefenseLevel"))
            mDefenseLevel = int.Parse(data["DefenseLevel"].ToString());
        if (data.ContainsKey("NumPhoenixDown"))
            mNumPhoenixDown = int.Parse(data["NumPhoenixDown"].ToString());
        if (data.ContainsKey("NumHealthPotion"))
            mNumHealthPotion = int.Parse(data["NumHealthPotion"].ToString());
        if (data.ContainsKey("NumFuryPotion"))
            mNumFuryPotion = int.Parse(data["NumFuryPotion"].ToString());
        if (data.ContainsKey("HealthPotionLevel"))
            mHealthPotionLevel = int.Parse(data["HealthPotionLevel"].ToString());

        // An empty upgrade string leaves the existing list as it is instead of clearing it.
        if (data.ContainsKey("ListAttackUpgrade") && data["ListAttackUpgrade"].ToString() != string.Empty)
        {
            mListAttackUpgrade.Clear();
            mListAttackUpgrade.AddRange(CGameUtility.ConvertStringToArrayInt(data["ListAttackUpgrade"].ToString(), '|'));
        }
        if (data.ContainsKey("ListDefenseUpgrade") && data["ListDefenseUpgrade"].ToString() != string.Empty)
        {
            mListDefenseUpgrade.Clear();
            mListDefenseUpgrade.AddRange(CGameUtility.ConvertStringToArrayInt(data["ListDefenseUpgrade"].ToString(), '|'));
        }
        // A node list is replaced as a whole when its key exists. Each entry must be a
        // List<object> holding dictionaries, or the casts throw InvalidCastException.
        if (data.ContainsKey("ListAttackNode"))
        {
            mListAttackNode.Clear();
            List<object> nodes = (List<object>)data["ListAttackNode"];
            for (int i = 0; i < nodes.Count; i++)
                mListAttackNode.Add(new JAssaultNode((Dictionary<string, object>)nodes[i]));
        }
        if (data.ContainsKey("ListDefenseNode"))
        {
            mListDefenseNode.Clear();
            List<object> nodes = (List<object>)data["ListDefenseNode"];
            for (int i = 0; i < nodes.Count; i++)
                mListDefenseNode.Add(new JAssaultNode((Dictionary<string, object>)nodes[i]));
        }
    }
}
