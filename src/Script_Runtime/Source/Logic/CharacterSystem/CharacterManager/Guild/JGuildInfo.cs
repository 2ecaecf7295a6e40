/*
 * Parses guild settings from a JSON-derived dictionary tree into read-only objects: base limits
 * with rename costs, war costs, and per-level wish and reply entries. LoadJSON is the entry point
 * and hands each sub-dictionary to the matching nested constructor. Each constructor copies only
 * the keys that are present, so a missing key leaves 0 or null. Wish and reply entries are later
 * looked up by their _Level. GetGuildPointTargets builds a sorted, cached array from the
 * separately loaded guild task table.
 */
using System.Collections.Generic;
using System;

public class JGuildInfo
{
	/// <summary>
	/// Numbers arrive as boxed objects of unknown type, so each one is turned into text and parsed
	/// with int.Parse. That call throws if the text is not a whole number within int range.
	/// </summary>
	public class BaseInfo
	{
		public int CreateDiamond
		{
			get;
			private set;
		}

		public int MaxMember
		{
			get;
			private set;
		}

		public int MaxSenior
		{
			get;
			private set;
		}

		public int MemberMaxPointPerDay
		{
			get;
			private set;
		}

		public JGuildInfo.RenameInfo Rename
		{
			get;
			private set;
		}

