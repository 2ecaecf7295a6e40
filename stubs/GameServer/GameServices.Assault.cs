// The plain stand-in of the game's HTTP server: the assault (arena v2): each player's league, rank and defense team, the opponents found, a campaign against an opponent's defense (its nodes, matches, items and timer), the campaigns' histories with their matches' replays, and the league's ladder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The profile keeps the assault in "Arena2" as JAssault reads it (LeagueID, Rank, LeagueEndTime, CurrentArenaID, the defense level,
	/// the items a campaign starts with, the upgrades and the attack and defense nodes), the tickets in "ArenaTicket" and the rest after a
	/// campaign in "_CurrencyBlock" (ArenaTicket: the time it ends, JCurrencyBlock). The standings of each league are kept here: a player
	/// joins the last place of the first league when it first opens the assault (new_arena_init), a campaign won against a player ranked
	/// above in the league swaps their places, and when a season (Data/Assault.json SeasonSeconds) ends the first TopEntry places go up a
	/// league and the last BotEntry places of MaxEntries go down one.
	/// The opponents found (new_arena_find_opponents, answered as _MatchingArenaV2) are the other players who set a defense team. A
	/// campaign (new_arena_start_campaign) takes the league's tickets and puts the attack teams against the opponent's defense nodes as
	/// the profile's A2MatchData (JAssaultMatch): each team's characters by index with their status (HP and fury, 1 and 0 at the start),
	/// the nodes with the indexes they hold; a defense node is reached by the attack nodes of its level's BeAttackedByNodes once its
	/// RequiredNodes are destroyed. A match (new_arena_start_match, answered as A2MissionData) fights one node; its end
	/// (new_arena_end_match) keeps the statuses the client sends: a node whose characters all fell is destroyed, an attack node too, the
	/// campaign is won when every defense node is destroyed and lost when every attacker fell (A2MatchStatus). The items heal, fill the
	/// fury or revive an attacker for diamonds. A campaign ends by /match arena2_end once decided, by a retreat, or by itself when its
	/// time is over: its history (JAssaultHistoryInfo, with each match's result and replay key) is kept for both players, and the
	/// attacker rests (the ArenaTicket block) until the cooldown ends or ResetCurrencyBlock pays it off.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_ASSAULT_REFUSED = 403;	// no campaign or match to act on, a node or character not allowed, too few tickets or diamonds

		private const string ARENA2 = "Arena2";
		private const string ASSAULT_TICKET = "ArenaTicket";
		private const string CAMPAIGN_WIN = "win";
		private const string CAMPAIGN_LOSE = "lose";
		private const int TOWER_INDEX = 100;			// the indexes of a defense node's tower and cannon (JAssaultHistoryInfo reads them so)
		private const int CANNON_INDEX = 200;
		private const int LADDER_TOP = 10;				// the first places of the ladder
		private const int LADDER_AROUND = 2;			// the places around the player's

		private class AssaultCampaign
		{
			public string ID;
			public Player Attacker;
			public Player Defender;
			public JsonObject Match;					// the A2MatchData
			public long Deadline;
			public string Status = string.Empty;		// "win" or "lose" once decided
			public JsonArray BattleLog = new JsonArray();
			public string MissionID = string.Empty;		// the match being fought, its node and its attackers' indexes
			public string MissionNode;
			public List<int> MissionAttackers = new List<int>();
			public int Missions;
		}

		private JsonObject m_AssaultData;				// Data/Assault.json
		private readonly Dictionary<int, List<Player>> m_AssaultStandings = new Dictionary<int, List<Player>>();
		private readonly Dictionary<Player, AssaultCampaign> m_AssaultCampaigns = new Dictionary<Player, AssaultCampaign>();
		private readonly List<JsonObject> m_AssaultHistories = new List<JsonObject>();
		private readonly Dictionary<string, string> m_Replays = new Dictionary<string, string>();
		private long m_AssaultSeasonEnd;
		private int m_AssaultSeason;
		private int m_NextAssault;

		#region Actions
		/// <summary>
		/// The assault's actions of /profile action: false when refused (nothing changes then).
		/// </summary>
		private bool _DoAssaultAction(Player player, string name, JsonObject args, JsonObject extra)
		{
			_UpdateAssaultSeason();
			_EndAssaultCampaignOnTime(player);

			switch (name)
			{
				case "new_arena_init":
					_JoinAssault(player);
					extra[ARENA2] = _AssaultProfile(player).DeepClone();
					extra[CURRENCY_BLOCK] = player.Profile[CURRENCY_BLOCK]?.DeepClone() ?? new JsonObject();
					return true;
				case "new_arena_find_opponents":		return _FindAssaultOpponents(player, extra);
				case "new_arena_set_defend_team":		return _SetAssaultDefense(player, _Text(args["nodeID"]), _Text(args["hero"]), extra);
				case "new_arena_start_campaign":		return _StartAssaultCampaign(player, _Text(args["targetjid"]), _Text(args["heroTeamA"]), _Text(args["heroTeamB"]), extra);
				case "new_arena_start_match":			return _StartAssaultMatch(player, _Text(args["targetNode"]), _Text(args["selectedHeros"]), extra);
				case "new_arena_end_match":				return _EndAssaultMatch(player, _Parse(_Text(args["result"])) as JsonObject, extra);
				case "new_arena_use_phoenix_down":
				case "new_arena_use_health_potion":
				case "new_arena_use_fury_potion":		return _UseAssaultItem(player, name, _Text(args["charID"]), extra);
				case "new_arena_abandon_campaign":		return _AbandonAssaultCampaign(player, false, extra);
				case "new_arena_campaign_time_out":		return _AbandonAssaultCampaign(player, true, extra);
				case "new_arena_upgrade":				return _UpgradeAssault(player, _Number(args["ID"]), _Text(args["Type"]), extra);
				case "reset_currency_block":			return _ResetCurrencyBlock(player, _Text(args["name"]), extra);
			}
			return true;
		}

		// new_arena_find_opponents: _MatchingArenaV2 {"myLeague": "league@season", "endTime", "data": [opponent...]}, the players who set
		// a defense team, the best placed first
		private bool _FindAssaultOpponents(Player player, JsonObject extra)
		{
			_JoinAssault(player);

			List<Player> found = new List<Player>();
			foreach (Player other in m_Players)
			{
				if (other != player && _HasAssaultDefense(other))
				{
					found.Add(other);
				}
			}
			found.Sort((a, b) => _AssaultLeague(a) != _AssaultLeague(b) ? _AssaultLeague(b).CompareTo(_AssaultLeague(a)) : _AssaultRank(a).CompareTo(_AssaultRank(b)));

			JsonArray opponents = new JsonArray();
			for (int i = 0; i < found.Count && i < _Number(_AssaultData()["Opponents"]); i++)
			{
				opponents.Add(_AssaultOpponent(found[i]));
			}

			JsonObject matching = new JsonObject();
			matching["myLeague"] = _AssaultLeague(player) + "@" + m_AssaultSeason;
			matching["endTime"] = m_AssaultSeasonEnd;
			matching["data"] = opponents;
			extra["_MatchingArenaV2"] = matching;
			extra[ARENA2] = _AssaultProfile(player).DeepClone();
			return true;
		}

		// An opponent as JAssaultEnemyInfo reads it: its defense (Arena2) and the characters it holds
		private JsonObject _AssaultOpponent(Player other)
		{
			JsonObject assault = _AssaultProfile(other);
			JsonArray heroes = new JsonArray();
			JsonArray pets = new JsonArray();
			foreach (JsonNode node in assault["ListDefenseNode"] as JsonArray ?? new JsonArray())
			{
				foreach (string id in _Text(node?["CharacterIDs"]).Split('|', StringSplitOptions.RemoveEmptyEntries))
				{
					JsonObject character = _AssaultCharacter(other, id);
					if (character != null)
					{
						(id.StartsWith("p") ? pets : heroes).Add(character.DeepClone());
					}
				}
			}

			JsonObject opponent = new JsonObject();
			opponent["_id"] = other.AccountID;
			opponent["Name"] = other.Profile["Name"]?.DeepClone();
			opponent["Avatar"] = other.Profile["Avatar"]?.DeepClone() ?? 0;
			opponent["Level"] = _Level(other);
			opponent[ARENA2] = assault.DeepClone();
			opponent["ListHero"] = heroes;
			opponent["ListPet"] = pets;
			return opponent;
		}

		// new_arena_set_defend_team {"nodeID", "hero": "id|id"}: the player's characters, no more heroes and pets than the node holds, none
		// of another node's
		private bool _SetAssaultDefense(Player player, string nodeID, string ids, JsonObject extra)
		{
			JsonObject assault = _AssaultProfile(player);
			JsonObject node = _FindByKey(assault["ListDefenseNode"] as JsonArray, "_Node", nodeID);
			List<string> team = new List<string>(ids.Split('|', StringSplitOptions.RemoveEmptyEntries));
			if (node == null || !_IsAssaultTeam(player, team, _Number(node["NumHero"]), _Number(node["NumPet"])))
			{
				return false;
			}
			foreach (JsonNode other in (JsonArray)assault["ListDefenseNode"])
			{
				if (other != node && _HasAny(_Text(other?["CharacterIDs"]), team))
				{
					return false;
				}
			}

			node["CharacterIDs"] = string.Join("|", team);
			extra[ARENA2] = assault.DeepClone();
			return true;
		}

		// new_arena_start_campaign {"targetjid", "heroTeamA", "heroTeamB"}: the league's tickets are taken and the campaign's match data
		// answered (A2MatchData, the profile's CurrentArenaID); the teams are kept on the attack nodes for the next campaign
		private bool _StartAssaultCampaign(Player player, string target, string teamA, string teamB, JsonObject extra)
		{
			_JoinAssault(player);
			Player defender = m_Players.Find(p => p.AccountID == target);
			JsonObject assault = _AssaultProfile(player);
			JsonArray attackNodes = assault["ListAttackNode"] as JsonArray ?? new JsonArray();
			JsonObject levelInfo = _AssaultDefenseLevel(defender);
			if (defender == null || defender == player || !_HasAssaultDefense(defender) || levelInfo == null || m_AssaultCampaigns.ContainsKey(player)
				|| _AssaultRestTime(player) > 0)
			{
				return false;
			}

			List<List<string>> teams = _CampaignTeams(player, attackNodes, levelInfo, teamA, teamB);
			if (teams == null)
			{
				return false;
			}
			JsonArray levelAttackNodes = (JsonArray)levelInfo["AttackNodes"];
			JsonObject league = _AssaultLeagueInfo(_AssaultLeague(player));
			if (!_Pay(player, ASSAULT_TICKET, _Number(league?["TicketUse"]), extra))
			{
				return false;
			}

			AssaultCampaign campaign = new AssaultCampaign();
			campaign.ID = "arena2_" + (++m_NextAssault);
			campaign.Attacker = player;
			campaign.Defender = defender;
			campaign.Deadline = _Now() + _Number(_AssaultData()["CampaignSeconds"]) * 1000L;
			campaign.Match = _NewAssaultMatch(campaign, teams, levelInfo);
			m_AssaultCampaigns[player] = campaign;

			for (int i = 0; i < teams.Count; i++)
			{
				_FindByKey(attackNodes, "_Node", _Text(levelAttackNodes[i]))["CharacterIDs"] = string.Join("|", teams[i]);
			}
			assault["CurrentArenaID"] = campaign.ID;
			extra[ARENA2] = assault.DeepClone();
			extra["A2MatchData"] = campaign.Match.DeepClone();
			return true;
		}

		// A team for each attack node the defender's level opens (the assault's and the guild war's campaigns): the player's characters,
		// none in two teams, no more heroes and pets than the player's attack node holds; null when a team does not fit
		private static List<List<string>> _CampaignTeams(Player player, JsonArray attackNodes, JsonObject levelInfo, string teamA, string teamB)
		{
			List<List<string>> teams = new List<List<string>>();
			List<string> all = new List<string>();
			string[] given = { teamA, teamB };
			JsonArray levelAttackNodes = levelInfo["AttackNodes"] as JsonArray ?? new JsonArray();
			for (int i = 0; i < levelAttackNodes.Count; i++)
			{
				JsonObject node = _FindByKey(attackNodes, "_Node", _Text(levelAttackNodes[i]));
				List<string> team = new List<string>((i < given.Length ? given[i] : string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries));
				if (node == null || team.Count == 0 || _HasAny(string.Join("|", all), team) || !_IsAssaultTeam(player, team, _Number(node["NumHero"]), _Number(node["NumPet"])))
				{
					return null;
				}
				teams.Add(team);
				all.AddRange(team);
			}
			return teams;
		}

		// new_arena_start_match {"targetNode", "selectedHeros": "index|index"}: the attackers, alive and on the attack nodes that reach the
		// node, fight it: A2MissionData {"ID", "Info": {"Seed", "Node", "Attacker": [index...]}}
		private bool _StartAssaultMatch(Player player, string nodeID, string selected, JsonObject extra)
		{
			AssaultCampaign campaign;
			JsonObject mission = m_AssaultCampaigns.TryGetValue(player, out campaign) ? _StartCampaignMission(campaign, nodeID, selected) : null;
			if (mission == null)
			{
				return false;
			}
			extra["A2MissionData"] = mission;
			return true;
		}

		// A campaign's match on one of the defender's nodes (the assault's and the guild war's): {"ID", "Info": {"Seed", "Node",
		// "Attacker": [index...]}}, or null when the campaign is decided, the node not reached or the attackers not allowed
		private JsonObject _StartCampaignMission(AssaultCampaign campaign, string nodeID, string selected)
		{
			if (campaign.Status != string.Empty)
			{
				return null;
			}
			JsonObject attacker = (JsonObject)campaign.Match["Attacker"];
			JsonObject node = _FindByKey(campaign.Match["Defender"]["ListNode"] as JsonArray, "_Node", nodeID);
			if (node == null || _IsDestroyed(node) || _Text(node["BeAttackedByNodes"]) == string.Empty)
			{
				return null;
			}

			List<int> reaching = new List<int>();
			foreach (string attackNode in _Text(node["BeAttackedByNodes"]).Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				reaching.AddRange(_Indexes(_FindByKey(attacker["ListNode"] as JsonArray, "_Node", attackNode)));
			}
			List<int> attackers = new List<int>();
			foreach (string text in selected.Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				int index = int.TryParse(text, out int n) ? n : -1;
				if (!reaching.Contains(index) || _StatusHP(attacker, index) <= 0 || attackers.Contains(index))
				{
					return null;
				}
				attackers.Add(index);
			}
			if (attackers.Count == 0)
			{
				return null;
			}

			campaign.MissionID = campaign.ID + "_" + (++campaign.Missions);
			campaign.MissionNode = nodeID;
			campaign.MissionAttackers = attackers;

			JsonObject info = new JsonObject();
			info["Seed"] = ++m_NextMatch;
			info["Node"] = nodeID;
			JsonArray indexes = new JsonArray();
			attackers.ForEach(index => indexes.Add(index));
			info["Attacker"] = indexes;
			JsonObject mission = new JsonObject();
			mission["ID"] = campaign.MissionID;
			mission["Info"] = info;
			return mission;
		}

		// new_arena_end_match {"result": {"mid", "mc": [status...], "npc": [status...], "num_def", "replay"}}: the statuses are kept, the
		// nodes destroyed, the nodes their fall opens reached; A2MatchData, and A2MatchStatus once the campaign is decided
		private bool _EndAssaultMatch(Player player, JsonObject result, JsonObject extra)
		{
			AssaultCampaign campaign;
			if (!m_AssaultCampaigns.TryGetValue(player, out campaign) || !_EndCampaignMission(campaign, result))
			{
				return false;
			}

			extra["A2MatchData"] = campaign.Match.DeepClone();
			if (campaign.Status != string.Empty)
			{
				extra["A2MatchStatus"] = campaign.Status;
			}
			return true;
		}

		// The end of a campaign's match (the assault's and the guild war's): false when it is not the match being fought
		private bool _EndCampaignMission(AssaultCampaign campaign, JsonObject result)
		{
			if (result == null || campaign.MissionID == string.Empty || _Text(result["mid"]) != campaign.MissionID)
			{
				return false;
			}
			JsonObject attacker = (JsonObject)campaign.Match["Attacker"];
			JsonObject defender = (JsonObject)campaign.Match["Defender"];
			_KeepStatuses(attacker, result["mc"] as JsonArray, campaign.MissionAttackers);
			JsonObject node = _FindByKey(defender["ListNode"] as JsonArray, "_Node", campaign.MissionNode);
			_KeepStatuses(defender, result["npc"] as JsonArray, _NodeIndexes(node));

			bool isWon = _NodeFallen(defender, node);
			_RefreshAssaultNodes(campaign);

			JsonObject battleInfo = new JsonObject();
			battleInfo["Node"] = campaign.MissionNode;
			JsonObject battleResult = new JsonObject();
			battleResult["status"] = isWon ? CAMPAIGN_WIN : CAMPAIGN_LOSE;
			battleResult["Info"] = result.DeepClone();
			JsonObject battle = new JsonObject();
			battle["ID"] = campaign.MissionID;
			battle["Info"] = battleInfo;
			battle["Result"] = battleResult;
			campaign.BattleLog.Add(battle);
			campaign.MissionID = string.Empty;
			return true;
		}

		// new_arena_use_phoenix_down, _health_potion, _fury_potion {"charID"}: one of the campaign's items and its diamonds; a fallen
		// attacker comes back with the item's HP, a wounded one heals, one alive gets fury
		private bool _UseAssaultItem(Player player, string name, string charID, JsonObject extra)
		{
			AssaultCampaign campaign;
			string item = name == "new_arena_use_phoenix_down" ? "PhoenixDown" : name == "new_arena_use_health_potion" ? "HealthPotion" : "FuryPotion";
			if (!m_AssaultCampaigns.TryGetValue(player, out campaign) || !_UseCampaignItem(player, campaign, item, charID, extra))
			{
				return false;
			}
			extra["A2MatchData"] = campaign.Match.DeepClone();
			return true;
		}

		// One of a campaign's items (PhoenixDown, HealthPotion or FuryPotion: the assault's and the guild war's) on an attacker, for its
		// diamonds; false when the campaign is decided, a match is being fought or the item does not fit the attacker
		private bool _UseCampaignItem(Player player, AssaultCampaign campaign, string item, string charID, JsonObject extra)
		{
			if (campaign.Status != string.Empty || campaign.MissionID != string.Empty)
			{
				return false;
			}
			JsonObject match = campaign.Match;
			JsonObject attacker = (JsonObject)match["Attacker"];
			JsonObject status = _Status(attacker, _CharacterIndex(attacker, charID));
			if (status == null)
			{
				return false;
			}

			JsonObject itemInfo = _AssaultData()["Items"]?[item] as JsonObject;
			JsonArray values = itemInfo?["Values"] as JsonArray ?? new JsonArray();
			int level = item == "HealthPotion" ? _Number(match["HealthPotionLevel"]) : item == "FuryPotion" ? _Number(match["FuryPotionLevel"]) : 1;
			float value = level >= 1 && level <= values.Count ? _Float(values[level - 1]) : 0f;
			float hp = _Float(status["HP"]);
			float fury = _Float(status["Fury"]);
			bool isUsable = item == "PhoenixDown" ? hp <= 0 : item == "HealthPotion" ? hp > 0 && hp < 1 : hp > 0 && fury < 1;
			if (!isUsable || value <= 0 || _Number(match[item]) <= 0 || !_Pay(player, "Diamond", _Number(itemInfo["Diamond"]), extra))
			{
				return false;
			}

			match[item] = _Number(match[item]) - 1;
			if (item == "FuryPotion")
			{
				status["Fury"] = Math.Min(1f, fury + value);
			}
			else
			{
				status["HP"] = Math.Min(1f, Math.Max(hp, 0f) + value);
			}
			_RefreshAssaultNodes(campaign);
			return true;
		}

		// new_arena_abandon_campaign: the running campaign is lost; new_arena_campaign_time_out: the same, once its time is over
		private bool _AbandonAssaultCampaign(Player player, bool isTimeOut, JsonObject extra)
		{
			AssaultCampaign campaign;
			if (m_AssaultCampaigns.TryGetValue(player, out campaign))
			{
				if (isTimeOut && campaign.Deadline > _Now())
				{
					return false;
				}
				campaign.Status = CAMPAIGN_LOSE;
				_EndAssaultCampaign(campaign);
			}
			extra[ARENA2] = _AssaultProfile(player).DeepClone();
			extra[CURRENCY_BLOCK] = player.Profile[CURRENCY_BLOCK]?.DeepClone() ?? new JsonObject();
			return true;
		}

		// new_arena_upgrade {"ID", "Type": "Attack" or "Defense"}: an upgrade not bought yet, whose account level and required upgrade are
		// met, bought with its gold and assault gold; its override changes the assault or one of its nodes (as JAssault applies it)
		private bool _UpgradeAssault(Player player, int id, string type, JsonObject extra)
		{
			JsonObject assault = _AssaultProfile(player);
			string listName = "List" + type + "Upgrade";
			JsonObject upgrade = _FindByKey(_AssaultData()["Upgrades"]?[type] as JsonArray, "ID", id.ToString());
			List<string> bought = new List<string>(_Text(assault[listName]).Split('|', StringSplitOptions.RemoveEmptyEntries));
			if (upgrade == null || bought.Contains(id.ToString()) || _Level(player) < _Number(upgrade["AccLv"])
				|| (_Number(upgrade["RequiredID"]) > 0 && !bought.Contains(_Text(upgrade["RequiredID"])))
				|| _Number(player.Profile["Gold"]) < _Number(upgrade["Gold"]) || _Number(player.Profile["AGold"]) < _Number(upgrade["AGold"]))
			{
				return false;
			}
			_Pay(player, "Gold", _Number(upgrade["Gold"]), extra);
			_Pay(player, "AGold", _Number(upgrade["AGold"]), extra);

			JsonObject changed = assault;
			foreach (KeyValuePair<string, JsonNode> pair in upgrade["Override"] as JsonObject ?? new JsonObject())
			{
				if (pair.Key == "_Node")
				{
					changed = _FindByKey(assault["List" + type + "Node"] as JsonArray, "_Node", _Text(pair.Value)) ?? assault;
				}
			}
			foreach (KeyValuePair<string, JsonNode> pair in upgrade["Override"] as JsonObject ?? new JsonObject())
			{
				if (pair.Key != "_Node")
				{
					changed[pair.Key] = pair.Value.DeepClone();
				}
			}
			bought.Add(id.ToString());
			assault[listName] = string.Join("|", bought);
			extra[ARENA2] = assault.DeepClone();
			return true;
		}

		// reset_currency_block {"name"}: a rest still running ends for the diamonds of ResetDiamond
		private bool _ResetCurrencyBlock(Player player, string name, JsonObject extra)
		{
			JsonObject blocks = player.Profile[CURRENCY_BLOCK] as JsonObject;
			if (blocks == null || _Long(blocks[name]) <= _Now())
			{
				return true;
			}
			if (!_Pay(player, "Diamond", _Number(_AssaultData()["ResetDiamond"]), extra))
			{
				return false;
			}
			blocks[name] = 0;
			extra[CURRENCY_BLOCK] = blocks.DeepClone();
			return true;
		}
		#endregion

		#region Services
		/// <summary>
		/// /match arena2_get and arena2_end, /replay upload, download and history, /leaderboard arena2.
		/// </summary>
		private string _AssaultService(Player player, string service, Dictionary<string, string> form)
		{
			_UpdateAssaultSeason();
			_EndAssaultCampaignOnTime(player);

			AssaultCampaign campaign;
			bool isRunning = m_AssaultCampaigns.TryGetValue(player, out campaign) && campaign.ID == _Get(form, "arenaID");
			switch (service)
			{
				case "/match arena2_get":
				{
					// The match data, or {"status": false} once the campaign is over
					JsonObject data = isRunning ? (JsonObject)campaign.Match.DeepClone() : new JsonObject();
					data["status"] = isRunning;
					return _Ok(data);
				}
				case "/match arena2_end":
				{
					if (!isRunning || campaign.Status == string.Empty)
					{
						return _Error(ERROR_ASSAULT_REFUSED, "No campaign decided: " + _Get(form, "arenaID"));
					}
					_EndAssaultCampaign(campaign);
					JsonObject profile = new JsonObject();
					profile[ARENA2] = _AssaultProfile(player).DeepClone();
					profile[CURRENCY_BLOCK] = player.Profile[CURRENCY_BLOCK]?.DeepClone() ?? new JsonObject();
					return _Ok(_ProfileAnswer(profile));
				}
				case "/replay upload":
				{
					// The replay is kept under a key of its own, answered
					string key = "replay_" + (m_Replays.Count + 1) + "_" + _Get(form, "name");
					m_Replays[key] = _Get(form, "data");
					return _Ok(JsonValue.Create(key));
				}
				case "/replay download":
				{
					string data;
					return m_Replays.TryGetValue(_Get(form, "key"), out data) ? _Ok(JsonValue.Create(data)) : _Error(ERROR_UNKNOWN, "No replay " + _Get(form, "key"));
				}
				case "/replay history":
				{
					// The histories of the campaigns the player fought or defended, the oldest first; each status is the player's own result
					// (the game reads it so), the campaign's and each match's: the defender's is the opposite of the attacker's
					JsonArray histories = new JsonArray();
					foreach (JsonObject history in m_AssaultHistories)
					{
						if (_Text(history["extraData"]["Attacker"]["_ID"]) == player.AccountID)
						{
							histories.Add(history.DeepClone());
						}
						else if (_Text(history["extraData"]["Defender"]["_ID"]) == player.AccountID)
						{
							JsonObject defended = (JsonObject)history.DeepClone();
							defended["status"] = _OppositeResult(defended["status"]);
							foreach (JsonNode battle in (JsonArray)defended["extraData"]["BattleLog"])
							{
								battle["Result"]["status"] = _OppositeResult(battle["Result"]["status"]);
							}
							histories.Add(defended);
						}
					}
					return _Ok(histories);
				}
				case "/leaderboard arena2":
					return _Ok(_AssaultLadder(player));
			}
			return _Error(ERROR_UNKNOWN, "Unknown service " + service);
		}

		// The ladder of the player's league: {"me", "top": the first places, "around": the places around the player's}, each
		// {"rank", "member", "memberData": "id:name"}
		private JsonObject _AssaultLadder(Player player)
		{
			_JoinAssault(player);
			List<Player> standings = m_AssaultStandings[_AssaultLeague(player)];
			int rank = _AssaultRank(player);
			JsonArray top = new JsonArray();
			JsonArray around = new JsonArray();
			for (int i = 0; i < standings.Count; i++)
			{
				JsonObject entry = new JsonObject();
				entry["rank"] = i + 1;
				entry["member"] = standings[i].AccountID;
				entry["memberData"] = standings[i].AccountID + ":" + _Text(standings[i].Profile["Name"]);
				if (i < LADDER_TOP)
				{
					top.Add(entry);
				}
				else if (Math.Abs(i + 1 - rank) <= LADDER_AROUND)
				{
					around.Add(entry);
				}
			}

			JsonObject ladder = new JsonObject();
			ladder["me"] = player.AccountID;
			ladder["top"] = top;
			ladder["around"] = around;
			return ladder;
		}
		#endregion

		#region Campaign
		// The campaign's match data: the attack teams (the nodes A1, A2.. of the defense level) and the defender's nodes
		private JsonObject _NewAssaultMatch(AssaultCampaign campaign, List<List<string>> teams, JsonObject levelInfo)
		{
			Player player = campaign.Attacker;
			JsonObject assault = _AssaultProfile(player);
			JsonObject attacker = _NewAssaultTeam(player, _Level(player), _AssaultRank(player));
			JsonArray levelAttackNodes = (JsonArray)levelInfo["AttackNodes"];
			for (int i = 0; i < teams.Count; i++)
			{
				JsonObject node = new JsonObject();
				node["_Node"] = _Text(levelAttackNodes[i]);
				node["CharacterIndexes"] = _AddTeamCharacters(attacker, player, teams[i]);
				((JsonArray)attacker["ListNode"]).Add(node);
			}

			Player other = campaign.Defender;
			JsonObject defense = _AssaultProfile(other);
			JsonObject defender = _NewAssaultTeam(other, _Number(defense["DefenseLevel"]), _AssaultRank(other));
			JsonArray levelNodes = levelInfo["Nodes"] as JsonArray ?? new JsonArray();
			for (int i = 0; i < levelNodes.Count; i++)
			{
				string nodeID = _Text(levelNodes[i]["_Node"]);
				JsonObject kept = _FindByKey(defense["ListDefenseNode"] as JsonArray, "_Node", nodeID) ?? new JsonObject();
				JsonObject node = new JsonObject();
				node["_Node"] = nodeID;
				List<string> team = new List<string>(_Text(kept["CharacterIDs"]).Split('|', StringSplitOptions.RemoveEmptyEntries));
				node["CharacterIDs"] = string.Join("|", team);
				node["CharacterIndexes"] = _AddTeamCharacters(defender, other, team);
				foreach (string extra in new string[] { "TowerLevel", "CannonLevel" })
				{
					if (_Number(kept[extra]) > 0)
					{
						int index = (extra == "TowerLevel" ? TOWER_INDEX : CANNON_INDEX) + i;
						node[extra] = _Number(kept[extra]);
						node[extra == "TowerLevel" ? "TowerIndex" : "CannonIndex"] = index;
						((JsonArray)defender["ListCharacterStatus"]).Add(_NewStatus(index, string.Empty));
					}
				}
				((JsonArray)defender["ListNode"]).Add(node);
			}

			JsonObject match = new JsonObject();
			match["idA"] = player.AccountID;
			match["idB"] = other.AccountID;
			match["Attacker"] = attacker;
			match["Defender"] = defender;
			match["Deadline"] = campaign.Deadline;
			match["PhoenixDown"] = _Number(assault["NumPhoenixDown"]);
			match["HealthPotion"] = _Number(assault["NumHealthPotion"]);
			match["FuryPotion"] = _Number(assault["NumFuryPotion"]);
			match["HealthPotionLevel"] = Math.Max(1, _Number(assault["HealthPotionLevel"]));
			match["FuryPotionLevel"] = 1;
			_RefreshAssaultNodes(campaign, match);
			return match;
		}

		private static JsonObject _NewAssaultTeam(Player player, int level, int rank)
		{
			JsonObject team = new JsonObject();
			team["Name"] = player.Profile["Name"]?.DeepClone();
			team["Avatar"] = player.Profile["Avatar"]?.DeepClone() ?? 0;
			team["Level"] = level;
			team["Rank"] = rank;
			team["ListNode"] = new JsonArray();
			team["ListCharacterStatus"] = new JsonArray();
			team["ListCharacterData"] = new JsonArray();
			return team;
		}

		// The characters join the team at the next indexes, whole and without fury; "index|index"
		private static string _AddTeamCharacters(JsonObject team, Player player, List<string> ids)
		{
			JsonArray data = (JsonArray)team["ListCharacterData"];
			List<string> indexes = new List<string>();
			foreach (string id in ids)
			{
				JsonObject character = _AssaultCharacter(player, id);
				if (character == null)
				{
					continue;
				}
				int index = data.Count;
				JsonObject fixedData = new JsonObject();
				fixedData["Index"] = index;
				fixedData["IsAssistant"] = false;
				fixedData["Data"] = character.DeepClone();
				data.Add(fixedData);
				((JsonArray)team["ListCharacterStatus"]).Add(_NewStatus(index, id));
				indexes.Add(index.ToString());
			}
			return string.Join("|", indexes);
		}

		private static JsonObject _NewStatus(int index, string id)
		{
			JsonObject status = new JsonObject();
			if (id != string.Empty)
			{
				status["ID"] = id;
			}
			status["Index"] = index;
			status["HP"] = 1;
			status["Fury"] = 0;
			return status;
		}

		// The nodes after a change of the statuses: a node whose characters all fell is destroyed; a defense node whose required nodes
		// are destroyed is reached by its level's attack nodes; the campaign is won once every defense node is destroyed, lost once
		// every attacker fell
		private void _RefreshAssaultNodes(AssaultCampaign campaign, JsonObject match = null)
		{
			match = match ?? campaign.Match;
			JsonObject attacker = (JsonObject)match["Attacker"];
			JsonObject defender = (JsonObject)match["Defender"];
			bool isAttackerAlive = false;
			foreach (JsonNode node in (JsonArray)attacker["ListNode"])
			{
				bool isFallen = _NodeFallen(attacker, (JsonObject)node);
				node["IsDestroyed"] = isFallen;
				isAttackerAlive |= !isFallen;
			}

			JsonObject levelInfo = _AssaultDefenseLevel(campaign.Defender);
			bool isDefenderAlive = false;
			foreach (JsonNode node in (JsonArray)defender["ListNode"])
			{
				if (_NodeFallen(defender, (JsonObject)node))
				{
					node["IsDestroyed"] = true;
					continue;
				}
				isDefenderAlive = true;

				JsonObject nodeInfo = _FindByKey(levelInfo?["Nodes"] as JsonArray, "_Node", _Text(node["_Node"]));
				bool isOpen = true;
				foreach (string required in _Text(nodeInfo?["RequiredNodes"]).Split('|', StringSplitOptions.RemoveEmptyEntries))
				{
					isOpen &= _IsDestroyed(_FindByKey((JsonArray)defender["ListNode"], "_Node", required));
				}
				node["BeAttackedByNodes"] = isOpen ? _Text(nodeInfo?["BeAttackedByNodes"]) : string.Empty;
			}

			if (campaign.Status == string.Empty && (!isDefenderAlive || !isAttackerAlive))
			{
				campaign.Status = isDefenderAlive ? CAMPAIGN_LOSE : CAMPAIGN_WIN;
			}
		}

		// A campaign decided, retreated or out of time ends: a win swaps the places of the players in their league when the defender was
		// ranked above; the history is kept for both; the attacker rests until the cooldown ends
		private void _EndAssaultCampaign(AssaultCampaign campaign)
		{
			m_AssaultCampaigns.Remove(campaign.Attacker);
			bool isWon = campaign.Status == CAMPAIGN_WIN;
			int league = _AssaultLeague(campaign.Attacker);
			if (isWon && league == _AssaultLeague(campaign.Defender) && _AssaultRank(campaign.Defender) < _AssaultRank(campaign.Attacker))
			{
				List<Player> standings = m_AssaultStandings[league];
				int attackerPlace = standings.IndexOf(campaign.Attacker);
				int defenderPlace = standings.IndexOf(campaign.Defender);
				standings[attackerPlace] = campaign.Defender;
				standings[defenderPlace] = campaign.Attacker;
			}

			JsonObject extraData = new JsonObject();
			extraData["WinRank"] = _AssaultRank(isWon ? campaign.Attacker : campaign.Defender);
			extraData["LoseRank"] = _AssaultRank(isWon ? campaign.Defender : campaign.Attacker);
			extraData["Attacker"] = _AssaultHistoryPlayer(campaign.Attacker, (JsonObject)campaign.Match["Attacker"]);
			extraData["Defender"] = _AssaultHistoryPlayer(campaign.Defender, (JsonObject)campaign.Match["Defender"]);
			extraData["BattleLog"] = campaign.BattleLog;
			JsonObject history = new JsonObject();
			history["key"] = campaign.ID;
			history["status"] = isWon ? CAMPAIGN_WIN : CAMPAIGN_LOSE;
			history["time"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
			history["extraData"] = extraData;
			m_AssaultHistories.Add(history);

			_AssaultProfile(campaign.Defender);
			_AssaultProfile(campaign.Attacker)["CurrentArenaID"] = string.Empty;
			JsonObject blocks = campaign.Attacker.Profile[CURRENCY_BLOCK] as JsonObject;
			if (blocks == null)
			{
				blocks = new JsonObject();
				campaign.Attacker.Profile[CURRENCY_BLOCK] = blocks;
			}
			blocks[ASSAULT_TICKET] = _Now() + _Number(_AssaultData()["CooldownSeconds"]) * 1000L;
		}

		private JsonObject _AssaultHistoryPlayer(Player player, JsonObject team)
		{
			JsonObject info = new JsonObject();
			info["_ID"] = player.AccountID;
			info["Name"] = player.Profile["Name"]?.DeepClone();
			info["AccLevel"] = _Level(player);
			info["DefenseLevel"] = _Number(_AssaultProfile(player)["DefenseLevel"]);
			info["ListCharacterData"] = team["ListCharacterData"].DeepClone();
			return info;
		}

		private static string _OppositeResult(JsonNode status)
		{
			return _Text(status) == CAMPAIGN_WIN ? CAMPAIGN_LOSE : CAMPAIGN_WIN;
		}

		// A campaign whose time is over ends as lost, by itself
		private void _EndAssaultCampaignOnTime(Player player)
		{
			AssaultCampaign campaign;
			if (m_AssaultCampaigns.TryGetValue(player, out campaign) && campaign.Deadline <= _Now())
			{
				campaign.Status = CAMPAIGN_LOSE;
				_EndAssaultCampaign(campaign);
			}
		}

		// The statuses sent replace those of the team's characters with these indexes
		private static void _KeepStatuses(JsonObject team, JsonArray sent, List<int> indexes)
		{
			foreach (JsonNode node in sent ?? new JsonArray())
			{
				int index = _Number(node?["Index"]);
				JsonObject status = _Status(team, index);
				if (status != null && indexes.Contains(index))
				{
					status["HP"] = Math.Clamp(_Float(node["HP"]), 0f, 1f);
					status["Fury"] = Math.Clamp(_Float(node["Fury"]), 0f, 1f);
				}
			}
		}

		// The node's characters' indexes, with its tower's and cannon's
		private static List<int> _NodeIndexes(JsonObject node)
		{
			List<int> indexes = _Indexes(node);
			if (node != null && node["TowerIndex"] != null)
			{
				indexes.Add(_Number(node["TowerIndex"]));
			}
			if (node != null && node["CannonIndex"] != null)
			{
				indexes.Add(_Number(node["CannonIndex"]));
			}
			return indexes;
		}

		private static List<int> _Indexes(JsonObject node)
		{
			List<int> indexes = new List<int>();
			foreach (string text in _Text(node?["CharacterIndexes"]).Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				indexes.Add(int.Parse(text));
			}
			return indexes;
		}

		private static bool _NodeFallen(JsonObject team, JsonObject node)
		{
			foreach (int index in _NodeIndexes(node))
			{
				if (_StatusHP(team, index) > 0)
				{
					return false;
				}
			}
			return true;
		}

		private static bool _IsDestroyed(JsonObject node)
		{
			return node != null && node["IsDestroyed"] is JsonValue value && value.TryGetValue<bool>(out bool isDestroyed) && isDestroyed;
		}

		private static JsonObject _Status(JsonObject team, int index)
		{
			return _FindByKey(team["ListCharacterStatus"] as JsonArray, "Index", index.ToString());
		}

		private static float _StatusHP(JsonObject team, int index)
		{
			JsonObject status = _Status(team, index);
			return status == null ? 0f : _Float(status["HP"]);
		}

		private static int _CharacterIndex(JsonObject team, string id)
		{
			foreach (JsonNode node in team["ListCharacterData"] as JsonArray ?? new JsonArray())
			{
				if (_Text(node?["Data"]?["_ID"]) == id)
				{
					return _Number(node["Index"]);
				}
			}
			return -1;
		}
		#endregion

		#region League
		// A season over moves the first places of each league up and the last down, and the next season starts
		private void _UpdateAssaultSeason()
		{
			long seasonLength = _Number(_AssaultData()["SeasonSeconds"]) * 1000L;
			if (m_AssaultSeasonEnd == 0)
			{
				m_AssaultSeason = 1;
				m_AssaultSeasonEnd = _Now() + seasonLength;
			}
			if (_Now() < m_AssaultSeasonEnd)
			{
				return;
			}

			Dictionary<int, List<Player>> moved = new Dictionary<int, List<Player>>();
			foreach (KeyValuePair<int, List<Player>> pair in m_AssaultStandings)
			{
				JsonObject league = _AssaultLeagueInfo(pair.Key);
				for (int i = 0; i < pair.Value.Count; i++)
				{
					int to = pair.Key;
					if (i + 1 <= _Number(league["TopEntry"]) && _AssaultLeagueInfo(pair.Key + 1) != null)
					{
						to = pair.Key + 1;
					}
					else if (i + 1 > _Number(league["MaxEntries"]) - _Number(league["BotEntry"]) && pair.Key > 1)
					{
						to = pair.Key - 1;
					}
					if (!moved.ContainsKey(to))
					{
						moved[to] = new List<Player>();
					}
					moved[to].Add(pair.Value[i]);
				}
			}
			m_AssaultStandings.Clear();
			foreach (KeyValuePair<int, List<Player>> pair in moved)
			{
				m_AssaultStandings[pair.Key] = pair.Value;
			}

			while (m_AssaultSeasonEnd <= _Now())
			{
				m_AssaultSeasonEnd += seasonLength;
				m_AssaultSeason++;
			}
		}

		// A player first opening the assault takes the last place of the first league
		private void _JoinAssault(Player player)
		{
			if (_AssaultLeague(player) == 0)
			{
				if (!m_AssaultStandings.ContainsKey(1))
				{
					m_AssaultStandings[1] = new List<Player>();
				}
				m_AssaultStandings[1].Add(player);
			}
		}

		private int _AssaultLeague(Player player)
		{
			foreach (KeyValuePair<int, List<Player>> pair in m_AssaultStandings)
			{
				if (pair.Value.Contains(player))
				{
					return pair.Key;
				}
			}
			return 0;
		}

		private int _AssaultRank(Player player)
		{
			int league = _AssaultLeague(player);
			return league == 0 ? 0 : m_AssaultStandings[league].IndexOf(player) + 1;
		}

		// The profile's Arena2, its league, rank and season's end as the standings hold them
		private JsonObject _AssaultProfile(Player player)
		{
			JsonObject assault = player.Profile[ARENA2] as JsonObject;
			if (assault == null)
			{
				assault = new JsonObject();
				player.Profile[ARENA2] = assault;
			}
			assault["LeagueID"] = _AssaultLeague(player);
			assault["Rank"] = _AssaultRank(player);
			assault["LeagueEndTime"] = m_AssaultSeasonEnd;
			return assault;
		}

		private JsonObject _AssaultLeagueInfo(int id)
		{
			return _FindByKey(_AssaultData()["Leagues"] as JsonArray, "ID", id.ToString());
		}

		private JsonObject _AssaultDefenseLevel(Player player)
		{
			JsonObject assault = player?.Profile[ARENA2] as JsonObject;
			return assault == null ? null : _AssaultData()["DefenseLevels"]?[Math.Max(1, _Number(assault["DefenseLevel"])).ToString()] as JsonObject;
		}

		private bool _HasAssaultDefense(Player player)
		{
			JsonObject assault = player.Profile[ARENA2] as JsonObject;
			foreach (JsonNode node in assault?["ListDefenseNode"] as JsonArray ?? new JsonArray())
			{
				if (_Text(node?["CharacterIDs"]) != string.Empty)
				{
					return true;
				}
			}
			return false;
		}

		// The ms left of the player's rest after a campaign
		private static long _AssaultRestTime(Player player)
		{
			return Math.Max(0, _Long(player.Profile[CURRENCY_BLOCK]?[ASSAULT_TICKET]) - _Now());
		}

		// Characters of the player, distinct, no more heroes and pets than given
		private static bool _IsAssaultTeam(Player player, List<string> team, int maxHero, int maxPet)
		{
			int heroes = 0;
			int pets = 0;
			for (int i = 0; i < team.Count; i++)
			{
				if (_AssaultCharacter(player, team[i]) == null || team.IndexOf(team[i]) != i)
				{
					return false;
				}
				if (team[i].StartsWith("p"))
				{
					pets++;
				}
				else
				{
					heroes++;
				}
			}
			return heroes <= maxHero && pets <= maxPet;
		}

		private static JsonObject _AssaultCharacter(Player player, string id)
		{
			return _FindByKey(player.Profile["ListHero"] as JsonArray, "_ID", id) ?? _FindByKey(player.Profile["ListPet"] as JsonArray, "_ID", id);
		}

		private static bool _HasAny(string ids, List<string> team)
		{
			foreach (string id in ids.Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				if (team.Contains(id))
				{
					return true;
				}
			}
			return false;
		}

		private JsonObject _AssaultData()
		{
			if (m_AssaultData == null)
			{
				m_AssaultData = (JsonObject)_ReadData("Assault");
			}
			return m_AssaultData;
		}

		private static float _Float(JsonNode value)
		{
			return (value != null && float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) ? f : 0f;
		}

		private static long _Long(JsonNode value)
		{
			return (value != null && long.TryParse(value.ToString(), out long n)) ? n : 0;
		}
		#endregion
	}
}
