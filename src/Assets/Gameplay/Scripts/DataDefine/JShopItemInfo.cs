/*
 * Holds one shop entry read from config: price and display price, currency, category, promotion,
 * quantity, avatar, tracking fields, trade and display items, and the ID of the reward it grants.
 * The setters are private, so LoadJSON is the only writer, and keys missing from the data keep
 * their defaults. GetRewardInfo resolves RewardID through CDataManager on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class JShopItemInfo {
	private int mID;
	private int mRewardID;
	private string mCurrency;
	private string mCat;
	private int mDisplayPrice;
	private int mPrice;
	private float mPromotion;
	private string mTrackingID;
	private string mTrackingNote;
	private string mTradeItem;
	private string mDisplayItem;
	
	public JShopItemInfo() {
		
	}
	
	public int _ID {
		get{return mID;}
		private set{mID = value;}
	}
	
	public int RewardID {
		get{return mRewardID;}
		private set{mRewardID = value;}
	}
	
	public string Currency {
		get{return mCurrency;}
		private set{mCurrency = value;}
	}
	
	public string Cat {
		get{return mCat;}
		private set{mCat = value;}
	}
	
	public int DisplayPrice {
		get{return mDisplayPrice;}
		private set{mDisplayPrice = value;}
	}
	
	public int Price {
		get{return mPrice;}
		private set{mPrice = value;}
	}
	
	public float Promotion {
		get{return mPromotion;}
		private set{mPromotion = value;}
	}

	public int Quanity { get; private set; }

	public string AvatarID { get; private set; }

	public string DisplayItem
	{ 
		get{return mDisplayItem;}
		private set{mDisplayItem = value;}
	}

	public string TrackingID
	{
		get{return mTrackingID;}
	}

	public string TrackingNote
	{
		get { return mTrackingNote; }
	}
      
	public string TradeItem
	{
		get { return mTradeItem; }
	}
	
	/// <summary>
	/// Returns whatever CDataManager gives for mRewardID; if the RewardID key was absent, that
	/// lookup uses 0.
	/// </summary>
	public JRewardInfo GetRewardInfo() {
		return CDataManager.Instance.GetRewardInfo(mRewardID);
	}
	
	public void LoadJSON(Dictionary<string, object> data) {
		if(data.ContainsKey("_ID")) {
			mID = int.Parse(data["_ID"].ToString());
		}
		if(data.ContainsKey("RewardID")) {
			mRewardID = int.Parse(data["RewardID"].ToString());
		}
		if(data.ContainsKey("Promotion")) {
			// float.Parse here uses the current culture.
			mPromotion = float.Parse(data["Promotion"].ToString());
		}
		if(data.ContainsKey("Price")) {
			mPrice = int.Parse(data["Price"].ToString());
		}		
		if(data.ContainsKey("DisplayPrice")) {
			mDisplayPrice = int.Parse(data["DisplayPrice"].ToString());
		}		
		if(data.ContainsKey("Currency")) {
			mCurrency = data["Currency"].ToString();
		}		
		if(data.ContainsKey("Cat")) {
			mCat = data["Cat"].ToString();
		}
		if (data.ContainsKey("Avatar"))
		{
			this.AvatarID = data["Avatar"].ToString();
		}
		if (data.ContainsKey("Quantity"))
		{
			this.Quanity = int.Parse(data["Quantity"].ToString());
		}
		if (data.ContainsKey("TrackingID"))
		{
			mTrackingID = data["TrackingID"].ToString();
		}
		if (data.ContainsKey("TrackingNote"))
		{
			mTrackingNote = data["TrackingNote"].ToString();
		}
		// With no TradeItem key, the field holds the four-letter text "null" rather than a null
		// reference, so callers must compare against that text.
		if (data.ContainsKey("TradeItem"))
		{
			mTradeItem = data["TradeItem"].ToString();
		}
		else
		{
			mTradeItem = "null";
		}
		if (data.ContainsKey("DisplayItem"))
		{
			mDisplayItem = data["DisplayItem"].ToString();
		}
	}
}
