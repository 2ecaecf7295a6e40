using System.Collections.Generic;

/// <summary>
///  An IAP pack shown in the IAP panel (JIAPInfo "PackInfo"): one or three store entries,
///  a banner image and an end date.
/// </summary>
public class JPackInfo
{
	//! constructor
	public JPackInfo()
	{
	}

	//! members
	#region members
	private string mStoreInfoID = string.Empty;
	private string mPackType = string.Empty;
	private string mStoreImageURL = string.Empty;
	private string mTimeEnd = "null";
	private string mAvailable = string.Empty;
	#endregion //members

	//! properties
	#region properties
	/// <summary>
	///  JStoreInfo IDs, separated by '|'
	/// </summary>
	public string StoreInfoID{ get{ return mStoreInfoID; } }
	/// <summary>
	///  "One", "BigOne" or "BigThree"
	/// </summary>
	public string PackType{ get{ return mPackType; } }
	public string StoreImageURL{ get{ return mStoreImageURL; } }
	/// <summary>
	///  End date (DateTime.Parse), or "null" when the pack does not end
	/// </summary>
	public string TimeEnd{ get{ return mTimeEnd; } }
	/// <summary>
	///  "enable" or "disable"
	/// </summary>
	public string Available{ get{ return mAvailable; } }
	#endregion //properties

	public void LoadJSON(Dictionary<string,object> data)
	{
		if( data.ContainsKey("StoreInfoID") )
		{
			mStoreInfoID = data["StoreInfoID"].ToString();
		}
		if( data.ContainsKey("PackType") )
		{
			mPackType = data["PackType"].ToString();
		}
		if( data.ContainsKey("StoreImageURL") )
		{
			mStoreImageURL = data["StoreImageURL"].ToString();
		}
		if( data.ContainsKey("TimeEnd") )
		{
			mTimeEnd = (data["TimeEnd"] == null) ? "null" : data["TimeEnd"].ToString();
			if( mTimeEnd == string.Empty )
			{
				mTimeEnd = "null";
			}
		}
		if( data.ContainsKey("Available") )
		{
			mAvailable = data["Available"].ToString();
		}
	}
}
