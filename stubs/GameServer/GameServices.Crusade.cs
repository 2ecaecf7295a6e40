// The plain stand-in of the game's HTTP server: the crusade: each player's run of a crusade level (crusade_start, crusade_abandon, crusade_restore, crusade_pick_treasure), its matches (/match crusade_begin, moba_request_result) and the times its packages are open (GAME_CONFIG's Crusade).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The profile keeps the player's run in "CRUSADE", as JCrusade reads it: CurrentLevelID (0: no run going), AccountLevel (the
	/// account's level when the run began: the enemies' levels count from it), ListCharacter (each hero of the player with its health and
	/// fury, 0 to 1: a hero at 0 has fallen and stays so until revived), ListNode (the level's nodes in the map's order, Available when it
	/// can be fought or picked, Passed once won; the enemies' health and fury left by a lost match in Characters, by their index) and
	/// TotalReward (what each node won gave, JCrusadeReward's Gold, MGold and ListItemID). The levels' nodes and rewards are in
	/// Data/Crusade.json. crusade_start spends a crusade ticket and begins a run of the level with the first node open; a node won, or the
	/// treasure picked, gives its reward at once (MGold and items to the profile) and opens the next node; the last one ends the run, as
	/// crusade_abandon does (CurrentLevelID 0, the total of the run kept to be shown). crusade_restore revives the fallen heroes for
	/// RevivalDiamond diamonds. A package whose time is over refuses its run's matches with ERROR_CRUSADE_EXPIRED. Every answer carries the
	/// whole run (JCrusade.LoadJSON sets CurrentLevelID to 0 when it is left out) and the currencies changed.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_CRUSADE_NO_TICKET = 402;	// no crusade ticket to start, too few diamonds to revive
		public const int ERROR_CRUSADE_REFUSED = 403;	// no run going, a node not open or of another kind, no fallen hero, no hero alive
		public const int ERROR_CRUSADE_NO_HERO = 409;	// a player without heroes (the map panel reads 409 as "no valid hero")
		public const int ERROR_CRUSADE_EXPIRED = 412;	// the package of the level is not open now (the node popup and the match read 412)

		private const string CRUSADE = "CRUSADE";
		private const string CRUSADE_TICKET = "CrusadeTicket";

		private class CrusadeMatch
		{
			public Player Player;
			public int LevelID;
			public int NodeID;
		}

		private JsonObject m_CrusadeData;				// Data/Crusade.json
		private readonly Dictionary<string, CrusadeMatch> m_CrusadeMatches = new Dictionary<string, CrusadeMatch>();

		/// <summary>
		/// crusade_start, crusade_abandon, crusade_restore, crusade_pick_treasure and moba_request_result: 0, or the error refusing it
		/// (nothing changes then).
		/// </summary>
		private int _DoCrusadeAction(Player player, string name, JsonObject args, JsonObject answer)
		{
			if (m_CrusadeData == null)
			{
				m_CrusadeData = (JsonObject)_ReadData("Crusade");
			}

			int error;
			switch (name)
			{
				case "crusade_start":			error = _StartCrusade(player, _Number(args["pack"]), answer); break;
				case "crusade_abandon":			error = _EndCrusade(player); break;
				case "crusade_restore":			error = _RestoreCrusade(player, answer); break;
				case "crusade_pick_treasure":	error = _PickCrusadeTreasure(player, _Number(args["nodeID"]), answer); break;
				case "moba_request_result":		error = _EndCrusadeMatch(player, args["res"]?.ToString() ?? string.Empty, answer); break;
				default:						error = ERROR_UNKNOWN; break;
			}
			if (error == 0)
			{
				answer[CRUSADE] = player.Profile[CRUSADE]?.DeepClone();
			}
			return error;
		}

		/// <summary>
		/// /match crusade_begin (nodeId, selectedHero: the party's heroes "h1,h2"): an open fighting node of the run, fought by heroes of the
		/// run of which one at least is alive. Answered as CCrusadeNodePopup reads it: the match id and seed, and no profile of another
		/// (the match loads the player's own run: its heroes' and the node's enemies' health).
		/// </summary>
		private string _BeginCrusadeMatch(Player player, Dictionary<string, string> form)
		{
			if (m_CrusadeData == null)
			{
				m_CrusadeData = (JsonObject)_ReadData("Crusade");
			}

			JsonObject run = player.Profile[CRUSADE] as JsonObject;
			int levelID = _Number(run?["CurrentLevelID"]);
			int nodeID = _Number(_Get(form, "nodeId"));
			JsonObject node = _CrusadeRunNode(run, nodeID);
			if (levelID <= 0 || node == null || !_IsTrue(node["Available"]) || _IsTrue(node["Passed"]) || _IsTrue(_CrusadeLevelNode(levelID, nodeID)?["Treasure"]))
			{
				return _Error(ERROR_CRUSADE_REFUSED, "Node not open: " + nodeID);
			}
			if (!_IsCrusadePackOpen(levelID / 100))
			{
				return _Error(ERROR_CRUSADE_EXPIRED, "Crusade package over: " + levelID / 100);
			}

			bool isAnyAlive = false;
			foreach (string heroID in _Get(form, "selectedHero").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				JsonObject status = _CrusadeCharacter(run, heroID);
				if (status == null)
				{
					return _Error(ERROR_CRUSADE_REFUSED, "Hero not in the crusade: " + heroID);
				}
				isAnyAlive |= _Double(status["HP"]) > 0;
			}
			if (!isAnyAlive)
			{
				return _Error(ERROR_CRUSADE_REFUSED, "No hero alive in the party");
			}

			CrusadeMatch match = new CrusadeMatch();
			match.Player = player;
			match.LevelID = levelID;
			match.NodeID = nodeID;
			int seed = ++m_NextMatch;
			string matchID = "crusade_" + seed;
			m_CrusadeMatches[matchID] = match;

			JsonObject data = new JsonObject();
			data["_id"] = matchID;
			data["seed"] = seed;
			data["profile"] = new JsonObject();
			return _Ok(data);
		}

		// crusade_start {"pack": the level id}: a ticket is spent and a new run of the level begins (any run going ends): every hero of the
		// player in full health, the level's first node open
		private int _StartCrusade(Player player, int levelID, JsonObject answer)
		{
			JsonArray levelNodes = m_CrusadeData["Levels"]?[levelID.ToString()] as JsonArray;
			JsonArray heroes = player.Profile["ListHero"] as JsonArray;
			if (levelNodes == null || levelNodes.Count == 0)
			{
				return ERROR_CRUSADE_REFUSED;
			}
			if (!_IsCrusadePackOpen(levelID / 100))
			{
				return ERROR_CRUSADE_EXPIRED;
			}
			if (heroes == null || heroes.Count == 0)
			{
				return ERROR_CRUSADE_NO_HERO;
			}
			if (!_Pay(player, CRUSADE_TICKET, 1, answer))
			{
				return ERROR_CRUSADE_NO_TICKET;
			}

			JsonArray characters = new JsonArray();
			foreach (JsonNode hero in heroes)
			{
				JsonObject status = new JsonObject();
				status["ID"] = hero?["_ID"]?.ToString();
				status["HP"] = 1;
				status["Fury"] = 0;
				characters.Add(status);
			}
			JsonArray nodes = new JsonArray();
			foreach (JsonNode levelNode in levelNodes)
			{
				JsonObject node = new JsonObject();
				node["_ID"] = _Number(levelNode?["NodeID"]);
				node["Available"] = nodes.Count == 0;
				node["Passed"] = false;
				node["Characters"] = new JsonArray();
				nodes.Add(node);
			}

			JsonObject run = new JsonObject();
			run["CurrentLevelID"] = levelID;
			run["AccountLevel"] = _Level(player);
			run["CurrentRuneEffectIndex"] = -1;
			run["CurrentActiveAncient"] = false;
			run["CurrentActiveSentry"] = false;
			run["TotalReward"] = new JsonArray();
			run["ListCharacter"] = characters;
			run["ListNode"] = nodes;
			player.Profile[CRUSADE] = run;
			return 0;
		}

		// crusade_abandon, and the last node of the run won: no run goes on; its total is kept until the next start
		private int _EndCrusade(Player player)
		{
			JsonObject run = player.Profile[CRUSADE] as JsonObject;
			JsonObject ended = new JsonObject();
			ended["CurrentLevelID"] = 0;
			ended["AccountLevel"] = _Level(player);
			ended["TotalReward"] = run?["TotalReward"]?.DeepClone() ?? new JsonArray();
			ended["ListCharacter"] = new JsonArray();
			ended["ListNode"] = new JsonArray();
			player.Profile[CRUSADE] = ended;
			return 0;
		}

		// crusade_restore: every fallen hero of the run comes back in full health, for the revival's diamonds
		private int _RestoreCrusade(Player player, JsonObject answer)
		{
			JsonObject run = player.Profile[CRUSADE] as JsonObject;
			List<JsonObject> fallen = new List<JsonObject>();
			foreach (JsonNode character in run?["ListCharacter"] as JsonArray ?? new JsonArray())
			{
				if (character is JsonObject status && _Double(status["HP"]) <= 0)
				{
					fallen.Add(status);
				}
			}
			if (_Number(run?["CurrentLevelID"]) <= 0 || fallen.Count == 0)
			{
				return ERROR_CRUSADE_REFUSED;
			}
			if (!_Pay(player, "Diamond", _Number(m_CrusadeData["RevivalDiamond"]), answer))
			{
				return ERROR_CRUSADE_NO_TICKET;
			}

			foreach (JsonObject status in fallen)
			{
				status["HP"] = 1;
				status["Fury"] = 0;
			}
			return 0;
		}

		// crusade_pick_treasure {"nodeID"}: the open treasure node of the run gives its reward
		private int _PickCrusadeTreasure(Player player, int nodeID, JsonObject answer)
		{
			JsonObject run = player.Profile[CRUSADE] as JsonObject;
			int levelID = _Number(run?["CurrentLevelID"]);
			JsonObject node = _CrusadeRunNode(run, nodeID);
			if (levelID <= 0 || node == null || !_IsTrue(node["Available"]) || _IsTrue(node["Passed"]) || !_IsTrue(_CrusadeLevelNode(levelID, nodeID)?["Treasure"]))
			{
				return ERROR_CRUSADE_REFUSED;
			}
			if (!_IsCrusadePackOpen(levelID / 100))
			{
				return ERROR_CRUSADE_EXPIRED;
			}

			_PassCrusadeNode(player, run, levelID, nodeID, answer);
			return 0;
		}

		/// <summary>
		/// moba_request_result {"res": the JSON of {"mid": match id, "r": "win" or "lose", "mc": the party's [{"ID", "HP", "Fury"}], "npc": the
		/// enemies' [{"Index", "HP", "Fury"}] of a lost match}}: the party's health and fury are kept; a win passes the node, a loss keeps
		/// what is left of its enemies for the next match.
		/// </summary>
		private int _EndCrusadeMatch(Player player, string text, JsonObject answer)
		{
			JsonObject result = _Parse(text) as JsonObject;
			CrusadeMatch match;
			string matchID = result?["mid"]?.ToString() ?? string.Empty;
			JsonObject run = player.Profile[CRUSADE] as JsonObject;
			if (!m_CrusadeMatches.TryGetValue(matchID, out match) || match.Player != player || _Number(run?["CurrentLevelID"]) != match.LevelID)
			{
				return ERROR_CRUSADE_REFUSED;
			}
			m_CrusadeMatches.Remove(matchID);
			if (!_IsCrusadePackOpen(match.LevelID / 100))
			{
				return ERROR_CRUSADE_EXPIRED;
			}

			foreach (JsonNode character in result["mc"] as JsonArray ?? new JsonArray())
			{
				JsonObject status = _CrusadeCharacter(run, character?["ID"]?.ToString());
				if (status != null)
				{
					status["HP"] = Math.Clamp(_Double(character["HP"]), 0, 1);
					status["Fury"] = Math.Clamp(_Double(character["Fury"]), 0, 1);
				}
			}

			JsonObject node = _CrusadeRunNode(run, match.NodeID);
			if (result["r"]?.ToString() == "win")
			{
				_PassCrusadeNode(player, run, match.LevelID, match.NodeID, answer);
			}
			else if (node != null)
			{
				JsonArray enemies = new JsonArray();
				foreach (JsonNode enemy in result["npc"] as JsonArray ?? new JsonArray())
				{
					JsonObject status = new JsonObject();
					status["Index"] = _Number(enemy?["Index"]);
					status["HP"] = Math.Clamp(_Double(enemy?["HP"]), 0, 1);
					status["Fury"] = Math.Clamp(_Double(enemy?["Fury"]), 0, 1);
					enemies.Add(status);
				}
				node["Characters"] = enemies;
			}
			return 0;
		}

		// A node won or picked: its reward goes to the profile and to the run's total, the next node opens; after the last one the run ends
		private void _PassCrusadeNode(Player player, JsonObject run, int levelID, int nodeID, JsonObject answer)
		{
			JsonObject reward = _CrusadeLevelNode(levelID, nodeID)?["Reward"] as JsonObject ?? new JsonObject();
			JsonObject given = new JsonObject();
			given["Gold"] = _Number(reward["Gold"]);
			given["MGold"] = _Number(reward["MGold"]);
			foreach (string currency in new string[] { "Gold", "MGold" })
			{
				if (_Number(reward[currency]) > 0)
				{
					_AddCurrency(player, currency, JsonValue.Create((long)_Number(reward[currency])), answer);
				}
			}
			// JCrusadeReward reads an empty ListItemID as one item of no id: a reward without items leaves it out
			string items = reward["ListItemID"]?.ToString() ?? string.Empty;
			if (items != string.Empty)
			{
				given["ListItemID"] = items;
				_AddItems(player, items, answer);
			}
			((JsonArray)run["TotalReward"]).Add(given);

			JsonArray nodes = (JsonArray)run["ListNode"];
			JsonObject next = null;
			for (int i = 0; i < nodes.Count; i++)
			{
				if (_Number(nodes[i]["_ID"]) == nodeID)
				{
					nodes[i]["Available"] = false;
					nodes[i]["Passed"] = true;
					next = (i + 1 < nodes.Count) ? (JsonObject)nodes[i + 1] : null;
				}
			}
			if (next == null)
			{
				_EndCrusade(player);
				return;
			}
			next["Available"] = true;
		}

		#region Crusade helpers
		// The node of the run with that id, or null
		private static JsonObject _CrusadeRunNode(JsonObject run, int nodeID)
		{
			foreach (JsonNode node in run?["ListNode"] as JsonArray ?? new JsonArray())
			{
				if (_Number(node?["_ID"]) == nodeID)
				{
					return node as JsonObject;
				}
			}
			return null;
		}

		// The status of a hero of the run, or null
		private static JsonObject _CrusadeCharacter(JsonObject run, string id)
		{
			foreach (JsonNode character in run?["ListCharacter"] as JsonArray ?? new JsonArray())
			{
				if (character?["ID"]?.ToString() == id)
				{
					return character as JsonObject;
				}
			}
			return null;
		}

		// The node of a level in Data/Crusade.json, or null
		private JsonObject _CrusadeLevelNode(int levelID, int nodeID)
		{
			foreach (JsonNode node in m_CrusadeData["Levels"]?[levelID.ToString()] as JsonArray ?? new JsonArray())
			{
				if (_Number(node?["NodeID"]) == nodeID)
				{
					return node as JsonObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Whether the package is open now by GAME_CONFIG's Crusade, as JTimeConfig reads it: {"pack": {"mode": "daily" or "weekly" (else
		/// since the epoch), "time": ["from-to"]}}, in ms of the day, of the week from Monday 00:00, or since the epoch, UTC; a daily or weekly
		/// range whose end is not after its start runs into the next day or week.
		/// </summary>
		private bool _IsCrusadePackOpen(int pack)
		{
			JsonObject config = _ReadData("Config/GAME_CONFIG", false)?["Crusade"]?[pack.ToString()] as JsonObject;
			if (config == null)
			{
				return false;
			}

			const long DAY = 86400000L;
			string mode = config["mode"]?.ToString() ?? string.Empty;
			long period = (mode == "daily") ? DAY : (mode == "weekly") ? 7 * DAY : 0;
			long origin = (mode == "weekly") ? 4 * DAY : 0;		// 1970-01-01 was a Thursday
			long now = _Now();
			foreach (JsonNode range in config["time"] as JsonArray ?? new JsonArray())
			{
				string[] bounds = (range?.ToString() ?? string.Empty).Split('-');
				if (bounds.Length != 2 || !long.TryParse(bounds[0].Trim(), out long from) || !long.TryParse(bounds[1].Trim(), out long to))
				{
					continue;
				}
				if (period == 0)
				{
					if (from <= now && now < to)
					{
						return true;
					}
					continue;
				}

				long length = (to > from) ? to - from : to - from + period;
				long sincePeriod = ((now - origin - from) % period + period) % period;
				if (sincePeriod < length)
				{
					return true;
				}
			}
			return false;
		}

		private static double _Double(JsonNode value)
		{
			return (value != null && double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) ? d : 0;
		}
		#endregion
	}
}
