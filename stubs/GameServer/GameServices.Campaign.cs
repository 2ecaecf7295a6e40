// The plain stand-in of the game's HTTP server: the campaign's matches (/match campaign_begin and campaign_end), their energy, drops and rewards, the raids of a cleared node (campaign_raid), an elite node's reset (campaign_elite_reset), and the campaign's progress kept in the player's profile.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The profile keeps the campaign in "Campaign" as JCampaign reads it: HighestChapter, HighestNodeID, ListNode (node id to its stars;
	/// a node listed is open, 0 stars when not won yet) and Status (an elite node's Turn and ResetTimes). The nodes, their energy, the
	/// nodes they open and their rewards (the RewardInfo rows of the game's tables: AccountExp, HeroExp, Gold and the item drops
	/// "percent%itemID" of which MaxItem at most) are in Data/Campaign.json, with the exp each character level needs; the exp each
	/// account level needs is the client's UserProfileLevelInfo.
	/// campaign_begin takes the node's entry fee (RequiredEnergyFee: what a lost match costs) and draws the drops, answered as the
	/// profile's PreReward that the battle shares out among the enemies; campaign_end of a won match takes the rest of the node's
	/// energy and an elite turn, gives the drops, the gold and the exp (split among the party, as JUserProfile.AddReward does) and
	/// keeps the stars, opening the next node (and its chapter) and the elite nodes of the node. The client sends no end of a lost match.
	/// campaign_raid fights a node won with 3 stars again at once, quantity times: each raid takes the node's energy, a raid ticket (and
	/// an elite turn) and gives a RewardInfo of its own (the account's exp, the gold and drops drawn as a match's), answered in the
	/// profile's ListRewardInfo that the raid popup lists. campaign_elite_reset gives an elite node its turns back for the diamonds of
	/// the VIP level's next reset (VIPInfo's Elite_ResetTimes less the resets left picks the cost, as the node panel's dialog shows it).
	/// The client changes nothing itself on either: it reads the energy, tickets, gold, items, exp and campaign from the answer.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_CAMPAIGN_REFUSED = 403;	// a node that is not open, too little energy, no elite turn left

		private const string CAMPAIGN = "Campaign";
		private const int ELITE_TURNS = 3;				// an elite node's turns when it opens (GeneralInfo's EliteDefaultTurn)
		private const int ELITE_RESETS = 1;

		private class CampaignMatch
		{
			public Player Player;
			public string NodeID;
			public List<string> Party = new List<string>();
			public int Gold;
			public string Items = string.Empty;			// the drops drawn, "itemID|itemID"
		}

		private JsonObject m_CampaignData;				// Data/Campaign.json
		private JsonArray m_AccountLevels;				// the client's UserProfileLevelInfo, copied to Data/UserProfileLevelInfo.json
		private readonly Dictionary<string, CampaignMatch> m_CampaignMatches = new Dictionary<string, CampaignMatch>();
		private readonly Random m_RaidRandom = new Random();

		/// <summary>
		/// campaign_begin (nodeId, selectedHero, selectedPet) and campaign_end (matchID, result, star) of /match.
		/// </summary>
		private string _CampaignMatch(Player player, string method, Dictionary<string, string> form)
		{
			_LoadCampaignData();
			return method == "campaign_begin" ? _BeginCampaign(player, form) : _EndCampaign(player, form);
		}

		/// <summary>
		/// The campaign's actions of /profile action: campaign_raid {"nodeID", "quantity"} and campaign_elite_reset {"nodeID"}; false
		/// when refused (nothing changes then).
		/// </summary>
		private bool _DoCampaignAction(Player player, string name, JsonObject args, JsonObject answer)
		{
			_LoadCampaignData();
			string nodeID = args["nodeID"]?.ToString() ?? string.Empty;
			if (name == "campaign_raid")
			{
				return _RaidCampaign(player, nodeID, _Number(args["quantity"]), answer);
			}
			return _ResetEliteCampaign(player, nodeID, answer);
		}

		private void _LoadCampaignData()
		{
			if (m_CampaignData == null)
			{
				m_CampaignData = (JsonObject)_ReadData("Campaign");
				m_AccountLevels = (JsonArray)_ReadData("UserProfileLevelInfo");
			}
		}

		private string _BeginCampaign(Player player, Dictionary<string, string> form)
		{
			string nodeID = _Get(form, "nodeId");
			JsonObject node = m_CampaignData["Nodes"]?[nodeID] as JsonObject;
			JsonObject campaign = player.Profile[CAMPAIGN] as JsonObject;
			if (node == null || campaign?["ListNode"]?[nodeID] == null)
			{
				return _Error(ERROR_CAMPAIGN_REFUSED, "Node not open: " + nodeID);
			}
			JsonObject status = campaign["Status"]?[nodeID] as JsonObject;
			if (node["Elite"] != null && (status == null || _Number(status["Turn"]) <= 0))
			{
				return _Error(ERROR_CAMPAIGN_REFUSED, "No elite turn left: " + nodeID);
			}
			JsonObject answer = new JsonObject();
			if (!_SpendEnergy(player, _Number(node["EnergyFee"]), answer))
			{
				return _Error(ERROR_CAMPAIGN_REFUSED, "Not enough energy");
			}

			CampaignMatch match = new CampaignMatch();
			match.Player = player;
			match.NodeID = nodeID;
			foreach (string id in (_Get(form, "selectedHero") + "," + _Get(form, "selectedPet")).Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				match.Party.Add(id);
			}

			// The drops, drawn now: the battle shows them falling from the enemies (PreReward)
			int seed = ++m_NextMatch;
			JsonObject reward = node["Reward"] as JsonObject ?? new JsonObject();
			match.Gold = _Number(reward["Gold"]);
			match.Items = _DrawCampaignDrops(reward, new Random(seed));
			JsonObject preReward = new JsonObject();
			preReward["Gold"] = match.Gold;
			if (match.Items.Length > 0)
			{
				preReward["ListItemID"] = match.Items;
			}
			answer["PreReward"] = preReward;

			string matchID = "campaign_" + seed;
			m_CampaignMatches[matchID] = match;

			JsonObject data = new JsonObject();
			data["_id"] = matchID;
			data["seed"] = seed;
			data["profile"] = answer;
			return _Ok(data);
		}

		private string _EndCampaign(Player player, Dictionary<string, string> form)
		{
			JsonObject answer = new JsonObject();
			JsonObject rewardInfo = new JsonObject();
			answer["RewardInfo"] = rewardInfo;

			CampaignMatch match;
			string matchID = _Get(form, "matchID");
			if (!m_CampaignMatches.TryGetValue(matchID, out match) || match.Player != player || _Get(form, "result") != "1")
			{
				// A match that did not begin here (the test campaign's) or was lost: nothing is given
				return _Ok(_ProfileAnswer(answer));
			}
			m_CampaignMatches.Remove(matchID);

			JsonObject node = (JsonObject)m_CampaignData["Nodes"][match.NodeID];
			JsonObject reward = node["Reward"] as JsonObject ?? new JsonObject();
			if (!_SpendEnergy(player, _Number(node["Energy"]) - _Number(node["EnergyFee"]), answer))
			{
				// A match whose energy is not there: nothing is given
				return _Ok(_ProfileAnswer(answer));
			}

			// The rewards, as JUserProfile.AddReward gives a RewardInfo row
			rewardInfo["Gold"] = match.Gold;
			_AddCurrency(player, "Gold", JsonValue.Create((long)match.Gold), answer);
			if (match.Items.Length > 0)
			{
				rewardInfo["ListItemID"] = match.Items;
				_AddItems(player, match.Items, answer);
			}
			int accountExp = _Number(reward["AccountExp"]);
			rewardInfo["Exp"] = accountExp;
			rewardInfo["AccountExp"] = _AddAccountExp(player, accountExp, answer);
			rewardInfo["ListCharacterExp"] = _AddCharacterExp(player, match.Party, _Number(reward["HeroExp"]), answer);

			_KeepCampaignProgress(player, match.NodeID, node, int.TryParse(_Get(form, "star"), out int star) ? star : 0, answer);
			return _Ok(_ProfileAnswer(answer));
		}

		// campaign_raid: quantity raids of a node won with 3 stars, each paid with the node's energy, a raid ticket and, for an elite
		// node, a turn; each raid's RewardInfo (AccountExp, Exp, Gold, ListItemID) goes to the answer's ListRewardInfo
		private bool _RaidCampaign(Player player, string nodeID, int quantity, JsonObject answer)
		{
			JsonObject node = m_CampaignData["Nodes"]?[nodeID] as JsonObject;
			JsonObject campaign = player.Profile[CAMPAIGN] as JsonObject;
			JsonObject status = campaign?["Status"]?[nodeID] as JsonObject;
			int tickets = _Number(player.Profile["RaidTicket"]);
			_Regrow(player, "Energy");
			JsonObject energy = player.Profile["Energy"] as JsonObject;
			if (node == null || quantity <= 0 || _Number(campaign?["ListNode"]?[nodeID]) < 3 || tickets < quantity
				|| energy == null || _Number(energy["Quantity"]) < _Number(node["Energy"]) * quantity
				|| (node["Elite"] != null && (status == null || _Number(status["Turn"]) < quantity)))
			{
				return false;
			}

			_SpendEnergy(player, _Number(node["Energy"]) * quantity, answer);
			player.Profile["RaidTicket"] = tickets - quantity;
			answer["RaidTicket"] = tickets - quantity;
			if (node["Elite"] != null)
			{
				status["Turn"] = _Number(status["Turn"]) - quantity;
				answer[CAMPAIGN] = campaign.DeepClone();
			}

			JsonObject reward = node["Reward"] as JsonObject ?? new JsonObject();
			JsonArray rewards = _AnswerList(answer, "ListRewardInfo");
			for (int i = 0; i < quantity; i++)
			{
				JsonObject rewardInfo = new JsonObject();
				int accountExp = _Number(reward["AccountExp"]);
				rewardInfo["Exp"] = accountExp;
				rewardInfo["AccountExp"] = _AddAccountExp(player, accountExp, answer);
				rewardInfo["Gold"] = _Number(reward["Gold"]);
				_AddCurrency(player, "Gold", JsonValue.Create((long)_Number(reward["Gold"])), answer);
				string items = _DrawCampaignDrops(reward, m_RaidRandom);
				if (items.Length > 0)
				{
					rewardInfo["ListItemID"] = items;
					_AddItems(player, items, answer);
				}
				rewards.Add(rewardInfo);
			}
			return true;
		}

		// campaign_elite_reset: an open elite node with a reset left gets its turns back for the diamonds of the VIP level's next reset
		private bool _ResetEliteCampaign(Player player, string nodeID, JsonObject answer)
		{
			JsonObject node = m_CampaignData["Nodes"]?[nodeID] as JsonObject;
			JsonObject campaign = player.Profile[CAMPAIGN] as JsonObject;
			JsonObject status = campaign?["Status"]?[nodeID] as JsonObject;
			JsonArray costs = m_CampaignData["EliteResetCost"]?[_Number(player.Profile["VIP"]?["_VIP"]).ToString()] as JsonArray;
			int resetsLeft = (status == null) ? 0 : _Number(status["ResetTimes"]);
			int index = (costs == null) ? -1 : costs.Count - resetsLeft;
			if (node?["Elite"] == null || resetsLeft <= 0 || index < 0 || index >= costs.Count
				|| !_Pay(player, "Diamond", _Number(costs[index]), answer))
			{
				return false;
			}

			status["Turn"] = ELITE_TURNS;
			status["ResetTimes"] = resetsLeft - 1;
			answer[CAMPAIGN] = campaign.DeepClone();
			return true;
		}

		// The drops of a match or a raid: each "percent%itemID" of the reward's ListItem by its chance, MaxItem at most; "itemID|itemID"
		private static string _DrawCampaignDrops(JsonObject reward, Random random)
		{
			string items = string.Empty;
			int maxItem = _Number(reward["MaxItem"]);
			foreach (string drop in (reward["ListItem"]?.ToString() ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = drop.Split('%');
				if (maxItem <= 0 || parts.Length != 2 || random.Next(100) >= int.Parse(parts[0]))
				{
					continue;
				}
				items += (items.Length > 0 ? "|" : string.Empty) + parts[1];
				maxItem--;
			}
			return items;
		}

		// The energy, grown back as the client counts it, falls by amount, or grows by a negative one; false when short
		private bool _SpendEnergy(Player player, int amount, JsonObject answer)
		{
			_Regrow(player, "Energy");
			JsonObject energy = player.Profile["Energy"] as JsonObject;
			int quantity = energy == null ? 0 : _Number(energy["Quantity"]);
			if (energy == null || quantity < amount)
			{
				return false;
			}
			energy["Quantity"] = quantity - amount;
			answer["Energy"] = energy.DeepClone();
			return true;
		}

		// The account's exp grows, leaving each level at its row's RequiredExp and giving its BonusEnergyLvlUp, as the client reads its
		// own table (JUserProfile._AddAccountExp; the HUD and the account popup show the exp of the level's row, CUpAccPopup the
		// bonus of the row left); the last row's level is kept; "preLevel_newLevel_exp"
		private string _AddAccountExp(Player player, int exp, JsonObject answer)
		{
			int level = _Level(player);
			int oldLevel = level;
			int total = _Number(player.Profile["Exp"]) + exp;
			JsonNode levelInfo = level < m_AccountLevels.Count ? m_AccountLevels[level - 1] : null;
			while (levelInfo != null && total >= _Number(levelInfo["RequiredExp"]))
			{
				total -= _Number(levelInfo["RequiredExp"]);
				level++;
				_SpendEnergy(player, -_Number(levelInfo["BonusEnergyLvlUp"]), answer);
				levelInfo = level < m_AccountLevels.Count ? m_AccountLevels[level - 1] : null;
			}
			player.Profile["Exp"] = total;
			player.Profile["Level"] = level;
			answer["Exp"] = total;
			answer["Level"] = level;
			return oldLevel + "_" + level + "_" + exp;
		}

		// exp is shared evenly by the party's characters, each raised a level at the exp its level needs (HeroLevelExp, by level);
		// answer's ListHero and ListPet get the characters changed; "id_preLevel_newLevel_exp|..."
		private string _AddCharacterExp(Player player, List<string> party, int exp, JsonObject answer)
		{
			if (party.Count == 0)
			{
				return string.Empty;
			}
			JsonArray levelExp = m_CampaignData["HeroLevelExp"] as JsonArray ?? new JsonArray();
			int each = exp / party.Count;
			List<string> result = new List<string>();
			foreach (string id in party)
			{
				string list = id.StartsWith("p") ? "ListPet" : "ListHero";
				JsonObject character = null;
				foreach (JsonNode entry in player.Profile[list] as JsonArray ?? new JsonArray())
				{
					if (entry?["_ID"]?.ToString() == id)
					{
						character = (JsonObject)entry;
					}
				}
				if (character == null)
				{
					continue;
				}

				int level = _Number(character["Level"]);
				int oldLevel = level;
				int total = _Number(character["Exp"]) + each;
				while (level <= levelExp.Count && total >= _Number(levelExp[level - 1]))
				{
					total -= _Number(levelExp[level - 1]);
					level++;
				}
				character["Level"] = level;
				character["Exp"] = total;

				JsonObject changed = new JsonObject();
				changed["_ID"] = id;
				changed["Level"] = level;
				changed["Exp"] = total;
				JsonArray answered = answer[list] as JsonArray;
				if (answered == null)
				{
					answered = new JsonArray();
					answer[list] = answered;
				}
				answered.Add(changed);
				result.Add(id + "_" + oldLevel + "_" + level + "_" + each);
			}
			return string.Join("|", result);
		}

		// A won node keeps its best stars and takes an elite turn; the highest node won opens the next one (and its chapter), a
		// node won opens its elite nodes
		private void _KeepCampaignProgress(Player player, string nodeID, JsonObject node, int star, JsonObject answer)
		{
			JsonObject campaign = (JsonObject)player.Profile[CAMPAIGN];
			JsonObject stars = campaign["ListNode"] as JsonObject;
			if (stars == null)
			{
				stars = new JsonObject();
				campaign["ListNode"] = stars;
			}
			JsonObject status = campaign["Status"] as JsonObject;
			if (status == null)
			{
				status = new JsonObject();
				campaign["Status"] = status;
			}
			stars[nodeID] = Math.Max(_Number(stars[nodeID]), star);

			JsonObject eliteStatus = status[nodeID] as JsonObject;
			if (node["Elite"] != null && eliteStatus != null)
			{
				eliteStatus["Turn"] = Math.Max(0, _Number(eliteStatus["Turn"]) - 1);
			}
			foreach (JsonNode elite in node["EliteNodes"] as JsonArray ?? new JsonArray())
			{
				string eliteID = elite.ToString();
				if (stars[eliteID] == null)
				{
					stars[eliteID] = 0;
					JsonObject turns = new JsonObject();
					turns["Turn"] = ELITE_TURNS;
					turns["ResetTimes"] = ELITE_RESETS;
					status[eliteID] = turns;
				}
			}
			if (nodeID == campaign["HighestNodeID"]?.ToString())
			{
				foreach (JsonNode next in node["NextNodes"] as JsonArray ?? new JsonArray())
				{
					string nextID = next.ToString();
					JsonObject nextNode = m_CampaignData["Nodes"][nextID] as JsonObject;
					if (nextNode == null || stars[nextID] != null)
					{
						continue;
					}
					stars[nextID] = 0;
					campaign["HighestNodeID"] = int.Parse(nextID);
					campaign["HighestChapter"] = Math.Max(_Number(campaign["HighestChapter"]), _Number(nextNode["Chapter"]));
				}
			}
			answer[CAMPAIGN] = campaign.DeepClone();
		}

	}
}
