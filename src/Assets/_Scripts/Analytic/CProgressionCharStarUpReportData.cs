/*
 * Holds one character star-up record for analytics as seven strings, set once by the constructor
 * and exposed through get-only properties. Any null argument is stored as the text "NULL", so no
 * property returns null.
 */
using UnityEngine;

public class CProgressionCharStarUpReportData : CAnalyticReportData
{
	private string m_ProgressionChar;
	private string m_StarUp;
	private string m_AccountLevel;
	private string m_VIPLevel;
	private string m_CharID;
	private string m_TrackingID;
	private string m_CharStar;
	
	/// <summary>
	/// Every argument is a string, so a call that swaps charStar and charID still compiles. A null
	/// charStar with charID "7" stores CharStar "NULL" and CharID "7".
	/// </summary>
	public CProgressionCharStarUpReportData(string progressionChar, string starUp, string accountLevel, string vipLevel, string charID, string trackingID, string charStar)
	{
		m_ProgressionChar = progressionChar;
		if(progressionChar == null)
		{
			m_ProgressionChar = "NULL";
		}
		m_StarUp = starUp;
		if(starUp == null)
		{
			m_StarUp = "NULL";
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
		m_CharStar = charStar;
		if(charStar == null)
		{
			m_CharStar = "NULL";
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
	
	public string StarUp
	{
		get
		{
			return m_StarUp;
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
	/// CharStar is fixed at construction, since the class gives it no setter.
	/// </summary>
	public string CharStar
	{
		get
		{
			return m_CharStar;
		}
	}
}
