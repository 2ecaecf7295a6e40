/*
 * Holds the state of one guild war parsed from server dictionaries: own members, enemy members,
 * the attack log, guild totals, the current assault match and the battle history. LoadJSON
 * replaces each section only when its key is present, then notifies the JUserProfile guild war
 * record and JGuildManager. LoadMatch and LoadBattleHistory update the match and the history
 * separately. Members are found by slot index or by ID, and log entries are filtered by attacker
 * or defender slot. MatchInfo reads star values through the global JUserProfile.Instance.GuildWar,
 * not through the instance that holds it.
 */
using System.Collections.Generic;
using System;

public class JGuildWar
{
	/// <summary>
	/// One member of the player's own guild, built from an Attack entry whose key is the member's
	/// ID. The index, AtkTicket, buyCount and currentStar keys become Index, Ticket, Buy and
	/// CurrentStar, each 0 when missing.
	/// </summary>
	public class MyMemberInfo
	{
		public string _ID
		{
			get;
			private set;
		}

		public int Index
		{
			get;
			private set;
		}

		public int Ticket
		{
			get;
			private set;
		}

		public int Buy
		{
			get;
			private set;
		}

		public int CurrentStar
		{
			get;
			private set;
		}

		public MyMemberInfo(string id, Dictionary<string, object> data)
		{
			this._ID = id;
			if (data.ContainsKey("index"))
			{
				this.Index = int.Parse(data["index"].ToString());
			}
			if (data.ContainsKey("AtkTicket"))
			{
				this.Ticket = int.Parse(data["AtkTicket"].ToString());
			}
			if (data.ContainsKey("buyCount"))
			{
				this.Buy = int.Parse(data["buyCount"].ToString());
			}
			if (data.ContainsKey("currentStar"))
			{
				this.CurrentStar = int.Parse(data["currentStar"].ToString());
			}
		}
	}

	/// <summary>
	/// One defending member of the enemy guild. The stargroup key is read into Star and the block
	/// list into WinnerIDs.
	/// </summary>
	public class EnemyMemberInfo
	{
		public string _ID
		{
			get;
			private set;
		}

		public string Status
		{
			get;
			private set;
		}

		public string[] WinnerIDs
		{
			get;
			private set;
		}

		public int Index
		{
			get;
			private set;
		}

		public int Star
		{
			get;
			private set;
		}

		public int TotalStar
		{
			get;
			private set;
		}

		public int CurrentStar
		{
			get;
			private set;
		}

		public JAssaultEnemyInfo AssaultInfo
		{
			get;
			private set;
		}

		public EnemyMemberInfo(string id, Dictionary<string, object> data)
		{
			this._ID = id;
			this.AssaultInfo = null;
			if (data.ContainsKey("index"))
			{
				this.Index = int.Parse(data["index"].ToString());
			}
			if (data.ContainsKey("stargroup"))
			{
				this.Star = int.Parse(data["stargroup"].ToString());
			}
			if (data.ContainsKey("totalStar"))
			{
				this.TotalStar = int.Parse(data["totalStar"].ToString());
			}
			if (data.ContainsKey("currentStar"))
			{
				this.CurrentStar = int.Parse(data["currentStar"].ToString());
			}
			if (data.ContainsKey("status"))
			{
				this.Status = data["status"].ToString();
			}
			// WinnerIDs is null rather than empty when there is no block list, and CheckWinner
			// treats that as having no winners.
			if (data.ContainsKey("block"))
			{
				List<object> list = (List<object>)data["block"];
				this.WinnerIDs = new string[list.Count];
				for (int i = 0; i < this.WinnerIDs.Length; i++)
				{
					this.WinnerIDs[i] = list[i].ToString();
				}
			}
			else
			{
				this.WinnerIDs = null;
			}
		}

		/// <summary>
		/// Replaces any earlier assault info with a new object built from data. AssaultInfo stays
		/// null until this is called.
		/// </summary>
		public void SetAssaultInfo(Dictionary<string, object> data)
		{
			this.AssaultInfo = new JAssaultEnemyInfo(data);
		}

