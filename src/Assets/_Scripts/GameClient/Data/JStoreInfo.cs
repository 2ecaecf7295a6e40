using System.Collections.Generic;

/// <summary>
///  One entry of the IAP store (JIAPInfo "StoreInfo"): the product it sells.
/// </summary>
public class JStoreInfo
{
	//! constructor
	public JStoreInfo()
	{
	}

	//! members
	#region members
	private string mStoreInfoID = string.Empty;
	private string mProductInfoID = "null";
	#endregion //members

	//! properties
	#region properties
	public string StoreInfoID{ get{ return mStoreInfoID; } }
	/// <summary>
	///  JProductInfo key, "null" when the entry sells nothing
	/// </summary>
	public string ProductInfoID{ get{ return mProductInfoID; } }
	#endregion //properties

	public void LoadJSON(Dictionary<string,object> data)
	{
		if( data.ContainsKey("StoreInfoID") )
		{
			mStoreInfoID = data["StoreInfoID"].ToString();
		}
		if( data.ContainsKey("ProductInfoID") )
		{
			mProductInfoID = (data["ProductInfoID"] == null) ? "null" : data["ProductInfoID"].ToString();
		}
	}
}
