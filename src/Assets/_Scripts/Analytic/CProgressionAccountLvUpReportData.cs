/*
 * Holds one account level-up record for analytics as six strings and one long, set once in the
 * constructor and exposed through get-only properties. Each string argument that is null becomes
 * the text "NULL", so none of the string properties returns null.
 */
using UnityEngine;

public class CProgressionAccountLvUpReportData : CAnalyticReportData
{
	private string m_ProgressionAccount;
	private string m_LevelUp;
	private string m_AccountID;
	private long m_Value;
	private string m_VIPLevel;
	private string m_TrackingID;
	private string m_AccountLevel;
	
	public CProgressionAccountLvUpReportData(string progressionAccount, string levelUp, string accountID, long value, string vipLevel, string trackingID, string accountLevel)
	{
		m_ProgressionAccount = progressionAccount;
		if(progressionAccount == null)
		{
			m_ProgressionAccount = "NULL";
		}
		m_LevelUp = levelUp;
		if(levelUp == null)
		{
			m_LevelUp = "NULL";
		}
		m_AccountID = accountID;
		if(accountID == null)
		{
			m_AccountID = "NULL";
		}
		// value is a long and cannot be null, so it is stored as given with no "NULL"
		// substitution. Zero and negative numbers pass through unchanged, and Value is the one
		// property a reader gets as a number rather than text.
		m_Value = value;
		m_VIPLevel = vipLevel;
		if(vipLevel == null)
		{
			m_VIPLevel = "NULL";
		}
		m_TrackingID = trackingID;
		if(trackingID == null)
		{
			m_TrackingID = "NULL";
		}
		m_AccountLevel = accountLevel;
		if(accountLevel == null)
		{
			m_AccountLevel = "NULL";
		}
	}
	
	//Accessor
	public string ProgressionAccount
	{
		get
		{
			return m_ProgressionAccount;
		}
	}
	
	public string LevelUp
	{
		get
		{
			return m_LevelUp;
		}
	}
	
	public string AccountID
	{
		get
		{
			return m_AccountID;
		}
	}
	
	public long Value
	{
		get
		{
			return m_Value;
		}
	}
	
	public string VIPLevel
	{
		get
		{
			return m_VIPLevel;
		}
	}
	
	public string TrackingID
	{
		get
		{
			return m_TrackingID;
		}
	}
	
	public string AccountLevel
	{
		get
		{
			return m_AccountLevel;
		}
	}
}