		public BaseInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey("CreateDiamond"))
			{
				this.CreateDiamond = int.Parse(data["CreateDiamond"].ToString());
			}
			if (data.ContainsKey("MaxMember"))
			{
				this.MaxMember = int.Parse(data["MaxMember"].ToString());
			}
			if (data.ContainsKey("MaxSenior"))
			{
				this.MaxSenior = int.Parse(data["MaxSenior"].ToString());
			}
			if (data.ContainsKey("MemberMaxPointPerDay"))
			{
				this.MemberMaxPointPerDay = int.Parse(data["MemberMaxPointPerDay"].ToString());
			}
			// Rename stays null unless a Rename sub-object is present, so callers reading
			// Base.Rename must check for null. The cast throws if Rename is not a dictionary.
			if (data.ContainsKey("Rename"))
			{
				this.Rename = new JGuildInfo.RenameInfo((Dictionary<string, object>)data["Rename"]);
			}
		}
	}

	/// <summary>
	/// Holds the requirements read from the Rename object nested under Base. Each of the three
	/// values stays 0 when its key is absent.
	/// </summary>
	public class RenameInfo
	{
		public int GuildLevel
		{
			get;
			private set;
		}

		public int GuildPoint
		{
			get;
			private set;
		}

		public int Diamond
		{
			get;
			private set;
		}

		public RenameInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey("GuildLevel"))
			{
				this.GuildLevel = int.Parse(data["GuildLevel"].ToString());
			}
			if (data.ContainsKey("GuildPoint"))
			{
				this.GuildPoint = int.Parse(data["GuildPoint"].ToString());
			}
			if (data.ContainsKey("Diamond"))
			{
				this.Diamond = int.Parse(data["Diamond"].ToString());
			}
		}
	}

	/// <summary>
	/// The register cost sits one level deeper, under Register.GuildPoint. The extra attack costs
	/// come as a list that is parsed element by element into an array.
	/// </summary>
	public class WarInfo
	{
		public int RegisterGuildPoint
		{
			get;
			private set;
		}

		public int FreeAttack
		{
			get;
			private set;
		}

		public int[] DiamondForExtraAttacks
		{
			get;
			private set;
		}

		public WarInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey("Register"))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>)data["Register"];
				if (dictionary.ContainsKey("GuildPoint"))
				{
					this.RegisterGuildPoint = int.Parse(dictionary["GuildPoint"].ToString());
				}
			}
			if (data.ContainsKey("FreeAttack"))
			{
				this.FreeAttack = int.Parse(data["FreeAttack"].ToString());
			}
			if (data.ContainsKey("DiamondForExtraAttacks"))
			{
				// The cast expects a List<object> and throws InvalidCastException for any other
				// shape. The array keeps the list's order, which GetDiamondForExtraAttack indexes
				// by turn.
				List<object> list = (List<object>)data["DiamondForExtraAttacks"];
				this.DiamondForExtraAttacks = new int[list.Count];
				for (int i = 0; i < this.DiamondForExtraAttacks.Length; i++)
				{
					this.DiamondForExtraAttacks[i] = int.Parse(list[i].ToString());
				}
			}
		}

		/// <summary>
		/// Returns the diamond cost for an extra attack by turn number, reusing the last entry for
		/// any turn past the end. For costs [5, 10, 20], turn 1 gives 10, and turn 7 is clamped to
		/// index 2 and gives 20. DiamondForExtraAttacks must have been loaded from a War object
		/// that had that key.
		/// </summary>
		public int GetDiamondForExtraAttack(int turn)
		{
			if (turn >= this.DiamondForExtraAttacks.Length)
			{
				turn = this.DiamondForExtraAttacks.Length - 1;
			}
			return this.DiamondForExtraAttacks[turn];
		}
	}

	/// <summary>
	/// One wish entry keyed by _Level. Price, MyReward, ReplyReward and PartnerReward are nested
	/// objects whose sub-keys are flattened into separate properties. Each property is 0 when
	/// either its outer or its inner key is missing.
	/// </summary>
	public class WishInfo
	{
		public int _Level
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			private set;
		}

		public string Avatar
		{
			get;
			private set;
		}

		public int PriceGold
		{
			get;
			private set;
		}

		public int PriceDiamond
		{
			get;
			private set;
		}

		public int MyRewardEnergy
		{
			get;
			private set;
		}

		public int MyRewardGuildPoint
		{
			get;
			private set;
		}

		public int ReplyRewardEnergy
		{
			get;
			private set;
		}

		public int PartnerRewardGold
		{
			get;
			private set;
		}

		public int PartnerRewardDiamond
		{
			get;
			private set;
		}

		public WishInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey("_Level"))
			{
				this._Level = int.Parse(data["_Level"].ToString());
			}
			if (data.ContainsKey("Name"))
			{
				this.Name = data["Name"].ToString();
			}
			if (data.ContainsKey("Avatar"))
			{
				this.Avatar = data["Avatar"].ToString();
			}
			if (data.ContainsKey("Price"))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>)data["Price"];
				if (dictionary.ContainsKey("Gold"))
				{
					this.PriceGold = int.Parse(dictionary["Gold"].ToString());
				}
				if (dictionary.ContainsKey("Diamond"))
				{
					this.PriceDiamond = int.Parse(dictionary["Diamond"].ToString());
				}
			}
			if (data.ContainsKey("MyReward"))
			{
				Dictionary<string, object> dictionary2 = (Dictionary<string, object>)data["MyReward"];
				if (dictionary2.ContainsKey("Energy"))
				{
					this.MyRewardEnergy = int.Parse(dictionary2["Energy"].ToString());
				}
				if (dictionary2.ContainsKey("GuildPoint"))
				{
					this.MyRewardGuildPoint = int.Parse(dictionary2["GuildPoint"].ToString());
				}
			}
			if (data.ContainsKey("ReplyReward"))
			{
				Dictionary<string, object> dictionary3 = (Dictionary<string, object>)data["ReplyReward"];
				if (dictionary3.ContainsKey("Energy"))
				{
					this.ReplyRewardEnergy = int.Parse(dictionary3["Energy"].ToString());
				}
			}
			if (data.ContainsKey("PartnerReward"))
			{
				Dictionary<string, object> dictionary4 = (Dictionary<string, object>)data["PartnerReward"];
				if (dictionary4.ContainsKey("Gold"))
				{
					this.PartnerRewardGold = int.Parse(dictionary4["Gold"].ToString());
				}
				if (dictionary4.ContainsKey("Diamond"))
				{
					this.PartnerRewardDiamond = int.Parse(dictionary4["Diamond"].ToString());
				}
			}
		}
	}

	/// <summary>
	/// Same layout as WishInfo for level, name, avatar and price. Its MyReward also carries
	/// RaidTicket, and it has no reply or partner rewards.
	/// </summary>
	public class ReplyInfo
	{
		public int _Level
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			private set;
		}

		public string Avatar
		{
			get;
			private set;
		}

		public int PriceGold
		{
			get;
			private set;
		}

		public int PriceDiamond
		{
			get;
			private set;
		}

		public int MyRewardEnergy
		{
			get;
			private set;
		}

		public int MyRewardRaidTicket
		{
			get;
			private set;
		}

		public int MyRewardGuildPoint
		{
			get;
			private set;
		}

		public ReplyInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey("_Level"))
			{
				this._Level = int.Parse(data["_Level"].ToString());
			}
			if (data.ContainsKey("Name"))
			{
				this.Name = data["Name"].ToString();
			}
			if (data.ContainsKey("Avatar"))
			{
				this.Avatar = data["Avatar"].ToString();
			}
			if (data.ContainsKey("Price"))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>)data["Price"];
				if (dictionary.ContainsKey("Gold"))
				{
					this.PriceGold = int.Parse(dictionary["Gold"].ToString());
				}
				if (dictionary.ContainsKey("Diamond"))
				{
					this.PriceDiamond = int.Parse(dictionary["Diamond"].ToString());
				}
			}
			if (data.ContainsKey("MyReward"))
			{
				Dictionary<string, object> dictionary2 = (Dictionary<string, object>)data["MyReward"];
				if (dictionary2.ContainsKey("Energy"))
				{
					this.MyRewardEnergy = int.Parse(dictionary2["Energy"].ToString());
				}
				if (dictionary2.ContainsKey("RaidTicket"))
				{
					this.MyRewardRaidTicket = int.Parse(dictionary2["RaidTicket"].ToString());
				}
				if (dictionary2.ContainsKey("GuildPoint"))
				{
					this.MyRewardGuildPoint = int.Parse(dictionary2["GuildPoint"].ToString());
				}
			}
		}
	}

	/// <summary>
	/// Stays null until LoadJSON sees a Base key, so the Base property can return null.
	/// </summary>
	private JGuildInfo.BaseInfo mBase;

	/// <summary>
	/// Stays null until LoadJSON sees a War key, so the War property can return null.
	/// </summary>
	private JGuildInfo.WarInfo mWar;

	/// <summary>
	/// Cache for GetGuildPointTargets; null means it has not been built yet.
	/// </summary>
	private int[] mGuildPointRewards;

	/// <summary>
	/// Filled only by LoadJSON, in the order of the source list. GetWishInfo searches it linearly.
	/// </summary>
	private List<JGuildInfo.WishInfo> mListWish = new List<JGuildInfo.WishInfo>();

	/// <summary>
	/// Filled only by LoadJSON, in source order. GetReplyInfo searches it linearly.
	/// </summary>
	private List<JGuildInfo.ReplyInfo> mListReply = new List<JGuildInfo.ReplyInfo>();

	public JGuildInfo.BaseInfo Base
	{
		get
		{
			return this.mBase;
		}
	}

	public JGuildInfo.WarInfo War
	{
		get
		{
			return this.mWar;
		}
	}

	public List<JGuildInfo.WishInfo> ListWish
	{
		get
		{
			return this.mListWish;
		}
	}

	public List<JGuildInfo.ReplyInfo> ListReply
	{
		get
		{
			return this.mListReply;
		}
	}

	public JGuildInfo()
	{
	}

	/// <summary>
	/// On the first call, collects the Turn of every guild task whose Note is daily_energy, sorts
	/// them ascending and caches the result; tasks with turns 30, 10 and 20 give [10, 20, 30]. The
	/// task list in CDataManager must be loaded before that first call, because later changes to it
	/// are not seen once the cache is set. The same array instance is returned each time, so
	/// writing into it changes the cached values.
	/// </summary>
	public int[] GetGuildPointTargets()
	{
		if (this.mGuildPointRewards == null)
		{
			List<int> list = new List<int>();
			int count = CDataManager.Instance.ListGuildTaskInfo.Count;
			for (int i = 0; i < count; i++)
			{
				if (CDataManager.Instance.ListGuildTaskInfo[i].Note == "daily_energy")
				{
					list.Add(CDataManager.Instance.ListGuildTaskInfo[i].Turn);
				}
			}
			list.Sort();
			this.mGuildPointRewards = list.ToArray();
		}
		return this.mGuildPointRewards;
	}

	/// <summary>
	/// Returns the first wish whose _Level equals level, or null when none matches.
	/// </summary>
	public JGuildInfo.WishInfo GetWishInfo(int level)
	{
		for (int i = 0; i < this.mListWish.Count; i++)
		{
			if (this.mListWish[i]._Level == level)
			{
				return this.mListWish[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first reply entry whose _Level equals level, or null when none matches.
	/// </summary>
	public JGuildInfo.ReplyInfo GetReplyInfo(int level)
	{
		for (int i = 0; i < this.mListReply.Count; i++)
		{
			if (this.mListReply[i]._Level == level)
			{
				return this.mListReply[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Each present key replaces Base or War outright. Wish and Reply items are appended to the
	/// existing lists without clearing them. A second call with the same data therefore leaves two
	/// entries per level, and the lookups return the earlier one.
	/// </summary>
	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("Base"))
		{
			this.mBase = new JGuildInfo.BaseInfo((Dictionary<string, object>)data["Base"]);
		}
		if (data.ContainsKey("War"))
		{
			this.mWar = new JGuildInfo.WarInfo((Dictionary<string, object>)data["War"]);
		}
		if (data.ContainsKey("Wish"))
		{
			List<object> list = (List<object>)data["Wish"];
			for (int i = 0; i < list.Count; i++)
			{
				this.mListWish.Add(new JGuildInfo.WishInfo((Dictionary<string, object>)list[i]));
			}
		}
		if (data.ContainsKey("Reply"))
		{
			List<object> list2 = (List<object>)data["Reply"];
			for (int j = 0; j < list2.Count; j++)
			{
				this.mListReply.Add(new JGuildInfo.ReplyInfo((Dictionary<string, object>)list2[j]));
			}
		}
	}
}
