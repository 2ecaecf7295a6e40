/*
 * One row of the grade table, its grade number and name, filled from a dictionary; a missing key
 * leaves that field at its default.
 */
using System.Collections.Generic;

public class JCharacterGradeInfo {
    private int mGrade;
    private string mName;

    public int _Grade {
        get {
            return this.mGrade;
        }
    }
    public string Name {
        get {
            return this.mName;
        }
    }

    public void LoadJSON(Dictionary<string, object> data) {
        if (data.ContainsKey("_Grade")) {
            mGrade = int.Parse(data["_Grade"].ToString());
        }
        if (data.ContainsKey("Name")) {
            mName = data["Name"].ToString();
        }
    }
}
