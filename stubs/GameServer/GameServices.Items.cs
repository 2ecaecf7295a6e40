// The plain stand-in of the game's HTTP server: the items a hero equips, the items crafted from their recipes and the EXP potions used (character_equip_item, craft_item, user_use_exp_potion).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// Each change stays on the player kept, in its profile's ListHero / ListPet (a character's ItemStar&lt;slot&gt;,
	/// BonusAttribute, Level and Exp) and ListItem, so that the next /data load hands it back; the numbers are read from
	/// Data/Items.json, those of the client's tables. The client equips an item and uses a potion itself (the same change
	/// is kept here, and the answer's ListItem carries the quantities it already shows); it crafts nothing itself and reads
	/// the crafted item and its parts from the answer's ListItem.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_ITEM_MISSING = 402;		// a recipe crafted without all its parts, an item the hero has no slot for or the player lacks

		private JsonObject m_Items;						// Data/Items.json

		// The item action of the player; false when a craft lacks a part or an equip can't be done (nothing changes then)
		private bool _DoItemAction(Player player, string name, JsonObject args, JsonObject answer)
		{
			switch (name)
			{
				case "character_equip_item":	return _EquipItem(player, args["heroID"]?.ToString() ?? string.Empty, _Number(args["itemIndex"]), answer);
				case "craft_item":				return _CraftItem(player, args["itemRecipeID"]?.ToString() ?? string.Empty, answer);
				case "user_use_exp_potion":		_UseExpPotions(player, args["data"]?.ToString() ?? string.Empty, answer); break;
			}
			return true;
		}

		// character_equip_item {heroID, itemIndex}: the item of that slot (1 to 6) of the hero's grade goes from ListItem to the
		// hero, whose BonusAttribute gains the item's attributes (as CItemEquipPopupV2 and CHeroInfoEquipBoard do on the client);
		// false when the hero, its slot's item or the item itself is missing, or the slot is taken
		private bool _EquipItem(Player player, string heroID, int slot, JsonObject answer)
		{
			JsonObject hero = _FindCharacter(player, heroID);
			string[] itemIDs = (_ItemsData()["GradeItems"]?[heroID]?[(hero != null ? _Number(hero["Grade"]) : 0).ToString()]?.ToString() ?? string.Empty).Split('|');
			if (hero == null || slot < 1 || slot > itemIDs.Length || slot > ITEM_SLOTS || _Number(hero["ItemStar" + slot]) != -1)
			{
				return false;
			}
			string itemID = itemIDs[slot - 1];
			if (_ItemQuantity(player, itemID) < 1)
			{
				return false;
			}

			hero["ItemStar" + slot] = 0;
			_AddItems(player, itemID + "@-1", answer);

			JsonObject attributes = _ItemInfo(itemID)?["Attributes"] as JsonObject;
			if (attributes == null)
			{
				return true;
			}
			JsonObject bonus = hero["BonusAttribute"] as JsonObject;
			if (bonus == null)
			{
				bonus = new JsonObject();
				hero["BonusAttribute"] = bonus;
			}
			foreach (KeyValuePair<string, JsonNode> attribute in attributes)
			{
				double value = _Decimal(attribute.Value);
				if (value != 0)
				{
					bonus[attribute.Key] = _Decimal(bonus[attribute.Key]) + value;
				}
			}
			return true;
		}

		// craft_item {itemRecipeID}: the item's recipe parts leave ListItem, the item comes in; false when a part is short
		private bool _CraftItem(Player player, string itemID, JsonObject answer)
		{
			JsonObject recipe = _ItemInfo(itemID)?["Recipe"] as JsonObject;
			if (recipe == null || recipe.Count == 0)
			{
				return false;
			}
			foreach (KeyValuePair<string, JsonNode> part in recipe)
			{
				if (_ItemQuantity(player, part.Key) < _Number(part.Value))
				{
					return false;
				}
			}

			foreach (KeyValuePair<string, JsonNode> part in recipe)
			{
				_AddItems(player, part.Key + "@" + (-_Number(part.Value)), answer);
			}
			_AddItems(player, itemID + "@1", answer);
			return true;
		}

		// user_use_exp_potion {data}: data is the JSON of {"<potionID>|<characterID>": times}; each time a potion leaves
		// ListItem and the character gains its exp (a hero's exp, or a pet's) as JCharacter.AddExp adds it
		private void _UseExpPotions(Player player, string data, JsonObject answer)
		{
			JsonObject uses = _Parse(data) as JsonObject;
			if (uses == null)
			{
				return;
			}

			int limit = _Number(_ItemsData()["LimitHeroLevel"]?[_Number(player.Profile["Level"]).ToString()]);
			foreach (KeyValuePair<string, JsonNode> use in uses)
			{
				string[] ids = use.Key.Split('|');
				JsonObject character = ids.Length == 2 ? _FindCharacter(player, ids[1]) : null;
				int times = Math.Min(_Number(use.Value), _ItemQuantity(player, ids[0]));
				if (character == null || times <= 0)
				{
					continue;
				}

				int exp = _Number(_ItemInfo(ids[0])?[_ListOf(ids[1]) == LIST_PET ? "PotionExpPet" : "PotionExpHero"]);
				for (int i = 0; i < times; i++)
				{
					_AddExp(character, exp, limit);
				}
				_AddItems(player, ids[0] + "@" + (-times), answer);
			}
		}

		// JCharacter.AddExp: the exp goes up by exp and each level's RequiredExp reached raises the level (the exp left is less
		// the RequiredExp of the level reached, as the client takes it), up to the highest hero level, where the exp stops at its RequiredExp
		private void _AddExp(JsonObject character, int exp, int limit)
		{
			int level = _Number(character["Level"]);
			if (level > limit)
			{
				return;
			}

			int total = _Number(character["Exp"]) + exp;
			JsonNode required = _HeroLevelExp(level);
			while (required != null && total >= _Number(required))
			{
				if (level >= limit)
				{
					total = _Number(required);
					break;
				}
				level++;
				required = _HeroLevelExp(level);
				total -= _Number(required);
			}
			character["Level"] = level;
			character["Exp"] = total;
		}

		private JsonObject _ItemsData()
		{
			if (m_Items == null)
			{
				m_Items = (JsonObject)_ReadData("Items");
			}
			return m_Items;
		}

		private JsonObject _ItemInfo(string itemID)
		{
			return _ItemsData()["Items"]?[itemID] as JsonObject;
		}

		// The RequiredExp of a hero level, or null past the last level
		private JsonNode _HeroLevelExp(int level)
		{
			return _ItemsData()["HeroLevels"]?[level.ToString()];
		}

		private static double _Decimal(JsonNode value)
		{
			return (value is JsonValue && ((JsonValue)value).TryGetValue<double>(out double number)) ? number : 0;
		}
	}
}
