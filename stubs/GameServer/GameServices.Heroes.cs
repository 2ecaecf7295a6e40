// The plain stand-in of the game's HTTP server: the heroes and pets a player summons, upgrades and releases (character_summon, character_evolve_grade, character_evolve_star, character_evolve_quality, character_skill_level_up, character_unsummon).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// Each change stays on the player kept, in its profile's ListHero / ListPet (a hero's or pet's entry as JCharacter
	/// reads it) and ListItem (its soul stones), so that the next /data load hands it back. What a change costs is read
	/// from Data/Characters.json, the numbers of the client's tables. The client applies some changes itself (a grade
	/// promoted, a skill levelled up, a pet released: the same change is kept here and nothing is answered) and reads
	/// the others from the answer's profile (a summoned character, a star or a quality evolved: the character's entry
	/// and the soul stones, and the diamonds a quality costs).
	/// </summary>
	public partial class GameServices
	{
		private const string LIST_HERO = "ListHero";
		private const string LIST_PET = "ListPet";
		private const int ITEM_SLOTS = 6;				// ItemStar1..ItemStar6: -1 for an empty slot

		// JCharacter's skills, in the order of the action's skillIndex (their levels are kept under these keys, or in "Skills")
		private static readonly string[] s_SkillNames = { "SkillUltimate", "SkillPassive1", "SkillPassive2", "SkillPassive3", "SkillPassive4" };

		private JsonObject m_Characters;				// Data/Characters.json

		// The action of a hero or pet, kept on the player; every other action is left alone
		private void _DoCharacterAction(Player player, string name, JsonObject args, JsonObject answer)
		{
			switch (name)
			{
				case "character_summon":			_SummonCharacter(player, args["charID"]?.ToString() ?? string.Empty, answer); break;
				case "character_unsummon":			_UnsummonCharacter(player, args["charID"]?.ToString() ?? string.Empty, answer); break;
				case "character_evolve_grade":		_EvolveGrade(player, args); break;
				case "character_evolve_star":		_EvolveStar(player, args["heroID"]?.ToString() ?? string.Empty, answer); break;
				case "character_evolve_quality":	_EvolveQuality(player, args["heroID"]?.ToString() ?? string.Empty, answer); break;
				case "character_skill_level_up":	_LevelUpSkill(player, args); break;
			}
		}

		// character_summon {charID}: a new character at its default star, grade and quality, for the soul stones its star asks
		private void _SummonCharacter(Player player, string charID, JsonObject answer)
		{
			JsonObject info = _CharacterInfo(charID);
			if (info == null || _FindCharacter(player, charID) != null)
			{
				return;
			}
			int star = _Number(info["DefaultStar"]);
			int cost = _Number(_StarInfo(star)?["SummonSoul"]);
			string soulStoneID = info["SoulStoneID"]?.ToString() ?? string.Empty;
			if (_ItemQuantity(player, soulStoneID) < cost)
			{
				return;
			}

			JsonObject character = _NewCharacter(charID, star, _Number(info["DefaultGrade"]), _Number(info["DefaultQuality"]));
			string listName = _ListOf(charID);
			_ProfileList(player, listName).Add(character);
			_AnswerList(answer, listName).Add(character.DeepClone());

			_AddItems(player, soulStoneID + "@" + (-cost), answer);
			_NoticeRareHero(player, charID);
		}

		// A hero drawn or summoned at the highest DefaultStar of the heroes' data is told to the global room (CChatEvent's summon
		// line: the player's name and the hero's id)
		private void _NoticeRareHero(Player player, string heroID)
		{
			int highest = 0;
			foreach (KeyValuePair<string, JsonNode> hero in _CharactersData()["Characters"] as JsonObject ?? new JsonObject())
			{
				highest = (_ListOf(hero.Key) == LIST_HERO) ? Math.Max(highest, _Number(hero.Value?["DefaultStar"])) : highest;
			}
			if (_ListOf(heroID) == LIST_HERO && _Number(_CharacterInfo(heroID)?["DefaultStar"]) == highest)
			{
				JsonObject content = new JsonObject();
				content["t"] = "summonrarechar";
				content["n"] = _Text(player.Profile["Name"]);
				content["c"] = heroID;
				Notice?.Invoke(null, null, content);
			}
		}

		// A new character at level 1 of the star, grade and quality given, with its item slots empty
		private static JsonObject _NewCharacter(string charID, int star, int grade, int quality)
		{
			JsonObject character = new JsonObject();
			character["_ID"] = charID;
			character["Level"] = 1;
			character["Exp"] = 0;
			character["Star"] = star;
			character["Grade"] = grade;
			character["Quality"] = quality;
			for (int i = 1; i <= ITEM_SLOTS; i++)
			{
				character["ItemStar" + i] = -1;
			}
			return character;
		}

		// character_unsummon {charID}: the character leaves its list, its star's soul stones come back
		private void _UnsummonCharacter(Player player, string charID, JsonObject answer)
		{
			JsonObject character = _FindCharacter(player, charID);
			JsonObject info = _CharacterInfo(charID);
			if (character == null)
			{
				return;
			}
			_ProfileList(player, _ListOf(charID)).Remove(character);

			int soul = _Number(_StarInfo(_Number(character["Star"]))?["UnsummonSoul"]);
			if (info != null && soul > 0)
			{
				_AddItems(player, info["SoulStoneID"] + "@" + soul, answer);
			}
		}

		// character_evolve_grade {heroID, currentlyGrade, nextGrade}: the hero's next grade, its item slots emptied
		// (as JCharacter.EvolveGrade does on the client)
		private void _EvolveGrade(Player player, JsonObject args)
		{
			JsonObject hero = _FindCharacter(player, args["heroID"]?.ToString() ?? string.Empty);
			if (hero == null || _Number(hero["Grade"]) != _Number(args["currentlyGrade"]))
			{
				return;
			}
			hero["Grade"] = _Number(args["nextGrade"]);
			hero.Remove("ItemStars");
			for (int i = 1; i <= ITEM_SLOTS; i++)
			{
				hero["ItemStar" + i] = -1;
			}
		}

		// character_evolve_star {heroID}: one star more for the soul stones of its star, below its quality's highest star
		private void _EvolveStar(Player player, string heroID, JsonObject answer)
		{
			JsonObject hero = _FindCharacter(player, heroID);
			JsonObject info = _CharacterInfo(heroID);
			if (hero == null || info == null)
			{
				return;
			}
			int star = _Number(hero["Star"]);
			JsonObject starInfo = _StarInfo(star);
			string soulStoneID = info["SoulStoneID"]?.ToString() ?? string.Empty;
			int cost = _Number(starInfo?["UpgradeSoul"]);
			if (starInfo == null || star >= _Number(_QualityInfo(_Number(hero["Quality"]))?["MaxStar"]) || _ItemQuantity(player, soulStoneID) < cost)
			{
				return;
			}

			hero["Star"] = star + 1;
			_AnswerCharacter(answer, heroID, "Star", star + 1);
			_AddItems(player, soulStoneID + "@" + (-cost), answer);
		}

		// character_evolve_quality {heroID}: the next quality at the highest star of its quality, for its soul stones and diamonds
		private void _EvolveQuality(Player player, string heroID, JsonObject answer)
		{
			JsonObject hero = _FindCharacter(player, heroID);
			JsonObject info = _CharacterInfo(heroID);
			if (hero == null || info == null)
			{
				return;
			}
			int quality = _Number(hero["Quality"]);
			JsonObject qualityInfo = _QualityInfo(quality);
			string soulStoneID = info["SoulStoneID"]?.ToString() ?? string.Empty;
			int soul = _Number(qualityInfo?["SoulQuantity"]);
			int diamond = _Number(qualityInfo?["DiamondQuantity"]);
			if (qualityInfo == null || _QualityInfo(quality + 1) == null || _Number(hero["Star"]) < _Number(qualityInfo["MaxStar"])
				|| _ItemQuantity(player, soulStoneID) < soul || _Number(player.Profile["Diamond"]) < diamond)
			{
				return;
			}

			hero["Quality"] = quality + 1;
			_AnswerCharacter(answer, heroID, "Quality", quality + 1);
			_AddItems(player, soulStoneID + "@" + (-soul), answer);
			_AddCurrency(player, "Diamond", JsonValue.Create((long)-diamond), answer);
		}

		// character_skill_level_up {heroID, skillIndex, previousLevel, newLevel}: the skill's new level, for the gold of that
		// level and a skill point (as JSkill.LevelUp spends them on the client)
		private void _LevelUpSkill(Player player, JsonObject args)
		{
			JsonObject hero = _FindCharacter(player, args["heroID"]?.ToString() ?? string.Empty);
			int index = _Number(args["skillIndex"]);
			int level = _Number(args["newLevel"]);
			if (hero == null || index < 0 || index >= s_SkillNames.Length)
			{
				return;
			}

			JsonArray skills = hero["Skills"] as JsonArray;
			if (skills != null && index < skills.Count)
			{
				skills[index] = level;
			}
			else
			{
				hero[s_SkillNames[index]] = level;
			}

			JsonObject levels = _CharactersData()["SkillLevels"] as JsonObject;
			int gold = _Number(levels?[level.ToString()]?["RequiredGold"]);
			player.Profile["Gold"] = (long)Math.Max(0, _Number(player.Profile["Gold"]) - gold);
			_Regrow(player, "SkillPoint");
			JsonObject skillPoint = player.Profile["SkillPoint"] as JsonObject;
			if (skillPoint != null)
			{
				skillPoint["Quantity"] = (long)Math.Max(0, _Number(skillPoint["Quantity"]) - 1);
			}
		}

		private JsonObject _CharactersData()
		{
			if (m_Characters == null)
			{
				m_Characters = (JsonObject)_ReadData("Characters");
			}
			return m_Characters;
		}

		private JsonObject _CharacterInfo(string charID)
		{
			return (_CharactersData()["Characters"] as JsonObject)?[charID] as JsonObject;
		}

		private JsonObject _StarInfo(int star)
		{
			return (_CharactersData()["Stars"] as JsonObject)?[star.ToString()] as JsonObject;
		}

		private JsonObject _QualityInfo(int quality)
		{
			return (_CharactersData()["Qualities"] as JsonObject)?[quality.ToString()] as JsonObject;
		}

		// A hero's id starts with "h", a pet's with "p" (JCharacter.IsHero / IsPet)
		private static string _ListOf(string charID)
		{
			return charID.StartsWith("p") ? LIST_PET : LIST_HERO;
		}

		private static JsonArray _ProfileList(Player player, string listName)
		{
			JsonArray list = player.Profile[listName] as JsonArray;
			if (list == null)
			{
				list = new JsonArray();
				player.Profile[listName] = list;
			}
			return list;
		}

		// The player's hero or pet of that id, or null
		private static JsonObject _FindCharacter(Player player, string charID)
		{
			foreach (JsonNode node in _ProfileList(player, _ListOf(charID)))
			{
				if (node?["_ID"]?.ToString() == charID)
				{
					return node as JsonObject;
				}
			}
			return null;
		}

		// The answer's entry of a character ({"_ID"} and the fields changed), in the list JUserProfile.UpdateProfile reads it from
		private static void _AnswerCharacter(JsonObject answer, string charID, string field, int value)
		{
			JsonObject entry = new JsonObject();
			entry["_ID"] = charID;
			entry[field] = value;
			_AnswerList(answer, _ListOf(charID)).Add(entry);
		}

		private static int _ItemQuantity(Player player, string itemID)
		{
			return _Number((player.Profile[LIST_ITEM] as JsonObject)?[itemID]);
		}
	}
}