		/// <summary>
		/// Returns true when id appears in WinnerIDs by ordinal string comparison. Returns false
		/// for a null list or when nothing matches.
		/// </summary>
		public bool CheckWinner(string id)
		{
			if (this.WinnerIDs != null)
			{
				for (int i = 0; i < this.WinnerIDs.Length; i++)
				{
					if (this.WinnerIDs[i] == id)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// One attack log entry linking an attacker slot (indexA) and a defender slot (indexB) with a
	/// time and a status string.
	/// </summary>
	public class MatchInfo
	{
		public int AttackerIndex
		{
			get;
			private set;
		}

		public int DefenderIndex
		{
			get;
			private set;
		}

		public long Time
		{
			get;
			private set;
		}

		public string Result
		{
			get;
			private set;
		}

		public MatchInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey("time"))
			{
				this.Time = long.Parse(data["time"].ToString());
			}
			if (data.ContainsKey("indexA"))
			{
				this.AttackerIndex = int.Parse(data["indexA"].ToString());
			}
			if (data.ContainsKey("indexB"))
			{
				this.DefenderIndex = int.Parse(data["indexB"].ToString());
			}
			if (data.ContainsKey("status"))
			{
				this.Result = data["status"].ToString();
			}
		}

		/// <summary>
		/// Returns the Star of the enemy at DefenderIndex, looked up through
		/// JUserProfile.Instance.GuildWar, or 1 when that enemy is not found there. The result is
		/// correct only when that global instance holds the same war as this log entry.
		/// </summary>
		public int GetDefenderStar()
		{
			JGuildWar.EnemyMemberInfo enemyMember = JUserProfile.Instance.GuildWar.GetEnemyMember(this.DefenderIndex);
			if (enemyMember != null)
			{
				return enemyMember.Star;
			}
			return 1;
		}
	}

	/// <summary>
	/// Pairs a member ID with the achievement text taken from one AttackInfo or DefendInfo entry.
	/// </summary>
	public class MemberAchivement
	{
		public string ID
		{
			get;
			private set;
		}

		public string Achivement
		{
			get;
			private set;
		}

		public MemberAchivement(string id, string achivement)
		{
			this.ID = id;
			this.Achivement = achivement;
		}
	}

	/// <summary>
	/// One past battle. LostStar is stored as CurrentStar and atkBattleScore as AttackerPoint.
	/// Attackers and Defenders stay null when their key is absent, and their entries follow the
	/// dictionary's enumeration order.
	/// </summary>
	public class HistoryInfo
	{
		public string AttackerID
		{
			get;
			private set;
		}

		public string DefenderID
		{
			get;
			private set;
		}

		public string AttackerName
		{
			get;
			private set;
		}

		public string DefenderName
		{
			get;
			private set;
		}

		public long Time
		{
			get;
			private set;
		}

		public int TotalStar
		{
			get;
			private set;
		}

		public int CurrentStar
		{
			get;
			private set;
		}

		public int AttackerPoint
		{
			get;
			private set;
		}

		public List<JGuildWar.MemberAchivement> Attackers
		{
			get;
			private set;
		}

		public List<JGuildWar.MemberAchivement> Defenders
		{
			get;
			private set;
		}

		public HistoryInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey("time"))
			{
				this.Time = long.Parse(data["time"].ToString());
			}
			if (data.ContainsKey("idA"))
			{
				this.AttackerID = data["idA"].ToString();
			}
			if (data.ContainsKey("idB"))
			{
				this.DefenderID = data["idB"].ToString();
			}
			if (data.ContainsKey("nameA"))
			{
				this.AttackerName = data["nameA"].ToString();
			}
			if (data.ContainsKey("nameB"))
			{
				this.DefenderName = data["nameB"].ToString();
			}
			if (data.ContainsKey("TotalStar"))
			{
				this.TotalStar = int.Parse(data["TotalStar"].ToString());
			}
			if (data.ContainsKey("LostStar"))
			{
				this.CurrentStar = int.Parse(data["LostStar"].ToString());
			}
			if (data.ContainsKey("atkBattleScore"))
			{
				this.AttackerPoint = int.Parse(data["atkBattleScore"].ToString());
			}
			if (data.ContainsKey("AttackInfo"))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>)data["AttackInfo"];
				if (this.Attackers == null)
				{
					this.Attackers = new List<JGuildWar.MemberAchivement>();
				}
				else
				{
					this.Attackers.Clear();
				}
				foreach (KeyValuePair<string, object> current in dictionary)
				{
					this.Attackers.Add(new JGuildWar.MemberAchivement(current.Key, current.Value.ToString()));
				}
			}
			if (data.ContainsKey("DefendInfo"))
			{
				Dictionary<string, object> dictionary2 = (Dictionary<string, object>)data["DefendInfo"];
				if (this.Defenders == null)
				{
					this.Defenders = new List<JGuildWar.MemberAchivement>();
				}
				else
				{
					this.Defenders.Clear();
				}
				foreach (KeyValuePair<string, object> current2 in dictionary2)
				{
					this.Defenders.Add(new JGuildWar.MemberAchivement(current2.Key, current2.Value.ToString()));
				}
			}
		}
	}

	private string mID = string.Empty;

	private string mMyGuildName;

	private string mEnemyGuildName;

	private long mEndTime;

	private int mTotalStar;

	private int mCurrentStar;

	/// <summary>
	/// Null until a History object with a Checkpoint list is loaded.
	/// </summary>
	private int[] mCheckpoints;

	private List<JGuildWar.MyMemberInfo> mListMyMember = new List<JGuildWar.MyMemberInfo>();

	private List<JGuildWar.EnemyMemberInfo> mListEnemyMember = new List<JGuildWar.EnemyMemberInfo>();

	private List<JGuildWar.MatchInfo> mListMatch = new List<JGuildWar.MatchInfo>();

	private List<JGuildWar.HistoryInfo> mListHistory = new List<JGuildWar.HistoryInfo>();

	/// <summary>
	/// The entry in mListMyMember whose ID matches the logged-in account, or null when the player
	/// is not among the attackers.
	/// </summary>
	private JGuildWar.MyMemberInfo mMyInfo;

	/// <summary>
	/// Set only by callers through TargetEnemyMember. Nothing in this class assigns or clears it,
	/// so it survives LoadJSON and Clear.
	/// </summary>
	private JGuildWar.EnemyMemberInfo mTargetEnemyMember;

	private JAssaultMatch mMatchData;

	public string _ID
	{
		get
		{
			return this.mID;
		}
	}

	public string MyGuildName
	{
		get
		{
			return this.mMyGuildName;
		}
	}

	public string EnemyGuildName
	{
		get
		{
			return this.mEnemyGuildName;
		}
	}

	public long EndTime
	{
		get
		{
			return this.mEndTime;
		}
	}

	public int TotalStar
	{
		get
		{
			return this.mTotalStar;
		}
	}

	public int CurrentStar
	{
		get
		{
			return this.mCurrentStar;
		}
	}

	public int[] Checkpoints
	{
		get
		{
			return this.mCheckpoints;
		}
	}

	public List<JGuildWar.MyMemberInfo> ListMyMember
	{
		get
		{
			return this.mListMyMember;
		}
	}

	public List<JGuildWar.EnemyMemberInfo> ListEnemyMember
	{
		get
		{
			return this.mListEnemyMember;
		}
	}

	public List<JGuildWar.HistoryInfo> ListHistory
	{
		get
		{
			return this.mListHistory;
		}
	}

	public JGuildWar.MyMemberInfo MyInfo
	{
		get
		{
			return this.mMyInfo;
		}
	}

	public JGuildWar.EnemyMemberInfo TargetEnemyMember
	{
		get
		{
			return this.mTargetEnemyMember;
		}
		set
		{
			this.mTargetEnemyMember = value;
		}
	}

	public JAssaultMatch MatchData
	{
		get
		{
			return this.mMatchData;
		}
	}

	public JGuildWar()
	{
	}

	public JGuildWar(Dictionary<string, object> data)
	{
		this.LoadJSON(data);
	}

	/// <summary>
	/// Resets only the war ID. Members, log, history and match data are kept.
	/// </summary>
	public void Clear()
	{
		this.mID = string.Empty;
	}

	/// <summary>
	/// Returns own member IDs followed by enemy member IDs in list order, with duplicates kept.
	/// With 3 own and 2 enemy members the array has 5 entries: positions 0 to 2 are own members and
	/// 3 to 4 are enemies.
	/// </summary>
	public string[] GetAllMemberIDs()
	{
		int count = this.mListMyMember.Count;
		int count2 = this.mListEnemyMember.Count;
		string[] array = new string[count + count2];
		int num = 0;
		for (int i = 0; i < count; i++)
		{
			array[num++] = this.mListMyMember[i]._ID;
		}
		for (int j = 0; j < count2; j++)
		{
			array[num++] = this.mListEnemyMember[j]._ID;
		}
		return array;
	}

	/// <summary>
	/// First tries the list position equal to index, which succeeds when members are stored in
	/// Index order; otherwise it scans for a matching Index. With Index values [0, 2, 1], index 2
	/// misses the fast path because position 2 holds Index 1, and the scan finds it at position 1.
	/// Returns null when no member has that index, including for negative indexes.
	/// </summary>
	public JGuildWar.MyMemberInfo GetMyMember(int index)
	{
		int count = this.mListMyMember.Count;
		if (index >= 0 && index < this.mListMyMember.Count && this.mListMyMember[index].Index == index)
		{
			return this.mListMyMember[index];
		}
		for (int i = 0; i < count; i++)
		{
			if (this.mListMyMember[i].Index == index)
			{
				return this.mListMyMember[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search by member ID that returns the first match or null.
	/// </summary>
	public JGuildWar.MyMemberInfo GetMyMember(string id)
	{
		for (int i = this.mListMyMember.Count, j = 0; j < i; j++)
		{
			if (this.mListMyMember[j]._ID == id)
			{
				return this.mListMyMember[j];
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the same fast path and fallback scan as GetMyMember(int), over the enemy list.
	/// </summary>
	public JGuildWar.EnemyMemberInfo GetEnemyMember(int index)
	{
		int count = this.mListEnemyMember.Count;
		if (index >= 0 && index < this.mListEnemyMember.Count && this.mListEnemyMember[index].Index == index)
		{
			return this.mListEnemyMember[index];
		}
		for (int i = 0; i < count; i++)
		{
			if (this.mListEnemyMember[i].Index == index)
			{
				return this.mListEnemyMember[i];
			}
		}
		return null;
	}

	public JGuildWar.EnemyMemberInfo GetEnemyMember(string id)
	{
		for (int i = this.mListEnemyMember.Count, j = 0; j < i; j++)
		{
			if (this.mListEnemyMember[j]._ID == id)
			{
				return this.mListEnemyMember[j];
			}
		}
		return null;
	}

	/// <summary>
	/// Collects every log entry in which this own-member slot was the attacker, into a new list in
	/// log order. The list is empty when there are none.
	/// </summary>
	public List<JGuildWar.MatchInfo> GetMyMemberMatchs(int index)
	{
		List<JGuildWar.MatchInfo> list = new List<JGuildWar.MatchInfo>();
		for (int i = this.mListMatch.Count, j = 0; j < i; j++)
		{
			if (this.mListMatch[j].AttackerIndex == index)
			{
				list.Add(this.mListMatch[j]);
			}
		}
		return list;
	}

	/// <summary>
	/// Collects every log entry in which this enemy slot was the defender, into a new list in log
	/// order.
	/// </summary>
	public List<JGuildWar.MatchInfo> GetEnemyMemberMatchs(int index)
	{
		List<JGuildWar.MatchInfo> list = new List<JGuildWar.MatchInfo>();
		for (int i = this.mListMatch.Count, j = 0; j < i; j++)
		{
			if (this.mListMatch[j].DefenderIndex == index)
			{
				list.Add(this.mListMatch[j]);
			}
		}
		return list;
	}

	/// <summary>
	/// Only sections whose keys are present are replaced. Absent sections keep their earlier data,
	/// so a partial update leaves the rest intact.
	/// </summary>
	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("id"))
		{
			this.mID = data["id"].ToString();
		}
		if (data.ContainsKey("_end"))
		{
			this.mEndTime = long.Parse(data["_end"].ToString());
		}
		if (data.ContainsKey("Attack"))
		{
			Dictionary<string, object> dictionary = (Dictionary<string, object>)data["Attack"];
			// MyInfo is reset together with the member list, so it never points at a member from
			// an earlier load. The first member whose key equals JAccount's AccountID becomes
			// MyInfo.
			this.mMyInfo = null;
			this.mListMyMember.Clear();
			foreach (KeyValuePair<string, object> current in dictionary)
			{
				JGuildWar.MyMemberInfo item = new JGuildWar.MyMemberInfo(current.Key, (Dictionary<string, object>)current.Value);
				this.mListMyMember.Add(item);
				if (this.mMyInfo == null && item._ID == JAccount.Instance.AccountID)
				{
					this.mMyInfo = item;
				}
			}
		}
		if (data.ContainsKey("Defend"))
		{
			Dictionary<string, object> dictionary2 = (Dictionary<string, object>)data["Defend"];
			this.mListEnemyMember.Clear();
			foreach (KeyValuePair<string, object> current2 in dictionary2)
			{
				this.mListEnemyMember.Add(new JGuildWar.EnemyMemberInfo(current2.Key, (Dictionary<string, object>)current2.Value));
			}
		}
		if (data.ContainsKey("Log"))
		{
			List<object> list = (List<object>)data["Log"];
			this.mListMatch.Clear();
			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				this.mListMatch.Add(new JGuildWar.MatchInfo((Dictionary<string, object>)list[i]));
			}
		}
		// Guild-wide totals come from the History object. nameA is taken as this side's guild name
		// and nameB as the enemy's, and LostStar is stored as CurrentStar.
		if (data.ContainsKey("History"))
		{
			Dictionary<string, object> dictionary3 = (Dictionary<string, object>)data["History"];
			if (dictionary3.ContainsKey("nameA"))
			{
				this.mMyGuildName = dictionary3["nameA"].ToString();
			}
			if (dictionary3.ContainsKey("nameB"))
			{
				this.mEnemyGuildName = dictionary3["nameB"].ToString();
			}
			if (dictionary3.ContainsKey("TotalStar"))
			{
				this.mTotalStar = int.Parse(dictionary3["TotalStar"].ToString());
			}
			if (dictionary3.ContainsKey("LostStar"))
			{
				this.mCurrentStar = int.Parse(dictionary3["LostStar"].ToString());
			}
			if (dictionary3.ContainsKey("Checkpoint"))
			{
				List<object> list2 = (List<object>)dictionary3["Checkpoint"];
				this.mCheckpoints = new int[list2.Count];
				for (int j = 0; j < this.mCheckpoints.Length; j++)
				{
					this.mCheckpoints[j] = int.Parse(list2[j].ToString());
				}
			}
		}
		// Runs after every load, including the one from the constructor and loads with no
		// recognised keys. It passes the current ID and end time even when data did not contain
		// them.
		JUserProfile.Instance.Guild.War.ManualUpdate(this.mID, this.mEndTime);
		JGuildManager.JustUpdatedGuildWar();
	}

	/// <summary>
	/// A null argument drops the match data. Otherwise an existing match is reloaded in place, so
	/// references already held to it see the new values. A new match object is created only when
	/// none exists.
	/// </summary>
	public void LoadMatch(Dictionary<string, object> data = null)
	{
		if (data == null)
		{
			this.mMatchData = null;
		}
		else if (this.MatchData == null)
		{
			this.mMatchData = new JAssaultMatch(data);
		}
		else
		{
			this.mMatchData.LoadJSON(data);
		}
	}

	/// <summary>
	/// Always empties the history first, so calling with null or no argument clears it. Entries are
	/// then rebuilt in list order, and each item must be a dictionary or the cast throws.
	/// </summary>
	public void LoadBattleHistory(List<object> list = null)
	{
		this.mListHistory.Clear();
		if (list != null)
		{
			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				this.mListHistory.Add(new JGuildWar.HistoryInfo((Dictionary<string, object>)list[i]));
			}
		}
	}
}
