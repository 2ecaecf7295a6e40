// The plain stand-in of the game's HTTP server: the artisan's actions (gems and recipes put on and taken off a hero's tablet, a gem upgraded, gems and recipes sold) and user_sell_item, kept in the player's profile.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The profile keeps the gems in "Gem" and the recipes in "Tablet", lists of {"_id", "type", "equip", "data": {"level", "rare",
	/// "skill": [{"skillID", "offset"}]}} as JGem and JRecipe read them, and each hero's tablet in its "GemTablet" ({"_v", "Gem": five
	/// slots of {"_id"}, "Tablet": {"_id"}, "Ability": skill id to level}, as CGemTabletData reads it).
	/// On gem_equip, gem_remove, recipe_equip, recipe_remove and gem_upgrade the client changes nothing itself: it reads the answer's
	/// Gem or Tablet list (the whole list: JUserProfile reloads it), the hero's GemTablet, the currency paid and GemUpgradeRes. On
	/// gem_sell, recipe_sell and user_sell_item it takes the thing out and adds the price itself, so the server does the same and
	/// answers nothing more. The prices and rates are rows of the game's tables, copied to Data/Artisan.json.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_ARTISAN_REFUSED = 403;	// a gem or recipe not found or not free, a slot taken, too little currency

		private const int TABLET_SLOTS = 5;
		private static readonly int[] s_GemUnlockLevels = { 1, 4, 7, 10, 12 };		// the level each gem ability opens at (MOBA.EGemRare)

		private JsonObject m_ArtisanTables;			// Data/Artisan.json: table name to its rows
		private readonly Random m_ArtisanRandom = new Random();

		/// <summary>
		/// Does an action of the artisan or user_sell_item; answer gets the profile fields the client reads back.
		/// False when the action is refused (nothing changes then); true for every other action name.
		/// </summary>
		private bool _DoArtisanAction(Player player, string name, JsonObject args, JsonObject answer)
		{
			switch (name)
			{
				case "gem_equip":		return _EquipGem(player, _Text(args["heroID"]), _Text(args["gemID"]), _Number(args["slot"]), answer);
				case "gem_remove":		return _RemoveGem(player, _Text(args["heroID"]), _Text(args["gemID"]), answer);
				case "recipe_equip":	return _EquipRecipe(player, _Text(args["heroID"]), _Text(args["recipeID"]), answer);
				case "recipe_remove":	return _RemoveRecipe(player, _Text(args["heroID"]), _Text(args["recipeID"]), answer);
				case "gem_upgrade":		return _UpgradeGem(player, _Text(args["gemID"]), _Text(args["feedID"]), answer);
				case "gem_sell":		return _SellOwned(player, "Gem", _Text(args["gemID"]));
				case "recipe_sell":		return _SellOwned(player, "Tablet", _Text(args["recipeID"]));
				case "user_sell_item":	return _SellItem(player, _Text(args["itemID"]), _Number(args["quantity"]));
			}
			return true;
		}

		#region Tablet
		// gem_equip {"heroID", "gemID", "slot"}: a free gem into a free slot (0..4) of the hero's tablet
		private bool _EquipGem(Player player, string heroID, string gemID, int slot, JsonObject answer)
		{
			JsonObject hero = _FindByKey(player.Profile["ListHero"] as JsonArray, "_ID", heroID);
			JsonObject gem = _FindByKey(player.Profile["Gem"] as JsonArray, "_id", gemID);
			if (hero == null || gem == null || _IsEquiped(gem) || slot < 0 || slot >= TABLET_SLOTS)
			{
				return false;
			}

			JsonArray slots = (JsonArray)_GemTablet(hero)["Gem"];
			if (_Text(slots[slot]?["_id"]) != string.Empty)
			{
				return false;
			}

			gem["equip"] = true;
			slots[slot] = _IdObject(gemID);
			_AnswerTablet(player, hero, "Gem", answer);
			return true;
		}

		// gem_remove {"heroID", "gemID"}: a gem of the hero's tablet back to the bag, for the UnEquipPrice of its level (GemLevelUp)
		private bool _RemoveGem(Player player, string heroID, string gemID, JsonObject answer)
		{
			JsonObject hero = _FindByKey(player.Profile["ListHero"] as JsonArray, "_ID", heroID);
			JsonObject gem = _FindByKey(player.Profile["Gem"] as JsonArray, "_id", gemID);
			if (hero == null || gem == null)
			{
				return false;
			}

			JsonArray slots = (JsonArray)_GemTablet(hero)["Gem"];
			int slot = _FindSlot(slots, gemID);
			JsonObject price = _TableRow("GemLevelUp", "Level", _Number(gem["data"]?["level"]).ToString());
			if (slot < 0 || price == null || !_Pay(player, _Text(price["CurrencyUnEquip"]), _Number(price["UnEquipPrice"]), answer))
			{
				return false;
			}

			gem["equip"] = false;
			slots[slot] = new JsonObject();
			_AnswerTablet(player, hero, "Gem", answer);
			return true;
		}

		// recipe_equip {"heroID", "recipeID"}: a free recipe into the hero's empty recipe slot
		private bool _EquipRecipe(Player player, string heroID, string recipeID, JsonObject answer)
		{
			JsonObject hero = _FindByKey(player.Profile["ListHero"] as JsonArray, "_ID", heroID);
			JsonObject recipe = _FindByKey(player.Profile["Tablet"] as JsonArray, "_id", recipeID);
			if (hero == null || recipe == null || _IsEquiped(recipe))
			{
				return false;
			}

			JsonObject tablet = _GemTablet(hero);
			if (_Text(tablet["Tablet"]?["_id"]) != string.Empty)
			{
				return false;
			}

			recipe["equip"] = true;
			tablet["Tablet"] = _IdObject(recipeID);
			_AnswerTablet(player, hero, "Tablet", answer);
			return true;
		}

		// recipe_remove {"heroID", "recipeID"}: the hero's recipe back to the bag, for the RemovingPrice of its offset (RecipeInfo)
		private bool _RemoveRecipe(Player player, string heroID, string recipeID, JsonObject answer)
		{
			JsonObject hero = _FindByKey(player.Profile["ListHero"] as JsonArray, "_ID", heroID);
			JsonObject recipe = _FindByKey(player.Profile["Tablet"] as JsonArray, "_id", recipeID);
			if (hero == null || recipe == null)
			{
				return false;
			}

			JsonObject tablet = _GemTablet(hero);
			JsonObject price = _TableRow("RecipeInfo", "RecipeOffset", _RecipeOffset(recipe).ToString());
			if (_Text(tablet["Tablet"]?["_id"]) != recipeID || price == null
				|| !_Pay(player, _Text(price["RemovingCurrency"]), _Number(price["RemovingPrice"]), answer))
			{
				return false;
			}

			recipe["equip"] = false;
			tablet["Tablet"] = new JsonObject();
			_AnswerTablet(player, hero, "Tablet", answer);
			return true;
		}

		// The hero's tablet, made when the hero has none yet (five empty gem slots, no recipe)
		private static JsonObject _GemTablet(JsonObject hero)
		{
			JsonObject tablet = hero["GemTablet"] as JsonObject;
			if (tablet == null)
			{
				tablet = new JsonObject();
				tablet["_v"] = 1;
				hero["GemTablet"] = tablet;
			}
			if (!(tablet["Gem"] is JsonArray))
			{
				tablet["Gem"] = new JsonArray();
			}
			JsonArray slots = (JsonArray)tablet["Gem"];
			while (slots.Count < TABLET_SLOTS)
			{
				slots.Add(new JsonObject());
			}
			if (!(tablet["Tablet"] is JsonObject))
			{
				tablet["Tablet"] = new JsonObject();
			}
			return tablet;
		}

		// The hero's abilities are taken again, the hero's tablet and the whole list changed ("Gem" or "Tablet") go to the answer
		private void _AnswerTablet(Player player, JsonObject hero, string listName, JsonObject answer)
		{
			_UpdateAbility(player, hero);

			JsonObject changed = new JsonObject();
			changed["_ID"] = hero["_ID"].DeepClone();
			changed["GemTablet"] = hero["GemTablet"].DeepClone();
			_AnswerList(answer, "ListHero").Add(changed);
			answer[listName] = player.Profile[listName].DeepClone();
		}

		// The tablet's Ability: each open ability of its gems (offset above 0, the gem's level at its opening level), and the recipe's
		// abilities when the recipe is active, at level + offset - 1 as the artisan shows them; a skill twice keeps its highest level
		private void _UpdateAbility(Player player, JsonObject hero)
		{
			JsonObject tablet = _GemTablet(hero);
			JsonObject ability = new JsonObject();
			List<JsonObject> gems = new List<JsonObject>();
			foreach (JsonNode slot in (JsonArray)tablet["Gem"])
			{
				JsonObject gem = _FindByKey(player.Profile["Gem"] as JsonArray, "_id", _Text(slot?["_id"]));
				gems.Add(gem);
				if (gem == null)
				{
					continue;
				}

				int level = _Number(gem["data"]?["level"]);
				JsonArray skills = gem["data"]?["skill"] as JsonArray ?? new JsonArray();
				for (int i = 0; i < skills.Count && i < s_GemUnlockLevels.Length; i++)
				{
					if (level >= s_GemUnlockLevels[i])
					{
						_AddAbility(ability, skills[i], level);
					}
				}
			}

			JsonObject recipe = _FindByKey(player.Profile["Tablet"] as JsonArray, "_id", _Text(tablet["Tablet"]?["_id"]));
			if (recipe != null && _IsRecipeActive(recipe, hero, gems))
			{
				foreach (JsonNode skill in recipe["data"]?["skill"] as JsonArray ?? new JsonArray())
				{
					_AddAbility(ability, skill, _Number(recipe["data"]?["level"]));
				}
			}
			tablet["Ability"] = ability;
		}

		private static void _AddAbility(JsonObject ability, JsonNode skill, int level)
		{
			string skillID = _Text(skill?["skillID"]);
			int offset = _Number(skill?["offset"]);
			if (skillID == string.Empty || offset <= 0)
			{
				return;
			}

			int abilityLevel = Math.Max(0, level + offset - 1);
			if (ability[skillID] == null || _Number(ability[skillID]) < abilityLevel)
			{
				ability[skillID] = abilityLevel;
			}
		}

		// The recipe's filter (ItemInfo ExtraData of its type), as the artisan checks it before equipping: the hero among its CharID,
		// the five gems' elements those of its Gems, the hero's Grade and Star at least its own
		private bool _IsRecipeActive(JsonObject recipe, JsonObject hero, List<JsonObject> gems)
		{
			JsonObject filter = _TableRow("ItemInfo", "_ID", _Text(recipe["type"]))?["ExtraData"]?["filter"] as JsonObject;
			if (filter == null)
			{
				return false;
			}

			bool isHero = false;
			foreach (JsonNode charID in filter["CharID"] as JsonArray ?? new JsonArray())
			{
				isHero |= _Text(charID) == _Text(hero["_ID"]);
			}

			List<string> elements = new List<string>();
			foreach (JsonObject gem in gems)
			{
				JsonObject extra = _TableRow("ItemInfo", "_ID", _Text(gem?["type"]))?["ExtraData"] as JsonObject;
				elements.Add(extra != null ? _Text(extra["Elemental"]) : null);
			}
			foreach (KeyValuePair<string, JsonNode> required in filter["Gems"] as JsonObject ?? new JsonObject())
			{
				for (int i = 0; i < _Number(required.Value); i++)
				{
					elements.Remove(required.Key);
				}
			}

			return isHero && elements.Count == 0
				&& _Number(hero["Grade"]) >= _Number(filter["Grade"]) && _Number(hero["Star"]) >= _Number(filter["Star"]);
		}

		private static int _FindSlot(JsonArray slots, string gemID)
		{
			for (int i = 0; i < slots.Count; i++)
			{
				if (_Text(slots[i]?["_id"]) == gemID)
				{
					return i;
				}
			}
			return -1;
		}
		#endregion

		#region Upgrade
		// gem_upgrade {"gemID", "feedID"}: the feed gem (a free one) is used up and the UpgradePrice of the gem's level paid (GemLevelUp);
		// the gem gains a level at the rate the upgrade panel shows (GemOffsetRate of the level gap less the level's ReducedRate, the feed's
		// rare BonusRate of GemRare, the gem's own bonus). The answer's GemUpgradeRes says whether it did.
		private bool _UpgradeGem(Player player, string gemID, string feedID, JsonObject answer)
		{
			JsonArray gems = player.Profile["Gem"] as JsonArray;
			JsonObject gem = _FindByKey(gems, "_id", gemID);
			JsonObject feed = _FindByKey(gems, "_id", feedID);
			if (gem == null || feed == null || gem == feed || _IsEquiped(feed))
			{
				return false;
			}

			int level = _Number(gem["data"]?["level"]);
			int feedLevel = _Number(feed["data"]?["level"]);
			JsonObject price = _TableRow("GemLevelUp", "Level", level.ToString());
			if (price == null || !_Pay(player, _Text(price["CurrencyUpgrade"]), _Number(price["UpgradePrice"]), answer))
			{
				return false;
			}

			double offsetRate = _Double(_TableRow("GemOffsetRate", "Offset", (level - feedLevel).ToString())?["Rate"]);
			double rareRate = _Double(_TableRow("GemRare", "ID", _GemRare(feed).ToString())?["BonusRate"]);
			double rate = Math.Max(0, offsetRate - _Double(price["ReducedRate"])) + rareRate + _Double(gem["data"]?["bonus"]);
			bool isUpgraded = m_ArtisanRandom.NextDouble() < rate;

			gems.Remove(feed);
			if (isUpgraded)
			{
				gem["data"]["level"] = level + 1;
				gem["data"]["rare"] = _GemRare(gem);
			}
			answer["Gem"] = gems.DeepClone();
			answer["GemUpgradeRes"] = isUpgraded;

			// A gem on a tablet changes that hero's abilities
			foreach (JsonNode node in player.Profile["ListHero"] as JsonArray ?? new JsonArray())
			{
				JsonObject hero = node as JsonObject;
				if (hero?["GemTablet"] is JsonObject && _FindSlot(_GemTablet(hero)["Gem"] as JsonArray, gemID) >= 0)
				{
					_AnswerTablet(player, hero, "Gem", answer);
				}
			}
			return true;
		}

		// A gem's rare: its own, or the highest opening level its level has reached (as JGem works it out)
		private static int _GemRare(JsonObject gem)
		{
			int rare = _Number(gem["data"]?["rare"]);
			int level = _Number(gem["data"]?["level"]);
			foreach (int unlock in s_GemUnlockLevels)
			{
				if (unlock <= level && unlock > rare)
				{
					rare = unlock;
				}
			}
			return rare;
		}

		#endregion

		#region Sell
		// gem_sell {"gemID"} / recipe_sell {"recipeID"}: a free gem or recipe leaves the list; Gold grows by what the sell popup adds
		// (a gem: the SellPrice of its rarity in GemRare; a recipe: the SellingPrice of its offset in RecipeInfo)
		private bool _SellOwned(Player player, string listName, string id)
		{
			JsonArray list = player.Profile[listName] as JsonArray;
			JsonObject owned = _FindByKey(list, "_id", id);
			if (owned == null || _IsEquiped(owned))
			{
				return false;
			}

			int price = (listName == "Gem")
				? _Number(_TableRow("GemRare", "ID", _Number(owned["data"]?["rare"]).ToString())?["SellPrice"])
				: _Number(_TableRow("RecipeInfo", "RecipeOffset", _RecipeOffset(owned).ToString())?["SellingPrice"]);
			list.Remove(owned);
			player.Profile["Gold"] = _Number(player.Profile["Gold"]) + price;
			return true;
		}

		// user_sell_item {"itemID", "quantity"}: the quantity leaves ListItem; Gold grows by the item's SellPrice (ItemInfo) for each
		private bool _SellItem(Player player, string itemID, int quantity)
		{
			JsonObject items = player.Profile["ListItem"] as JsonObject;
			int owned = _Number(items?[itemID]);
			JsonObject info = _TableRow("ItemInfo", "_ID", itemID);
			if (quantity <= 0 || owned < quantity || info == null)
			{
				return false;
			}

			if (owned == quantity)
			{
				items.Remove(itemID);
			}
			else
			{
				items[itemID] = owned - quantity;
			}
			player.Profile["Gold"] = _Number(player.Profile["Gold"]) + _Number(info["SellPrice"]) * quantity;
			return true;
		}
		#endregion

		#region Helpers
		// The currency (a number field of the profile: Gold, Diamond...) is lowered by price and answered; false when short
		private static bool _Pay(Player player, string currency, int price, JsonObject answer)
		{
			int owned = _Number(player.Profile[currency]);
			if (currency == string.Empty || owned < price)
			{
				return false;
			}

			player.Profile[currency] = owned - price;
			answer[currency] = owned - price;
			return true;
		}

		// A recipe's offset: the mean of its skills' offsets (as JRecipe works it out)
		private static int _RecipeOffset(JsonObject recipe)
		{
			JsonArray skills = recipe["data"]?["skill"] as JsonArray ?? new JsonArray();
			int sum = 0;
			foreach (JsonNode skill in skills)
			{
				sum += _Number(skill?["offset"]);
			}
			return (skills.Count > 0) ? sum / skills.Count : 0;
		}

		private static bool _IsEquiped(JsonObject owned)
		{
			return owned["equip"] is JsonValue value && value.TryGetValue<bool>(out bool isEquiped) && isEquiped;
		}

		// The row of a table of Data/Artisan.json whose key field holds value, or null
		private JsonObject _TableRow(string table, string key, string value)
		{
			if (m_ArtisanTables == null)
			{
				m_ArtisanTables = (JsonObject)_ReadData("Artisan");
			}
			return _FindByKey(m_ArtisanTables[table] as JsonArray, key, value);
		}

		private static JsonObject _FindByKey(JsonArray list, string key, string value)
		{
			if (list == null || string.IsNullOrEmpty(value))
			{
				return null;
			}

			foreach (JsonNode node in list)
			{
				if (_Text(node?[key]) == value)
				{
					return node as JsonObject;
				}
			}
			return null;
		}

		private static JsonObject _IdObject(string id)
		{
			JsonObject idObject = new JsonObject();
			idObject["_id"] = id;
			return idObject;
		}

		private static string _Text(JsonNode value)
		{
			return value?.ToString() ?? string.Empty;
		}
		#endregion
	}
}
