// The plain stand-in of the game's HTTP server: the mailbox's gifts (mail_gift_receive, mail_gift_receive_global), each one's reward added to the profile once.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameServices
	{
		private const string GLOBAL_GIFT = "GlobalGift";		// the profile's global gifts claimed, id to claim time (JGlobalGift)
		private const string LIST_ITEM = "ListItem";			// the profile's items, id to quantity
		private const string REWARD_ITEMS = "ListItemID";		// in a reward, "itemID@quantity|itemID"

		/// <summary>
		/// A gift claimed from the mailbox: mail_gift_receive takes the player's mail msgID (a gift leaves the mailbox),
		/// mail_gift_receive_global the gift msgID of GAME_CONFIG's "Gifts" (the profile's GlobalGift keeps its id, so
		/// the mailbox no longer lists it). The gift's reward (its m_Body.extra) is added to the profile, and the fields
		/// it changed go to answer, the profile of the flush's answer that JUserProfile.UpdateProfile reads: the client
		/// adds nothing itself. A mail without a reward, or a gift claimed already, changes nothing.
		/// </summary>
		private void _ReceiveMailGift(Player player, string name, JsonObject args, JsonObject answer)
		{
			string id = args["msgID"]?.ToString() ?? string.Empty;
			JsonObject gift;
			if (name == "mail_gift_receive_global")
			{
				JsonObject config = _ReadData("Config/GAME_CONFIG", false) as JsonObject;
				gift = _FindGift(config?["Gifts"] as JsonArray, id);

				JsonObject claimed = player.Profile[GLOBAL_GIFT] as JsonObject;
				if (gift == null || (claimed != null && claimed.ContainsKey(id)))
				{
					return;
				}
				if (claimed == null)
				{
					claimed = new JsonObject();
					player.Profile[GLOBAL_GIFT] = claimed;
				}
				claimed[id] = _Now();
				answer[GLOBAL_GIFT] = claimed.DeepClone();
			}
			else
			{
				gift = _FindGift(player.Mail, id);
				if (gift == null)
				{
					return;
				}
				player.Mail.Remove(gift);
			}

			JsonObject reward = _Parse(gift["m_Body"]["extra"].ToString()) as JsonObject ?? new JsonObject();
			foreach (KeyValuePair<string, JsonNode> pair in reward)
			{
				if (pair.Key == REWARD_ITEMS)
				{
					_AddItems(player, pair.Value.ToString(), answer);
				}
				else
				{
					_AddCurrency(player, pair.Key, pair.Value, answer);
				}
			}
		}

		// The mail of list with that id that holds a reward, or null
		private static JsonObject _FindGift(JsonArray list, string id)
		{
			if (list == null)
			{
				return null;
			}

			foreach (JsonNode node in list)
			{
				JsonObject mail = node as JsonObject;
				string extra = mail?["m_Body"]?["extra"]?.ToString() ?? string.Empty;
				if (mail?["_id"]?.ToString() == id && extra != string.Empty)
				{
					return mail;
				}
			}
			return null;
		}

		// A currency of the profile (a number field: Gold, Diamond...) grows by amount
		private static void _AddCurrency(Player player, string field, JsonNode amount, JsonObject answer)
		{
			if (player.Profile[field] is JsonObject || !(amount is JsonValue))
			{
				return;
			}

			int total = _Number(player.Profile[field]) + _Number(amount);
			player.Profile[field] = total;
			answer[field] = total;
		}

		// Each "itemID@quantity" (quantity 1 when left out) of items adds to the profile's ListItem; answer's ListItem
		// gets the new quantity of each item changed
		private static void _AddItems(Player player, string items, JsonObject answer)
		{
			JsonObject owned = player.Profile[LIST_ITEM] as JsonObject;
			if (owned == null)
			{
				owned = new JsonObject();
				player.Profile[LIST_ITEM] = owned;
			}
			JsonObject changed = answer[LIST_ITEM] as JsonObject;
			if (changed == null)
			{
				changed = new JsonObject();
				answer[LIST_ITEM] = changed;
			}

			foreach (string entry in items.Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split('@');
				int quantity = 1;
				if (parts.Length > 1 && !int.TryParse(parts[1], out quantity))
				{
					continue;
				}

				int total = _Number(owned[parts[0]]) + quantity;
				owned[parts[0]] = total;
				changed[parts[0]] = total;
			}
		}
	}
}
