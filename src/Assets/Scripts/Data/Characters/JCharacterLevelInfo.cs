/*
 * One row of the level table: the level number and the RequiredExp that JCharacter.AddExp compares
 * accumulated experience against; a missing key keeps the field at 0.
 */
using System.Collections.Generic;

public class JCharacterLevelInfo {
    private ushort mLevel;
    private int mRequiredExp;

    public ushort _Level {
        get {
            return this.mLevel;
        }
    }
    public int RequiredExp {
        get {
            return this.mRequiredExp;
        }
    }

    public void LoadJSON(Dictionary<string, object> data) {
        if (data.ContainsKey("_Level")) {
            mLevel = ushort.Parse(data["_Level"].ToString());
        }
        if (data.ContainsKey("RequiredExp")) {
            mRequiredExp = int.Parse(data["RequiredExp"].ToString());
        }
    }
}
