/*
 * Holds one guild's state, merged from server dictionaries by LoadJSON, which overwrites only the
 * fields whose keys are present. Avatar and mission details are looked up through CDataManager by
 * index or ID and cached until that key changes. A load also has side effects: it emits guild
 * points to JUserProfile, notifies JGuildManager about the member and war data, and can join the
 * guild chat room. The nested classes parse member rows and their daily history, which the history
 * methods search by day.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JCore;
using Object = System.Object;


public class JGuild
{
	/// <summary>
	/// The strings start empty, not null, so comparisons with string.Empty work before the first
	/// load.
	/// </summary>
	private string mID = string.Empty;
	private string mName = string.Empty;
	private string mLeaderID = string.Empty;
	private string mNotice = string.Empty;
	private string mMissionID = string.Empty;

	/// <summary>
	/// These cached lookups are refreshed by AvatarInfo and CurrentMission whenever mAvatar or
	/// mMissionID no longer matches the cached entry.
	/// </summary>
	private JGuildTaskInfo mMissionInfo;
	private JGuildAvatarInfo mAvatarInfo;

	private bool mIsApproval;
	private int mRequiredLevel = 1;
	private int mAvatar;

	private int mGuildPoint;
	private int mGuildPointToday;

	/// <summary>
	/// Comes from m_MemberCount. CountMember uses it only while mListMember is empty.
	/// </summary>
	private int mMemberQuantity;
	private int mMissionProgress;

	/// <summary>
	/// Never null. LoadJSON updates it in place, so references to War stay current.
	/// </summary>
	private JGuild.WarInfo mWarInfo = new JGuild.WarInfo ();

	/// <summary>
	/// Points into mListMember. It is reset to null each time a member list arrives.
	/// </summary>
	private JGuild.MemberInfo mMyInfo;

	private List<JGuild.MemberInfo> mListCandidate = new List<JGuild.MemberInfo>();
	private List<JGuild.MemberInfo> mListMember = new List<JGuild.MemberInfo>();

	public JGuild ()
	{
	}

	public JGuild (Dictionary<string, Object> data)
	{
		this.LoadJSON( data );
	}

	public JGuildAvatarInfo AvatarInfo
	{
		get
		{
			// Fetches again when nothing is cached or the cached index differs from mAvatar. If
			// the lookup returns null, each later read looks it up again.
			if (this.mAvatarInfo == null || this.mAvatar != this.mAvatarInfo._Index) 
			{
				this.mAvatarInfo = CDataManager.Instance.GetGuildAvatarInfo (mAvatar);
			}
			return this.mAvatarInfo;
		}
	}

	public string _ID
	{
		get{ return this.mID; }
	}
	public string Name
	{
		get{ return this.mName; }
	}
	public string LeaderID
	{
		get{ return this.mLeaderID; }
	}
	public string Notice
	{
		get{ return this.mNotice; }
	}
	public bool IsApproval
	{
		get{ return this.mIsApproval; }
	}
	public int GuildPoint
	{
		get{ return this.mGuildPoint; }
	}
	public int GuildPointToday
	{
		get{ return this.mGuildPointToday; }
	}
	public int RequiredLevel
	{
		get{ return this.mRequiredLevel; }
	}

	public int CountMember
	{
		get
		{
			// Only the summary count has loaded, with m_MemberCount 12: returns 12. Once a list of
			// 10 members loads: returns 10.
			return this.mListMember.Count > 0 ? this.mListMember.Count : this.mMemberQuantity;
		}
	}
	public int CountSenior
	{
		get
		{
			int count = 0;
			// Counts only loaded members whose role is exactly "senior". Returns 0 when no list
			// has loaded.
			for(int index = 0, max = this.mListMember.Count; index < max; ++index)
			{
				if(this.mListMember [index].Role == "senior")
				{
					++count;
				}
			}
			return count;
		}
	}

	public int CurrentMissionProgress
	{
		get{ return mMissionProgress; }
	}

	public JGuildTaskInfo CurrentMission
	{
		get
		{
			// Cached by ID, like AvatarInfo, so a changed mMissionID triggers a fresh lookup.
			if (mMissionInfo == null || mMissionInfo.ID != this.mMissionID) 
			{
				this.mMissionInfo = CDataManager.Instance.GetGuildTaskByID (this.mMissionID);
			}
			return this.mMissionInfo;
		}
	}
	public JGuildTaskInfo NextMission
	{
		get
		{
			// Reading CurrentMission first refreshes mMissionInfo, which the rest of the condition
			// reads. Checking the field alone could see a stale or null entry.
			if (this.CurrentMission != null && this.mMissionInfo.NextID != string.Empty) 
			{
				return CDataManager.Instance.GetGuildTaskByID (this.mMissionInfo.NextID);
			} 
			else
				return null;
		}
	}

	public JGuild.WarInfo War
	{
		get{ return this.mWarInfo; }
	}
	public JGuild.MemberInfo MyInfo
	{
		get{ return this.mMyInfo; }
	}

	public List<MemberInfo> ListMember
	{
		// Returns the live list. LoadJSON clears and refills this same list, and callers' changes
		// affect this guild.
		get{ return this.mListMember; }
	}

	public void ResetID ()
	{
		// Clears only the ID. The name, members and other fields keep their values.
		this.mID = string.Empty;
	}

	public string[] GetMemberIDs ()
	{
		int max = this.mListMember.Count;
		string[] array = new string[max];
		for (int index = 0; index < max; ++index) 
		{
			array [index] = this.mListMember [index]._ID;
		}
		return array;
	}
	public string[] GetCandidateIDs ()
	{
		int max = this.mListCandidate.Count;
		string[] array = new string[max];
		for (int index = 0; index < max; ++index) 
		{
			array [index] = this.mListCandidate [index]._ID;
		}
		return array;
	}
	/// <summary>
	/// A linear search that returns the first member with a matching ID, or null. Candidates are
	/// not searched.
	/// </summary>
	public JGuild.MemberInfo GetMember (string id)
	{
		for (int index = 0, max = this.mListMember.Count; index < max; ++index) 
		{
			if (this.mListMember [index]._ID == id) 
			{
				return this.mListMember [index];
			}
		}
		return null;
	}

	/// <summary>
	/// Each key is optional, and missing keys keep the earlier values. A null dictionary changes
	/// nothing. Wrong value types make the casts or Parse calls throw partway, leaving earlier
	/// fields already updated.
	/// </summary>
	public void LoadJSON( Dictionary<string, Object> data, bool isItMe = false )
	{
		if(data == null)
		{
			return;
		}
		if (data.ContainsKey ("_id")) {
			this.mID = data ["_id"].ToString ();
		}
		if (data.ContainsKey ("m_Leader")) {
			this.mLeaderID = data ["m_Leader"].ToString ();
		}
		if (data.ContainsKey ("m_Data")) 
		{
			Dictionary<string, Object> dataName = (Dictionary<string, Object>)data ["m_Data"];
			if (dataName.ContainsKey ("Name")) {
				this.mName = dataName ["Name"].ToString ();
			}
			if (dataName.ContainsKey ("Avatar")) {
				this.mAvatar = int.Parse( dataName ["Avatar"].ToString() );
			}
			if (dataName.ContainsKey ("GuildPoint")) {
				this.mGuildPoint = int.Parse( dataName ["GuildPoint"].ToString());
				// Emits the total every time the key is present, even when the value has not
				// changed.
				JUserProfile.Instance.Emit (JUserProfile.EProperties.GuildPoint, this.mGuildPoint);
			}
			if (dataName.ContainsKey ("@Notice")) {
				this.mNotice = dataName ["@Notice"].ToString ();
			}
			if (dataName.ContainsKey ("_IsApproval")) 
			{
				// bool.Parse accepts "true" or "false" in any letter case. Any other text throws
				// FormatException.
				this.mIsApproval = bool.Parse( dataName ["_IsApproval"].ToString());
			}
			if (dataName.ContainsKey ("_RequiredLevel")) 
			{
				this.mRequiredLevel = int.Parse( dataName ["_RequiredLevel"].ToString());
			}
			Dictionary<string, Object> stats;
			if (dataName.ContainsKey ("_Stat")) 
			{
				stats = (Dictionary<string, Object>)dataName ["_Stat"];
				if (stats.ContainsKey( "_daily" )) 
				{
					Dictionary<string, Object> daily = (Dictionary<string, Object>)stats ["_daily"];
					if (daily.ContainsKey ("GuildPoint")) 
					{
						this.mGuildPointToday = int.Parse( daily ["GuildPoint"].ToString());
					}
				}
			}

			if (dataName.ContainsKey ("ListTask")) 
			{
				List<Object> listMission = (List<Object>)dataName ["ListTask"];
				int max = listMission.Count;
				// Walks the tasks backward from the last entry. Each entry with an "_ID"
				// overwrites the mission ID, and its progress if it has one. The first entry
				// reached that is "doing" with an ID starting with 'q' stops the walk. With tasks
				// [.., q2 done, q3 doing], q3 is chosen at once.
				for (int index = max-1; index > 0; --index) 
				{
					stats = (Dictionary<string, Object>)listMission [index];
					if( stats.ContainsKey( "_ID" ))
					{
						this.mMissionID = stats["_ID"].ToString();

						if(stats.ContainsKey( "Count" ))
						{
							this.mMissionProgress = int.Parse( stats["Count"].ToString());;
						}
						if(stats.ContainsKey( "Status" ))
						{
							string status = stats["Status"].ToString();
						
							if( status == "doing" && this.mMissionID[ 0 ] == 'q')
							{
								break;
							}
						}
					}
				}

				// Keeps only IDs starting with 'q'. mMissionProgress is not reset when the ID is
				// cleared.
				if(string.IsNullOrEmpty(this.mMissionID) || this.mMissionID[ 0 ] != 'q')
				{
					this.mMissionID = string.Empty;
				}
			}

			if( dataName.ContainsKey("GW") )
			{
				stats = (Dictionary<string, Object>)dataName ["GW"];
				if (stats.ContainsKey ("Battle")) {
					// JGuildManager is notified before WarInfo loads the new battle data.
					JGuildManager.JustUpdatedGuildWar ();
					this.mWarInfo.LoadJSON ((Dictionary<string, Object>)stats ["Battle"]);
				}
			}
		}
		if (data.ContainsKey ("m_MemberCount")) 
		{
			this.mMemberQuantity = int.Parse( data ["m_MemberCount"].ToString());
		}
		if (data.ContainsKey ("m_MemberList")) 
		{
			List<System.Object> list = (List<Object>)data ["m_MemberList"];
			this.mMyInfo = null;
			string myID = JAccount.Instance.AccountID;
			int max = list.Count;
			this.mListMember.Clear ();
			for (int index = 0; index < max; ++index) {
				this.mListMember.Add (new JGuild.MemberInfo ((Dictionary< string, System.Object>)list [index]));
				// Only the first entry matching the account ID becomes mMyInfo. JustUpdated
				// therefore runs at most once per load, and only when that entry is found.
				if (this.mMyInfo == null && this.mListMember [this.mListMember.Count-1]._ID == myID) 
				{
					JGuildManager.JustUpdated ();
					this.mMyInfo = this.mListMember [this.mListMember.Count-1];
				}
			}
		}
		if (data.ContainsKey ("m_PendingList")) 
		{
			List<System.Object> list = (List<Object>)data ["m_PendingList"];
			int max = list.Count;
			// Candidates are replaced as a whole, and only when the key is present.
			this.mListCandidate.Clear ();
			for (int index = 0; index < max; ++index) 
			{
				this.mListCandidate.Add (new JGuild.MemberInfo ((Dictionary<string, System.Object>)list [index]));
			}
		}

		// Uses the profile's guild ID, not this object's mID. A profile guild ID of "g42" joins
		// room "guild_g42".
		if( isItMe == true && JUserProfile.Instance.Guild._ID != string.Empty )
		{
			JServerManager.Instance.ChatManager.JoinRoom("guild_"+ JUserProfile.Instance.Guild._ID);
		}
	}

	public class WarInfo
	{
		public WarInfo()
		{
			this._ID = string.Empty;
		}

		public string _ID{ get; private set; }
		public string State{ get; private set; }
		public long EndTime{ get; private set; }

		public void LoadJSON( Dictionary<string, Object> data )
		{
			// A null bid keeps the previous ID instead of clearing it.
			if (data.ContainsKey ("bid") && data ["bid"] != null) {
				this._ID = data ["bid"].ToString ();
			}
			if (data.ContainsKey ("state")) {
				this.State = data ["state"].ToString ();
			}
			if (data.ContainsKey ("end")) {
				this.EndTime = long.Parse (data ["end"].ToString ());
			}
		}

		/// <summary>
		/// Sets State to "playing" only when the ID is non-empty and the end time is later than the
		/// server's current time. Otherwise State keeps its earlier value.
		/// </summary>
		public void ManualUpdate(string id, long endtime)
		{
			this._ID = id;
			this.EndTime = endtime;
			if( this._ID != string.Empty && this.EndTime > JTimeManager.GetServerTimeNow() )
			{
				this.State = "playing";
			}
		}
	}

	public class MemberInfo
	{
		public MemberInfo (Dictionary<string, Object> data)
		{
			if (data.ContainsKey ("jid")) {
				this._ID = data ["jid"].ToString ();
			}
			if (data.ContainsKey ("role")) {
				this.Role = data ["role"].ToString ();
			}
			if (data.ContainsKey ("data")) {
				Dictionary<string, Object> infos = (Dictionary<string, Object>)data ["data"];
				if (infos.ContainsKey ("_lastActiveTime")) {
					this.LastActiveTime = long.Parse (infos ["_lastActiveTime"].ToString ());
				}
				// The fallback of 1 applies only when "data" is present. Without "data", Level
				// stays 0.
				if (infos.ContainsKey ("Level") && infos ["Level"] != null) {
					this.Level = int.Parse (infos ["Level"].ToString ());
				} else {
					this.Level = 1;
				}
				if (infos.ContainsKey ("History")) {
					// ListHistory stays null when there is no "History" key. Callers must check
					// it, as the history methods do.
					if (this.ListHistory == null) {
						this.ListHistory = new List<MemberHistory> ();
					} else {
						this.ListHistory.Clear ();
					}
					List<Object> list = (List<Object>)infos ["History"];
					for (int index = 0, max = list.Count; index < max; ++index) {
						this.ListHistory.Add (new MemberHistory ((Dictionary<string, Object>)list [index]));
					}
				}
			}
		}

		public string _ID{ get; private set; }
		public string Role{ get; private set; }

		public long LastActiveTime { get; private set; }
		public int Level{ get; private set; }

		public List<JGuild.MemberHistory> ListHistory{ get; private set; }
	
		public string GetRoleName()
		{
			// Any role other than "admin" or "senior", including null, maps to the junior label.
			if (this.Role == "admin") 
			{
				return CLanguageManager.LoadKey ("_g_txtAdmin");
			} 
			else if (this.Role == "senior") 
			{
				return CLanguageManager.LoadKey ("_g_txtSenior");
			}
			return CLanguageManager.LoadKey ("_g_txtJunior");
		}

		public JGuild.MemberHistory GetTodayHistory()
		{
			// Only the first history entry is examined. It counts as today's entry if its time is
			// after the boundary from MillisecondsSinceBeginDayInUTC(0). It also counts if its
			// time is 0 and someone has wished it.
			if (this.ListHistory != null && this.ListHistory.Count > 0) 
			{
				DateTime dtHistory = JSystem.FromMillisecondsSinceUnixEpoch (this.ListHistory [0].ActiveTime);
				DateTime dtBegin = JSystem.MillisecondsSinceBeginDayInUTC (0);
				if ( dtHistory > dtBegin || ((this.ListHistory [0].ActiveTime == 0) && this.ListHistory [0].WasWishedByUserID != string.Empty)) 
				{
					return this.ListHistory [0];
				}
			}
			return null;
		}
		public JGuild.MemberHistory GetHistory(int beforeDays = 0 )
		{
			if (beforeDays == 0) {
				return this.GetTodayHistory ();
			}

			if (this.ListHistory != null) 
			{
				int max = this.ListHistory.Count;
				// Searches the window from the offset -beforeDays*86400000 up to, but not
				// including, the offset one day later. For beforeDays 2 the offsets are -172800000
				// and -86400000. The product is int arithmetic, so beforeDays must be at most 24.
				// The first matching entry in list order is returned.
				DateTime dtBefore = JSystem.MillisecondsSinceBeginDayInUTC (-beforeDays * 86400000);
				DateTime dtAfter = JSystem.MillisecondsSinceBeginDayInUTC ((-beforeDays + 1) * 86400000);
				for (int index = 0; index < max; ++index) 
				{
					if(this.ListHistory[ index ] != null)
					{
						DateTime dtHistory = JSystem.FromMillisecondsSinceUnixEpoch (this.ListHistory [index].ActiveTime);
						if (dtBefore <= dtHistory && dtHistory < dtAfter) 
						{
							return this.ListHistory [index];
						}
					}
				}
			}
			return null;
		}

		public bool IsMe()
		{
			// Compares the member ID with the signed-in account's ID.
			return this._ID == JAccount.Instance.AccountID;
		}
	}

	public class MemberHistory
	{
		public MemberHistory(Dictionary< string, Object> data )
		{
			// With null data, the strings stay null and the flags stay false, unlike the
			// empty-string defaults below.
			if(data == null)
			{
				this.ActiveTime = 0;
				this.GuildPoint = 0;
				return;
			}

			// A missing "_at" or "gp" leaves 0, which GetTodayHistory reads as an entry with no
			// activity time.
			if (data.ContainsKey ("_at")) {
				this.ActiveTime = long.Parse (data ["_at"].ToString ());
			}
			if (data.ContainsKey ("gp")) {
				this.GuildPoint = int.Parse (data ["gp"].ToString ());
			}

			if (data.ContainsKey ("w"))
			{
				this.WishUserID = data ["w"].ToString ();
			}
			else
			{
				this.WishUserID = string.Empty;
			}

			if (data.ContainsKey ("w_lv"))
			{
				this.WishLevel = int.Parse( data ["w_lv"].ToString() );
			}
			else
			{
				this.WishLevel = 0;
			}

			if (data.ContainsKey ("w_by"))
			{
				this.WasWishedByUserID = data ["w_by"].ToString ();
			}
			else
			{
				this.WasWishedByUserID = string.Empty;
			}

			if (data.ContainsKey ("w_by_lv"))
			{
				this.WasWishedByLevel = int.Parse( data ["w_by_lv"].ToString() );
			}
			else
			{
				this.WasWishedByLevel = 0;
			}

			if (data.ContainsKey ("receive")) 
			{
				this.IsReceived = bool.Parse (data ["receive"].ToString ());
			}
			else
			{
				this.IsReceived = false;
			}
			if (data.ContainsKey ("reply")) 
			{
				this.IsReplied = bool.Parse (data ["reply"].ToString ());
			}
			else
			{
				this.IsReplied = false;
			}

			if (data.ContainsKey ("wtic")) 
			{
				this.GuildWish = int.Parse (data ["wtic"].ToString ());
			} 
			else 
			{
				this.GuildWish = 0;
			}

			if (data.ContainsKey ("rtic")) 
			{
				this.GuildReply = int.Parse (data ["rtic"].ToString ());
			} 
			else 
			{
				this.GuildReply = 0;
			}
		}

		public long ActiveTime {get;private set;}
		public int GuildPoint {get;private set;}
		public string WishUserID {get;private set;}
		public int WishLevel {get;private set;}
		public string WasWishedByUserID {get;private set;}
		public int WasWishedByLevel {get;private set;}
		public bool IsReceived {get;private set;}
		public bool IsReplied {get;private set;}
		public int GuildWish {get;private set;}
		public int GuildReply {get;private set;}
	}
}
