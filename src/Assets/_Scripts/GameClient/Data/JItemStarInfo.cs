/*
 * Star upgrade costs for one item, filled from JSON by LoadJSON and exposed through read-only
 * properties. It records the per-step point thresholds, the value in points, and the gold and
 * diamond price per point.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class JItemStarInfo
{
	//! constructor
	public JItemStarInfo() { }

	//! variables
	string mItemID;
	/// <summary>
	/// This is the nested JItemStarInfo.EItemType below, not MOBA.EItemType.
	/// </summary>
	EItemType mItemType;
	int mRequiredGoldPerPoint;
	int mRequiredDiamondPerPoint;
	int mPointValue;
	List<int> mRequiredPointList = new List<int>();

	//! properties
	public string ItemID
	{
		get { return mItemID; }
		private set { mItemID = value; }
	}
	public EItemType ItemType
	{
		get { return mItemType; }
		private set { mItemType = value; }
	}
	public int PointValue
	{
		get { return mPointValue; }
		private set { mPointValue = value; }
	}
	public List<int> RequiredPointList
	{
		get { return mRequiredPointList; }
		private set { mRequiredPointList = value; }
	}
	public int RequiredGoldPerPoint
	{
		get { return mRequiredGoldPerPoint; }
		private set { mRequiredGoldPerPoint = value; }
	}
	public int RequiredDiamondPerPoint
	{
		get { return mRequiredDiamondPerPoint; }
		private set { mRequiredDiamondPerPoint = value; }
	}

	//! LoadJSON implementation
	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("ItemID"))
			mItemID = data["ItemID"].ToString();

		if (data.ContainsKey("ItemType"))
			mItemType = (EItemType)Enum.Parse(typeof(EItemType), data["ItemType"].ToString());

		if (data.ContainsKey("PointValue"))
			mPointValue = int.Parse(data["PointValue"].ToString());

		if (data.ContainsKey("RequiredPoint"))
		{
			// Example: "10_20_40" becomes [10, 20, 40]. Values are appended to the existing list,
			// and an empty piece throws FormatException.
			string[] levelup = data["RequiredPoint"].ToString().Split('_');
			for (int i = 0; i < levelup.Length; ++i)
				mRequiredPointList.Add(int.Parse(levelup[i]));
		}

		if (data.ContainsKey("RequiredGoldPerPoint"))
			mRequiredGoldPerPoint = int.Parse(data["RequiredGoldPerPoint"].ToString());

		if (data.ContainsKey("RequiredDiamondPerPoint"))
			mRequiredDiamondPerPoint = int.Parse(data["RequiredDiamondPerPoint"].ToString());
	}

	//! enum
	public enum EItemType : byte
	{
		NORMAL = 0, UNCOMMON = 1, RARE = 2, EPIC = 3, LEGENDARY = 4
	};

}
