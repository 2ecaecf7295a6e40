/*
 * Describes one arena opponent, built from a dictionary in the constructor. LoadJSON fills the
 * basic fields and builds a JArena from the "target" or "Arena" sub-dictionary. It then fills the
 * defense list from a ListDefenseCharacter array. If the sub-dictionary has ListHero, that list is
 * replaced by the heroes whose IDs appear in the arena's defense ID list. SaveJSON writes the
 * arena under "Arena" and the characters under ListDefenseCharacter, so its output can be passed
 * back to LoadJSON.
 */
using System;
using System.Collections.Generic;
using JCore;

public class JArenaOpponentInfo
{
    private string mID = string.Empty;
    private string mName = string.Empty;
    private string mAvatarID = string.Empty;
    /// <summary>
    /// Level stays 1 when the data has no Level key.
    /// </summary>
    private int mLevel = 1;

    private JArena mArena;
    private List<JCharacter> mListDefenseCharacter = new List<JCharacter>();


    public string _ID
    {
        get
        {
            return mID;
        }
    }
    public string Name
    {
        get
        {
            return mName;
        }
    }
    public string AvatarID
    {
        get { return mAvatarID; }
    }
    public int Level
    {
        get { return mLevel; }
    }
    public JArena Arena
    {
        get { return mArena; }
    }
    public List<JCharacter> ListDefenseCharacter
    {
        get
        {
            return mListDefenseCharacter;
        }
    }

    public JArenaOpponentInfo(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    /// <summary>
    /// Sums the opponent's own JCharacter objects rather than the local profile's characters,
    /// refreshing each one's power first.
    /// </summary>
    public int GetDefenseTeamPower()
    {
        int power = 0;
        for (int i = 0; i < mListDefenseCharacter.Count; i++)
        {
            mListDefenseCharacter[i].UpdatePower(false);
            power += mListDefenseCharacter[i].Power;
        }
        return power;
    }

    public Dictionary<string, object> SaveJSON()
    {
        Dictionary<string, object> temp = new Dictionary<string, object>();
        temp["_id"] = mID;
        temp["Name"] = mName;
        temp["AvatarID"] = mAvatarID;
        temp["Level"] = mLevel;
        temp["Arena"] = mArena.SaveJSON();

        List<object> listCharacter = new List<object>();
        for (int i = 0; i < mListDefenseCharacter.Count; i++)
        {
            listCharacter.Add(mListDefenseCharacter[i].SaveJSON());
        }
        temp["ListDefenseCharacter"] = listCharacter;

        return temp;
    }


    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_id"))
        {
            mID = data["_id"].ToString();
        }
        if (data.ContainsKey("Name"))
        {
            mName = data["Name"].ToString();
        }
        if (data.ContainsKey("AvatarID"))
        {
            mAvatarID = data["AvatarID"].ToString();
        }
        if (data.ContainsKey("Level"))
        {
            mLevel = int.Parse(data["Level"].ToString());
        }

        Dictionary<string, object> dataUser;
        // "target" takes priority over "Arena"; without either key the dictionary indexer throws
        // KeyNotFoundException.
        if (data.ContainsKey("target"))
        {
            dataUser = (Dictionary<string, object>)data["target"];
        }
        else
        {
            dataUser = (Dictionary<string, object>)data["Arena"];
        }

        mArena = new JArena();
        mArena.LoadJSON(dataUser);

        if (data.ContainsKey("ListDefenseCharacter"))
        {
            // Clearing first keeps a repeated LoadJSON call from appending to the previous list.
            mListDefenseCharacter.Clear();
            List<object> listCharacter = (List<object>)data["ListDefenseCharacter"];
            for (int i = 0; i < listCharacter.Count; i++)
            {
                mListDefenseCharacter.Add(new JCharacter((Dictionary<string, object>)listCharacter[i]));
            }
        }

        // The filter is the arena's defense IDs, which JArena.LoadJSON always sets. For example,
        // IDs "A_C" with heroes A, B and C keep A and C, in ListHero order.
        List<string> bFilter = new List<string>();
        bFilter.AddRange(mArena.ListDefenseCharacterID);
        if (dataUser.ContainsKey("ListHero"))
        {
            if (mListDefenseCharacter == null)
            {
                mListDefenseCharacter = new List<JCharacter>();
            }
            else
            {
                // ListHero takes priority, so characters read from ListDefenseCharacter above are
                // discarded.
                mListDefenseCharacter.Clear();
            }
            List<object> aList = (List<object>)dataUser["ListHero"];
            for (int i = 0; i < aList.Count; i++)
            {
                JCharacter c = new JCharacter((Dictionary<string, object>)aList[i]);
                if (bFilter.Contains(c._ID))
                    mListDefenseCharacter.Add(c);
            }
        }
    }

}
