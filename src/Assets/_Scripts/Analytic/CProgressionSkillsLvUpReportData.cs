/*
 * Holds one skill level-up record for analytics as nine strings, set by the constructor and
 * exposed through get-only properties. Each null argument is stored as the text "NULL", so every
 * property returns a non-null string.
 */
using UnityEngine;

public class CProgressionSkillsLvUpReportData : CAnalyticReportData
{
	private string m_ProgressionSkills;
	private string m_LevelUp;
	private string m_SkillID;
	private string m_AccountLevel;
	private string m_VIPLevel;
	private string m_CharID;
	private string m_SkillLevel;
	private string m_TrackingID;
	private string m_Coin;
	
	/// <summary>
	/// Arguments bind by position and all nine are strings. Each call must keep the order skillID,
	/// accountLevel, vipLevel, charID, skillLevel, or values land in the wrong fields with no
	/// compile error.
	/// </summary>
	public CProgressionSkillsLvUpReportData(string progressionSkills, string levelUp, string skillID, string accountLevel, string vipLevel, string charID, string skillLevel, string trackingID, string coin)
	{
		m_ProgressionSkills = progressionSkills;
		if(progressionSkills == null)
		{
			m_ProgressionSkills = "NULL";
		}
		m_LevelUp = levelUp;
		if(levelUp == null)
		{
			m_LevelUp = "NULL";
		}
		m_SkillID = skillID;
		if(skillID == null)
		{
			m_SkillID = "NULL";
		}
		m_AccountLevel = accountLevel;
		if(accountLevel == null)
		{
			m_AccountLevel = "NULL";
		}
		m_VIPLevel = vipLevel;
		if(vipLevel == null)
		{
			m_VIPLevel = "NULL";
		}
		m_CharID = charID;
		if(charID == null)
		{
			m_CharID = "NULL";
		}
		m_SkillLevel = skillLevel;
		if(skillLevel == null)
		{
			m_SkillLevel = "NULL";
		}
		m_TrackingID = trackingID;
		if(trackingID == null)
		{
			m_TrackingID = "NULL";
		}
		// coin is the last field set. Only null is replaced, so "" or "0" is stored as given.
		m_Coin = coin;
		if(coin == null)
		{
			m_Coin = "NULL";
		}
	}
	
	//Accessor
	public string ProgressionSkills
	{
		get
		{
			return m_ProgressionSkills;
		}
	}
	
	public string LevelUp
	{
		get
		{
			return m_LevelUp;
		}
	}
	
	public string SkillID
	{
		get
		{
			return m_SkillID;
		}
	}
	
	public string AccountLevel
	{
		get
		{
			return m_AccountLevel;
		}
	}
	
	public string VIPLevel
	{
		get
		{
			return m_VIPLevel;
		}
	}
	
	public string CharID
	{
		get
		{
			return m_CharID;
		}
	}
	
	public string SkillLevel
	{
		get
		{
			return m_SkillLevel;
		}
	}
	
	public string TrackingID
	{
		get
		{
			return m_TrackingID;
		}
	}
	
	public string Coin
	{
		get
		{
			return m_Coin;
		}
	}
}
