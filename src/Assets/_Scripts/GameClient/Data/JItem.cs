/*
 * A stack of one item: an id plus a quantity. Its definition is fetched lazily from CDataManager.
 * Add caps the stack at the definition's MaxQuantity. Remove refuses to go below zero and reports
 * the outcome through a callback. LoadJSON and SaveJSON use the same "_ID" and "Quantity" keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class JItem
{
	//! constructor
	#region constructor
	public JItem()
	{

	}
	public JItem(string id)
	{
		mID = id;
	}
	public JItem(string id, int quantity)
	{
		mID = id;
		mQuantity = quantity;
	}
	#endregion //constructor

	//! variables
	#region variables
	protected JItemInfo mItemInfo;
	protected string mID;
	protected int mQuantity;
	#endregion //variables

	//! properties
	#region properties
	public virtual JItemInfo Info
	{
		get
		{
			// Only a non-null result is cached, so an unknown id is looked up again on every
			// access. The cache is not reset if mID changes later.
			if( mItemInfo == null )
			{
				mItemInfo = CDataManager.Instance.GetItemInfo(mID);
			}
			return mItemInfo;
		}
	}

	public string _ID{ get{ return mID; } }
	public int Quantity{ get{ return mQuantity; } }
	#endregion //properties

	//! methods
	#region methods
	public void SetQuantity(int quantity)
	{
		mQuantity = quantity;
	}
	public void Add(int quantity)
	{
		// Without a definition, Add does nothing, because there is no cap to enforce.
		if( Info == null )
		{
			return;
		}

		mQuantity += quantity;
		// Example: with 8 held and MaxQuantity 10, Add(5) gives 13, which is clamped to 10.
		if( mQuantity > Info.MaxQuantity )
		{
			mQuantity = Info.MaxQuantity;
		}
	}
	public void Remove(int quantity, System.Action<bool> callback)
	{
		// Example: with 3 held, Remove(5) changes nothing and the callback receives false.
		// Remove(3) leaves 0 and reports true.
		bool removed = mQuantity - quantity >= 0;
		if( removed )
		{
			mQuantity -= quantity;
		}

		if( callback != null )
		{
			callback(removed);
		}
	}

	virtual public void LoadJSON(Dictionary<string,object> data)
	{
		if( data.ContainsKey("_ID") )
		{
			mID = data["_ID"].ToString();
		}
		if( data.ContainsKey("Quantity") )
		{
			mQuantity = int.Parse( data["Quantity"].ToString() );
		}
	}

	//! save&load
	public Dictionary<string,object> SaveJSON(Dictionary<string,object> data)
	{
		// Writes into the caller's dictionary, overwriting these two keys, and returns that same
		// instance.
		data["_ID"] = mID;
		data["Quantity"] = mQuantity;
		return data;
	}
	#endregion //methods
}
