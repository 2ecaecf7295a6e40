/*
 * Holds one character's grade bonus table as a raw dictionary whose entries are keyed "Grade1",
 * "Grade2" and so on, each a nested attribute dictionary.
 */
using System;
using System.Collections.Generic;

public class JCharacterGradeAttributeInfo {
    private String mID;
    private Dictionary<string, object> mAttributes;

    // Property
    public string _ID {
        get {
            return this.mID;
        }
    }
    public Dictionary<string, object> Attributes {
        get {
            return this.mAttributes;
        }
    }

    public JCharacterGradeAttributeInfo(string id, Dictionary<string, object> data) {
        this.mID = id;
        this.mAttributes = data;
    }

    /// <summary>
    /// Grades with no entry, such as grade 0, give null.
    /// </summary>
    public Dictionary<string, object> GetGradeAttribute(int grade) {
        if (mAttributes.ContainsKey("Grade" + grade)) {
            return (Dictionary<string, object>)mAttributes["Grade" + grade];
        }
        return null;
    }
};
