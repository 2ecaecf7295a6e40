/*
 * Holds three untyped lists of in-app purchase data. Each starts empty and is replaced by LoadJSON
 * when its key is present.
 */
using UnityEngine;
using System.Collections.Generic;

public class JIAPInfo
{
	//! constructor
	public JIAPInfo()
	{
		mPackInfo = new List<object>();
		mStoreInfo = new List<object>();
		mProductInfo = new List<object>();
	}

	//! members
	#region members
	private List<object> mPackInfo;
	private List<object> mStoreInfo;
	private List<object> mProductInfo;
	#endregion //members

	//! properties
	#region properties
	public List<object> PackInfo{ get{ return mPackInfo; } }
	public List<object> StoreInfo{ get{ return mStoreInfo; } }
	public List<object> ProductInfo{ get{ return mProductInfo; } }
	#endregion //properties
	
	public void LoadJSON(Dictionary<string,object> data)
	{
		if( data.ContainsKey("PackInfo") )
		{
			// The lists are taken by reference from the parsed data, not copied. A key holding
			// null leaves the property null. Absent keys keep the earlier list.
			mPackInfo = (List<object>)data["PackInfo"];
		}
		if( data.ContainsKey("StoreInfo") )
		{
			mStoreInfo = (List<object>)data["StoreInfo"];
		}
		if( data.ContainsKey("ProductInfo") )
		{
			mProductInfo = (List<object>)data["ProductInfo"];
		}
	}
}
