/*
 * Tracks one character's HP and fury for save data, keyed either by a string ID or by an integer
 * index. The two value constructors fill one key and leave the other at its empty value (empty
 * string or -1). SaveJSON writes only a filled key, so the saved form shows which kind of entry it
 * is, and LoadJSON restores whichever keys are present. SetHP, SetFury and SetValues cap both
 * values at 1.
 */
using System.Collections.Generic;

public class JCharacterStatus
{
    /******************* Member variables *******************/
    private string mID = string.Empty;
    private int mIndex = -1;
    private float mHP;
    private float mFury;

    /// <summary>
    /// Reused by every SaveJSON call.
    /// </summary>
    private Dictionary<string, object> mJsonData;

    /******************* Constructor *******************/
    public JCharacterStatus(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    public JCharacterStatus(string id, float hp, float fury)
    {
        this.mID = id;
        this.mIndex = -1;
        this.mHP = hp;
        this.mFury = fury;
    }

    public JCharacterStatus(int index, float hp, float fury)
    {
        this.mID = string.Empty;
        this.mIndex = index;
        this.mHP = hp;
        this.mFury = fury;
    }

    /******************* Properties *******************/
    public string ID
    {
        get
        {
            return this.mID;
        }
    }

    public int Index
    {
        get
        {
            return this.mIndex;
        }
    }

    public float HP
    {
        get
        {
            return this.mHP;
        }
    }

    public float Fury
    {
        get
        {
            return this.mFury;
        }
    }

    /******************* Member methods *******************/
    public void SetValues(float hp, float fury)
    {
        this.SetHP(hp);
        this.SetFury(fury);
    }

    public void SetHP(float hp)
    {
        this.mHP = hp;
        // Only the upper bound is applied: 1.4 becomes 1, while 0.3 or even -0.2 is kept as given.
        if (this.mHP > 1f)
            this.mHP = 1f;
    }

    public void SetFury(float fury)
    {
        this.mFury = fury;
        if (this.mFury > 1f)
            this.mFury = 1f;
    }

    /******************* Member methods - JSON *******************/
    public Dictionary<string, object> SaveJSON()
    {
        // Because the dictionary is cleared and refilled rather than recreated, a result returned
        // by an earlier call changes when SaveJSON runs again.
        if (this.mJsonData == null)
            this.mJsonData = new Dictionary<string, object>();

        this.mJsonData.Clear();
        if (this.mID != string.Empty)
            this.mJsonData["ID"] = this.mID;
        if (this.mIndex >= 0)
            this.mJsonData["Index"] = this.mIndex;

        this.mJsonData["HP"] = this.mHP;
        this.mJsonData["Fury"] = this.mFury;

        return this.mJsonData;
    }

    public void LoadJSON(Dictionary<string, object> data)
    {
        // Absent keys keep their current values, which are empty ID, index -1 and zero HP and fury
        // for an object built from data. Values are parsed from their string form.
        if (data.ContainsKey("ID"))
            this.mID = data["ID"].ToString();
        if (data.ContainsKey("Index"))
            this.mIndex = int.Parse(data["Index"].ToString());

        if (data.ContainsKey("HP"))
            this.mHP = float.Parse(data["HP"].ToString());
        if (data.ContainsKey("Fury"))
            this.mFury = float.Parse(data["Fury"].ToString());
    }
}
