/*
 * Turns one parsed JSON history entry into a read-only record. The constructor passes the
 * dictionary to LoadJSON, which copies the top-level message and timestamp, then reads ids, roles,
 * level and star counts from a nested "meta" dictionary. GetNewRoleName turns the stored role
 * string into a localized label through CLanguageManager.LoadKey.
 */
using System.Collections.Generic;
using System;

public class JHistory
{
	//! constructor
	public JHistory(Dictionary<string,object> data)
	{
		LoadJSON(data);
	}

	//! variables
	#region variables
	private string mMessage;
	private string mID;
	private string mTargetID;
	private string mOldRole;
	private string mNewRole;
	private int mLevel;
	private int mStar;
	private int mTotalStar;
	private DateTime mTime;
	#endregion //variables

	//! properties
	#region properties
	public string Message{ get{ return mMessage; } }
	public DateTime Time{ get{ return mTime; } }
	public string ID{ get{ return mID; } }
	public string TargetID{ get{ return mTargetID; } }
	public string OldRole{ get{ return mOldRole; } }
	public string NewRole{ get{ return mNewRole; } }
	public int Level{ get{ return mLevel; } }
	public int Star{ get{ return mStar; } }
	public int TotalStar{ get{ return mTotalStar; } }
	#endregion //properties

	//! methods
	#region methods
	public string GetNewRoleName()
	{
		// Any role other than "admin" or "senior" gets the junior label. This includes null, when
		// "meta" or its "role" key was missing.
		if( mNewRole == "admin" )
		{
			return CLanguageManager.LoadKey("_g_txtAdmin");
		}
		else if( mNewRole == "senior" )
		{
			return CLanguageManager.LoadKey("_g_txtSenior");
		}
		else
		{
			return CLanguageManager.LoadKey("_g_txtJunior");
		}
	}

	public void LoadJSON(Dictionary<string,object> data)
	{
		if( data.ContainsKey("message") )
		{
			mMessage = data["message"].ToString();
		}
		if( data.ContainsKey("timestamp") )
		{
			// Convert.ToDateTime parses the text with the current culture and throws
			// FormatException if it cannot read it.
			mTime = Convert.ToDateTime( data["timestamp"].ToString() );
		}
		// Without "meta", Level, Star and TotalStar keep the int default 0, so Level is 0 rather
		// than the fallback of 1 set below.
		if( data.ContainsKey("meta") )
		{
			Dictionary<string,object> metaData = (Dictionary<string,object>)data["meta"];
			// "mid" is preferred over "from", and "targetid" over "to", when both keys are
			// present.
			if( metaData.ContainsKey("mid") )
			{
				mID = metaData["mid"].ToString();
			}
			else if( metaData.ContainsKey("from") )
			{
				mID = metaData["from"].ToString();
			}
			if( metaData.ContainsKey("targetid") )
			{
				mTargetID = metaData["targetid"].ToString();
			}
			else if( metaData.ContainsKey("to") )
			{
				mTargetID = metaData["to"].ToString();
			}
			if( metaData.ContainsKey("prerole") )
			{
				mOldRole = metaData["prerole"].ToString();
			}
			if( metaData.ContainsKey("role") )
			{
				mNewRole = metaData["role"].ToString();
			}
			if( metaData.ContainsKey("level") )
			{
				mLevel = int.Parse( metaData["level"].ToString() );
			}
			else
			{
				mLevel = 1;
			}
			// Star and total also fall back to 0 when the key is present but holds null. Level is
			// only checked for presence.
			if( metaData.ContainsKey("star") && metaData["star"] != null )
			{
				mStar = int.Parse( metaData["star"].ToString() );
			}
			else
			{
				mStar = 0;
			}
			if( metaData.ContainsKey("total") && metaData["total"] != null )
			{
				mTotalStar = int.Parse( metaData["total"].ToString() );
			}
			else
			{
				mTotalStar = 0;
			}
		}
	}
	#endregion //methods
}
