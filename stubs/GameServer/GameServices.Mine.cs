// The plain stand-in of the game's HTTP server: the mine (mine_collect, mine_upgrade), the gold, EXP potions and gems its mines fill from the begin times kept in the profile, at the rates of Data/Mine.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The profile's Mine (JMine) keeps, for each of the three mines, its level (GoldLevel, ExpLevel, GemLevel: the row of its type
	/// in Mine.json), the time it began to fill (BeginGoldTime...: ms since the epoch) and the part of a turn it had filled before
	/// (PassGoldTime...). The client counts what is there by the same rule to show it (CMinePanel), and sends only the mine to collect
	/// or the mine level wanted: the server counts again from what it keeps, changes the profile, and answers the fields changed,
	/// which JUserProfile.UpdateProfile reads (the client adds nothing itself). Gold and quantities are read back with _Number,
	/// as the mailbox's _AddCurrency and _AddItems read them.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_MINE_UPGRADE = 400;		// a mine level that is not the next one, or its stars or gold missing

		private const string MINE = "Mine";

		private static readonly string[] MINE_NAMES = { "Gold", "Exp", "Gem" };				// by EMineType, the MineType of mine_collect
		private static readonly string[] MINE_TYPES = { "Gold", "EXP_Potion", "Gem" };		// their Type in Mine.json

		private JsonObject m_MineData;							// Data/Mine.json

		// A new player's mines began to fill before the start: Profile.json's begin times count from it
		private static void _StartMine(Player player)
		{
			JsonObject mine = player.Profile[MINE] as JsonObject;
			if (mine == null)
			{
				return;
			}

			long now = _Now();
			foreach (string name in MINE_NAMES)
			{
				mine["Begin" + name + "Time"] = now + (long)_Double(mine["Begin" + name + "Time"]);
			}
		}

		// mine_collect or mine_upgrade; false when the upgrade is refused
		private bool _DoMineAction(Player player, string name, JsonObject args, JsonObject answer)
		{
			if (name == "mine_upgrade")
			{
				return _UpgradeMine(player, args["MineLevel"], answer);
			}

			_CollectMine(player, args["MineType"], answer);
			return true;
		}

		/// <summary>
		/// mine_collect {"MineType"}: the whole turns the mine filled since its begin time (with the part of a turn kept in Pass...Time),
		/// up to its capacity, go to the profile: the gold mine's Amount of gold a turn, the EXP potion mine's items one of each a turn,
		/// the gem mine a new gem a turn of the types of GemReward (the new gems' ids in the answer's gemid). The mine begins again now,
		/// keeping the part of a turn filled (none when it was full). An empty or locked mine changes nothing.
		/// </summary>
		private void _CollectMine(Player player, JsonNode mineType, JsonObject answer)
		{
			JsonObject mine = player.Profile[MINE] as JsonObject;
			int type = _Number(mineType);
			if (mine == null || mineType == null || type < 0 || type >= MINE_NAMES.Length)
			{
				return;
			}

			string name = MINE_NAMES[type];
			JsonObject data = _FindMineRow("Mine", MINE_TYPES[type], _Number(mine[name + "Level"]));
			int countdown = _Number(data?["Countdown"]);
			if (countdown <= 0)
			{
				return;
			}

			long now = _Now();
			int capacity = _Number(data["Capacity"]);
			double filled = now - (long)_Double(mine["Begin" + name + "Time"]) + _Double(mine["Pass" + name + "Time"]);
			int turns = (int)Math.Floor(filled / countdown);
			int earned = (type == 0) ? turns * _Number(data["Amount"]) : turns;
			if (earned <= 0)
			{
				return;
			}

			double passed = filled - (double)turns * countdown;
			if (earned >= capacity)
			{
				earned = capacity;
				passed = 0;
			}
			mine["Begin" + name + "Time"] = now;
			mine["Pass" + name + "Time"] = passed;
			answer[MINE] = mine.DeepClone();

			if (type == 0)
			{
				long gold = _Number(player.Profile["Gold"]) + earned;
				player.Profile["Gold"] = gold;
				answer["Gold"] = gold;
			}
			else if (type == 1)
			{
				_AddMineItems(player, data["ListItem"]?.ToString() ?? string.Empty, earned, answer);
			}
			else
			{
				_AddMineGems(player, mine, earned, answer);
			}
		}

		// Each item of items ("itemID|itemID") grows by earned in the profile's ListItem; the answer's ListItem holds their new quantities
		private static void _AddMineItems(Player player, string items, int earned, JsonObject answer)
		{
			JsonObject owned = player.Profile["ListItem"] as JsonObject;
			if (owned == null)
			{
				owned = new JsonObject();
				player.Profile["ListItem"] = owned;
			}
			JsonObject changed = answer["ListItem"] as JsonObject;
			if (changed == null)
			{
				changed = new JsonObject();
				answer["ListItem"] = changed;
			}

			foreach (string item in items.Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				long quantity = _Number(owned[item]) + earned;
				owned[item] = quantity;
				changed[item] = quantity;
			}
		}

		// The gem mine's earned gems, of the types of its GemReward from the first (no more than it lists), join the profile's Gem list;
		// the answer holds the whole list (UpdateProfile reloads it) and the new ids in gemid
		private void _AddMineGems(Player player, JsonObject mine, int earned, JsonObject answer)
		{
			JsonArray gemReward = mine["GemReward"] as JsonArray;
			string types = (gemReward != null && gemReward.Count > 0) ? gemReward[0]?["ListItemID"]?.ToString() ?? string.Empty : string.Empty;
			JsonObject gemData = _MineData()["Gem"] as JsonObject;
			JsonArray gems = player.Profile["Gem"] as JsonArray;
			if (gems == null)
			{
				gems = new JsonArray();
				player.Profile["Gem"] = gems;
			}

			// A new gem's id follows the highest "gem_<n>" of the profile
			int last = 0;
			foreach (JsonNode gem in gems)
			{
				string id = gem?["_id"]?.ToString() ?? string.Empty;
				if (id.StartsWith("gem_") && int.TryParse(id.Substring(4), out int n) && n > last)
				{
					last = n;
				}
			}

			JsonArray gemIDs = new JsonArray();
			string[] typeList = types.Split('|', StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < earned && i < typeList.Length; i++)
			{
				JsonObject gem = new JsonObject();
				gem["_id"] = "gem_" + (++last);
				gem["type"] = typeList[i];
				gem["equip"] = false;
				gem["data"] = gemData?[typeList[i]]?.DeepClone() ?? new JsonObject();
				gems.Add(gem);
				gemIDs.Add(gem["_id"].ToString());
			}
			answer["Gem"] = gems.DeepClone();
			answer["gemid"] = gemIDs;
		}

		/// <summary>
		/// mine_upgrade {"MineLevel"}: the level after the mine's, when the campaign's stars (the profile's Campaign.ListNode) reach its
		/// RequiredStars and the gold its RequiredGold; the gold is paid and the mines take that row's levels. False (nothing changes)
		/// for another level, the last level passed, or too few stars or too little gold.
		/// </summary>
		private bool _UpgradeMine(Player player, JsonNode mineLevel, JsonObject answer)
		{
			JsonObject mine = player.Profile[MINE] as JsonObject;
			if (mine == null)
			{
				return false;
			}

			int level = _Number(mine["MineLevel"]) + 1;
			JsonObject data = _FindMineRow("MineLevel", null, level);
			if (data == null || _Number(mineLevel) != level)
			{
				return false;
			}

			int stars = 0;
			JsonObject nodes = player.Profile["Campaign"]?["ListNode"] as JsonObject ?? new JsonObject();
			foreach (KeyValuePair<string, JsonNode> node in nodes)
			{
				stars += Math.Max(0, _Number(node.Value));
			}
			int gold = _Number(player.Profile["Gold"]);
			int requiredGold = _Number(data["RequiredGold"]);
			if (stars < _Number(data["RequiredStars"]) || gold < requiredGold)
			{
				return false;
			}

			player.Profile["Gold"] = (long)(gold - requiredGold);
			answer["Gold"] = gold - requiredGold;
			mine["MineLevel"] = level;
			mine["GoldLevel"] = _Number(data["GoldLevel"]);
			mine["ExpLevel"] = _Number(data["EXPLevel"]);
			mine["GemLevel"] = _Number(data["GemLevel"]);
			answer[MINE] = mine.DeepClone();
			return true;
		}

		// The row of Mine.json's list (of that Type, when one is given) at level, or null
		private JsonObject _FindMineRow(string list, string type, int level)
		{
			foreach (JsonNode row in _MineData()[list] as JsonArray ?? new JsonArray())
			{
				if ((type == null || row?["Type"]?.ToString() == type) && _Number(row?["Level"]) == level)
				{
					return row as JsonObject;
				}
			}
			return null;
		}

		private JsonObject _MineData()
		{
			if (m_MineData == null)
			{
				m_MineData = (JsonObject)_ReadData("Mine");
			}
			return m_MineData;
		}

		// A time of the mine in ms (a whole number, or a part of a turn kept as a double), 0 when there is none
	}
}
