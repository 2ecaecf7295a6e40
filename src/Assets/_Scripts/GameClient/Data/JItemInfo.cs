/*
 * Static definition of an item type, filled from one JSON row by LoadJSON. Name and Description
 * are localization keys resolved through CLanguageManager on each read. Avatar loads a sprite
 * through CUGUIAssetManager on each read. Star upgrade info comes lazily from CDataManager.
 * Attribute sets are kept in one list: the base "Attributes" entry first, then AttributesStar1 to
 * AttributesStar5 in order. Several collection properties return null instead of an empty
 * collection, so callers must check for null.
 */
using UnityEngine;
using System.Collections.Generic;

public class JItemInfo
{
	//! constructor
	#region constructors
	public JItemInfo()
	{

	}
	#endregion //constructors

	//! variables
	#region variables
	private JItemStarInfo mItemStarInfo;
	private string mID;
	private string mName;
	private string mAvatarID;
	private string mDescription;
	private string mSellCurrency;
	private string mTag;
	private MOBA.EItemType mItemType;
	private int mRequiredLevel;
	private int mMaxQuantity;
	private int mSellPrice;
	private int mRewardID;	//! -1 = no reward
	private int mExpHero;
	private int mExpPet;
	private Dictionary<string, object> mRecipe;
	private Dictionary<string, object> mExtraData;	//! Cannon data
	private int mGreenMaterial;
	private string mItemFindInfo;

	//! base + star
	private List<Dictionary<string, object>> mListAttributesStar = new List<Dictionary<string, object>>();
	private List<int> mListDropLocation = new List<int>();
	#endregion //variables

	//! properties
	#region properties
	public JItemStarInfo starInfo
	{
		get
		{
			if( mItemStarInfo == null )
			{
				// Only a non-null result is cached, so a missing entry is queried again on each
				// access.
				mItemStarInfo = CDataManager.Instance.GetItemStarInfo(mID);
			}
			return mItemStarInfo;
		}
	}
	public Sprite Avatar{ get{ return CUGUIAssetManager.LoadAvatar(mAvatarID); } }
	public string _ID{ get{ return mID; } }
	public string Name{ get{ return CLanguageManager.LoadKey(mName); } }
	public string AvatarID{ get{ return mAvatarID; } }
	public string Description{ get{ return CLanguageManager.LoadKey(mDescription); } }
	public string SellCurrency{ get{ return mSellCurrency; } set{ mSellCurrency = value; } }
	public string Tag{ get{ return mTag; } }
	public MOBA.EItemType Type{ get{ return mItemType; } }
	public int RequiredLevel{ get{ return mRequiredLevel; } }
	public int MaxQuantity{ get{ return mMaxQuantity; } }
	/// <summary>
	/// Counts the base entry too. For example, Attributes plus AttributesStar1 to AttributesStar3
	/// gives 4.
	/// </summary>
	public int MaxStar{ get{ return mListAttributesStar.Count; } }
	public int RewardID{ get{ return mRewardID; } }
	public int SellPrice{ get{ return mSellPrice; } set{ mSellPrice = value; } }
	public int ExpHero{ get{ return mExpHero; } set{ mExpHero = value; } }
	public int ExpPet{ get{ return mExpPet; } set{ mExpPet = value; } }
	public Dictionary<string, object> Attributes
	{
		get
		{
			// Returns null when nothing was loaded, rather than throwing on index 0.
			if( mListAttributesStar.Count == 0 )
			{
				return null;
			}
			return mListAttributesStar[0];
		}
	}
	public Dictionary<string, object> Recipe
	{
		get
		{
			if( mRecipe == null || mRecipe.Count == 0 )
			{
				return null;
			}
			return mRecipe;
		}
	}
	public Dictionary<string, object> ExtraData
	{
		get
		{
			if( mExtraData == null || mExtraData.Count == 0 )
			{
				return null;
			}
			return mExtraData;
		}
	}
	public List<Dictionary<string, object>> ListAttributesStar
	{
		get
		{
			if( mListAttributesStar.Count == 0 )
			{
				return null;
			}
			return mListAttributesStar;
		}
	}
	public List<int> ListDropLocation
	{
		get
		{
			if( mListDropLocation.Count == 0 )
			{
				return null;
			}
			return mListDropLocation;
		}
	}
	public int GreenMaterial {
		get{
			return mGreenMaterial;
		}
		set{
			mGreenMaterial=value;
		}
	}
	public string ItemFindInfo {
		get{
			return mItemFindInfo;
		}
		set{
			mItemFindInfo=value;
		}
	}

	#endregion //properties

