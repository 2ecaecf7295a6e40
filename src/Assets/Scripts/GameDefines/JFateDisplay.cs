/*
 * Stores three display strings, the character ID, team name and enemy name, each filled from the
 * matching key of a dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class JFateDisplay  {
    #region Variables
    private string mCharacterID;
    private string mTeamName;
    private string mEnemyName;
    #endregion

    #region Public
    public JFateDisplay()
    {
        // Fields start as the text "null", not a null reference, so the getters return a non-null
        // string before loading and for any key the data lacks.
        mCharacterID = "null";
        mTeamName = "null";
        mEnemyName = "null";
    }

    public string CharacterID
    {
        get { return mCharacterID; }
    }

    public string TeamName
    {
        get { return mTeamName; }
    }

    public string EnemyName
    {
        get { return mEnemyName; }
    }
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("CharacterID"))
            mCharacterID = data["CharacterID"].ToString();
        if (data.ContainsKey("TeamName"))
            mTeamName = data["TeamName"].ToString();
        if (data.ContainsKey("EnemyName"))
            mEnemyName = data["EnemyName"].ToString();
    }
    #endregion
}
