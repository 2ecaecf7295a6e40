/*
 * Holds one character level-up record for analytics as seven strings, set once in the constructor
 * and exposed through get-only properties. Null arguments are stored as the text "NULL", so no
 * property returns null.
 */
using UnityEngine;

public class CProgressionCharLvUpReportData : CAnalyticReportData
{
	private string m_ProgressionChar;
	private string m_LevelUp;
	private string m_AccountLevel;
	private string m_VIPLevel;
	private string m_CharID;
	private string m_TrackingID;
	private string m_CharLevel;
	
	/// <summary>
	/// Each assignment is followed by its own null check. For instance, a null charLevel with
	/// charID "12" stores CharLevel "NULL" and CharID "12". Empty strings are not replaced.
	/// </summary>
	public CProgressionCharLvUpReportData(string progressionChar, string levelUp, string accountLevel, string vipLevel, string charID, string trackingID, string charLevel)
	{
		m_ProgressionChar = progressionChar;
		if(progressionChar == null)
		{
			m_ProgressionChar = "NULL";
		}
		m_LevelUp = levelUp;
		if(levelUp == null)
		{
			m_LevelUp = "NULL";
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
		m_TrackingID = trackingID;
		if(trackingID == null)
		{
			m_TrackingID = "NULL";
		}
		m_CharLevel = charLevel;
		if(charLevel == null)
		{
			m_CharLevel = "NULL";
		}
	}
	
	//Accessor
	public string ProgressionChar
	{
		get
		{
			return m_ProgressionChar;
		}
	}
	
	public string LevelUp
	{
		get
		{
			return m_LevelUp;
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
	
	public string TrackingID
	{
		get
		{
			return m_TrackingID;
		}
	}
	
	/// <summary>
	/// CharLevel returns the text stored at construction and does not change afterwards, because
	/// the class has no setter.
	/// </summary>
	public string CharLevel
	{
		get
		{
			return m_CharLevel;
		}
	}
}
