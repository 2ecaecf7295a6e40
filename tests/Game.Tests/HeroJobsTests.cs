using System;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The heroes, artisan and inventory jobs as a player plays them from the
	// Player, on the profile of a player past the tutorial.
	public class HeroJobsTests : PlayerJobTest
	{
		private const string COIN = HUD + "TopBar/Information/Consumables/Coin/Text";
		private const string TABLET = "Canvas/ArtisanPanel/TabletView/Tablet/";
		private const string GRID = "Canvas/CharacterSelectionPanel/PanelChar/Scroll/Grid/";
		private const string HERO = "Canvas/HeroInfoPanel/";
		private const string BAR = HERO + "CharacterBar/";
		private const string SKILL = HERO + "Board_Skill/SkillSlot/Skill_1/";
		private const string ITEM_POPUP = POPUP + "ItemEquipPopup/";

		/// <summary>
		/// First element of the array whose key reads as id, or null when none does; the list must
		/// be a JSON array, and a node without the key never matches a non-null id.
		/// </summary>
		private static JsonObject Find(JsonNode list, string key, string id)
		{
			foreach (JsonNode node in (JsonArray)list)
			{
				if (node[key]?.ToString() == id)
				{
					return (JsonObject)node;
				}
			}
			return null;
		}

		// The hero info of a row of the hero collection (2: Stone Warden, 3: Ember Mage), after the login
		private void OpenHero(string userName, int row)
		{
			LoginAs(userName);
			Click("Heroes");
			// These frame runs let the collection and then the hero info show before the next
			// click or screen read.
			Run("frames 60");
			Click("Scroll/Grid/" + row);
			Run("frames 90");
		}

		// The collection filters by role and kind and shows the heroes not owned with their soul stones; one with enough
		// stones is summoned, one with too few is not
		[Fact]
		public void HeroCollectionFiltersAndSummonsAHero()
		{
			LoginAs("dana");
			Click("Heroes");
			Run("frames 60");
			Click("BG_Left/Tanker");
			string screen = Screen();
			Assert.Contains(TextLine(GRID + "0/Name/Text", "Stone Warden"), screen);
			// With the Tanker filter only Stone Warden is listed, so there is no second row and
			// its name reads as null.
			Assert.Null(TextAt(screen, GRID + "1/Name/Text"));
			Click("BG_Left/All");
			Click("PanelChar/PETS");
			screen = Screen();
			Assert.Contains(TextLine(GRID + "0/Name/Text", "Frost Pup"), screen);
			Assert.Contains(TextLine(GRID + "1/Name/Text", "Fire Sprite"), screen);

			// Every hero not owned, and one with too few soul stones that offers no summon
			Click("PanelChar/HEROES");
			Click("PanelChar/BoxCheck");
			screen = Screen();
			// Soul stones held over stones needed: 12 of 10 is enough to summon, 4 of 30 is not.
			Assert.Contains(TextLine(GRID + "0/Soul/Text", "12 / 10"), screen);
			Assert.Contains(TextLine(GRID + "4/Name/Text", "Iron Duelist"), screen);
			Assert.Contains(TextLine(GRID + "4/Soul/Text", "4 / 30"), screen);
			Click("Scroll/Grid/4");
			// A row short of stones opens no confirm dialog and sends no summon.
			Assert.DoesNotContain(POPUP + "Dialog2Buttons/", Screen());
			Assert.False(Logged("character_summon"));

			// Frost Oracle summoned
			Click("Scroll/Grid/0");
			Click("Dialog2Buttons/Button_2");
			Run("frames 60");
			screen = Screen();
			// Once owned, the hero moves to an owned row at level 1.
			Assert.Contains(TextLine(GRID + "OwnedCharItem/Name/Text", "Frost Oracle"), screen);
			Assert.Contains(TextLine(GRID + "OwnedCharItem/Lv/Text", "1"), screen);
			JsonObject kept = Kept("dana");
			Assert.NotNull(Find(kept["ListHero"], "_ID", "h4"));
			// The summon spends the 10 stones it needs, leaving 12 - 10 = 2 for h4.
			Assert.Equal(2, Number(kept["ListItem"]["s_h4"]));
			AssertClean();
		}

		// A hero's level, power, skills, attributes and story, then the next hero
		[Fact]
		public void HeroInfoShowsSkillsAttributesStoryAndTheNextHero()
		{
			OpenHero("eli", 2);
			string screen = Screen();
			Assert.Contains(TextLine(BAR + "Character's Name", "Stone Warden +1"), screen);
			Assert.Contains(TextLine(BAR + "LEVEL/Text", "12"), screen);
			Assert.Contains(TextLine(BAR + "POWER/Text", "342"), screen);

			Click("TabBar/SKILL");
			Run("frames 10");
			screen = Screen();
			Assert.Contains(TextLine(SKILL + "SkillName", "Stomp"), screen);
			Assert.Contains(TextLine(SKILL + "SkillLevel", "Level: 5"), screen);
			Assert.Contains(TextLine(SKILL + "SkillPrice", "120"), screen);
			// Skill points left over their maximum.
			Assert.StartsWith("3/10", TextAt(screen, HERO + "Board_Skill/Number"));

			Click("TabBar/ATTRIBUTE");
			Run("frames 10");
			Assert.StartsWith("HP: 1120 (200)", TextAt(Screen(), HERO + "Board_Attribute/Attribute"));

			Click("TabBar/STORY");
			Run("frames 10");
			Assert.StartsWith("He has held the mountain gate", TextAt(Screen(), HERO + "Board_Story/StoryText"));

			// Right steps to the next hero of the collection, Blade Dancer.
			Click("CharacterBar/Right");
			Run("frames 30");
			screen = Screen();
			Assert.Contains(TextLine(BAR + "Character's Name", "Blade Dancer +1"), screen);
			Assert.Contains(TextLine(BAR + "LEVEL/Text", "15"), screen);
			AssertClean();
		}

		// The sword equipped from its popup, then the shield by Equip All (crafted from its parts); sent when the
		// hero info is left
		[Fact]
		public void EquipBoardEquipsOneItemThenAll()
		{
			OpenHero("fay", 2);
			Click("Items/Item_0");
			Assert.Contains(TextLine(ITEM_POPUP + "Item'sname", "Sword"), Screen());
			Click("ItemEquipConfirm/EquipBtn");
			Run("frames 30");
			// A slot's OK mark goes once its item is equipped.
			Assert.DoesNotContain(HERO + "Board_Equip/Items/Item_0/OK", Screen());

			Click("Board_Equip/EquipAll");
			Click("Dialog2Buttons/Button_2");
			Run("frames 30");
			Assert.DoesNotContain(HERO + "Board_Equip/Items/Item_1/OK", Screen());

			// Equipping is sent only when the hero info is left, so the kept profile is read after
			// HUDBack.
			Click("HUDBack");
			Run("frames 60");
			string screen = Screen();
			Assert.Contains(GRID + "2/Grid/Slot_0/Done", screen);
			Assert.Contains(GRID + "2/Grid/Slot_1/Done", screen);
			JsonObject kept = Kept("fay");
			JsonObject hero = Find(kept["ListHero"], "_ID", "h1");
			Assert.Equal(0, Number(hero["ItemStar1"]));
			Assert.Equal(0, Number(hero["ItemStar2"]));
			Assert.Equal(0, Number(kept["ListItem"]["i_sword"]));
			Assert.Equal(0, Number(kept["ListItem"]["i_shield"]));
			// Equip All crafted the shield from its planks, so the planks are spent as well.
			Assert.Equal(0, Number(kept["ListItem"]["i_plank"]));
			AssertClean();
		}

		// The shield crafted from its recipe's parts; the helmet, a part short, is refused and not sent
		[Fact]
		public void RecipeCraftsAnItemFromItsParts()
		{
			const string PARTS = ITEM_POPUP + "ItemRecipe/ItemRecipeInfo/TwoSubItem/";
			OpenHero("gus", 2);
			Click("Items/Item_1");
			Click("ItemEquipConfirm/RecipeBtn");
			Run("frames 30");
			string screen = Screen();
			// Parts held over parts needed; crafting spends them all, leaving planks at 2 - 2 = 0
			// and iron at 1 - 1 = 0.
			Assert.Contains(TextLine(PARTS + "Two_SubItem_0/Quantity", "2 / 2"), screen);
			Assert.Contains(TextLine(PARTS + "Two_SubItem_1/Quantity", "1 / 1"), screen);
			Click("ItemRecipeConfirm/CraftBtn");
			Run("frames 60");
			screen = Screen();
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "Crafting completed!"), screen);
			Assert.Contains(TextLine(ITEM_POPUP + "Amount", "1"), screen);
			JsonObject kept = Kept("gus");
			Assert.Equal(1, Number(kept["ListItem"]["i_shield"]));
			Assert.Equal(0, Number(kept["ListItem"]["i_plank"]));
			Assert.Equal(0, Number(kept["ListItem"]["i_iron"]));

			// A part short
			Click("Dialog0Button/Dim");
			Click("Items/Item_2");
			Click("ItemEquipConfirm/RecipeBtn");
			Click("ItemRecipeConfirm/CraftBtn");
			Run("frames 30");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "Not enough resources."), Screen());
			// The refused craft is never sent, so no recipe request is logged and the profile
			// gains no helmet entry.
			Assert.False(Logged("\"itemRecipeID\":\"i_helmet\""));
			Assert.Null(Kept("gus")["ListItem"]["i_helmet"]);
			AssertClean();
		}

		// The boots' find view lists the nodes that drop them; a node opens its info panel
		[Fact]
		public void ItemFindOpensTheNodeThatDropsTheItem()
		{
			const string PLACES = ITEM_POPUP + "ItemFind/ItemFindInfo/Location/";
			OpenHero("hana", 2);
			Click("Items/Item_4");
			Click("ItemEquipConfirm/FindBtn");
			Run("frames 30");
			string screen = Screen();
			Assert.Contains(TextLine(PLACES + "Place_1/Text", "1-1 Forest Gate"), screen);
			Assert.Contains(TextLine(PLACES + "Place_2/Text", "1-2 Old Bridge"), screen);

			// Choosing a place leaves the popup for that node's info panel, which lists the boots
			// among its drops.
			Click("Location/Place_2");
			Run("frames 120");
			screen = Screen();
			Assert.Contains(TextLine("Canvas/NodeInfoPanel/TextTitle", "1-2 Old Bridge"), screen);
			Assert.Contains("Canvas/NodeInfoPanel/InfoView/ItemInfo/SampleItemV2#1/Image  image i_boots", screen);
			AssertClean();
		}

		// An EXP potion used on the hero raises his level; sent when the popup closes
		[Fact]
		public void UseExpPotionRaisesAHerosLevel()
		{
			const string USE_EXP = POPUP + "PopupUseEXP/";
			OpenHero("ivo", 2);
			Click("ExpBar/Add");
			Run("frames 30");
			// One potion used on H1 brings him to level 13 and leaves 2 of that potion.
			Click("Grid/Exp01(Clone)#2");
			Click("Heroes/H1#1");
			Run("frames 10");
			string screen = Screen();
			Assert.Contains(TextLine(USE_EXP + "Scroll/Heroes/H1#1/Lv", "Lv: 13"), screen);
			Assert.Contains(TextLine(USE_EXP + "Grid/Exp01(Clone)#2/Text", "2"), screen);

			// The level-up is sent when the popup closes, so the kept profile is read after Exit.
			Click("PopupUseEXP/Exit");
			Run("frames 60");
			Assert.Contains(TextLine(BAR + "LEVEL/Text", "13"), Screen());
			JsonObject kept = Kept("ivo");
			Assert.Equal(13, Number(Find(kept["ListHero"], "_ID", "h1")["Level"]));
			Assert.Equal(2, Number(kept["ListItem"]["i_exp_2"]));
			AssertClean();
		}

		// Blade Dancer, all items on, promoted a grade; her star refused for too few soul stones, Stone Warden's
		// star evolved with his
		[Fact]
		public void EquipBoardPromotesGradeAndEvolvesStar()
		{
			const string DIALOG = POPUP + "Dialog1Button/";
			OpenHero("jon", 2);
			Click("CharacterBar/Right");
			Run("frames 30");
			// The promotion turns the +1 on the name into +2 and is kept as Grade 2.
			Click("EvolveGrade/FXEvolveGrade");
			Run("frames 120");
			string screen = Screen();
			Assert.Contains(TextLine(BAR + "Character's Name", "Blade Dancer +2"), screen);
			Assert.Contains(TextLine(DIALOG + "Content", "Your hero has been promoted to Silver!"), screen);
			Click("Dialog1Button/Button_1");

			// Too few soul stones
			Click("EvolveStar/FXEvolveStar");
			Run("frames 30");
			Assert.Contains(TextLine(DIALOG + "Title", "Not Enough Soul Stones"), Screen());
			Assert.False(Logged("character_evolve_star"));
			Click("Dialog1Button/Button_1");

			// Back to Stone Warden, whose stones cover his star; it is kept as Star 2 and the bar
			// reads Max stars.
			Click("CharacterBar/Left");
			Run("frames 30");
			Click("EvolveStar/FXEvolveStar");
			Run("frames 120");
			screen = Screen();
			Assert.Contains(HERO + "Stars/Star_1/Star", screen);
			Assert.Contains(TextLine(HERO + "Board_Equip/SoulBar/Text", "Max stars"), screen);
			JsonObject kept = Kept("jon");
			Assert.Equal(2, Number(Find(kept["ListHero"], "_ID", "h2")["Grade"]));
			Assert.Equal(2, Number(Find(kept["ListHero"], "_ID", "h1")["Star"]));
			Assert.Equal(5, Number(kept["ListItem"]["s_h1"]));
			Assert.Equal(5, Number(kept["ListItem"]["s_h2"]));
			AssertClean();
		}

		// Ember Mage's quality evolved for the soul stones and diamonds that the popup asks
		[Fact]
		public void EvolveQualitySpendsSoulStonesAndDiamonds()
		{
			const string EVOLVE = POPUP + "PopupEvolveQuality/";
			OpenHero("kai", 3);
			Click("EvolveQuality/FXEvolveQuality");
			Run("frames 30");
			string screen = Screen();
			// Held over required: 25 soul stones of 20 and 50 diamonds of 30. The evolve leaves 25
			// - 20 = 5 stones and 50 - 30 = 20 diamonds.
			Assert.Contains(TextLine(EVOLVE + "Type1/txtRequired", "25/20"), screen);
			Assert.Contains(TextLine(EVOLVE + "Type2/txtRequired", "50/30"), screen);

			Click("PopupEvolveQuality/EvolveQuality");
			Run("frames 120");
			screen = Screen();
			Assert.Contains(HERO + "CharacterBar  image UnitQualityMini_2", screen);
			Assert.Contains(TextLine(HUD + "TopBar/Information/Consumables/Diamond/Text", "20"), screen);
			JsonObject kept = Kept("kai");
			Assert.Equal(2, Number(Find(kept["ListHero"], "_ID", "h3")["Quality"]));
			Assert.Equal(5, Number(kept["ListItem"]["s_h3"]));
			Assert.Equal(20, Number(kept["Diamond"]));
			AssertClean();
		}

		// Stomp levelled up with the three skill points, for gold; with none left the skill point exchange opens; the
		// level-ups are sent when the hero info is left
		[Fact]
		public void SkillBoardLevelsUpASkillUntilThePointsRunOut()
		{
			OpenHero("lea", 2);
			Click("TabBar/SKILL");
			Run("frames 10");
			// Each click spends one skill point, so three clicks take Stomp from level 5 to 8 and
			// the points from 3 to 0.
			Click("Skill_1/UpSkill_img");
			Click("Skill_1/UpSkill_img");
			Click("Skill_1/UpSkill_img");
			string screen = Screen();
			Assert.Contains(TextLine(SKILL + "SkillLevel", "Level: 8"), screen);
			Assert.StartsWith("0/10", TextAt(screen, HERO + "Board_Skill/Number"));
			Assert.Contains(TextLine(COIN, "580"), screen);

			// No points left
			Click("Skill_1/UpSkill_img");
			Run("frames 30");
			Assert.Contains(TextLine(POPUP + "PopupChangeCurrency/Board/Title", "Buy Skill Points"), Screen());
			Click("PopupChangeCurrency/Board/Exit");

			// The level-ups are sent when the hero info is left, so the profile is read after
			// HUDBack.
			Click("HUDBack");
			Run("frames 60");
			JsonObject kept = Kept("lea");
			Assert.Equal(8, Number(Find(kept["ListHero"], "_ID", "h1")["SkillUltimate"]));
			Assert.Equal(580, Number(kept["Gold"]));
			Assert.Equal(0, Number(kept["SkillPoint"]["Quantity"]));
			AssertClean();
		}

		// The pet Fire Sprite unsummoned for soul stones
		[Fact]
		public void HeroInfoUnsummonsAPetForSoulStones()
		{
			LoginAs("max");
			Click("Heroes");
			Run("frames 60");
			Click("PanelChar/PETS");
			Click("Scroll/Grid/1");
			Run("frames 90");
			Assert.Contains(TextLine(BAR + "Character's Name", "Fire Sprite"), Screen());

			Click("CharacterBar/UnSummon");
			// The 5 stones the dialog offers are part of the 8 the profile keeps for p1.
			Assert.EndsWith("You will get 5 soul stones back.", TextAt(Screen(), POPUP + "Dialog2Buttons/Content"));
			Click("Dialog2Buttons/Button_2");
			Run("frames 90");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Unsummoned"), Screen());
			JsonObject kept = Kept("max");
			// Only the unsummoned pet leaves the list; p2 stays.
			Assert.Null(Find(kept["ListPet"], "_ID", "p1"));
			Assert.NotNull(Find(kept["ListPet"], "_ID", "p2"));
			Assert.Equal(8, Number(kept["ListItem"]["s_p1"]));
			AssertClean();
		}

		// A gem of the element chosen goes onto the hero's tablet, and one taken off costs its level's remove price;
		// the server keeps the tablet
		[Fact]
		public void ArtisanEquipsAndRemovesGemsOnAHerosTablet()
		{
			LoginAs("alma");
			Click("Artisan");
			Run("frames 30");
			Click("CharacterSmall#1");
			// The Ice filter makes the first gem listed an ice gem, which lands in slot S2 of the
			// first hero's tablet.
			Click("Filter/Ice");
			Click("ArtisanListItem/GemSmall#1");
			Click("btnEquip");
			Run("frames 30");
			string screen = Screen();
			Assert.Contains(TABLET + "S2/Gem  image gem_ice", screen);
			Assert.Contains(TextLine("Canvas/ArtisanPanel/ItemView/Header/GemContain", "Gem: 3/20"), screen);
			// The server keeps the tablet, so the equipped gem's id shows in the hero's kept
			// GemTablet.
			Assert.Contains("gem_5", Find(Kept("alma")["ListHero"], "_ID", "h1")["GemTablet"].ToJsonString());

			Click("Tablet/S1");
			Click("btnRemove");
			Run("frames 30");
			screen = Screen();
			Assert.DoesNotContain(TABLET + "S1/Gem", screen);
			// The removal is paid in gold, and the new total shows both on the HUD and on the
			// server.
			Assert.Contains(TextLine(COIN, "980"), screen);
			Assert.Equal(980, Number(Kept("alma")["Gold"]));
			AssertClean();
		}

		// A gem fed with another rises a level at the panel's price; the feed gem is spent
		[Fact]
		public void UpgradeGemRaisesAGemWithAFeedGem()
		{
			LoginAs("bela");
			Click("Artisan");
			Run("frames 30");
			Click("Filter/Fire");
			Click("ArtisanListItem/GemSmall#1");
			Click("ArtisanGroupAbilityButtonsE_U/btnUpgrade");
			Run("frames 60");
			Click("GemView/Viewport/Content/ArtisanListItem/GemSmall");
			Click("btnUpGrade");
			Run("frames 30");
			string screen = Screen();
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "Upgrade gem success."), screen);
			JsonObject kept = Kept("bela");
			// The chosen gem reaches level 2, and the feed gem is gone from the kept gems.
			Assert.Equal(2, Number(Find(kept["Gem"], "_id", "gem_2")["data"]["level"]));
			Assert.Null(Find(kept["Gem"], "_id", "gem_3"));
			Assert.Equal(950, Number(kept["Gold"]));
			AssertClean();
		}

		// An amount of an item is sold (In, De, Max), then a gem; gold rises by the table's prices
		[Fact]
		public void InventorySellsAnAmountOfAnItemAndAGem()
		{
			const string AMOUNT = POPUP + "PopupSellInfoAmount/";
			LoginAs("cora");
			Click("Inventory");
			Run("frames 30");
			Click("LeftBar/Use");
			Click("SellOrUse/btnSell");
			// In, Max and De each change the amount to sell; after the sale 1 potion is left.
			Click("AmountPanel/In");
			Click("AmountPanel/Max");
			Click("AmountPanel/De");
			Assert.Contains(AMOUNT, Screen());
			Click("PopupSellInfoAmount/Confirm");
			Run("frames 30");
			Assert.Contains(TextLine(COIN, "1060"), Screen());

			Click("LeftBar/Gem");
			Click("SellOnly/btnSell");
			Click("SellInfo/Confirm");
			Run("frames 30");
			// The gem sells for 1110 - 1060 = 50 gold.
			Assert.Contains(TextLine(COIN, "1110"), Screen());
			JsonObject kept = Kept("cora");
			Assert.Equal(1110, Number(kept["Gold"]));
			Assert.Equal(1, Number(kept["ListItem"]["i_potion"]));
			AssertClean();
		}
	}
}
