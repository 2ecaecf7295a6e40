/*
 * Holds three leaderboards: account level, guild and guild war. They are loaded separately but
 * follow the same pattern. Each Load method replaces the player's own Record from "me" and
 * rebuilds the ranked list from "data". The Get…IDs methods return the member ids in list order.
 * The update-time fields are only set by callers.
 */
using System.Collections.Generic;

public class JLeaderboard
{
	//! constructor
	public JLeaderboard()
	{

	}

	//! members
	#region members
	private long mAccountLevelUpdateTime;
	private long mGuildUpdateTime;
	private long mGuildWarUpdateTime;
		
	private Record mAccountLevel;
	private Record mGuild;
	private Record mGuildWar;

	private List<Record> mListAccountLevel = new List<Record>();
	private List<Record> mListGuild = new List<Record>();
	private List<Record> mListGuildWar = new List<Record>();
	#endregion //members

	//! properties
	#region properties
	public long AccountLevelUpdateTime{ get{ return mAccountLevelUpdateTime; } set{ mAccountLevelUpdateTime = value; } }
	public long GuildUpdateTime{ get{ return mGuildUpdateTime; } set{ mGuildUpdateTime = value; } }
	public long GuildWarUpdateTime{ get{ return mGuildWarUpdateTime; } set{ mGuildWarUpdateTime = value; } }

	public Record AccountLevel{ get{ return mAccountLevel; } }
	public Record Guild{ get{ return mGuild; } }
	public Record GuildWar{ get{ return mGuildWar; } }

	public List<Record> ListAccountLevel{ get{ return mListAccountLevel; } }
	public List<Record> ListGuild{ get{ return mListGuild; } }
	public List<Record> ListGuildWar{ get{ return mListGuildWar; } }
	#endregion //properties

	//! methods
	#region methods
	public string[] GetAccountLevelIDs(int quantity = 99999)
	{
		// Example: with 3 records, quantity 5 returns 3 ids. Quantity 0 returns an empty array.
		// The default of 99999 in practice returns all ids.
		if( quantity > mListAccountLevel.Count )
		{
			quantity = mListAccountLevel.Count;
		}
		string[] ids = new string[quantity];
		for( int i = 0; i < ids.Length; ++i )
		{
			ids[i] = mListAccountLevel[i].ID;
		}
		return ids;
	}
	public string[] GetGuildIDs(int quantity = 99999)
	{
		if( quantity > mListGuild.Count )
		{
			quantity = mListGuild.Count;
		}
		string[] ids = new string[quantity];
		for( int i = 0; i < ids.Length; ++i )
		{
			ids[i] = mListGuild[i].ID;
		}
		return ids;
	}
	public string[] GetGuildWarIDs(int quantity = 99999)
	{
		if( quantity > mListGuildWar.Count )
		{
			quantity = mListGuildWar.Count;
		}
		string[] ids = new string[quantity];
		for( int i = 0; i < ids.Length; ++i )
		{
			ids[i] = mListGuildWar[i].ID;
		}
		return ids;
	}

	//! data
	public void LoadAccountLevel(Dictionary<string, object> data)
	{
		// Resetting first means a response without "me", or with a null rank, leaves no stale
		// record from an earlier load.
		mAccountLevel = null;
		if( data.ContainsKey("me") )
		{
			mAccountLevel = new Record( (Dictionary<string, object>)data["me"] );
			// Only an explicit null rank gives -1. A "me" record without a "rank" key is kept with
			// Rank 0.
			if( mAccountLevel.Rank == -1 )
			{
				mAccountLevel = null;
			}
		}
		// The list is emptied even when the response has no "data".
		mListAccountLevel.Clear();
		if( data.ContainsKey("data") )
		{
			List<object> list = (List<object>)data["data"];
			for( int i = 0, imax = list.Count; i < imax; ++i )
			{
				mListAccountLevel.Add( new Record( (Dictionary<string, object>)list[i] ) );
			}
		}
	}
	public void LoadGuild(Dictionary<string, object> data)
	{
		mGuild = null;
		if( data.ContainsKey("me") )
		{
			mGuild = new Record( (Dictionary<string, object>)data["me"] );
			if( mGuild.Rank == -1 )
			{
				mGuild = null;
			}
		}
		mListGuild.Clear();
		if( data.ContainsKey("data") )
		{
			List<object> list = (List<object>)data["data"];
			for( int i = 0, imax = list.Count; i < imax; ++i )
			{
				mListGuild.Add( new Record( (Dictionary<string, object>)list[i] ) );
			}
		}
	}
	public void LoadGuildWar(Dictionary<string, object> data)
	{
		mGuildWar = null;
		if( data.ContainsKey("me") )
		{
			mGuildWar = new Record( (Dictionary<string, object>)data["me"] );
			if( mGuildWar.Rank == -1 )
			{
				mGuildWar = null;
			}
		}
		mListGuildWar.Clear();
		if( data.ContainsKey("data") )
		{
			List<object> list = (List<object>)data["data"];
			for( int i = 0, imax = list.Count; i < imax; ++i )
			{
				mListGuildWar.Add( new Record( (Dictionary<string, object>)list[i] ) );
			}
		}
	}
	#endregion //methods

	//! classes
	public class Record
	{
		public Record(Dictionary<string, object> data)
		{
			// A missing "rank" key leaves Rank at 0. Only a present null gives -1.
			if( data.ContainsKey("rank") )
			{
				if( data["rank"] == null )
				{
					Rank = -1;
				}
				else
				{
					Rank = int.Parse( data["rank"].ToString() );
				}
			}
			// A missing or null score stays 0. A missing "member" leaves ID null.
			if( data.ContainsKey("score") && data["score"] != null )
			{
				Score = int.Parse( data["score"].ToString() );
			}
			if( data.ContainsKey("member") )
			{
				ID = data["member"].ToString();
			}
		}
		public string ID{ get; private set; }
		public int Rank{ get; private set; }
		public int Score{ get; private set; }
	}
}
