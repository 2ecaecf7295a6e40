/*
 * Holds one character promotion record for analytics as nine strings, set in the constructor and
 * read through get-only properties. Any null argument is kept as the text "NULL", so every
 * property returns a non-null string.
 */
using UnityEngine;

public class CProgressionCharPromoteReportData : CAnalyticReportData
{
	private string m_ProgressionChar;
	private string m_Promote;
	private string m_AccountLevel;
	private string m_VIPLevel;
	private string m_CharID;
	private string m_ItemsID;
	private string m_TrackingID;
	private string m_CharGrade;
	private string m_Coin;
	
	/// <summary>
	/// The parameter list puts coin before charGrade, while the fields and properties list
	/// charGrade before coin. Callers must follow the parameter order: both are strings, so a swap
	/// still compiles.
	/// </summary>
	public CProgressionCharPromoteReportData(string progressionChar, string promote, string accountLevel, string vipLevel, string charID, string itemsID, string trackingID, string coin, string charGrade)
	{
		m_ProgressionChar = progressionChar;
		if(progressionChar == null)
		{
			m_ProgressionChar = "NULL";
		}
		m_Promote = promote;
		if(promote == null)
		{
			m_Promote = "NULL";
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
		// itemsID is kept as one string exactly as passed. Null becomes "NULL" and an empty string
		// stays empty.
		m_ItemsID = itemsID;
		if(itemsID == null)
		{
			m_ItemsID = "NULL";
		}
		m_TrackingID = trackingID;
		if(trackingID == null)
		{
			m_TrackingID = "NULL";
		}
		m_Coin = coin;
		if(coin == null)
		{
			m_Coin = "NULL";
		}
		m_CharGrade = charGrade;
		if(charGrade == null)
		{
			m_CharGrade = "NULL";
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
	
	public string Promote
	{
		get
		{
			return m_Promote;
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
	
	public string ItemsID
	{
		get
		{
			return m_ItemsID;
		}
	}
	
	public string Coin
	{
		get
		{
			return m_Coin;
		}
	}
	
	public string CharGrade
	{
		get
		{
			return m_CharGrade;
		}
	}
}
