/*
 * Keeps a player's arena state: rank, turns, a next-time value and the defense team as character
 * ID strings. LoadJSON and SaveJSON convert this state to and from a dictionary, storing the team
 * as one underscore-joined string, or the literal "null" when the team is empty.
 * ListDefenseCharacter resolves the IDs through the data manager the first time it is read and
 * caches the result. SetDefenseTeam clears that cache so the next read rebuilds it.
 * GetDefenseTeamPower does not use the cache and looks each ID up in the user profile instead.
 */
using System;
using System.Collections.Generic;
using JCore;

public class JArena
{
    private int mRank;
    private int mTurns;
    private long mNextTime;
    private string[] mListDefenseCharacterID;
    private List<JCharacterInfo> mListDefenseCharacter;

    public int Rank
    {
        get { return mRank; }
    }
    public int Turns
    {
        get { return mTurns; }
    }
    public long NextTime
    {
        get { return mNextTime; }
    }
    public string[] ListDefenseCharacterID
    {
        get { return mListDefenseCharacterID; }
    }
    public List<JCharacterInfo> ListDefenseCharacter
    {
        get
        {
            // The list is built only once per team; it relies on the ID array being set, which
            // LoadJSON does by falling back to an empty array.
            if (mListDefenseCharacter == null)
            {
                mListDefenseCharacter = new List<JCharacterInfo>();
                for (int i = 0; i < mListDefenseCharacterID.Length; i++)
                {
                    mListDefenseCharacter.Add(CDataManager.Instance.GetCharacterInfo(mListDefenseCharacterID[i]));
                }
            }
            return mListDefenseCharacter;
        }
    }

    public void SetRank(int rank)
    {
        this.mRank = rank;
    }
    public void SetTurns(int turns)
    {
        this.mTurns = turns;
    }
    public void SetNextTime(long time)
    {
        this.mNextTime = time;
    }
    public void SetDefenseTeam(string[] charIDs)
    {
        this.mListDefenseCharacterID = charIDs;
        // Dropping the cached list makes the next ListDefenseCharacter read rebuild it from the
        // new IDs.
        this.mListDefenseCharacter = null;
    }

    public int GetDefenseTeamPower()
    {
        int power = 0;
        if (mListDefenseCharacterID != null)
        {
            for (int i = 0; i < mListDefenseCharacterID.Length; i++)
            {
                // Power is refreshed before it is read, so the sum uses current values; for
                // example, two characters at 100 and 250 give 350.
                JUserProfile.Instance.GetCharacter(mListDefenseCharacterID[i]).UpdatePower(false);
                power += JUserProfile.Instance.GetCharacter(mListDefenseCharacterID[i]).Power;
            }
        }
        return power;
    }

    public Dictionary<string, object> SaveJSON()
    {
        Dictionary<string, object> temp = new Dictionary<string, object>();
        temp["Turns"] = mTurns;
        temp["NextTime"] = mNextTime;
        if (mListDefenseCharacterID != null)
        {
            // An empty team is written as the text "null", which LoadJSON turns back into an empty
            // array.
            if (mListDefenseCharacterID.Length == 0)
            {
                temp["ListDefenseCharacterID"] = "null";
            }
            else
            {
                temp["ListDefenseCharacterID"] = CGameUtility.ConvertArrayStringToString(mListDefenseCharacterID, '_');
            }
        }
        return temp;
    }


    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("Rank"))
        {
            mRank = int.Parse(data["Rank"].ToString());
        }
        if (data.ContainsKey("Turns"))
        {
            mTurns = int.Parse(data["Turns"].ToString());
        }
        if (data.ContainsKey("NextTime"))
        {
            mNextTime = long.Parse(data["NextTime"].ToString());
        }
        // A missing key and the text "null" both yield an empty array, so the ID array is non-null
        // after loading; "A1_B2" splits into two IDs.
        if (data.ContainsKey("ListDefenseCharacterID") && !data["ListDefenseCharacterID"].ToString().Equals("null"))
        {
            mListDefenseCharacterID = data["ListDefenseCharacterID"].ToString().Split(new char[] { '_' });
        }
        else
        {
            mListDefenseCharacterID = new string[0];
        }
    }

}
