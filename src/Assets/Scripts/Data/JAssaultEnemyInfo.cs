/*
 * Holds an opponent's data for assault battles: identity, avatar, level, the opponent's assault
 * layout and the characters that defend it. LoadJSON builds the layout from either the Arena2 or
 * the GWDefend section and builds the character list from the hero and pet sections. The power
 * methods then find characters in that local list rather than in the player's profile, matching
 * them to the character ids on the nodes.
 */
using System.Collections.Generic;

public class JAssaultEnemyInfo
{
    private int mAvatar;
    private JAccountAvatarInfo mAvatarInfo;
    private JAssault mAssault;
    private string mID = string.Empty;
    private string mName = string.Empty;
    /// <summary>
    /// Stays 1 when the data has no Level key.
    /// </summary>
    private int mLevel = 1;
    private List<JCharacter> mListDefenseCharacter = new List<JCharacter>();

    public JAssaultEnemyInfo(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    public string _ID { get { return mID; } }
    public string Name { get { return mName; } }
    public int Level { get { return mLevel; } }

    /// <summary>
    /// Re-fetched when the avatar index changes; when no entry exists for the index, falls back to
    /// the entry at index 0.
    /// </summary>
    public JAccountAvatarInfo AvatarInfo
    {
        get
        {
            if (mAvatarInfo == null || mAvatarInfo._Index != mAvatar)
                mAvatarInfo = CDataManager.Instance.GetAccountAvatarInfo(mAvatar);
            if (mAvatarInfo == null)
                mAvatarInfo = CDataManager.Instance.GetAccountAvatarInfo(0);
            return mAvatarInfo;
        }
    }

    public JAssault Assault { get { return mAssault; } }
    public List<JCharacter> ListDefenseCharacter { get { return mListDefenseCharacter; } }

    /// <summary>
    /// Sums every loaded character, whether or not it is placed on a node.
    /// </summary>
    public int GetTotalPower(bool isRecalculate = false)
    {
        int total = 0;
        for (int i = 0; i < mListDefenseCharacter.Count; i++)
        {
            if (isRecalculate)
                mListDefenseCharacter[i].UpdatePower(false);
            total += mListDefenseCharacter[i].Power;
        }
        return total;
    }

    /// <summary>
    /// Uses the same per-node rule as JAssault.GetTeamDefenseHighestPower, but takes characters
    /// from this opponent's list. Assault must be loaded, because mAssault stays null when neither
    /// layout section was present on the first load.
    /// </summary>
    public int GetNodeHighestPower(bool isRecalculate = false)
    {
        int highest = 0;
        for (int i = 0; i < mAssault.ListDefenseNode.Count; i++)
        {
            int nodePower = 0;
            JAssaultNode node = mAssault.ListDefenseNode[i];
            List<string> ids = node.ListCharacterID;
            for (int j = 0; j < ids.Count; j++)
            {
                JCharacter character = GetCharacter(ids[j]);
                if (character != null)
                {
                    if (isRecalculate)
                        character.UpdatePower(false);
                    nodePower += character.Power;
                }
            }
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

    public JCharacter GetCharacter(string charID)
    {
        for (int i = 0; i < mListDefenseCharacter.Count; i++)
        {
            if (mListDefenseCharacter[i]._ID == charID)
                return mListDefenseCharacter[i];
        }
        return null;
    }

    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_id"))
            mID = data["_id"].ToString();
        if (data.ContainsKey("Name"))
            mName = data["Name"].ToString();
        if (data.ContainsKey("Avatar"))
            mAvatar = int.Parse(data["Avatar"].ToString());
        if (data.ContainsKey("Level"))
            mLevel = int.Parse(data["Level"].ToString());

        // Arena2 takes precedence over GWDefend; when neither key is present, mAssault keeps its
        // previous value.
        if (data.ContainsKey("Arena2"))
            mAssault = new JAssault((Dictionary<string, object>)data["Arena2"]);
        else if (data.ContainsKey("GWDefend"))
            mAssault = new JAssault((Dictionary<string, object>)data["GWDefend"]);

        // The character list is rebuilt on every load, heroes first and then pets, so a repeated
        // load does not duplicate characters.
        mListDefenseCharacter.Clear();
        if (data.ContainsKey("ListHero"))
        {
            List<object> heroes = (List<object>)data["ListHero"];
            for (int i = 0; i < heroes.Count; i++)
                mListDefenseCharacter.Add(new JCharacter((Dictionary<string, object>)heroes[i]));
        }
        if (data.ContainsKey("ListPet"))
        {
            List<object> pets = (List<object>)data["ListPet"];
            for (int i = 0; i < pets.Count; i++)
                mListDefenseCharacter.Add(new JCharacter((Dictionary<string, object>)pets[i]));
        }
    }
}
