/*
 * Tracks one hero skill's level and handles leveling it up. A skill's level may not exceed the
 * owning hero's level minus an offset from GameplayConfig.SkillLevelMaxOffset, taken at the
 * skill's slot index. CanLevelUp tests this, and LevelUp repeats the test before checking the
 * level config and the player's gold. A successful LevelUp queues two analytics reports, deducts
 * gold and one skill point from JUserProfile, and queues an online action with JAccount.
 * JSkillInfo holds the static skill definition, whose name and description are language keys
 * resolved on each read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class JSkill
{
	
	private JSkillInfo mSkillInfo;
	private string mID;
	private ushort mLevel;
	
	public JSkill(string id) {
		mID = id;
	}

	public JSkillInfo Info {
		get{return mSkillInfo;}
	}
	
	public string _ID {
		get{return mID;}
	}
	
	public ushort Level {
		get{return mLevel;}
	}
	
	public void SetInfo(JSkillInfo info) {
		mSkillInfo = info;
	}
	
	public void SetLevel(ushort level) {
		mLevel = level;
	}
	
	/// <summary>
	/// Info must be set first, because the hero is found through Info.HeroID. For example, hero
	/// level 20 and an offset of 5 cap the skill at 15, so a skill at 14 may rise and one at 15 may
	/// not. An index outside the offset list means no offset.
	/// </summary>
	public bool CanLevelUp() {
		JCharacter character = JUserProfile.Instance.GetCharacter(Info.HeroID);
		int temp = mLevel + 1;
		int index= character.GetSkillIndex(this);
		int offset = 0;
		if(index < 0 || index >= CDataManager.Instance.GameplayConfig.SkillLevelMaxOffset.Count){
			offset = 0;
		}else{
			offset = CDataManager.Instance.GameplayConfig.SkillLevelMaxOffset[index];
		}
		if(temp > character.Level - offset)
		{
			return false; 
		}
		return true;
	}
	
	/// <summary>
	/// Gives the gold cost of the next level, looked up by level number alone; it returns 0 when no
	/// config row exists for that level.
	/// </summary>
	public int LevelUpPrice() {
		JSkillLevelInfo info = CDataManager.Instance.GetSkillLevelInfo(mLevel + 1);
		if(info == null) {
			return 0;
		}
		return info.RequiredGold;
	}
	
	/// <summary>
	/// Raises mLevel first, then restores the saved value on every failing check, so a false return
	/// leaves the level unchanged and ErrorMessage set.
	/// </summary>
	public bool LevelUp(out string ErrorMessage) {
		ErrorMessage = string.Empty;
		ushort temp = mLevel;
		mLevel += 1;
		JCharacter character = JUserProfile.Instance.GetCharacter(Info.HeroID);
		int index= character.GetSkillIndex(this);
		int offset = 0;
		if(index < 0 || index >= CDataManager.Instance.GameplayConfig.SkillLevelMaxOffset.Count){
			offset = 0;
		}else{
			offset = CDataManager.Instance.GameplayConfig.SkillLevelMaxOffset[index];
		}
		if(mLevel > character.Level - offset)
		{
			mLevel = temp;
			ErrorMessage = "Len Lv Hero roai tính tiếp nha!";
			return false; 
		}
		
		if(mLevel <= 0) {
			mLevel = 0;
		}
		JSkillLevelInfo levelInfo = CDataManager.Instance.GetSkillLevelInfo(mLevel);
		if(levelInfo == null) {
			ErrorMessage = "Level Config Not Found !Summon Chaien! !@#$%";
			mLevel = temp;
			return false;
		}
		// The gold check uses the cost of the new level, the same figure LevelUpPrice returned
		// before the call.
		if(JUserProfile.Instance.Gold < levelInfo.RequiredGold) {
			ErrorMessage = string.Format(CLanguageManager.LoadKey("_ch_txtNotEnoughMoneyUpSkill"), levelInfo.RequiredGold);
			mLevel = temp;
			return false;
		}


        // Both reports are queued only after every check has passed, just before the gold is
        // taken.
        SendCoinOutPurchaseSkillPointAnalyticReport(levelInfo);
        SendProgressionSkillsLvUpReport(levelInfo);



		JUserProfile.Instance.AddGold(-levelInfo.RequiredGold);
		JUserProfile.Instance.AddSkillPoint(-1);
		
		//Online Action:
		JOnlineAction data = new JOnlineAction();
		// The online action records hero, skill slot index, old and new level, and server time.
		data.Action = EOnlineAction.ChacacrerSkillLevelUp;
		data.Data["heroID"] = Info.HeroID;
		data.Data["skillIndex"] = index;
		data.Data["previousLevel"] = temp;
		data.Data["newLevel"] = mLevel;
        data.Data["simtime"] = JTimeManager.GetServerTimeNow();
		JAccount.Instance.AddOnlineAction(data);
		
		return true;
	}

    /// <summary>
    /// Account level is zero-padded to three digits (7 → "007", 42 → "042", 120 → "120") and VIP to
    /// two digits (3 → "03"). Each report appends one rule to the action list and then one data
    /// object to the data list.
    /// </summary>
    private void SendCoinOutPurchaseSkillPointAnalyticReport(JSkillLevelInfo levelInfo)
    {
        string def1 = "Currency_CoinOut";
        string def2 = "Purchase";
        string item = "SkillPoints";

        long cost = levelInfo.RequiredGold;
        string accountLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        accountLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : accountLevel;
        string char5 = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string charCode = levelInfo.TrackingID;

        CCoinOutPurchaseSkillPointReportData reportData = new CCoinOutPurchaseSkillPointReportData(def1, def2, item, cost, accountLevel, char5, charCode);

        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinOutPurchaseSkillPoint);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportData);
    }

    /// <summary>
    /// Uses the same padding as above; char3 carries the skill ID, Item the hero ID, and LvUp the
    /// level number from the config row.
    /// </summary>
    private void SendProgressionSkillsLvUpReport(JSkillLevelInfo levelInfo)
    {
        string def1 = "Progression_Skills";
        string def2 = "LevelUp";
        string char3 = Info._ID;
        string level = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        level = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : level;
        string char5 = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string Item = Info.HeroID;
        string LvUp = levelInfo.Level.ToString();
        string tracking = levelInfo.TrackingID;
        string coin = levelInfo.RequiredGold.ToString();

        CProgressionSkillsLvUpReportData reportData = new CProgressionSkillsLvUpReportData(def1, def2, char3, level, char5, Item, LvUp, tracking, coin);

        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportProgressionSkillsLvUp);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportData);
    }

	/// <summary>
	/// Writes the level under this skill's ID, so many skills can share one dictionary.
	/// </summary>
	public void SaveJSON(Dictionary<string, object> data) {
		data[mID] = mLevel;
	}
	
	/// <summary>
	/// Leaves the level unchanged when this skill's ID is absent; the stored value must parse as a
	/// ushort.
	/// </summary>
	public void LoadJSON(Dictionary<string, object> data) {
		if(data.ContainsKey(mID)) {
			mLevel = ushort.Parse(data[mID].ToString());
		}
	}
}

public class JSkillInfo{
	private string mID;
	private string mHeroID;
	private string mName;
	private string mDescription;
	private int mGrade;
	private float mPower;
	private string mType;
	
	public JSkillInfo() {
		
	}
	
	public string _ID {
		get{return mID;}
	}
	
	/// <summary>
	/// The stored text is a language key, translated through CLanguageManager on every read;
	/// Description works the same way.
	/// </summary>
	public string Name {
		get{return CLanguageManager.LoadKey(mName);}
	}
	
	public string HeroID{
		get{return mHeroID;}
	}
	
	public string Description {
		get{return CLanguageManager.LoadKey(mDescription);}
	}
	
	public int Grade {
		get{return mGrade;}
	}
	
	public float Power {
		get{return mPower;}
	}
	
	public string Type {
		get{return mType;}
	}
	
	public void LoadJSON(Dictionary<string, object> data) {
		if(data.ContainsKey("_ID")) {
			mID = data["_ID"].ToString();
		}
		if(data.ContainsKey("Name")) {
			mName = data["Name"].ToString();
		}
		if(data.ContainsKey("HeroID")) {
			mHeroID = data["HeroID"].ToString();
		}
		if(data.ContainsKey("Description")) {
			mDescription = data["Description"].ToString();
		}
		if(data.ContainsKey("Grade")) {
			mGrade = int.Parse(data["Grade"].ToString());
		}
		if(data.ContainsKey("Power")) {
			mPower = float.Parse(data["Power"].ToString());
		}	
		// The config key is "Types", not "Type".
		if(data.ContainsKey("Types")) {
			mType = data["Types"].ToString();
		}
	}
}
