/*
 * Holds one arena upgrade record for analytics as nine strings, all set in the constructor and
 * read through get-only properties. Each null argument is stored as the text "NULL", so every
 * property returns a non-null string.
 */
using UnityEngine;

public class CProgressionArenaUpgradeReportData : CAnalyticReportData
{
	private string m_ProgressionArena;
	private string m_Upgrade;
	private string m_UpgradeID;
	private string m_AccountLevel;
	private string m_VIPLevel;
	private string m_UpgradeLevel;
	private string m_TrackingID;
	private string m_Coin;
	private string m_ArenaCoin;
	
	/// <summary>
	/// Arguments are matched by position and all nine are strings. A call that swaps two of them,
	/// such as coin and arenaCoin, still compiles and stores each value in the other's field.
	/// </summary>
	public CProgressionArenaUpgradeReportData(string progressionArena, string upgrade, string upgradeID, string accountLevel, string vipLevel, string upgradeLevel, string trackingID, string coin, string arenaCoin)
	{
		m_ProgressionArena = progressionArena;
		if(progressionArena == null)
		{
			m_ProgressionArena = "NULL";
		}
		m_Upgrade = upgrade;
		if(upgrade == null)
		{
			m_Upgrade = "NULL";
		}
		m_UpgradeID = upgradeID;
		if(upgradeID == null)
		{
			m_UpgradeID = "NULL";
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
		m_UpgradeLevel = upgradeLevel;
		if(upgradeLevel == null)
		{
			m_UpgradeLevel = "NULL";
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
		// arenaCoin gets the same check as the other eight arguments. An empty string is kept as
		// empty; only null becomes "NULL".
		m_ArenaCoin = arenaCoin;
		if(arenaCoin == null)
		{
			m_ArenaCoin = "NULL";
		}
	}
	
	//Accessor
	public string ProgressionArena
	{
		get
		{
			return m_ProgressionArena;
		}
	}
	
	public string Upgrade
	{
		get
		{
			return m_Upgrade;
		}
	}
	
	public string UpgradeID
	{
		get
		{
			return m_UpgradeID;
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
	
	public string UpgradeLevel
	{
		get
		{
			return m_UpgradeLevel;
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
	
	public string ArenaCoin
	{
		get
		{
			return m_ArenaCoin;
		}
	}
}
