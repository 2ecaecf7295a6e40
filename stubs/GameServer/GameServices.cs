// The plain stand-in of the game's HTTP server: the services the client calls, answered from the data files and the players kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// Answers each service request with the text of a JResponse {"e": error (0 ok), "m": message, "d": data,
	/// "st": server time in ms}. A player is kept per user name; every service but /auth finds it by the
	/// request's token; a Facebook login finds the player linked to its Facebook id (link_facebook) too. It decides
	/// no rules: an action changes only what Actions.json maps its arguments to, and an answer's profile carries
	/// only those fields (and the name), so it never undoes a change the client made on its own side (gold it
	/// spent, exp it won).
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_LOGIN = 401;				// failed login, or a request without a valid token
		public const int ERROR_UNKNOWN = 404;			// a service, method or config it does not serve
		public const int ERROR_SNS_LINKED = 409;		// a Facebook id linked to another player, or a second one

		private const string FACEBOOK = "facebook";		// the credential type of a Facebook login (JServerConnector)

		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static readonly JsonDocumentOptions s_FileOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		private class Player
		{
			public string UserName;
			public string CredentialType;
			public string FacebookID;								// the Facebook id linked, or null
			public string AccountID;
			public string Token;
			public JsonObject Profile;								// the m_Data that JUserProfile reads
			public HashSet<string> Owned = new HashSet<string>();	// the fields the answers carry
			public JsonArray Mail;
		}

		private readonly string m_DataFolder;
		private readonly JsonObject m_NewProfile;
		private readonly JsonObject m_Actions;
		private readonly JsonArray m_Mail;
		private readonly JsonObject m_Currencies;				// Data/Currencies.json: the currencies that grow back
		private readonly Dictionary<string, Player> m_PlayersByName = new Dictionary<string, Player>();
		private readonly Dictionary<string, Player> m_PlayersByToken = new Dictionary<string, Player>();
		private readonly List<Player> m_Players = new List<Player>();
		private int m_NextMatch;

		/// <summary>
		/// Hands a notice on to the chat (GameServerHost sets it): the room it is in ("guild_" and a guild's id; null: the global
		/// room), the account ids it goes to (null: the room's connections) and its content, a text or a typed {"t", ...}.
		/// </summary>
		public Action<string, List<string>, JsonNode> Notice;

		/// <summary>
		/// newProfile names the data file whose profile a new player gets (Profile: a new account, in the tutorial).
		/// </summary>
		public GameServices(string dataFolder, string newProfile)
		{
			m_DataFolder = dataFolder;
			m_NewProfile = (JsonObject)_ReadData(newProfile);
			m_Actions = (JsonObject)_ReadData("Actions");
			m_Mail = (JsonArray)_ReadData("Messages");
			m_Currencies = (JsonObject)_ReadData("Currencies");
		}

		/// <summary>
		/// The answer (a JResponse's text) to a request on path with the posted form.
		/// </summary>
		public string Answer(string path, Dictionary<string, string> form)
		{
			lock (this)
			{
				string method = _Get(form, "method");
				if (path == "/auth")
				{
					return _Login(form);
				}

				Player player;
				if (!m_PlayersByToken.TryGetValue(_Get(form, "token"), out player))
				{
					return _Error(ERROR_LOGIN, "Not logged in");
				}

				switch (path + " " + method)
				{
					case "/data load":		return _Ok(_LoadData(player));
					case "/profile action":	return _DoActions(player, _Get(form, "data"));
					case "/profile cl_save":return _Ok(_Save(player, _Get(form, "data")));
					case "/config get":		return _GetConfig(_Get(form, "key"));
					case "/message me":		return _Ok(player.Mail.DeepClone());
					case "/vcard user":		return _Ok(_UserVCards(_Get(form, "ids")));
					case "/vcard guild":	return _Ok(_GuildVCards(_Get(form, "ids")));
					case "/match campaign_begin":
					case "/match campaign_end":	return _CampaignMatch(player, method, form);
					case "/match crusade_begin":	return _BeginCrusadeMatch(player, form);
					case "/match arena2_get":
					case "/match arena2_end":
					case "/replay upload":
					case "/replay download":
					case "/replay history":
					case "/leaderboard arena2":	return _AssaultService(player, path + " " + method, form);
				}

				if (path == "/match" && method.EndsWith("_begin"))
				{
					// A match id and seed; the profile is read flat here (PreReward: none)
					JsonObject match = new JsonObject();
					match["_id"] = method.Substring(0, method.Length - "_begin".Length) + "_" + (++m_NextMatch);
					match["seed"] = m_NextMatch;
					match["profile"] = _OwnedProfile(player);
					return _Ok(match);
				}
				if (path == "/match" && method.EndsWith("_end"))
				{
					return _Ok(_ProfileAnswer(_OwnedProfile(player)));
				}

				return _Error(ERROR_UNKNOWN, "Unknown service " + path + " " + method);
			}
		}

		/// <summary>A copy of the profile kept for the login "type:userName" ("anonymous:alice", "facebook:1001"), or null.</summary>
		public JsonObject Profile(string login)
		{
			lock (this)
			{
				Player player;
				return m_PlayersByName.TryGetValue(login, out player) ? (JsonObject)player.Profile.DeepClone() : null;
			}
		}

		/// <summary>
		/// The account id of the player whose last login gave token, or null (the chat's login).
		/// </summary>
		public string FindAccountID(string token)
		{
			lock (this)
			{
				Player player;
				return m_PlayersByToken.TryGetValue(token ?? string.Empty, out player) ? player.AccountID : null;
			}
		}

		#region Services
		// service jauth, method login: any user name with a non-empty password logs in (type "facebook": the user
		// name is the Facebook id, and a player linked to it is kept under that key too)
		private string _Login(Dictionary<string, string> form)
		{
			string userName = _Get(form, "userName");
			string type = _Get(form, "type");
			if (userName == string.Empty || _Get(form, "pass") == string.Empty)
			{
				return _Error(ERROR_LOGIN, "Wrong user name or password");
			}

			string key = type + ":" + userName;
			Player player;
			if (!m_PlayersByName.TryGetValue(key, out player))
			{
				player = _NewPlayer(type, userName);
				m_PlayersByName[key] = player;
				m_Players.Add(player);
			}

			// A new token at each login (JAccount reads the account id as its third part)
			m_PlayersByToken.Remove(player.Token ?? string.Empty);
			string raw = "1|" + key + "|" + player.AccountID + "|" + _Now();
			player.Token = Convert.ToBase64String(Encoding.UTF8.GetBytes(raw));
			m_PlayersByToken[player.Token] = player;

			return _Ok(JsonValue.Create(player.Token));
		}

		private Player _NewPlayer(string type, string userName)
		{
			Player player = new Player();
			player.UserName = userName;
			player.CredentialType = type;
			player.FacebookID = (type == FACEBOOK) ? userName : null;
			player.AccountID = "acc" + (m_Players.Count + 1);
			player.Profile = (JsonObject)m_NewProfile.DeepClone();
			player.Profile["Name"] = userName;
			player.Owned.Add("Name");
			player.Mail = (JsonArray)m_Mail.DeepClone();

			// Regenerating currencies count from the player's start
			foreach (string currency in new string[] { "Energy", "SkillPoint" })
			{
				JsonObject value = player.Profile[currency] as JsonObject;
				if (value != null && (value["BeginTime"] == null || value["BeginTime"].GetValue<long>() == 0))
				{
					value["BeginTime"] = _Now();
				}
			}
			_StartMine(player);
			return player;
		}

		// /data load: the whole profile, with the account's credentials (JAccount.HasSns reads accStat) and the day's sign-in (etc)
		private JsonObject _LoadData(Player player)
		{
			JsonObject data = _ProfileAnswer((JsonObject)player.Profile.DeepClone());
			data["etc"] = _DailySignIn(player, data);
			data["accStat"] = _AccStat(player);
			_LoadGuild(player, data);
			return data;
		}

		// /profile action: data = [{"name", "args"}]; only the arguments Actions.json maps are stored. A refused action
		// refuses the whole request: the profile is kept as it was before it
		private string _DoActions(Player player, string text)
		{
			Player kept = new Player { Profile = (JsonObject)player.Profile.DeepClone(), Owned = new HashSet<string>(player.Owned) };
			JsonArray actions = _Parse(text) as JsonArray ?? new JsonArray();
			JsonObject extra = new JsonObject();
			foreach (JsonNode node in actions)
			{
				JsonObject action = node as JsonObject;
				string name = action?["name"]?.ToString() ?? string.Empty;
				JsonObject args = action?["args"] as JsonObject ?? new JsonObject();

				JsonObject mapping = m_Actions[name] as JsonObject;
				if (mapping != null)
				{
					foreach (KeyValuePair<string, JsonNode> arg in mapping)
					{
						if (args[arg.Key] != null)
						{
							string field = arg.Value.ToString();
							player.Profile[field] = args[arg.Key].DeepClone();
							player.Owned.Add(field);
						}
					}
				}

				if (name == "get_leaderboard")
				{
					extra["Leaderboard"] = _Leaderboard(player, args["name"]?.ToString(), args["pageSize"]);
				}
				else if (name == "check_name")
				{
					// Free when no other player kept has that name
					string wanted = args["name"]?.ToString() ?? string.Empty;
					extra["result"] = wanted != string.Empty && !m_Players.Exists(p => p != player && p.Profile["Name"]?.ToString() == wanted);
				}
				else if (name == "link_facebook")
				{
					if (!_LinkFacebook(player, args["snsID"]?.ToString() ?? string.Empty))
					{
						return _Refuse(player, kept, ERROR_SNS_LINKED, "Facebook account already used");
					}
					extra["accStat"] = _AccStat(player);		// the popup reads it from the answer's profile
				}
				else if (name == "mail_gift_receive" || name == "mail_gift_receive_global")
				{
					_ReceiveMailGift(player, name, args, extra);
				}
				else if (name == "task_complete" || name == "event_task_complete")
				{
					if (!_CompleteTask(player, name == "event_task_complete", args["taskID"]?.ToString() ?? string.Empty, extra))
					{
						return _Refuse(player, kept, ERROR_TASK_NOT_DONE, "Task not done or already claimed");
					}
				}
				else if (name == "mine_collect" || name == "mine_upgrade")
				{
					if (!_DoMineAction(player, name, args, extra))
					{
						return _Refuse(player, kept, ERROR_MINE_UPGRADE, "Not the next mine level, or too few stars or too little gold");
					}
				}
				else if (name == "lottery")
				{
					if (!_DrawLottery(player, args["shopID"]?.ToString() ?? string.Empty, extra))
					{
						return _Refuse(player, kept, ERROR_LOTTERY_NOT_PAID, "Lottery pack unknown or not paid");
					}
				}
				else if (name == "iap_purchase")
				{
					if (!_PurchaseIAP(player, args, extra))
					{
						return _Refuse(player, kept, ERROR_IAP_UNPAID, "Purchase not paid");
					}
				}
				else if (name == "user_buy_item_in_shop_pack" || name == "refresh_shop_pack")
				{
					if (!_DoShopAction(player, name, args, extra))
					{
						return _Refuse(player, kept, ERROR_SHOP, "Not on sale or not paid");
					}
				}
				else if (name == "campaign_raid" || name == "campaign_elite_reset")
				{
					if (!_DoCampaignAction(player, name, args, extra))
					{
						return _Refuse(player, kept, ERROR_CAMPAIGN_REFUSED, "Refused: " + name);
					}
				}
				else if (s_GuildActions.Contains(name))
				{
					int error = _DoGuildAction(player, name, args, extra);
					if (error != 0)
					{
						return _Refuse(player, kept, error, "Guild action refused: " + name);
					}
				}
				else if (name.StartsWith("crusade_") || name == "moba_request_result")
				{
					int error = _DoCrusadeAction(player, name, args, extra);
					if (error != 0)
					{
						return _Refuse(player, kept, error, "Crusade refused: " + name);
					}
				}
				else if (name.StartsWith("new_arena_") || name == "reset_currency_block")
				{
					if (!_DoAssaultAction(player, name, args, extra))
					{
						return _Refuse(player, kept, ERROR_ASSAULT_REFUSED, "Refused: " + name);
					}
				}
				else if (name.StartsWith("guild_war_"))
				{
					int error = _DoGuildWarAction(player, name, args, extra);
					if (error != 0)
					{
						return _Refuse(player, kept, error, "Guild war refused: " + name);
					}
				}
				else if (name == "choose_started_hero")
				{
					if (!_ChooseStartedHero(player, args["choice"]?.ToString() ?? string.Empty, extra))
					{
						return _Refuse(player, kept, ERROR_STARTED_HERO, "No hero " + args["choice"]);
					}
				}
				else if (name == "tutorial")
				{
					_SaveTutorialStep(player, args["step"], extra);
				}
				else if (name == "set_name")
				{
					if (!_CountRename(player, extra))
					{
						return _Refuse(player, kept, ERROR_RENAME_UNPAID, "Rename not paid");
					}
				}
				else if (!_DoArtisanAction(player, name, args, extra))
				{
					return _Refuse(player, kept, ERROR_ARTISAN_REFUSED, "Refused: " + name);
				}
				else if (!_DoItemAction(player, name, args, extra))
				{
					return _Refuse(player, kept, ERROR_ITEM_MISSING, "Refused: " + name);
				}
				_DoCharacterAction(player, name, args, extra);
			}

			JsonObject profile = _OwnedProfile(player);
			foreach (KeyValuePair<string, JsonNode> pair in extra)
			{
				profile[pair.Key] = pair.Value?.DeepClone();
			}
			return _Ok(_ProfileAnswer(profile));
		}

		// The error answered for a refused request, with the player's profile and the fields its answers carry put back as kept
		private static string _Refuse(Player player, Player kept, int error, string message)
		{
			player.Profile = kept.Profile;
			player.Owned = kept.Owned;
			return _Error(error, message);
		}

		// link_facebook: a later Facebook login with this id logs in the player; an id already linked to another
		// player, or a player linked to another id, is refused
		private bool _LinkFacebook(Player player, string facebookID)
		{
			Player linked;
			bool isFree = !m_PlayersByName.TryGetValue(FACEBOOK + ":" + facebookID, out linked) && player.FacebookID == null;
			if (facebookID == string.Empty || (!isFree && linked != player))
			{
				return false;
			}

			player.FacebookID = facebookID;
			m_PlayersByName[FACEBOOK + ":" + facebookID] = player;
			return true;
		}

		// /profile cl_save: keeps the saved numbers and texts for the next load
		private JsonObject _Save(Player player, string text)
		{
			JsonObject saved = _Parse(text) as JsonObject ?? new JsonObject();
			foreach (KeyValuePair<string, JsonNode> pair in saved)
			{
				if (pair.Value is JsonValue)
				{
					player.Profile[pair.Key] = pair.Value.DeepClone();
				}
			}
			return _ProfileAnswer(_OwnedProfile(player));
		}

		// /config get: the file Data/Config/<key>.json, answered as {"d": its JSON text} (as JGameManager reads it)
		private string _GetConfig(string key)
		{
			JsonNode config = (key.IndexOfAny(new char[] { '/', '\\', '.' }) < 0) ? _ReadData("Config/" + key, false) : null;
			if (config == null)
			{
				return _Error(ERROR_UNKNOWN, "No config " + key);
			}

			JsonObject data = new JsonObject();
			data["d"] = config.ToJsonString(JsonOptions);
			return _Ok(data);
		}

		// The account level board holds every player kept, by level (at a tie, the one kept first); the guild board the guilds kept
		private JsonObject _Leaderboard(Player player, string name, JsonNode pageSize)
		{
			if (name == GUILD_BOARD)
			{
				return _GuildLeaderboard(player, pageSize);
			}
			if (name == GUILD_WAR_BOARD || (name ?? string.Empty).EndsWith(GUILD_WAR_STARS))
			{
				return _GuildWarLeaderboard(player, name, pageSize);
			}

			if (name != "acclevel")
			{
				JsonObject board = new JsonObject();
				board["data"] = new JsonArray();
				return board;
			}

			List<string> ids = new List<string>();
			Dictionary<string, int> scores = new Dictionary<string, int>();
			foreach (Player kept in m_Players)
			{
				ids.Add(kept.AccountID);
				scores[kept.AccountID] = _Level(kept);
			}
			return _RankedBoard(ids, scores, player.AccountID, pageSize);
		}

		// A board of the ids by their scores (at a tie, the one first in ids): the first page's records (pageSize, 10 by
		// default) in "data", and "me" the record of that id
		private static JsonObject _RankedBoard(List<string> ids, Dictionary<string, int> scores, string me, JsonNode pageSize)
		{
			List<string> ranked = new List<string>(ids);
			ranked.Sort((a, b) => scores[a] != scores[b] ? scores[b].CompareTo(scores[a]) : ids.IndexOf(a).CompareTo(ids.IndexOf(b)));
			int size = (pageSize != null && int.TryParse(pageSize.ToString(), out int n)) ? n : 10;

			JsonObject board = new JsonObject();
			JsonArray data = new JsonArray();
			board["data"] = data;
			for (int i = 0; i < ranked.Count; i++)
			{
				JsonObject record = new JsonObject();
				record["rank"] = i + 1;
				record["score"] = scores[ranked[i]];
				record["member"] = ranked[i];
				if (ranked[i] == me)
				{
					board["me"] = record.DeepClone();
				}
				if (i < size)
				{
					data.Add(record);
				}
			}
			return board;
		}

		// /vcard user: a card for each id of a player kept
		private JsonObject _UserVCards(string ids)
		{
			JsonObject cards = new JsonObject();
			foreach (string id in ids.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				Player player = m_Players.Find(p => p.AccountID == id);
				if (player == null)
				{
					continue;
				}

				JsonObject gameData = new JsonObject();
				gameData["Name"] = player.Profile["Name"]?.DeepClone();
				gameData["Level"] = _Level(player);
				gameData["Avatar"] = player.Profile["Avatar"]?.DeepClone() ?? 0;
				_CardGuild(player, gameData);
				JsonObject card = new JsonObject();
				card["m_LastLogin"] = _Now();
				card["GameData"] = gameData;
				cards[id] = card;
			}
			return cards;
		}
		#endregion

		#region Helpers
		private static JsonObject _ProfileAnswer(JsonObject mData)
		{
			JsonObject profile = new JsonObject();
			profile["m_Data"] = mData;
			JsonObject data = new JsonObject();
			data["profile"] = profile;
			return data;
		}

		// The account's credentials, type to user name (JAccount.HasSns reads "facebook"): its login and its Facebook link
		private static JsonObject _AccStat(Player player)
		{
			JsonObject accStat = new JsonObject();
			accStat[player.CredentialType] = player.UserName;
			if (player.FacebookID != null)
			{
				accStat[FACEBOOK] = player.FacebookID;
			}
			return accStat;
		}

		private static JsonObject _OwnedProfile(Player player)
		{
			JsonObject profile = new JsonObject();
			foreach (string field in player.Owned)
			{
				profile[field] = player.Profile[field]?.DeepClone();
			}
			return profile;
		}

		private static int _Level(Player player)
		{
			JsonNode level = player.Profile["Level"];
			return (level != null && int.TryParse(level.ToString(), out int n)) ? n : 1;
		}

		// The Energy or SkillPoint grown back since its BeginTime, counted as the client counts it before it shows or spends it
		// (JServerManager.UpdateEnergy, UpdateSkillPoint): one each RegenSecond up to the level's Max, BeginTime moved on to the
		// unit in progress, or to now once full
		private void _Regrow(Player player, string currency)
		{
			JsonObject value = player.Profile[currency] as JsonObject;
			JsonObject info = m_Currencies[currency] as JsonObject;
			int level = (currency == "Energy") ? _Level(player) : _Number(player.Profile["VIP"]?["_VIP"]);
			JsonNode max = info?["Max"]?[level.ToString()];
			long regenTime = _Number(info?["RegenSecond"]) * 1000L;
			if (value == null || max == null || regenTime <= 0)
			{
				return;
			}

			long now = _Now();
			long beginTime = _Long(value["BeginTime"]);
			int quantity = _Number(value["Quantity"]);
			long count = (now > beginTime) ? (now - beginTime) / regenTime : 0;
			if (quantity + count >= _Number(max))
			{
				value["Quantity"] = Math.Max(quantity, _Number(max));
				value["BeginTime"] = now;
			}
			else if (count > 0)
			{
				value["Quantity"] = quantity + (int)count;
				value["BeginTime"] = beginTime + count * regenTime;
			}
		}

		private static string _Get(Dictionary<string, string> form, string key)
		{
			return form.TryGetValue(key, out string value) && value != null ? value : string.Empty;
		}

		private static long _Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		private static string _Ok(JsonNode data)
		{
			JsonObject response = new JsonObject();
			response["e"] = 0;
			response["d"] = data;
			response["st"] = _Now();
			return response.ToJsonString(JsonOptions);
		}

		private static string _Error(int error, string message)
		{
			JsonObject response = new JsonObject();
			response["e"] = error;
			response["m"] = message;
			response["st"] = _Now();
			return response.ToJsonString(JsonOptions);
		}

		private static JsonNode _Parse(string text)
		{
			try
			{
				return JsonNode.Parse(text);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private JsonNode _ReadData(string name, bool isRequired = true)
		{
			string path = Path.Combine(m_DataFolder, name + ".json");
			if (!File.Exists(path))
			{
				if (isRequired)
				{
					throw new FileNotFoundException("GameServer data file missing", path);
				}
				return null;
			}
			return JsonNode.Parse(File.ReadAllText(path), null, s_FileOptions);
		}
		#endregion
	}
}
