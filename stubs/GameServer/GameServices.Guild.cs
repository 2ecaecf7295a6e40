// The plain stand-in of the game's HTTP server: the guilds kept for the players (JGuildManager's guild_* actions), their cards (/vcard guild) and their board (get_leaderboard "guild_gp").
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The guilds live beside the players, made by guild_create (its creator the admin; a guild asked without a name takes its
	/// creator's name, as CGuildCreatePopup names none) and gone when the last member leaves. A player belongs to one guild at most.
	/// guild_join takes the player at once into an open guild and keeps a request in one that needs approval, until an admin or a
	/// senior approves or rejects it. The admin sets roles (making another member admin hands the lead over: the two swap roles),
	/// changes the avatar, the name and the settings, and kicks seniors and juniors; a senior kicks juniors and changes the notice.
	/// Each member keeps a record a day (History: the guild points given that day and the wish made, received and replied), made by
	/// the member's first guild request of the day or by a wish to the member; a mission (ListTask after the day's record, which the
	/// client skips) takes donated items up to its Turn, then gives its GuildPoint to the guild and its Reward to each member and the
	/// next mission begins. An answer carries the fields of the profile changed and the player's guild as JGuild.LoadJSON reads it
	/// ("guild": _id, m_Leader, m_Data, m_MemberCount, m_MemberList, m_PendingList); a list of guilds, a name's check and a page of the
	/// guild's history go in "guild", "result" and "ghistory" of the answer's profile, where the guild panels read them.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_GUILD_REFUSED = 400;			// a name empty or taken, a price not paid, a level too low, a guild full or unknown, no ticket
		public const int ERROR_GUILD_NOT_MEMBER = 404;		// a guild request of a player in no guild (the guild panels leave the guild then)
		public const int ERROR_GUILD_PERMISSION = 408;		// a role that may not do it
		public const int ERROR_GUILD_TAKEN = 409;			// a player already in a guild; the admin leaving other members

		private const string GUILD_BOARD = "guild_gp";		// CLeaderboardPopup's guild tab
		private const string ROLE_ADMIN = "admin";
		private const string ROLE_SENIOR = "senior";
		private const string ROLE_JUNIOR = "junior";
		private const string GUILD_TASK_DOING = "doing";
		private const string GUILD_TASK_DONE = "done";
		private const int GUILD_HISTORY_PAGE = 20;			// events of a page of guild_history
		private const int GUILD_SUGGESTIONS = 10;			// guilds guild_suggest lists
		private const int MEMBER_DAYS = 4;					// days of a member's History (today and the three CGuildMemberDetailPopup sums)
		private const long DAY = 86400000L;

		private static readonly HashSet<string> s_GuildActions = new HashSet<string>
		{
			"guild_create", "guild_set_search", "guild_suggest", "guild_join", "guild_get", "guild_approve", "guild_reject",
			"guild_set_role", "guild_kick", "guild_leave", "guild_change_notice", "guild_change_avatar", "guild_change_setting",
			"guild_check_name", "guild_change_name", "guild_donate", "guild_send_wish", "guild_reply_wish", "guild_receive_wish",
			"guild_history"
		};

		private class Guild
		{
			public string ID;
			public string Leader;
			public string Name;
			public int Avatar;
			public string Notice = string.Empty;
			public bool IsApproval;
			public int RequiredLevel = 1;
			public int GuildPoint;
			public int PointToday;								// the guild points its members gave today
			public long Today;									// the day (ms of its begin) PointToday counts
			public JsonArray ListTask = new JsonArray();		// {_ID, Count, Status}: the day's record, then the missions begun
			public List<GuildMember> Members = new List<GuildMember>();
			public List<string> Requests = new List<string>();	// the account ids asking to join
			public JsonArray History = new JsonArray();			// {message, timestamp, meta}, the latest first
		}

		private class GuildMember
		{
			public string AccountID;
			public string Role;
			public long LastActive;
			public JsonArray History = new JsonArray();			// a record a day, the latest first
		}

		private JsonObject m_GuildData;							// Data/Guild.json
		private readonly List<Guild> m_Guilds = new List<Guild>();
		private int m_NextGuild;

		#region Actions
		// The guild actions: 0, or the error the action is refused with (nothing changes then, but that an approved request of a
		// player who joined another guild goes)
		private int _DoGuildAction(Player player, string name, JsonObject args, JsonObject extra)
		{
			Guild guild = _GuildOf(player);
			if (guild != null)
			{
				_TouchMember(guild, player);
			}

			switch (name)
			{
				case "guild_create":		return _CreateGuild(player, guild, _Text(args["guildName"]), extra);
				case "guild_join":			return _JoinGuild(player, guild, _Text(args["guildName"]), extra);
				case "guild_set_search":	extra["guild"] = _GuildList(_Text(args["regex"])); return 0;
				case "guild_suggest":		extra["guild"] = _GuildList(null); return 0;
				case "guild_check_name":	extra["result"] = _IsGuildNameFree(_Text(args["name"])); return 0;
			}

			if (guild == null)
			{
				return ERROR_GUILD_NOT_MEMBER;
			}

			GuildMember me = _FindMember(guild, player.AccountID);
			int error = 0;
			switch (name)
			{
				case "guild_get":				break;
				case "guild_history":			extra["ghistory"] = _GuildHistoryPage(guild, _Number(args["page"])); return 0;
				case "guild_approve":			error = _AnswerRequest(guild, me, _Text(args["memberjid"]), true); break;
				case "guild_reject":			error = _AnswerRequest(guild, me, _Text(args["memberjid"]), false); break;
				case "guild_set_role":			error = _SetRole(guild, me, _Text(args["memberjid"]), _Text(args["role"])); break;
				case "guild_kick":				error = _Kick(guild, me, _Text(args["memberjid"])); break;
				case "guild_leave":				error = _Leave(guild, me); break;
				case "guild_change_notice":		error = _ChangeNotice(guild, me, _Text(args["notice"])); break;
				case "guild_change_avatar":		error = _ChangeAvatar(guild, me, _Number(args["avatarID"])); break;
				case "guild_change_setting":	error = _ChangeSetting(guild, me, args); break;
				case "guild_change_name":		error = _ChangeName(player, guild, me, _Text(args["name"]), extra); break;
				case "guild_donate":			error = _Donate(player, guild, me, _Text(args["taskID"]), _Text(args["donateItems"]), extra); break;
				case "guild_send_wish":			error = _SendWish(player, guild, me, _Text(args["targetID"]), _Text(args["levelID"]), extra); break;
				case "guild_receive_wish":		error = _ReceiveWish(player, me, extra); break;
				case "guild_reply_wish":		error = _ReplyWish(player, guild, me, _Text(args["levelID"]), extra); break;
			}

			if (error == 0 && _GuildOf(player) == guild)
			{
				extra["guild"] = _GuildAnswer(guild);
			}
			return error;
		}

		// guild_create {"guildName", "extra"}: a free name (none: the creator's name, as CGuildCreatePopup sends none); the creator
		// pays CreateDiamond and becomes the admin
		private int _CreateGuild(Player player, Guild current, string name, JsonObject extra)
		{
			if (current != null)
			{
				return ERROR_GUILD_TAKEN;
			}
			if (name == string.Empty)
			{
				name = _Text(player.Profile["Name"]);
			}
			if (!_IsGuildNameFree(name) || !_Pay(player, "Diamond", _Number(_GuildData()["CreateDiamond"]), extra))
			{
				return ERROR_GUILD_REFUSED;
			}

			Guild guild = new Guild();
			guild.ID = "g" + (++m_NextGuild);
			guild.Name = name;
			guild.Today = _Today();
			guild.ListTask.Add(_GuildTask(_Text(_GuildData()["DailyTask"])));
			guild.ListTask.Add(_GuildTask(_Text(_GuildData()["FirstTask"])));
			m_Guilds.Add(guild);

			_AddMember(guild, player, ROLE_ADMIN);
			extra["guild"] = _GuildAnswer(guild);
			return 0;
		}

		// guild_join {"guildName": the guild's id (CGuildsPanel sends JGuild._ID)}: an open guild takes the player, one that needs
		// approval keeps the request (the answer carries no guild then, and the panel says the request is sent)
		private int _JoinGuild(Player player, Guild current, string guildID, JsonObject extra)
		{
			Guild guild = m_Guilds.Find(g => g.ID == guildID);
			if (current != null)
			{
				return ERROR_GUILD_TAKEN;
			}
			if (guild == null || _Level(player) < guild.RequiredLevel || guild.Members.Count >= _Number(_GuildData()["MaxMember"]))
			{
				return ERROR_GUILD_REFUSED;
			}

			if (guild.IsApproval)
			{
				if (!guild.Requests.Contains(player.AccountID))
				{
					guild.Requests.Add(player.AccountID);
				}
				return 0;
			}

			_AddMember(guild, player, ROLE_JUNIOR);
			_NoticeGuild(guild);
			extra["guild"] = _GuildAnswer(guild);
			return 0;
		}

		// guild_approve / guild_reject {"memberjid"}: an admin's or a senior's answer to a request; an approved player who
		// joined another guild meanwhile is not taken (the request goes all the same)
		private int _AnswerRequest(Guild guild, GuildMember me, string accountID, bool isApproved)
		{
			if (me.Role == ROLE_JUNIOR)
			{
				return ERROR_GUILD_PERMISSION;
			}
			if (!guild.Requests.Remove(accountID))
			{
				return ERROR_GUILD_REFUSED;
			}
			if (!isApproved)
			{
				return 0;
			}

			Player candidate = m_Players.Find(p => p.AccountID == accountID);
			if (candidate == null || _GuildOf(candidate) != null)
			{
				return ERROR_GUILD_TAKEN;
			}
			if (guild.Members.Count >= _Number(_GuildData()["MaxMember"]))
			{
				return ERROR_GUILD_REFUSED;
			}
			_AddMember(guild, candidate, ROLE_JUNIOR);
			_NoticeGuild(guild, accountID);
			return 0;
		}

		// guild_set_role {"memberjid", "role"}: the admin's; a new admin takes the lead and the old one the new admin's role
		private int _SetRole(Guild guild, GuildMember me, string accountID, string role)
		{
			GuildMember member = _FindMember(guild, accountID);
			if (me.Role != ROLE_ADMIN)
			{
				return ERROR_GUILD_PERMISSION;
			}
			if (member == null || member == me || member.Role == role || (role != ROLE_ADMIN && role != ROLE_SENIOR && role != ROLE_JUNIOR)
				|| (role == ROLE_SENIOR && guild.Members.FindAll(m => m.Role == ROLE_SENIOR).Count >= _Number(_GuildData()["MaxSenior"])))
			{
				return ERROR_GUILD_REFUSED;
			}

			string previous = member.Role;
			member.Role = role;
			_AddGuildHistory(guild, "ROLE", me.AccountID, member.AccountID, previous, role);
			if (role == ROLE_ADMIN)
			{
				guild.Leader = member.AccountID;
				me.Role = previous;
				_AddGuildHistory(guild, "ROLE", member.AccountID, me.AccountID, ROLE_ADMIN, previous);
			}
			_NoticeGuild(guild, member.AccountID);
			return 0;
		}

		// guild_kick {"memberjid"}: the admin kicks a senior or a junior, a senior a junior
		private int _Kick(Guild guild, GuildMember me, string accountID)
		{
			GuildMember member = _FindMember(guild, accountID);
			if (member == null || member == me)
			{
				return ERROR_GUILD_REFUSED;
			}
			if (me.Role == ROLE_JUNIOR || member.Role == ROLE_ADMIN || (me.Role == ROLE_SENIOR && member.Role == ROLE_SENIOR))
			{
				return ERROR_GUILD_PERMISSION;
			}

			guild.Members.Remove(member);
			_AddGuildHistory(guild, "KICK", me.AccountID, member.AccountID, null, null);
			_NoticeGuild(guild, member.AccountID);
			return 0;
		}

		// guild_leave: the admin leaves only as the last member, and the guild goes with it
		private int _Leave(Guild guild, GuildMember me)
		{
			if (me.Role == ROLE_ADMIN && guild.Members.Count > 1)
			{
				return ERROR_GUILD_TAKEN;
			}

			guild.Members.Remove(me);
			_AddGuildHistory(guild, "LEAVE", me.AccountID, null, null, null);
			_NoticeGuild(guild);
			if (guild.Members.Count == 0)
			{
				m_Guilds.Remove(guild);
			}
			return 0;
		}

		// guild_change_notice {"notice"}: the admin's or a senior's
		private int _ChangeNotice(Guild guild, GuildMember me, string notice)
		{
			if (me.Role == ROLE_JUNIOR)
			{
				return ERROR_GUILD_PERMISSION;
			}
			if (notice == string.Empty)
			{
				return ERROR_GUILD_REFUSED;
			}

			guild.Notice = notice;
			_AddGuildHistory(guild, "NOTICE", me.AccountID, null, null, null);
			return 0;
		}

		// guild_change_avatar {"avatarID"}: the admin's (an index of AvatarGuildInfo)
		private int _ChangeAvatar(Guild guild, GuildMember me, int avatar)
		{
			if (me.Role != ROLE_ADMIN)
			{
				return ERROR_GUILD_PERMISSION;
			}

			guild.Avatar = avatar;
			return 0;
		}

		// guild_change_setting {"limitLV", "isApprove"}: the admin's
		private int _ChangeSetting(Guild guild, GuildMember me, JsonObject args)
		{
			if (me.Role != ROLE_ADMIN)
			{
				return ERROR_GUILD_PERMISSION;
			}
			if (_Number(args["limitLV"]) < 1 || !(args["isApprove"] is JsonValue value) || !value.TryGetValue<bool>(out bool isApproval))
			{
				return ERROR_GUILD_REFUSED;
			}

			guild.RequiredLevel = _Number(args["limitLV"]);
			guild.IsApproval = isApproval;
			_AddGuildHistory(guild, "SETTING", me.AccountID, null, null, null);
			return 0;
		}

		// guild_change_name {"name"}: the admin's, a free name; the admin pays Rename's Diamond and the guild its GuildPoint
		private int _ChangeName(Player player, Guild guild, GuildMember me, string name, JsonObject extra)
		{
			JsonObject rename = _GuildData()["Rename"] as JsonObject ?? new JsonObject();
			if (me.Role != ROLE_ADMIN)
			{
				return ERROR_GUILD_PERMISSION;
			}
			if (!_IsGuildNameFree(name) || guild.GuildPoint < _Number(rename["GuildPoint"]) || !_Pay(player, "Diamond", _Number(rename["Diamond"]), extra))
			{
				return ERROR_GUILD_REFUSED;
			}

			guild.GuildPoint -= _Number(rename["GuildPoint"]);
			guild.Name = name;
			_AddGuildHistory(guild, "NAME", me.AccountID, null, null, null);
			return 0;
		}

		// guild_donate {"taskID", "donateItems": the JSON of the items given, id to quantity}: items of the mission being done, no
		// more than it still takes; the donor gets the mission's GuildCoin for each (the answer's RewardInfo)
		private int _Donate(Player player, Guild guild, GuildMember me, string taskID, string donateItems, JsonObject extra)
		{
			JsonObject mission = _FindByKey(guild.ListTask, "_ID", taskID);
			JsonObject info = _GuildData()["Tasks"]?[taskID] as JsonObject;
			JsonObject given = _Parse(donateItems) as JsonObject ?? new JsonObject();
			JsonObject owned = player.Profile[LIST_ITEM] as JsonObject ?? new JsonObject();
			if (mission == null || info == null || _Text(mission["Status"]) != GUILD_TASK_DOING || given.Count == 0)
			{
				return ERROR_GUILD_REFUSED;
			}

			List<string> targets = new List<string>(_Text(info["Items"]).Split('|'));
			int total = 0;
			foreach (KeyValuePair<string, JsonNode> item in given)
			{
				int quantity = _Number(item.Value);
				if (!targets.Contains(item.Key) || quantity <= 0 || _Number(owned[item.Key]) < quantity)
				{
					return ERROR_GUILD_REFUSED;
				}
				total += quantity;
			}
			if (_Number(mission["Count"]) + total > _Number(info["Turn"]))
			{
				return ERROR_GUILD_REFUSED;
			}

			JsonObject changed = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> item in given)
			{
				owned[item.Key] = _Number(owned[item.Key]) - _Number(item.Value);
				changed[item.Key] = owned[item.Key].DeepClone();
			}
			extra[LIST_ITEM] = changed;

			JsonObject rewardInfo = new JsonObject();
			rewardInfo["GuildCoin"] = _Number(info["GuildCoin"]) * total;
			_GiveGuildReward(player, guild, me, rewardInfo, extra);

			mission["Count"] = _Number(mission["Count"]) + total;
			if (_Number(mission["Count"]) >= _Number(info["Turn"]))
			{
				// Done: the guild's points, each member's reward (the donor's shown with the coins), the next mission
				mission["Status"] = GUILD_TASK_DONE;
				guild.GuildPoint += _Number(info["GuildPoint"]);
				JsonObject reward = info["Reward"] as JsonObject ?? new JsonObject();
				foreach (GuildMember member in guild.Members)
				{
					Player owner = m_Players.Find(p => p.AccountID == member.AccountID);
					if (owner != null && owner != player)
					{
						_GiveGuildReward(owner, guild, member, reward, new JsonObject());
					}
				}
				_GiveGuildReward(player, guild, me, reward, extra);
				foreach (KeyValuePair<string, JsonNode> pair in reward)
				{
					rewardInfo[pair.Key] = pair.Value.DeepClone();
				}
				if (_Text(info["NextTask"]) != string.Empty)
				{
					guild.ListTask.Add(_GuildTask(_Text(info["NextTask"])));
				}
			}
			extra["RewardInfo"] = rewardInfo;
			return 0;
		}

		// guild_send_wish {"targetID", "levelID"}: a wish ticket (GuildWish) and the level's price for the level's MyReward, once
		// a day, to a member not wished by another today
		private int _SendWish(Player player, Guild guild, GuildMember me, string targetID, string level, JsonObject extra)
		{
			JsonObject wish = _GuildData()["Wish"]?[level] as JsonObject;
			GuildMember target = _FindMember(guild, targetID);
			JsonObject mine = _TodayRecord(me);
			JsonObject theirs = (target != null) ? _TodayRecord(target, false) : null;
			if (wish == null || target == null || target == me || _Number(player.Profile["GuildWish"]) <= 0
				|| _Text(mine["w"]) != string.Empty || _Text(theirs?["w_by"]) != string.Empty || !_PayPrice(player, wish["Price"] as JsonObject, extra))
			{
				return ERROR_GUILD_REFUSED;
			}
			theirs = _TodayRecord(target);

			player.Profile["GuildWish"] = _Number(player.Profile["GuildWish"]) - 1;
			extra["GuildWish"] = player.Profile["GuildWish"].DeepClone();
			mine["w"] = targetID;
			mine["w_lv"] = _Number(level);
			mine["wtic"] = player.Profile["GuildWish"].DeepClone();
			theirs["w_by"] = me.AccountID;
			theirs["w_by_lv"] = _Number(level);
			_GiveGuildReward(player, guild, me, wish["MyReward"] as JsonObject, extra);

			JsonObject history = _AddGuildHistory(guild, "WISH", me.AccountID, targetID, null, null);
			history["meta"]["level"] = _Number(level);
			return 0;
		}

		// guild_receive_wish: the member wished today takes the wish's PartnerReward, once
		private int _ReceiveWish(Player player, GuildMember me, JsonObject extra)
		{
			JsonObject mine = _TodayRecord(me);
			JsonObject wish = _GuildData()["Wish"]?[_Text(mine["w_by_lv"])] as JsonObject;
			if (_Text(mine["w_by"]) == string.Empty || _IsTrue(mine["receive"]) || wish == null)
			{
				return ERROR_GUILD_REFUSED;
			}

			mine["receive"] = true;
			_GiveGuildReward(player, null, me, wish["PartnerReward"] as JsonObject, extra);
			return 0;
		}

		// guild_reply_wish {"levelID"}: the member who received a wish replies with a reply ticket (GuildReply) and the level's
		// price for the level's MyReward; the wisher gets the wish's ReplyReward
		private int _ReplyWish(Player player, Guild guild, GuildMember me, string level, JsonObject extra)
		{
			JsonObject reply = _GuildData()["Reply"]?[level] as JsonObject;
			JsonObject mine = _TodayRecord(me);
			JsonObject wish = _GuildData()["Wish"]?[_Text(mine["w_by_lv"])] as JsonObject;
			if (reply == null || wish == null || !_IsTrue(mine["receive"]) || _IsTrue(mine["reply"]) || _Number(player.Profile["GuildReply"]) <= 0
				|| !_PayPrice(player, reply["Price"] as JsonObject, extra))
			{
				return ERROR_GUILD_REFUSED;
			}

			player.Profile["GuildReply"] = _Number(player.Profile["GuildReply"]) - 1;
			extra["GuildReply"] = player.Profile["GuildReply"].DeepClone();
			mine["reply"] = true;
			mine["rtic"] = player.Profile["GuildReply"].DeepClone();
			_GiveGuildReward(player, guild, me, reply["MyReward"] as JsonObject, extra);

			Player wisher = m_Players.Find(p => p.AccountID == _Text(mine["w_by"]));
			if (wisher != null)
			{
				_GiveGuildReward(wisher, null, null, wish["ReplyReward"] as JsonObject, new JsonObject());
			}

			JsonObject history = _AddGuildHistory(guild, "REPLY", me.AccountID, null, null, null);
			history["meta"]["level"] = _Number(level);
			return 0;
		}
		#endregion

		#region Login, cards and board
		// /data load: the player's guild beside the profile (JAccount loads it into JUserProfile.Guild); the login counts as a visit
		private void _LoadGuild(Player player, JsonObject data)
		{
			Guild guild = _GuildOf(player);
			if (guild != null)
			{
				_TouchMember(guild, player);
				data["guild"] = _GuildAnswer(guild);
			}
		}

		// /vcard user: the player's guild on the card (JUserVCard's Guild: Name and Role)
		private void _CardGuild(Player player, JsonObject gameData)
		{
			Guild guild = _GuildOf(player);
			if (guild != null)
			{
				JsonObject card = new JsonObject();
				card["Name"] = guild.Name;
				card["Role"] = _FindMember(guild, player.AccountID).Role;
				gameData["Guild"] = card;
			}
		}

		// /vcard guild: a card for each id of a guild kept (JGuildVCard's GameData)
		private JsonObject _GuildVCards(string ids)
		{
			JsonObject cards = new JsonObject();
			foreach (string id in ids.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				Guild guild = m_Guilds.Find(g => g.ID == id);
				if (guild == null)
				{
					continue;
				}

				JsonObject gameData = new JsonObject();
				gameData["Name"] = guild.Name;
				gameData["Avatar"] = guild.Avatar;
				gameData["GuildPoint"] = guild.GuildPoint;
				gameData["MemberCount"] = guild.Members.Count;
				JsonObject card = new JsonObject();
				card["GameData"] = gameData;
				cards[id] = card;
			}
			return cards;
		}

		// get_leaderboard "guild_gp": every guild kept by its guild points (at a tie, the one made first); "me" the player's guild
		private JsonObject _GuildLeaderboard(Player player, JsonNode pageSize)
		{
			List<string> ids = new List<string>();
			Dictionary<string, int> scores = new Dictionary<string, int>();
			foreach (Guild guild in m_Guilds)
			{
				ids.Add(guild.ID);
				scores[guild.ID] = guild.GuildPoint;
			}
			return _RankedBoard(ids, scores, _GuildOf(player)?.ID, pageSize);
		}
		#endregion

		#region Guilds
		private JsonObject _GuildData()
		{
			if (m_GuildData == null)
			{
				m_GuildData = (JsonObject)_ReadData("Guild");
			}
			return m_GuildData;
		}

		private Guild _GuildOf(Player player)
		{
			return m_Guilds.Find(g => _FindMember(g, player.AccountID) != null);
		}

		private static GuildMember _FindMember(Guild guild, string accountID)
		{
			return guild.Members.Find(m => m.AccountID == accountID);
		}

		// A name no guild has (its own guild's name included)
		private bool _IsGuildNameFree(string name)
		{
			return name.Trim() != string.Empty && !m_Guilds.Exists(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		// The guilds a player in no guild may look at, not full: those whose name holds text (guild_set_search), or the first ones
		// by guild points (guild_suggest, text null); the client greys those above the player's level
		private JsonArray _GuildList(string text)
		{
			List<Guild> guilds = m_Guilds.FindAll(g => g.Members.Count < _Number(_GuildData()["MaxMember"])
				&& (text == null || g.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
			if (text == null)
			{
				guilds.Sort((a, b) => a.GuildPoint != b.GuildPoint ? b.GuildPoint.CompareTo(a.GuildPoint) : m_Guilds.IndexOf(a).CompareTo(m_Guilds.IndexOf(b)));
				if (guilds.Count > GUILD_SUGGESTIONS)
				{
					guilds.RemoveRange(GUILD_SUGGESTIONS, guilds.Count - GUILD_SUGGESTIONS);
				}
			}

			JsonArray list = new JsonArray();
			foreach (Guild guild in guilds)
			{
				JsonObject item = new JsonObject();
				item["_id"] = guild.ID;
				item["m_Leader"] = guild.Leader;
				item["m_Data"] = _GuildInfo(guild);
				item["m_MemberCount"] = guild.Members.Count;
				list.Add(item);
			}
			return list;
		}

		// The guild as JGuild.LoadJSON reads it
		private JsonObject _GuildAnswer(Guild guild)
		{
			_BeginGuildDay(guild);
			JsonObject info = _GuildInfo(guild);
			info["@Notice"] = guild.Notice;
			JsonObject daily = new JsonObject();
			daily["GuildPoint"] = guild.PointToday;
			JsonObject stat = new JsonObject();
			stat["_daily"] = daily;
			info["_Stat"] = stat;
			info["ListTask"] = guild.ListTask.DeepClone();
			JsonObject war = _GuildWarState(guild);
			if (war != null)
			{
				info["GW"] = war;
			}

			JsonArray members = new JsonArray();
			foreach (GuildMember member in guild.Members)
			{
				JsonObject item = _MemberItem(member.AccountID, member.LastActive);
				item["role"] = member.Role;
				item["data"]["History"] = member.History.DeepClone();
				members.Add(item);
			}
			JsonArray requests = new JsonArray();
			foreach (string accountID in guild.Requests)
			{
				requests.Add(_MemberItem(accountID, 0));
			}

			JsonObject answer = new JsonObject();
			answer["_id"] = guild.ID;
			answer["m_Leader"] = guild.Leader;
			answer["m_Data"] = info;
			answer["m_MemberCount"] = guild.Members.Count;
			answer["m_MemberList"] = members;
			answer["m_PendingList"] = requests;
			return answer;
		}

		// m_Data's fields that a guild's row shows too
		private static JsonObject _GuildInfo(Guild guild)
		{
			JsonObject info = new JsonObject();
			info["Name"] = guild.Name;
			info["Avatar"] = guild.Avatar;
			info["GuildPoint"] = guild.GuildPoint;
			info["_IsApproval"] = guild.IsApproval;
			info["_RequiredLevel"] = guild.RequiredLevel;
			return info;
		}

		// {"jid", "data": {"Level", "_lastActiveTime"}} (JGuild.MemberInfo)
		private JsonObject _MemberItem(string accountID, long lastActive)
		{
			Player player = m_Players.Find(p => p.AccountID == accountID);
			JsonObject data = new JsonObject();
			data["Level"] = (player != null) ? _Level(player) : 1;
			data["_lastActiveTime"] = lastActive;
			JsonObject item = new JsonObject();
			item["jid"] = accountID;
			item["data"] = data;
			return item;
		}

		private void _AddMember(Guild guild, Player player, string role)
		{
			GuildMember member = new GuildMember();
			member.AccountID = player.AccountID;
			member.Role = role;
			guild.Members.Add(member);
			if (role == ROLE_ADMIN)
			{
				guild.Leader = player.AccountID;
			}

			// The player's requests to other guilds end
			foreach (Guild other in m_Guilds)
			{
				other.Requests.Remove(player.AccountID);
			}
			_TouchMember(guild, player);
			_AddGuildHistory(guild, "JOIN", player.AccountID, null, null, null);
		}

		// A member's guild request: the member's visit, and today's record (with the wish and reply tickets left)
		private void _TouchMember(Guild guild, Player player)
		{
			GuildMember member = _FindMember(guild, player.AccountID);
			member.LastActive = _Now();
			JsonObject record = _TodayRecord(member);
			if (record["wtic"] == null)
			{
				record["wtic"] = _Number(player.Profile["GuildWish"]);
				record["rtic"] = _Number(player.Profile["GuildReply"]);
			}
		}

		// The guild's members changed: its members and those changed are told "ug_" and the ids changed (their clients reload the
		// guild), or "ug" when none is named (the others reload it later)
		private void _NoticeGuild(Guild guild, params string[] changed)
		{
			List<string> to = guild.Members.ConvertAll(m => m.AccountID);
			to.AddRange(changed);
			Notice?.Invoke("guild_" + guild.ID, to, (changed.Length == 0) ? "ug" : "ug_" + string.Join("_", changed));
		}

		// The member's record of today, begun when there is none (else null, when isBegun is false)
		private static JsonObject _TodayRecord(GuildMember member, bool isBegun = true)
		{
			JsonObject record = (member.History.Count > 0) ? member.History[0] as JsonObject : null;
			if (record != null && _Long(record["_at"]) >= _Today())
			{
				return record;
			}
			if (!isBegun)
			{
				return null;
			}

			record = new JsonObject();
			record["_at"] = _Now();
			record["gp"] = 0;
			member.History.Insert(0, record);
			while (member.History.Count > MEMBER_DAYS)
			{
				member.History.RemoveAt(member.History.Count - 1);
			}
			return record;
		}

		// A new day counts the guild's points of the day from 0
		private static void _BeginGuildDay(Guild guild)
		{
			if (guild.Today != _Today())
			{
				guild.Today = _Today();
				guild.PointToday = 0;
				guild.ListTask[0]["Count"] = 0;
			}
		}

		// A mission (or the day's record) begun: {_ID, Count, Status}
		private static JsonObject _GuildTask(string id)
		{
			JsonObject task = new JsonObject();
			task["_ID"] = id;
			task["Count"] = 0;
			task["Status"] = GUILD_TASK_DOING;
			return task;
		}

		// An event of the guild's history (JHistory: message, timestamp, meta {mid, targetid, prerole, role, level})
		private static JsonObject _AddGuildHistory(Guild guild, string message, string accountID, string targetID, string previousRole, string role)
		{
			JsonObject meta = new JsonObject();
			meta["mid"] = accountID;
			if (targetID != null)
			{
				meta["targetid"] = targetID;
			}
			if (role != null)
			{
				meta["prerole"] = previousRole;
				meta["role"] = role;
			}

			JsonObject history = new JsonObject();
			history["message"] = message;
			history["timestamp"] = DateTimeOffset.FromUnixTimeMilliseconds(_Now()).UtcDateTime.ToString("o");
			history["meta"] = meta;
			guild.History.Insert(0, history);
			return history;
		}

		// guild_history {"page"}: a page of the guild's events, the latest first (an empty page ends the list)
		private static JsonArray _GuildHistoryPage(Guild guild, int page)
		{
			JsonArray list = new JsonArray();
			for (int i = Math.Max(page, 0) * GUILD_HISTORY_PAGE; i < guild.History.Count && list.Count < GUILD_HISTORY_PAGE; i++)
			{
				list.Add(guild.History[i].DeepClone());
			}
			return list;
		}

		// A price of Gold or Diamond (the first one it names), paid by the player
		private static bool _PayPrice(Player player, JsonObject price, JsonObject extra)
		{
			foreach (KeyValuePair<string, JsonNode> pair in price ?? new JsonObject())
			{
				return _Pay(player, pair.Key, _Number(pair.Value), extra);
			}
			return true;
		}

		// A reward: its GuildPoint goes to the guild (and counts as the member's today, up to MemberMaxPointPerDay), the rest to
		// the player's profile (numbers, or the Quantity of the regenerating Energy)
		private void _GiveGuildReward(Player player, Guild guild, GuildMember member, JsonObject reward, JsonObject extra)
		{
			foreach (KeyValuePair<string, JsonNode> pair in reward ?? new JsonObject())
			{
				int amount = _Number(pair.Value);
				JsonObject regenerating = player.Profile[pair.Key] as JsonObject;
				if (pair.Key == "GuildPoint")
				{
					if (guild != null && member != null)
					{
						_BeginGuildDay(guild);
						JsonObject record = _TodayRecord(member);
						int given = Math.Max(0, Math.Min(amount, _Number(_GuildData()["MemberMaxPointPerDay"]) - _Number(record["gp"])));
						record["gp"] = _Number(record["gp"]) + given;
						guild.PointToday += given;
						guild.GuildPoint += given;
						guild.ListTask[0]["Count"] = guild.PointToday;
					}
				}
				else if (regenerating != null)
				{
					_Regrow(player, pair.Key);
					regenerating["Quantity"] = _Number(regenerating["Quantity"]) + amount;
					extra[pair.Key] = regenerating.DeepClone();
				}
				else
				{
					player.Profile[pair.Key] = _Number(player.Profile[pair.Key]) + amount;
					extra[pair.Key] = player.Profile[pair.Key].DeepClone();
				}
			}
		}

		private static bool _IsTrue(JsonNode value)
		{
			return value is JsonValue json && json.TryGetValue<bool>(out bool isTrue) && isTrue;
		}


		// The begin of today (UTC), in ms
		private static long _Today()
		{
			return _Now() - _Now() % DAY;
		}
		#endregion
	}
}
