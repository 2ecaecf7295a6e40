using System.Collections.Generic;

/// <summary>
///  Maps the game's product key to the store's product ID (JIAPInfo "ProductInfo").
/// </summary>
public class JProductInfo
{
	//! constructor
	public JProductInfo()
	{
	}

	//! members
	#region members
	private string mProductInfoID = string.Empty;
	private string mProductID = string.Empty;
	#endregion //members

	//! properties
	#region properties
	public string ProductInfoID{ get{ return mProductInfoID; } }
	/// <summary>
	///  The store specific ID of the product
	/// </summary>
	public string ProductID{ get{ return mProductID; } }
	#endregion //properties

	public void LoadJSON(Dictionary<string,object> data)
	{
		if( data.ContainsKey("ProductInfoID") )
		{
			mProductInfoID = data["ProductInfoID"].ToString();
		}
		if( data.ContainsKey("ProductID") )
		{
			mProductID = data["ProductID"].ToString();
		}
	}
}
