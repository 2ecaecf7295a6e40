using System;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The hub and social jobs (B1 to B7 of the inventory) as a player plays them from the Player.
	public class HubJobsTests : PlayerJobTest
	{
		private const string COIN = HUD + "TopBar/Information/Consumables/Coin/Text";
		private const string MAIL_GRID = "Canvas/MailBoxPanel/PanelMail/Scroll/Grid/";

		// B6: a gift's reward is added once and shown; the claimed gift leaves the mailbox and the server keeps it
		// claimed; ClaimAll takes the rest and leaves the messages
		[Fact]
		public void MailGiftsAreClaimedOnceAndClaimAllLeavesTheMessages()
		{
			LoginAs("erin");
			Click("Mail");
			string screen = Screen();
			Assert.Contains(TextLine(MAIL_GRID + "3/Title", "Starter gift"), screen);
			Assert.Contains(TextLine(MAIL_GRID + "1/Title", "Launch gift"), screen);

			Click(MAIL_GRID + "3/Button");
			Assert.Contains(TextLine(POPUP + "PopupMailDetail/txtTitle", "Starter gift"), Screen());
			Click("Gift/Button");
			screen = Screen();
			Assert.Contains(TextLine(POPUP + "PopupReward/Board/Reward/Rewards/Item#1", "x 500"), screen);
			Assert.Contains(POPUP + "PopupReward/Board/Reward/Rewards/Item#2/Icon  image i_potion", screen);
			Assert.Contains(TextLine(COIN, "1500"), screen);
			Assert.DoesNotContain("\"Starter gift\"", screen);
			JsonObject profile = Server.Services.Profile("anonymous:erin");
			Assert.Equal(1500, Number(profile["Gold"]));
			Click("Board/Confirm");

			Click("ClaimAll");
			screen = Screen();
			Assert.Contains(POPUP + "Dialog1Button/Content", screen);
			Assert.DoesNotContain("gift\"", screen);
			Assert.Contains(TextLine(MAIL_GRID + "0/Title", "Welcome"), screen);
			profile = Server.Services.Profile("anonymous:erin");
			Assert.Equal(1800, Number(profile["Gold"]));
			Assert.Equal(2, ((JsonObject)profile["GlobalGift"]).Count);
			AssertClean();
		}

		// B7: a finished task is claimed once, its reward shown and kept by the server; an unfinished one has nothing to
		// claim; ClaimAll takes the other finished tasks of the tab
		[Fact]
		public void FinishedTasksAreClaimedAndUnfinishedOnesAreNot()
		{
			const string GRID = "Canvas/AchievementPanel/PanelAchievement/Scroll/Grid/";
			LoginAs("carol");
			Click("Journal");
			string screen = Screen();
			Assert.Contains(TextLine(GRID + "AchievementPanel#1/Mission'sname", "Daily login"), screen);
			Assert.Contains(TextLine(GRID + "AchievementPanel#2/NotDirectory/propress", "1/3"), screen);
			Assert.DoesNotContain(GRID + "AchievementPanel#2/Complete/Button", screen);

			Click(GRID + "AchievementPanel#1/Complete/Button");
			screen = Screen();
			Assert.Contains(TextLine(POPUP + "PopupReward/Board/Reward/Rewards/Item", "x 50"), screen);
			Assert.Contains(TextLine(COIN, "1050"), screen);
			Assert.Equal(1050, Number(Server.Services.Profile("anonymous:carol")["Gold"]));
			Click("Board/Confirm");

			Click("ClaimAll");
			screen = Screen();
			Assert.Contains(TextLine(GRID + "AchievementPanel/Mission'sname", "Campaign fighter"), screen);
			Assert.DoesNotContain("Arena challenger", screen);
			AssertClean();
		}
	}
}