	//! methods
	#region methods
	//! for upgrade
	public Dictionary<string, object> GetExtraAttribute(int star)
	{
		// Example: with 4 entries, star 3 returns the AttributesStar3 entry. Star 4, star -1 and
		// star 0 all return the base entry. The result is null when the list is empty.
		if( star < 0 || star >= mListAttributesStar.Count )
		{
			return Attributes;
		}
		if( star == 0 )
		{
			return Attributes;
		}
		return mListAttributesStar[star];
	}
	#endregion //methods

	public void LoadJSON(Dictionary<string,object> data)
	{
		if( data.ContainsKey("_ID") )
		{
			mID = data["_ID"].ToString();
		}
		if( data.ContainsKey("Name") )
		{
			mName = data["Name"].ToString();
		}
		if( data.ContainsKey("AvatarID") )
		{
			mAvatarID = data["AvatarID"].ToString();
		}
		if( data.ContainsKey("Description") )
		{
			mDescription = data["Description"].ToString();
		}
		if( data.ContainsKey("Tag") )
		{
			mTag = data["Tag"].ToString();
		}
		if( data.ContainsKey("Type") )
		{
			// The third argument makes the match case-insensitive. An unknown name throws
			// ArgumentException.
			mItemType = (MOBA.EItemType)System.Enum.Parse(typeof(MOBA.EItemType), data["Type"].ToString(), true);
		}
		if( data.ContainsKey("RequiredLevel") )
		{
			mRequiredLevel = int.Parse( data["RequiredLevel"].ToString() );
		}
		if( data.ContainsKey("MaxQuantity") )
		{
			mMaxQuantity = int.Parse( data["MaxQuantity"].ToString() );
		}
		// The order of these Add calls decides the star indexes. The list is never cleared here,
		// so loading twice into one instance appends the entries again.
		if( data.ContainsKey("Attributes") )
		{
			mListAttributesStar.Add( (Dictionary<string, object>)data["Attributes"] );
		}
		if( data.ContainsKey("Recipe") )
		{
			mRecipe = (Dictionary<string, object>)data["Recipe"];
		}
		if( data.ContainsKey("AttributesStar1") )
		{
			mListAttributesStar.Add( (Dictionary<string, object>)data["AttributesStar1"] );
		}
		if( data.ContainsKey("AttributesStar2") )
		{
			mListAttributesStar.Add( (Dictionary<string, object>)data["AttributesStar2"] );
		}
		if( data.ContainsKey("AttributesStar3") )
		{
			mListAttributesStar.Add( (Dictionary<string, object>)data["AttributesStar3"] );
		}
		if( data.ContainsKey("AttributesStar4") )
		{
			mListAttributesStar.Add( (Dictionary<string, object>)data["AttributesStar4"] );
		}
		if( data.ContainsKey("AttributesStar5") )
		{
			mListAttributesStar.Add( (Dictionary<string, object>)data["AttributesStar5"] );
		}
		if( data.ContainsKey("RewardID") )
		{
			mRewardID = int.Parse( data["RewardID"].ToString() );
		}
		else
		{
			// -1 marks an item with no reward.
			mRewardID = -1;
		}

		if (data.ContainsKey("DropLocation"))
		{
			// Example: "3||7|" yields [3, 7], because empty pieces are skipped. Any piece that is
			// not numeric throws FormatException.
			string[] DropLocations = data["DropLocation"].ToString().Split('|');
			
			foreach (string dropLocation in DropLocations)
			{
				if (dropLocation.Equals (string.Empty))
				{
					continue;
				}
				mListDropLocation.Add (int.Parse(dropLocation));
			}
		}
		else
		{
			mListDropLocation.Clear();
		}


		if( data.ContainsKey("SellPrice") )
		{
			mSellPrice = int.Parse( data["SellPrice"].ToString() );
		}
		if( data.ContainsKey("SellCurrency") )
		{
			mSellCurrency = data["SellCurrency"].ToString();
		}
		if( data.ContainsKey("PotionExpHero") )
		{
			mExpHero = int.Parse( data["PotionExpHero"].ToString() );
		}
		if( data.ContainsKey("PotionExpPet") )
		{
			mExpPet = int.Parse( data["PotionExpPet"].ToString() );
		}
		if( data.ContainsKey("ExtraData") )
		{
			try
			{
				// A value that is not a Dictionary<string, object> throws InvalidCastException,
				// which is logged with the item id. mExtraData then keeps its earlier value.
				mExtraData = (Dictionary<string, object>)data["ExtraData"];
			}
			catch(System.Exception) 
			{
				Debug.LogError ("[JItemInfo] Parse Json ExtraData Error: " + mID);
			}
		}
		if( data.ContainsKey("GreenMaterial") )
		{
			mGreenMaterial = int.Parse( data["GreenMaterial"].ToString() );
		}
		if( data.ContainsKey("ItemFindInfo") )
		{
			mItemFindInfo = data["ItemFindInfo"].ToString();
		}
	}
}
