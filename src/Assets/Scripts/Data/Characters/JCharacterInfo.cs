/*
 * Static definition of one character type, loaded from a data dictionary: name and title keys,
 * avatar, soul stone, default progression, formation, element and the items needed for each grade.
 * Name, title and avatar sprite are resolved on every read. Grade bonus data and logic data are
 * fetched once from CDataManager and then cached. JCharacter reads it for grade item ids, the soul
 * stone id and grade attributes.
 */
using System;
using System.Collections.Generic;

using MOBA;
using UnityEngine;

public class JCharacterInfo {
    /// <summary>
    /// Orders definitions ascending by Formation.
    /// </summary>
    public class CompareUtility : IComparer<JCharacterInfo>  {
        public CompareUtility() {
        }
        
        public int Compare(JCharacterInfo a, JCharacterInfo b) {
            return a.Formation.CompareTo(b.Formation);
        }
    }

    private JCharacterGradeAttributeInfo mCharacterGradeAttributeInfo;
    private CCharacterData mCharacterData;

    // static
    private String mID;
    private String mName;
    private String mAvatarID;
    private String mDescription;
    private String mSoulStoneID;
    private String mCharLogicID;

    /// <summary>
    /// Entry n−1 holds the item ids needed at grade n, split from one '|'-separated string.
    /// </summary>
    private List<String[]> mListGradeItems = new List<string[]>();
    private int mDefaultQuality;
    private int mDefaultStar;
    private int mDefaultGrade;
    private float mFormation;

    private EElemental mElement;

    private String mTrackingID;
    private String mStory;

    private String mTitle;

    // Property
    public JCharacterGradeAttributeInfo GradeAttributeInfo {
        get {
            if (mCharacterGradeAttributeInfo == null) {
                mCharacterGradeAttributeInfo = CDataManager.Instance.GetCharacterGradeAttributeInfo(mID);
            }
            return mCharacterGradeAttributeInfo;
        }
    }
    public CCharacterData LogicData {
        get {
            if (mCharacterData == null) {
                mCharacterData = CDataManager.Instance.GetCharacterData(mID, true);
            }
            return mCharacterData;
        }
    }

    public Sprite Avatar {
        get {
            return CUGUIAssetManager.LoadAvatar(mAvatarID);
        }
    }

    public string _ID {
        get {
            return this.mID;
        }
    }

    public string Name {
        get {
            return CLanguageManager.LoadKey( mName );
        }
    }

    public string Title {
        get {
            return CLanguageManager.LoadKey( mTitle );
        }
    }

    public String AvatarID {
        get {
            return mAvatarID;
        }
    }

    public String Description {
        get {
            return this.mDescription;
        }
    }

    public String SoulStoneID {
        get {
            return this.mSoulStoneID;
        }
    }

    public String CharLogicID {
        get {
            return mCharLogicID;
        }
    }

    public int DefaultQuality {
        get {
            return mDefaultQuality;
        }
    }

    public int DefaultStar {
        get {
            return mDefaultStar;
        }
    }
    public int DefaultGrade {
        get {
            return mDefaultGrade;
        }
    }

    /// <summary>
    /// Counts the grade item lists loaded for this character, not the rows of the global grade
    /// table.
    /// </summary>
    public int GradeMaxLevel {
        get {
            return this.mListGradeItems.Count;
        }
    }

    public float Formation {
        get {
            return mFormation;
        }
    }

    public EElemental Element {
        get {
            return mElement;
        }
    }

    public String TrackingID {
        get {
            return mTrackingID;
        }
    }
    public String Story {
        get {
            return this.mStory;
        }
    }

    public JCharacterInfo() {
    }

    /// <summary>
    /// Only ids starting with 'h' have grade attributes; other characters get null.
    /// </summary>
    public Dictionary<string, object> GetGradeAttributesData(int grade) {
        if (mID[0] == 'h') {
            if (GradeAttributeInfo != null) {
                return GradeAttributeInfo.GetGradeAttribute(grade);
            }
        }
        return null;
    }

    /// <summary>
    /// Grades are 1-based. A grade outside 1..Count gives an empty array, which
    /// JCharacter.UpdateItemSlotStatus treats as not ready because its length is not six.
    /// </summary>
    public string[] GetGradeItemIDs(int level) {
        if (level < 1 || level > mListGradeItems.Count) {
            return new String[0];
        }
        return mListGradeItems[level - 1]; 
    }

    public JItemInfo[] GetGradeItemInfos(int level) {
        return null;
    }

    public bool IsPet() {
        return mID[0] == 'p';
    }

    public void LoadJSON(Dictionary<string, object> data) {
        if (data.ContainsKey("_ID")) {
            mID = data["_ID"].ToString();
        }
        if (data.ContainsKey("Name")) {
            mName = data["Name"].ToString();
        }
		if(data.ContainsKey("Title")) {
			mTitle = data["Title"].ToString();
		}
        if (data.ContainsKey("AvatarID")) {
            mAvatarID = data["AvatarID"].ToString();
        }
        if (data.ContainsKey("Description")) {
            mDescription = data["Description"].ToString();
        }
        if (data.ContainsKey("SoulStoneID")) {
            mSoulStoneID = data["SoulStoneID"].ToString();
        }
        if (data.ContainsKey("CharLogicID")) {
            mCharLogicID = data["CharLogicID"].ToString();
        }
        if (data.ContainsKey("DefaultQuality")) {
            mDefaultQuality = int.Parse(data["DefaultQuality"].ToString());
        }
        if (data.ContainsKey("DefaultStar")) {
            mDefaultStar = int.Parse(data["DefaultStar"].ToString());
        }
        if (data.ContainsKey("DefaultGrade")) {
            mDefaultGrade = int.Parse(data["DefaultGrade"].ToString());
        }
        if (data.ContainsKey("Formation")) {
            mFormation = float.Parse(data["Formation"].ToString());
        }
        if (data.ContainsKey("Elemental")) {
            // The element name is matched ignoring case, and a name not in EElemental makes
            // Enum.Parse throw.
            mElement = (EElemental)Enum.Parse(typeof(EElemental), data["Elemental"].ToString(), true);
        }
        
        // Reads ListGradeItem1, ListGradeItem2 and so on until the first missing number, so a gap
        // ends the list: keys 1, 2 and 4 load only two grades.
        int i = 1;
        while (data.ContainsKey("ListGradeItem" + i) ) {
            mListGradeItems.Add( data["ListGradeItem" + i].ToString().Split('|') );
            i++;
        }

        if (data.ContainsKey("TrackingID")) {
            mTrackingID = data["TrackingID"].ToString();
        }

        if (data.ContainsKey("Story")) {
            mStory = data["Story"].ToString();
        }
    }

};
