/*
 * Holds one lottery purchase record for analytics as seven strings, filled once by the constructor
 * and read back through get-only properties. Each null argument is stored as the four-letter text
 * "NULL", so no property here returns null.
 */
using UnityEngine;

public class CLotteryPurchaseTypeReportData : CAnalyticReportData
{
	private string m_Lottery;
	private string m_PurchaseType;
	private string m_AccountLevel;
	private string m_VIPLevel;
	private string m_TrackingID;
	private string m_Coin;
	private string m_Diamond;
	
	/// <summary>
	/// No property has a setter, so the values fixed here stay for the object's life. Only null is
	/// replaced and an empty string passes through unchanged: a null coin with diamond "5" gives
	/// Coin "NULL" and Diamond "5".
	/// </summary>
	public CLotteryPurchaseTypeReportData(string lottery, string purchaseType, string accountLevel, string vipLevel, string trackingID, string coin, string diamond)
	{
		m_Lottery = lottery;
		if(lottery == null)
		{
			m_Lottery = "NULL";
		}
		m_PurchaseType = purchaseType;
		if(purchaseType == null)
		{
			m_PurchaseType = "NULL";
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
		m_Diamond = diamond;
		if(diamond == null)
		{
			m_Diamond = "NULL";
		}
	}
	
	//Accessor
	public string Lottery
	{
		get
		{
			return m_Lottery;
		}
	}
	
	public string PurchaseType
	{
		get
		{
			return m_PurchaseType;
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
	
	public string Diamond
	{
		get
		{
			return m_Diamond;
		}
	}
}
