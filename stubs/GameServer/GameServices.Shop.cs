// The plain stand-in of the game's HTTP server: the shop's packs, an offer bought (user_buy_item_in_shop_pack: the shop's boards and the diamond exchanges) and a board's offers drawn anew (refresh_shop_pack).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The profile's ShopPack keeps each pack of the player: its offers (ListItem, ShopItem ids) and whether each can still be
	/// bought (ListBuy, "1" or "0"). An offer is bought once: its price is paid (a currency of the profile, the green material of
	/// the items given to the green market, or the trade items of a black market offer), its reward is added and its ListBuy
	/// becomes "0". A refresh pays the board's price and puts in the pack the offers that follow in the board's catalog
	/// (Data/Shop.json), as many as it had, all to be bought. The client pays and adds a currency-priced offer itself, but nothing
	/// of a market offer or a refresh, nor skill points or tickets: the answer's profile carries every field changed, and the
	/// whole ShopPack (JUserProfile reads it as a whole).
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_SHOP = 402;				// an offer not in the pack or bought already, a price not paid, an unknown pack

		private const string SHOP_PACK = "ShopPack";
		private const string GREEN_MATERIAL = "GreenMaterial";
		private const string OFFER_ON_SALE = "1";
		private const string OFFER_SOLD = "0";

		private JsonObject m_Shop;						// Data/Shop.json: the boards' packs, the offers, the items' green material

		// user_buy_item_in_shop_pack and refresh_shop_pack: false when refused (nothing changes then)
		private bool _DoShopAction(Player player, string name, JsonObject args, JsonObject extra)
		{
			if (m_Shop == null)
			{
				m_Shop = (JsonObject)_ReadData("Shop");
			}
			return (name == "refresh_shop_pack") ? _RefreshShopPack(player, args, extra) : _BuyInShopPack(player, args, extra);
		}

		// {"shopID", "shopPack"(, "items": the JSON of the items given to the green market, id to quantity)}
		private bool _BuyInShopPack(Player player, JsonObject args, JsonObject extra)
		{
			string shopID = args["shopID"]?.ToString() ?? string.Empty;
			JsonObject pack = _FindShopPack(player, args["shopPack"]?.ToString());
			JsonObject offer = m_Shop["Items"]?[shopID] as JsonObject;
			int index = _OfferOnSale(pack, shopID);
			if (offer == null || index < 0)
			{
				return false;
			}

			bool isPaid;
			if (offer["Trade"] != null)
			{
				isPaid = _TakeItems(player, _ParseItems(offer["Trade"].ToString()), 0, extra);
			}
			else if (offer["Currency"]?.ToString() == GREEN_MATERIAL)
			{
				JsonObject given = _Parse(args["items"]?.ToString() ?? string.Empty) as JsonObject ?? new JsonObject();
				Dictionary<string, int> items = new Dictionary<string, int>();
				foreach (KeyValuePair<string, JsonNode> pair in given)
				{
					if (_Number(pair.Value) > 0)
					{
						items[pair.Key] = _Number(pair.Value);
					}
				}
				isPaid = _TakeItems(player, items, Math.Max(_Number(offer["Price"]), 1), extra);
			}
			else
			{
				isPaid = _Pay(player, offer["Currency"]?.ToString() ?? string.Empty, _Number(offer["Price"]), extra);
			}
			if (!isPaid)
			{
				return false;
			}

			// A reward holds numbers of the profile (Gold, ArenaTicket...), the regenerating Energy and SkillPoint, and ListItem
			foreach (KeyValuePair<string, JsonNode> pair in offer["Reward"] as JsonObject ?? new JsonObject())
			{
				JsonObject regenerating = player.Profile[pair.Key] as JsonObject;
				if (pair.Key == LIST_ITEM)
				{
					_AddItems(player, pair.Value.ToString(), extra);
				}
				else if (regenerating != null)
				{
					_Regrow(player, pair.Key);
					regenerating["Quantity"] = _Number(regenerating["Quantity"]) + _Number(pair.Value);
					extra[pair.Key] = regenerating.DeepClone();
				}
				else
				{
					_AddCurrency(player, pair.Key, pair.Value, extra);
				}
			}

			((JsonArray)pack["ListBuy"])[index] = OFFER_SOLD;
			extra[SHOP_PACK] = player.Profile[SHOP_PACK].DeepClone();
			return true;
		}

		// {"shopPack"}: the board's offers after its last one, going round its catalog
		private bool _RefreshShopPack(Player player, JsonObject args, JsonObject extra)
		{
			string name = args["shopPack"]?.ToString() ?? string.Empty;
			JsonObject pack = _FindShopPack(player, name);
			JsonObject board = m_Shop["Packs"]?[name] as JsonObject;
			JsonArray catalog = board?["Items"] as JsonArray;
			if (pack == null || catalog == null || catalog.Count == 0
				|| !_Pay(player, board["Currency"]?.ToString() ?? string.Empty, _Number(board["ResetPrice"]), extra))
			{
				return false;
			}

			JsonArray offers = pack[LIST_ITEM] as JsonArray ?? new JsonArray();
			int next = 0;
			for (int i = 0; offers.Count > 0 && i < catalog.Count; i++)
			{
				if (catalog[i].ToString() == offers[offers.Count - 1]?.ToString())
				{
					next = i + 1;
				}
			}

			JsonArray listItem = new JsonArray();
			JsonArray listBuy = new JsonArray();
			for (int i = 0; i < Math.Min(Math.Max(offers.Count, 1), catalog.Count); i++)
			{
				listItem.Add(catalog[(next + i) % catalog.Count].DeepClone());
				listBuy.Add(OFFER_ON_SALE);
			}
			pack[LIST_ITEM] = listItem;
			pack["ListBuy"] = listBuy;
			extra[SHOP_PACK] = player.Profile[SHOP_PACK].DeepClone();
			return true;
		}

		// The player's pack of that name, or null
		private static JsonObject _FindShopPack(Player player, string name)
		{
			foreach (JsonNode pack in player.Profile[SHOP_PACK] as JsonArray ?? new JsonArray())
			{
				if (pack?["_ID"]?.ToString() == name && pack[LIST_ITEM] is JsonArray && pack["ListBuy"] is JsonArray)
				{
					return pack as JsonObject;
				}
			}
			return null;
		}

		// The place of shopID among the pack's offers that can still be bought, or -1
		private static int _OfferOnSale(JsonObject pack, string shopID)
		{
			JsonArray offers = pack?[LIST_ITEM] as JsonArray ?? new JsonArray();
			JsonArray status = pack?["ListBuy"] as JsonArray ?? new JsonArray();
			for (int i = 0; i < offers.Count && i < status.Count; i++)
			{
				if (offers[i]?.ToString() == shopID && status[i]?.ToString() == OFFER_ON_SALE)
				{
					return i;
				}
			}
			return -1;
		}

		// The items taken from the profile's ListItem, when it holds them all and they are worth greenPrice of green material
		// (0: any worth); the answer's ListItem gets their new quantities
		private bool _TakeItems(Player player, Dictionary<string, int> items, int greenPrice, JsonObject extra)
		{
			JsonObject owned = player.Profile[LIST_ITEM] as JsonObject ?? new JsonObject();
			JsonObject worth = m_Shop[GREEN_MATERIAL] as JsonObject ?? new JsonObject();
			int green = 0;
			foreach (KeyValuePair<string, int> item in items)
			{
				if (_Number(owned[item.Key]) < item.Value)
				{
					return false;
				}
				green += _Number(worth[item.Key]) * item.Value;
			}
			if (items.Count == 0 || green < greenPrice)
			{
				return false;
			}

			JsonObject changed = extra[LIST_ITEM] as JsonObject;
			if (changed == null)
			{
				changed = new JsonObject();
				extra[LIST_ITEM] = changed;
			}
			foreach (KeyValuePair<string, int> item in items)
			{
				owned[item.Key] = _Number(owned[item.Key]) - item.Value;
				changed[item.Key] = _Number(owned[item.Key]);
			}
			return true;
		}

		// "itemID@quantity|itemID" (quantity 1 when left out)
		private static Dictionary<string, int> _ParseItems(string text)
		{
			Dictionary<string, int> items = new Dictionary<string, int>();
			foreach (string entry in text.Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split('@');
				items[parts[0]] = (parts.Length > 1 && int.TryParse(parts[1], out int quantity)) ? quantity : 1;
			}
			return items;
		}
	}
}
