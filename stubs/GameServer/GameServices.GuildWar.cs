// The plain stand-in of the game's HTTP server: the guild wars (JGuildManager's guild_war_* actions): two registered guilds matched, their members' attacks on each other's assault defenses (a campaign with its matches and items, as the assault's), the war's report, its end and history, and the guild war boards (get_leaderboard "gw1" and "<guild>:gwarstar").
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// An admin or a senior registers the guild (guild_war_start, for the War GuildPoint of Data/Guild.json); the guild waits until
	/// another one registers, then the two are at war for War Seconds. The members of each guild when the war begins take part, each
	/// at its place in the member list (its index), with FreeAttack attacks (one more costs the diamonds of DiamondForExtraAttacks, by
	/// the number bought) and stars worth its level (one for each StarLevels step reached). A member attacks a member of the other guild
	/// that no one is attacking and that it has not beaten yet: a campaign against that member's assault defense (the GWMatchData,
	/// fought match by match in the play scene as the assault's), won when every defense node falls; a win takes the defender's stars
	/// not taken yet. The guild's view of the war (GWBattle, as JGuildWar.LoadJSON reads it) holds its members' attacks ("Attack"), the
	/// other guild's members as defenders ("Defend"), the log of its attacks and the stars taken of all ("History"). A war ends when an
	/// admin or a senior of either guild retreats (guild_war_end) or when its time is over: each guild's attacks are kept as a record of
	/// the war history (GWBattleLog) and the stars taken add to the guild's war points (board "gw1") and to each attacker's stars in its
	/// guild (board "<guild id>:gwarstar"). The guild's m_Data carries its war state (GW Battle: bid, state and end).
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_GUILD_WAR_REFUSED = 406;		// no war, a role or a target not allowed, no attack left and too few diamonds

		private const string GUILD_WAR_BOARD = "gw1";		// CLeaderboardPopup's guild war tab
		private const string GUILD_WAR_STARS = ":gwarstar";	// CGuildWarLeaderboardPanel's board: "<guild id>:gwarstar"
		private const string WAR_PLAYING = "playing";
		private const string WAR_WAITING = "waiting";
		private const string WAR_IDLE = "idle";
		private const string WAR_FIGHTING = "fighting";

		private class GuildWar
		{
			public string ID;
			public long End;
			public GuildWarSide[] Sides = new GuildWarSide[2];
		}

		private class GuildWarSide
		{
			public Guild Guild;
			public List<GuildWarMember> Members = new List<GuildWarMember>();
			public JsonArray Log = new JsonArray();			// the side's attacks: {time, indexA, indexB, status}
		}

		private class GuildWarMember
		{
			public string AccountID;
			public int Index;
			public int Ticket;
			public int Buy;
			public int Star;									// the stars the member is worth as a defender
			public int Gained;									// the stars its attacks took
			public int Lost;									// its stars the other guild took
			public List<string> Winners = new List<string>();	// the attackers that beat it
		}

		private class GuildWarFight
		{
			public GuildWar War;
			public GuildWarSide Side;							// the attacker's
			public GuildWarMember Attacker;
			public GuildWarMember Defender;
			public AssaultCampaign Campaign;
		}

		private static readonly Dictionary<string, string> s_GuildWarItems = new Dictionary<string, string>
		{
			{ "guild_war_match_use_phoenix_down", "PhoenixDown" },
			{ "guild_war_match_use_health_potion", "HealthPotion" },
			{ "guild_war_match_use_fury_potion", "FuryPotion" }
		};

		private readonly List<GuildWar> m_GuildWars = new List<GuildWar>();				// the wars running
		private readonly Dictionary<Player, GuildWarFight> m_GuildWarFights = new Dictionary<Player, GuildWarFight>();
		private readonly Dictionary<string, string> m_GuildWarLast = new Dictionary<string, string>();	// guild id to its last war's id
		private readonly JsonArray m_GuildWarHistories = new JsonArray();				// the records of the wars over, the oldest first
		private readonly Dictionary<string, int> m_GuildWarPoints = new Dictionary<string, int>();
		private readonly Dictionary<string, Dictionary<string, int>> m_GuildWarStars = new Dictionary<string, Dictionary<string, int>>();
		private Guild m_GuildWarWaiting;
		private int m_NextGuildWar;

		#region Actions
		/// <summary>
		/// The guild war's actions of /profile action: 0, or the error the action is refused with (nothing changes then).
		/// </summary>
		private int _DoGuildWarAction(Player player, string name, JsonObject args, JsonObject extra)
		{
			_EndGuildWarsOnTime();

			Guild guild = _GuildOf(player);
			if (guild == null)
			{
				return ERROR_GUILD_NOT_MEMBER;
			}
			GuildWar war = m_GuildWars.Find(w => w.Sides[0].Guild == guild || w.Sides[1].Guild == guild);
			if (name == "guild_war_start")
			{
				return _RegisterGuildWar(player, guild, war, extra);
			}
			if (name == "guild_war_battle_history")
			{
				extra["GWBattleLog"] = _GuildWarHistory(guild);
				return 0;
			}
			if (war == null)
			{
				return ERROR_GUILD_WAR_REFUSED;
			}

			GuildWarSide side = war.Sides[0].Guild == guild ? war.Sides[0] : war.Sides[1];
			GuildWarSide other = war.Sides[0] == side ? war.Sides[1] : war.Sides[0];
			GuildWarFight fight;
			m_GuildWarFights.TryGetValue(player, out fight);
			int error = 0;
			switch (name)
			{
				case "guild_war_end":
					if (_FindMember(guild, player.AccountID).Role == ROLE_JUNIOR)
					{
						return ERROR_GUILD_PERMISSION;
					}
					_EndGuildWar(war);
					extra["guild"] = _GuildAnswer(guild);
					return 0;
				case "guild_war_battle_info":
					break;
				case "guild_war_battle_query_defender":
				{
					GuildWarMember defender = other.Members.Find(m => m.Index == _Number(args["targetIndex"]));
					Player defenderPlayer = m_Players.Find(p => p.AccountID == defender?.AccountID);
					if (defenderPlayer == null)
					{
						return ERROR_GUILD_WAR_REFUSED;
					}
					extra["GWDefenderInfo"] = _AssaultOpponent(defenderPlayer);
					return 0;
				}
				case "guild_war_match_start":
					error = _StartGuildWarFight(player, war, side, other, _Number(args["targetIndex"]), _Text(args["heroTeamA"]), _Text(args["heroTeamB"]), extra);
					break;
				case "guild_war_match_info":
					extra["GWMatchData"] = fight?.Campaign.Match.DeepClone();
					return 0;
				case "guild_war_match_mission_start":
				{
					JsonObject mission = fight != null ? _StartCampaignMission(fight.Campaign, _Text(args["targetNode"]), _Text(args["selectedHeros"])) : null;
					if (mission == null)
					{
						return ERROR_GUILD_WAR_REFUSED;
					}
					extra["GWMissionData"] = mission;
					return 0;
				}
				case "guild_war_match_mission_end":
					if (fight == null || !_EndCampaignMission(fight.Campaign, _Parse(_Text(args["result"])) as JsonObject))
					{
						return ERROR_GUILD_WAR_REFUSED;
					}
					extra["GWMatchData"] = fight.Campaign.Match.DeepClone();
					if (fight.Campaign.Status != string.Empty)
					{
						extra["GWMatchStatus"] = fight.Campaign.Status;
					}
					return 0;
				case "guild_war_match_end":
					if (fight == null || fight.Campaign.Status == string.Empty)
					{
						return ERROR_GUILD_WAR_REFUSED;
					}
					_EndGuildWarFight(fight);
					break;
				case "guild_war_match_abandon":
					if (fight != null)
					{
						fight.Campaign.Status = CAMPAIGN_LOSE;
						_EndGuildWarFight(fight);
					}
					break;
				default:
					if (fight == null || !s_GuildWarItems.ContainsKey(name) || !_UseCampaignItem(player, fight.Campaign, s_GuildWarItems[name], _Text(args["charID"]), extra))
					{
						return ERROR_GUILD_WAR_REFUSED;
					}
					extra["GWMatchData"] = fight.Campaign.Match.DeepClone();
					return 0;
			}

			if (error == 0)
			{
				extra["GWBattle"] = _GuildWarView(war, side, other);
				m_GuildWarFights.TryGetValue(player, out fight);
				extra["GWMatchData"] = fight?.Campaign.Match.DeepClone();
			}
			return error;
		}

		// guild_war_start {"targetid"} (the client names none of its own): an admin's or a senior's guild, not at war, pays the War
		// GuildPoint and waits, or begins a war with the guild waiting
		private int _RegisterGuildWar(Player player, Guild guild, GuildWar war, JsonObject extra)
		{
			JsonObject info = _GuildData()["War"] as JsonObject ?? new JsonObject();
			if (_FindMember(guild, player.AccountID).Role == ROLE_JUNIOR)
			{
				return ERROR_GUILD_PERMISSION;
			}
			if (war == null && m_GuildWarWaiting != guild)
			{
				if (guild.GuildPoint < _Number(info["GuildPoint"]))
				{
					return ERROR_GUILD_WAR_REFUSED;
				}
				guild.GuildPoint -= _Number(info["GuildPoint"]);

				if (m_GuildWarWaiting != null && m_Guilds.Contains(m_GuildWarWaiting))
				{
					_BeginGuildWar(m_GuildWarWaiting, guild, info);
					m_GuildWarWaiting = null;
				}
				else
				{
					m_GuildWarWaiting = guild;
				}
			}
			extra["guild"] = _GuildAnswer(guild);
			return 0;
		}

		// guild_war_match_start {"targetIndex", "heroTeamA", "heroTeamB"}: an attack of the player's (one left, or one more bought) on a
		// defender of the other guild that no one is attacking and that the player has not beaten: the campaign's GWMatchData; the teams
		// are kept on the player's attack nodes
		private int _StartGuildWarFight(Player player, GuildWar war, GuildWarSide side, GuildWarSide other, int targetIndex, string teamA, string teamB, JsonObject extra)
		{
			JsonObject info = _GuildData()["War"] as JsonObject ?? new JsonObject();
			GuildWarMember attacker = side.Members.Find(m => m.AccountID == player.AccountID);
			GuildWarMember target = other.Members.Find(m => m.Index == targetIndex);
			Player defender = m_Players.Find(p => p.AccountID == target?.AccountID);
			JsonObject levelInfo = _AssaultDefenseLevel(defender);
			if (attacker == null || defender == null || levelInfo == null || !_HasAssaultDefense(defender) || m_GuildWarFights.ContainsKey(player)
				|| target.Winners.Contains(player.AccountID) || _IsGuildWarFighting(target))
			{
				return ERROR_GUILD_WAR_REFUSED;
			}

			JsonArray attackNodes = _AssaultProfile(player)["ListAttackNode"] as JsonArray ?? new JsonArray();
			List<List<string>> teams = _CampaignTeams(player, attackNodes, levelInfo, teamA, teamB);
			if (teams == null)
			{
				return ERROR_GUILD_WAR_REFUSED;
			}
			if (attacker.Ticket > 0)
			{
				attacker.Ticket--;
			}
			else
			{
				JsonArray prices = info["DiamondForExtraAttacks"] as JsonArray ?? new JsonArray();
				if (prices.Count == 0 || !_Pay(player, "Diamond", _Number(prices[Math.Min(attacker.Buy + 1, prices.Count - 1)]), extra))
				{
					return ERROR_GUILD_WAR_REFUSED;
				}
				attacker.Buy++;
			}

			GuildWarFight fight = new GuildWarFight();
			fight.War = war;
			fight.Side = side;
			fight.Attacker = attacker;
			fight.Defender = target;
			fight.Campaign = new AssaultCampaign();
			fight.Campaign.ID = war.ID + "_" + (++m_NextMatch);
			fight.Campaign.Attacker = player;
			fight.Campaign.Defender = defender;
			fight.Campaign.Deadline = Math.Min(war.End, _Now() + _Number(info["CampaignSeconds"]) * 1000L);
			fight.Campaign.Match = _NewAssaultMatch(fight.Campaign, teams, levelInfo);
			m_GuildWarFights[player] = fight;
			_NoticeGuildWarFight(fight, "gwmatchbegin", 0);

			JsonArray levelAttackNodes = (JsonArray)levelInfo["AttackNodes"];
			for (int i = 0; i < teams.Count; i++)
			{
				_FindByKey(attackNodes, "_Node", _Text(levelAttackNodes[i]))["CharacterIDs"] = string.Join("|", teams[i]);
			}
			extra[ARENA2] = _AssaultProfile(player).DeepClone();
			return 0;
		}
		#endregion

		#region Boards and history
		// get_leaderboard "gw1": every guild kept by its war points; "<guild id>:gwarstar": that guild's members by the stars their attacks
		// took (user cards); "me" the player's guild, or the player
		private JsonObject _GuildWarLeaderboard(Player player, string name, JsonNode pageSize)
		{
			List<string> ids = new List<string>();
			Dictionary<string, int> scores = new Dictionary<string, int>();
			string me;
			if (name == GUILD_WAR_BOARD)
			{
				foreach (Guild guild in m_Guilds)
				{
					ids.Add(guild.ID);
					scores[guild.ID] = m_GuildWarPoints.TryGetValue(guild.ID, out int points) ? points : 0;
				}
				me = _GuildOf(player)?.ID;
			}
			else
			{
				string guildID = name.Substring(0, name.Length - GUILD_WAR_STARS.Length);
				Guild guild = m_Guilds.Find(g => g.ID == guildID);
				Dictionary<string, int> stars = m_GuildWarStars.TryGetValue(guildID, out Dictionary<string, int> kept) ? kept : new Dictionary<string, int>();
				foreach (GuildMember member in guild?.Members ?? new List<GuildMember>())
				{
					ids.Add(member.AccountID);
					scores[member.AccountID] = stars.TryGetValue(member.AccountID, out int star) ? star : 0;
				}
				me = player.AccountID;
			}
			return _RankedBoard(ids, scores, me, pageSize);
		}

		// guild_war_battle_history: the records of the wars the guild fought (its attacks and the other guild's), the latest first
		private JsonArray _GuildWarHistory(Guild guild)
		{
			JsonArray list = new JsonArray();
			for (int i = m_GuildWarHistories.Count - 1; i >= 0; i--)
			{
				if (_Text(m_GuildWarHistories[i]["idA"]) == guild.ID || _Text(m_GuildWarHistories[i]["idB"]) == guild.ID)
				{
					list.Add(m_GuildWarHistories[i].DeepClone());
				}
			}
			return list;
		}

		// The guild's m_Data "GW" (JGuild.WarInfo): its war running, its registration waiting, or its last war over; null before any
		private JsonObject _GuildWarState(Guild guild)
		{
			JsonObject battle = new JsonObject();
			GuildWar war = m_GuildWars.Find(w => w.Sides[0].Guild == guild || w.Sides[1].Guild == guild);
			if (war != null)
			{
				battle["bid"] = war.ID;
				battle["state"] = WAR_PLAYING;
				battle["end"] = war.End;
			}
			else if (m_GuildWarWaiting == guild)
			{
				battle["state"] = WAR_WAITING;
			}
			else if (m_GuildWarLast.ContainsKey(guild.ID))
			{
				battle["bid"] = m_GuildWarLast[guild.ID];
				battle["state"] = WAR_IDLE;
				battle["end"] = 0;
			}
			else
			{
				return null;
			}

			JsonObject state = new JsonObject();
			state["Battle"] = battle;
			return state;
		}
		#endregion

		#region Wars
		private void _BeginGuildWar(Guild first, Guild second, JsonObject info)
		{
			GuildWar war = new GuildWar();
			war.ID = "gw" + (++m_NextGuildWar);
			war.End = _Now() + _Number(info["Seconds"]) * 1000L;
			Guild[] guilds = { first, second };
			for (int i = 0; i < guilds.Length; i++)
			{
				GuildWarSide side = new GuildWarSide();
				side.Guild = guilds[i];
				foreach (GuildMember member in guilds[i].Members)
				{
					Player player = m_Players.Find(p => p.AccountID == member.AccountID);
					GuildWarMember warMember = new GuildWarMember();
					warMember.AccountID = member.AccountID;
					warMember.Index = side.Members.Count;
					warMember.Ticket = _Number(info["FreeAttack"]);
					foreach (JsonNode level in info["StarLevels"] as JsonArray ?? new JsonArray())
					{
						warMember.Star += (player != null && _Level(player) >= _Number(level)) ? 1 : 0;
					}
					side.Members.Add(warMember);
				}
				war.Sides[i] = side;
				m_GuildWarLast[guilds[i].ID] = war.ID;
			}
			m_GuildWars.Add(war);
			_NoticeGuildWar(war, "gw_start");
		}

		// The guild's view of the war, as JGuildWar.LoadJSON reads it
		private JsonObject _GuildWarView(GuildWar war, GuildWarSide side, GuildWarSide other)
		{
			JsonObject attack = new JsonObject();
			foreach (GuildWarMember member in side.Members)
			{
				JsonObject item = new JsonObject();
				item["index"] = member.Index;
				item["AtkTicket"] = member.Ticket;
				item["buyCount"] = member.Buy;
				item["currentStar"] = member.Gained;
				attack[member.AccountID] = item;
			}
			JsonObject defend = new JsonObject();
			foreach (GuildWarMember member in other.Members)
			{
				JsonObject item = new JsonObject();
				item["index"] = member.Index;
				item["stargroup"] = member.Star;
				item["totalStar"] = member.Star;
				item["currentStar"] = member.Lost;
				item["status"] = _IsGuildWarFighting(member) ? WAR_FIGHTING : WAR_IDLE;
				JsonArray winners = new JsonArray();
				member.Winners.ForEach(id => winners.Add(id));
				item["block"] = winners;
				defend[member.AccountID] = item;
			}

			JsonObject history = new JsonObject();
			history["nameA"] = side.Guild.Name;
			history["nameB"] = other.Guild.Name;
			history["TotalStar"] = _GuildWarStars(other, false);
			history["LostStar"] = _GuildWarStars(other, true);
			JsonArray checkpoints = new JsonArray();
			foreach (JsonNode percent in _GuildData()["War"]?["Checkpoints"] as JsonArray ?? new JsonArray())
			{
				checkpoints.Add((_GuildWarStars(other, false) * _Number(percent) + 99) / 100);
			}
			history["Checkpoint"] = checkpoints;

			JsonObject view = new JsonObject();
			view["id"] = war.ID;
			view["_end"] = war.End;
			view["Attack"] = attack;
			view["Defend"] = defend;
			view["Log"] = side.Log.DeepClone();
			view["History"] = history;
			return view;
		}

		// The end of an attack decided or retreated: a win takes the defender's stars not taken yet; the attack goes to the side's log
		private void _EndGuildWarFight(GuildWarFight fight)
		{
			m_GuildWarFights.Remove(fight.Campaign.Attacker);
			bool isWon = fight.Campaign.Status == CAMPAIGN_WIN;
			int taken = 0;
			if (isWon)
			{
				taken = fight.Defender.Star - fight.Defender.Lost;
				fight.Defender.Lost = fight.Defender.Star;
				fight.Defender.Winners.Add(fight.Attacker.AccountID);
				fight.Attacker.Gained += taken;

				string guildID = fight.Side.Guild.ID;
				if (!m_GuildWarStars.ContainsKey(guildID))
				{
					m_GuildWarStars[guildID] = new Dictionary<string, int>();
				}
				Dictionary<string, int> stars = m_GuildWarStars[guildID];
				stars[fight.Attacker.AccountID] = (stars.TryGetValue(fight.Attacker.AccountID, out int star) ? star : 0) + taken;
			}

			JsonObject log = new JsonObject();
			log["time"] = _Now();
			log["indexA"] = fight.Attacker.Index;
			log["indexB"] = fight.Defender.Index;
			log["status"] = isWon ? CAMPAIGN_WIN : CAMPAIGN_LOSE;
			fight.Side.Log.Add(log);
			_NoticeGuildWarFight(fight, "gwmatchend", taken);
		}

		// A member's attack told to its guild's room as CChatEvent shows it: the attacker, the defender and the stars taken
		private void _NoticeGuildWarFight(GuildWarFight fight, string type, int star)
		{
			JsonObject content = new JsonObject();
			content["t"] = type;
			content["mname"] = _Text(fight.Campaign.Attacker.Profile["Name"]);
			content["tname"] = _Text(fight.Campaign.Defender.Profile["Name"]);
			content["star"] = star;
			Notice?.Invoke("guild_" + fight.Side.Guild.ID, null, content);
		}

		// The war's begin or end told to the members of both guilds
		private void _NoticeGuildWar(GuildWar war, string text)
		{
			foreach (GuildWarSide side in war.Sides)
			{
				Notice?.Invoke("guild_" + side.Guild.ID, side.Guild.Members.ConvertAll(m => m.AccountID), text);
			}
		}

		// A war ends: its attacks running are lost, each side's record is kept and its stars taken add to its war points
		private void _EndGuildWar(GuildWar war)
		{
			foreach (GuildWarFight fight in new List<GuildWarFight>(m_GuildWarFights.Values))
			{
				if (fight.War == war)
				{
					fight.Campaign.Status = CAMPAIGN_LOSE;
					_EndGuildWarFight(fight);
				}
			}
			m_GuildWars.Remove(war);

			for (int i = 0; i < war.Sides.Length; i++)
			{
				GuildWarSide side = war.Sides[i];
				GuildWarSide other = war.Sides[1 - i];
				int taken = _GuildWarStars(other, true);
				JsonObject attackers = new JsonObject();
				side.Members.ForEach(m => attackers[m.AccountID] = m.Gained.ToString());
				JsonObject defenders = new JsonObject();
				other.Members.ForEach(m => defenders[m.AccountID] = (m.Star - m.Lost).ToString());

				JsonObject record = new JsonObject();
				record["time"] = _Now();
				record["idA"] = side.Guild.ID;
				record["idB"] = other.Guild.ID;
				record["nameA"] = side.Guild.Name;
				record["nameB"] = other.Guild.Name;
				record["TotalStar"] = _GuildWarStars(other, false);
				record["LostStar"] = taken;
				record["atkBattleScore"] = taken;
				record["AttackInfo"] = attackers;
				record["DefendInfo"] = defenders;
				m_GuildWarHistories.Add(record);
				m_GuildWarPoints[side.Guild.ID] = (m_GuildWarPoints.TryGetValue(side.Guild.ID, out int points) ? points : 0) + taken;
			}
			_NoticeGuildWar(war, "gw_end");
		}

		// The wars whose time is over end, and so do the attacks whose time is over (lost)
		private void _EndGuildWarsOnTime()
		{
			foreach (GuildWarFight fight in new List<GuildWarFight>(m_GuildWarFights.Values))
			{
				if (fight.Campaign.Deadline <= _Now())
				{
					fight.Campaign.Status = CAMPAIGN_LOSE;
					_EndGuildWarFight(fight);
				}
			}
			foreach (GuildWar war in new List<GuildWar>(m_GuildWars))
			{
				if (war.End <= _Now())
				{
					_EndGuildWar(war);
				}
			}
		}

		// The side's stars: all of them, or those the other guild took
		private static int _GuildWarStars(GuildWarSide side, bool isTaken)
		{
			int stars = 0;
			side.Members.ForEach(m => stars += isTaken ? m.Lost : m.Star);
			return stars;
		}

		private bool _IsGuildWarFighting(GuildWarMember defender)
		{
			foreach (GuildWarFight fight in m_GuildWarFights.Values)
			{
				if (fight.Defender == defender)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
