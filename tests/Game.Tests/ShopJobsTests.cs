using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	// The shop, IAP, lottery and mine jobs as a player plays them from the Player, on the
	// profile of a player past the tutorial.
	public class ShopJobsTests : PlayerJobTest
	{
		private const string COIN = HUD + "TopBar/Information/Consumables/Coin/Text";
		private const string NO_MONEY = "You do not have enough money.";

		// An offer bought lowers the currency, adds the item and sells the row out; one too dear gives the code's message
		[Fact]
		public void ShopBuysAnOfferAndRefusesOneTooDear()
		{
			LoginAs("paula");
			// The ring count is read before buying, so the check is +1 whatever the profile
			// started with.
			long rings = Number(Kept("paula")["ListItem"]["i_ring"]);
			Click("Menu/Shop");
			Click("S1#1/BtnBuy");
			Click("PopupShopItemInfo/Board/Confirm");
			string screen = Screen();
			// The coin text must show the 500 gold left after the purchase.
			Assert.Contains(TextLine(COIN, "500"), screen);
			Assert.Contains("/S1#1/SoldOut", screen);
			Assert.Equal(rings + 1, Number(Kept("paula")["ListItem"]["i_ring"]));

			Click("S1#3/BtnBuy");
			Click("PopupShopItemInfo/Board/Confirm");
			Assert.Contains(NO_MONEY, Screen());
			// The refused purchase leaves the gold where the first one put it.
			Assert.Equal(500, Number(Kept("paula")["Gold"]));
			AssertClean();
		}

		// A refresh pays its price and the board shows the next offers
		[Fact]
		public void ShopRefreshPaysAndShowsNewOffers()
		{
			LoginAs("quinn");
			Click("Menu/Shop");
			// The board is captured before the refresh so the first row's name can be compared
			// before and after.
			string before = Screen();
			Click("PanelShop/BtnNewTrade");
			Click("PopupShopRefresh/Board/Yes");
			const string FIRST = "Canvas/ShopPanel/PanelShop/Scroll/Slotitem/S1#1/Itemname";
			Assert.Equal("Ring", TextAt(before, FIRST));
			Assert.Equal("Boots", TextAt(Screen(), FIRST));
			Assert.Equal(40, Number(Kept("quinn")["Diamond"]));
			AssertClean();
		}

		// The HUD's gold button exchanges diamonds for gold, which the server adds to the gold kept after a price paid
		[Fact]
		public void GoldButtonExchangesDiamondsForGold()
		{
			LoginAs("sam");
			Click("Menu/Shop");
			Click("S1#1/BtnBuy");
			Click("PopupShopItemInfo/Board/Confirm");
			Click("Consumables/Coin");
			Click("PopupChangeCurrency/Board/Buy");
			string screen = Screen();
			// The purchase left 500 gold, so the exchange added 1000 to reach 1500.
			Assert.Contains(TextLine(COIN, "1500"), screen);
			Assert.Equal(1500, Number(Kept("sam")["Gold"]));
			Assert.Equal(40, Number(Kept("sam")["Diamond"]));
			AssertClean();
		}

		// Two diamond ten-draws in one request, the second too dear: the request is refused whole, and the profile is kept
		// as it was before it
		[Fact]
		public void RefusedRequestKeepsNoneOfItsActions()
		{
			JsonObject draw = new JsonObject { { "name", "lottery" }, { "args", new JsonObject { { "shopID", "412" } } } };
			// A JsonNode can have only one parent, so the second draw is a deep clone rather than
			// the same node added twice.
			JsonArray data = new JsonArray(draw, draw.DeepClone());
			Dictionary<string, string> form = new Dictionary<string, string> { { "method", "action" }, { "token", TokenOf("nell") }, { "data", data.ToJsonString() } };
			// The whole profile is serialized before the request, so any change kept from either
			// draw would show.
			string before = Kept("nell").ToJsonString();
			JsonNode answer = JsonNode.Parse(Server.Services.Answer("/profile", form));
			Assert.Equal(GameServices.ERROR_LOTTERY_NOT_PAID, Number(answer["e"]));
			Assert.Equal(before, Kept("nell").ToJsonString());
		}

		// The billing stand-in declines the game's purchase and the code's failure shows; a purchase the store completes is
		// refused by the server until the test marks its receipt paid there too, and then raises the VIP level, kept by the server
		[Fact]
		public void PurchaseIsDeclinedUnlessCompletedAndThenRaisesTheVIPLevel()
		{
			LoginAs("vera");
			Click("Consumables/Diamond");
			Click("IAPPack_BigOne/Buy");
			Assert.Contains("Purchase failed: PaymentDeclined", Screen());
			Click("Dialog1Button/Button_1");
			Assert.Equal(1, Number(Kept("vera")["VIP"]["_VIP"]));

			// The store completes the purchase before the server knows the receipt, and the VIP
			// level must stay 1.
			StoreController.CompletePurchaseForTest("diamond_500", "receipt-vera");
			Run("frames 100");
			Assert.Equal(1, Number(Kept("vera")["VIP"]["_VIP"]));

			Server.Services.CompletePurchaseForTest("receipt-vera", "diamond_500");
			// Once the server has the receipt marked paid, the store's completion is accepted.
			Assert.Equal(PurchaseProcessingResult.Complete, StoreController.CompletePurchaseForTest("diamond_500", "receipt-vera"));
			Run("frames 100");
			Assert.Contains("VIP Level Up", Screen());
			Assert.Equal(2, Number(Kept("vera")["VIP"]["_VIP"]));
			AssertClean();
		}

		// A drawn hero is shown alone until confirmed: as many as the draw gave
		private string ConfirmHeroes()
		{
			string screen = Screen();
			// At most ten confirms are clicked, since a ten-draw gives at most ten heroes. The
			// loop stops early once no confirm shows.
			for (int i = 0; i < 10 && screen.Contains("/Character/ConfirmHero"); i++)
			{
				Click("Character/ConfirmHero");
				screen = Screen();
			}
			return screen;
		}

		// The free ticket draws once, then a diamond BUY10 is charged and its ten rewards are added; without enough
		// diamonds for another the code's message shows
		[Fact]
		public void LotteryDrawsWithTheFreeTicketAndWithDiamondsUntilTooFewAreLeft()
		{
			LoginAs("lola");
			Click("Menu/Lottery");
			Click("TicketLottery (0)/1/BUY1");
			Assert.Contains(POPUP + "PopupLotteryItem/", ConfirmHeroes());
			JsonObject kept = Kept("lola");
			// The free ticket is spent and gold is unchanged at 1000.
			Assert.Equal(0, Number(kept["LGTicket"]));
			Assert.Equal(1000, Number(kept["Gold"]));
			Click("PopupLotteryItem/Confirm");

			Click("TicketLottery (1)/10/BUY10");
			Assert.Contains(POPUP + "PopupLotteryItem/", ConfirmHeroes());
			// The ten-draw left 10 diamonds, too few for another.
			Assert.Equal(10, Number(Kept("lola")["Diamond"]));
			Click("PopupLotteryItem/Buy");
			Assert.Contains(NO_MONEY, Screen());
			AssertClean();
		}

		// The gold mine's yield since its begin time is collected once, then there is nothing to collect; the
		// mine's upgrade pays its gold and raises the level, and the next one, short of gold, can't be confirmed
		[Fact]
		public void MineCollectsItsYieldOnceAndUpgradesWhileTheGoldLasts()
		{
			LoginAs("mina");
			Click("Menu/Mine");
			Click("GoldPanel/BG_Gold");
			Run("frames 40");
			string screen = Screen();
			string collected = TextAt(screen, POPUP + "PopupCollectMine/CollectionPanel/CollectGold/Quantity");
			// The yield depends on the time passed, so only a lower bound is asserted. The kept
			// gold must be 1000 plus the quantity shown.
			Assert.True(int.Parse(collected) >= 150);
			Assert.Equal(1000 + int.Parse(collected), Number(Kept("mina")["Gold"]));
			Click("CollectionPanel/ConfirmBtn");
			Click("GoldPanel/BG_Gold");
			Assert.Contains(POPUP + "Dialog1Button/Title", Screen());
			Click("Dialog1Button/Button_1");

			Click("MinePanel/Upgrade");
			Click("UpgradePanel/ConfirmBtn");
			Assert.Contains("Mine level 2", Screen());
			Assert.Equal(2, Number(Kept("mina")["Mine"]["MineLevel"]));
			Click("MinePanel/Upgrade");
			// Run returns the Player's reply: short of gold, the confirm button takes no click.
			Assert.StartsWith("nothing took the click", Run("click UpgradePanel/ConfirmBtn"));
			AssertClean();
		}
	}
}
