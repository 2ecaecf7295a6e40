using System.Collections.Generic;

/// <summary>
///  The assault (arena v2) league leaderboard as the server sends it:
///  {"me": member ID, "top": [entry...], "around": [entry...]},
///  entry = {"rank", "member": member ID, "memberData": "ID:display name"}.
/// </summary>
public class JArenaLeaderboard
{
	//! classes
	public class LeaderboardEntry
	{
		public LeaderboardEntry(Dictionary<string, object> data)
		{
			Rank = -1;
			ID = string.Empty;
			MemberData = string.Empty;

			if( data.ContainsKey("rank") && data["rank"] != null )
			{
				Rank = int.Parse( data["rank"].ToString() );
			}
			if( data.ContainsKey("member") && data["member"] != null )
			{
				ID = data["member"].ToString();
			}
			if( data.ContainsKey("memberData") && data["memberData"] != null )
			{
				MemberData = data["memberData"].ToString();
			}
		}
		public int Rank{ get; private set; }
		public string ID{ get; private set; }
		/// <summary>
		///  "ID:display name" (CGameUtility.ConvertName shows the name)
		/// </summary>
		public string MemberData{ get; private set; }
	}

	public class LeaderboardInfo
	{
		public LeaderboardInfo()
		{
			MyID = string.Empty;
			Top = new List<LeaderboardEntry>();
			Around = new List<LeaderboardEntry>();
		}

		/// <summary>
		///  The player's member ID
		/// </summary>
		public string MyID{ get; private set; }
		/// <summary>
		///  The first ranks, best first
		/// </summary>
		public List<LeaderboardEntry> Top{ get; private set; }
		/// <summary>
		///  The ranks around the player's, best first
		/// </summary>
		public List<LeaderboardEntry> Around{ get; private set; }

		public void LoadJSON(Dictionary<string, object> data)
		{
			if( data.ContainsKey("me") && data["me"] != null )
			{
				MyID = data["me"].ToString();
			}
			Top.Clear();
			if( data.ContainsKey("top") )
			{
				_LoadEntries( data["top"] as List<object>, Top );
			}
			Around.Clear();
			if( data.ContainsKey("around") )
			{
				_LoadEntries( data["around"] as List<object>, Around );
			}
		}

		void _LoadEntries(List<object> list, List<LeaderboardEntry> entries)
		{
			if( list == null )
			{
				return;
			}
			for( int i = 0, imax = list.Count; i < imax; ++i )
			{
				Dictionary<string, object> entry = list[i] as Dictionary<string, object>;
				if( entry != null )
				{
					entries.Add( new LeaderboardEntry( entry ) );
				}
			}
			entries.Sort( (a, b) => a.Rank.CompareTo( b.Rank ) );
		}
	}
}
