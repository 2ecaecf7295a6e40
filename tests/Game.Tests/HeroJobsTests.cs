using System;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The heroes, artisan and inventory jobs (C1 to C10, D1, D2 and E1 of the inventory) as a player plays them from the
	// Player, on the profile of a player past the tutorial.
	public class HeroJobsTests : PlayerJobTest
	{
		private const string COIN = HUD + "TopBar/Information/Consumables/Coin/Text";
		private const string TABLET = "Canvas/ArtisanPanel/TabletView/Tablet/";

		private JsonObject Kept(string userName)
		{
			return Server.Services.Profile("anonymous:" + userName);
		}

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

		// D1: a gem of the element chosen goes onto the hero's tablet, and one taken off costs its level's remove price;
		// the server keeps the tablet
		[Fact]
		public void ArtisanEquipsAndRemovesGemsOnAHerosTablet()
		{
			LoginAs("alma");
			Click("Artisan");
			Run("frames 30");
			Click("CharacterSmall#1");
			Click("Filter/Ice");
			Click("ArtisanListItem/GemSmall#1");
			Click("btnEquip");
			Run("frames 30");
			string screen = Screen();
			Assert.Contains(TABLET + "S2/Gem  image gem_ice", screen);
			Assert.Contains(TextLine("Canvas/ArtisanPanel/ItemView/Header/GemContain", "Gem: 3/20"), screen);
			Assert.Contains("gem_5", Find(Kept("alma")["ListHero"], "_ID", "h1")["GemTablet"].ToJsonString());

			Click("Tablet/S1");
			Click("btnRemove");
			Run("frames 30");
			screen = Screen();
			Assert.DoesNotContain(TABLET + "S1/Gem", screen);
			Assert.Contains(TextLine(COIN, "980"), screen);
			Assert.Equal(980, Number(Kept("alma")["Gold"]));
			AssertClean();
		}

		// D2: a gem fed with another rises a level at the panel's price; the feed gem is spent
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
			Assert.Equal(2, Number(Find(kept["Gem"], "_id", "gem_2")["data"]["level"]));
			Assert.Null(Find(kept["Gem"], "_id", "gem_3"));
			Assert.Equal(950, Number(kept["Gold"]));
			AssertClean();
		}

		// E1: an amount of an item is sold (In, De, Max), then a gem; gold rises by the table's prices
		[Fact]
		public void InventorySellsAnAmountOfAnItemAndAGem()
		{
			const string AMOUNT = POPUP + "PopupSellInfoAmount/";
			LoginAs("cora");
			Click("Inventory");
			Run("frames 30");
			Click("LeftBar/Use");
			Click("SellOrUse/btnSell");
			Click("AmountPanel/In");
			Click("AmountPanel/Max");
			Click("AmountPanel/De");
			Assert.Contains(AMOUNT, Screen());
			Click("PopupSellInfoAmount/Confirm");
			Run("frames 30");
			Assert.Contains(TextLine(COIN, "1040"), Screen());

			Click("LeftBar/Gem");
			Click("SellOnly/btnSell");
			Click("SellInfo/Confirm");
			Run("frames 30");
			Assert.Contains(TextLine(COIN, "1090"), Screen());
			JsonObject kept = Kept("cora");
			Assert.Equal(1090, Number(kept["Gold"]));
			Assert.Equal(1, Number(kept["ListItem"]["i_potion"]));
			AssertClean();
		}
	}
}
