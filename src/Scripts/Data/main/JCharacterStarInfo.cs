/*
 * Holds one star tier of a character, read from a JSON-style dictionary: the star number and three
 * soul amounts. They are exposed through read-only properties and set only by LoadJSON.
 */
using System.Collections.Generic;

public class JCharacterStarInfo
{
    /******************* Member variables *******************/
    private int mStar;
    private int mRequiredSoul;
    private int mSummonSoul;
    private int mUnSummonSoul;

    /******************* Constructor *******************/
    public JCharacterStarInfo()
    {
    }

    /******************* Properties *******************/
    public int _Star
    {
        get
        {
            return this.mStar;
        }
    }
    
    public int UpgradeSoul
    {
        get
        {
            return this.mRequiredSoul;
        }
    }

    public int SummonSoul
    {
        get
        {
            return this.mSummonSoul;
        }
    }

    public int UnSummonSoul
    {
        get
        {
            return this.mUnSummonSoul;
        }
    }

    /******************* Member methods *******************/
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Each key is optional, and a missing key leaves its field unchanged (zero on a fresh
        // object). Values go through ToString and int.Parse, so a value that is not an integer
        // throws FormatException.
        if (data.ContainsKey("_Star"))
            this.mStar = int.Parse(data["_Star"].ToString());
        if (data.ContainsKey("UpgradeSoul"))
            this.mRequiredSoul = int.Parse(data["UpgradeSoul"].ToString());
        if (data.ContainsKey("SummonSoul"))
            this.mSummonSoul = int.Parse(data["SummonSoul"].ToString());
        // The data key is spelled UnsummonSoul, with a lower-case s, while the property is
        // UnSummonSoul.
        if (data.ContainsKey("UnsummonSoul"))
            this.mUnSummonSoul = int.Parse(data["UnsummonSoul"].ToString());
    }
}
