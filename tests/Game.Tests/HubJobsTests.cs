using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The hub and social jobs as a player plays them from the Player.
	public class HubJobsTests : PlayerJobTest
	{
		private const string COIN = HUD + "TopBar/Information/Consumables/Coin/Text";
		private const string MAIL_GRID = "Canvas/MailBoxPanel/PanelMail/Scroll/Grid/";

		// A gift's reward is added once and shown; the claimed gift leaves the mailbox and the server keeps it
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
			// The quoted title matches only the gift's own text, so this shows its row has left
			// the mailbox.
			Assert.DoesNotContain("\"Starter gift\"", screen);
			// The server's profile is read directly; the 500-gold reward on 1000 gives 1500.
			JsonObject profile = Server.Services.Profile("anonymous:erin");
			Assert.Equal(1500, Number(profile["Gold"]));
			Click("Board/Confirm");

			Click("ClaimAll");
			screen = Screen();
			Assert.Contains(POPUP + "Dialog1Button/Content", screen);
			// No title ending in gift is left: ClaimAll took every gift but kept the Welcome
			// message.
			Assert.DoesNotContain("gift\"", screen);
			Assert.Contains(TextLine(MAIL_GRID + "0/Title", "Welcome"), screen);
			profile = Server.Services.Profile("anonymous:erin");
			// The remaining gifts take gold from 1500 to 1800, and both claimed gifts are kept in
			// GlobalGift.
			Assert.Equal(1800, Number(profile["Gold"]));
			Assert.Equal(2, ((JsonObject)profile["GlobalGift"]).Count);
			AssertClean();
		}

		// A finished task is claimed once, its reward shown and kept by the server; an unfinished one has nothing to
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
			// A task at 1/3 is unfinished, so it has no claim button.
			Assert.DoesNotContain(GRID + "AchievementPanel#2/Complete/Button", screen);

			Click(GRID + "AchievementPanel#1/Complete/Button");
			screen = Screen();
			Assert.Contains(TextLine(POPUP + "PopupReward/Board/Reward/Rewards/Item", "x 50"), screen);
			Assert.Contains(TextLine(COIN, "1050"), screen);
			// The 50-gold reward makes 1050, both on the HUD and on the server.
			Assert.Equal(1050, Number(Server.Services.Profile("anonymous:carol")["Gold"]));
			Click("Board/Confirm");

			Click("ClaimAll");
			screen = Screen();
			Assert.Contains(TextLine(GRID + "AchievementPanel/Mission'sname", "Campaign fighter"), screen);
			// Campaign fighter stays listed, while Arena challenger was claimed and left the list.
			Assert.DoesNotContain("Arena challenger", screen);
			AssertClean();
		}

		// The account level board lists the players the server keeps, with their names and avatars, and the
		// player's own rank; the main menu's top ranks show the same players
		[Fact]
		public void LeaderboardListsThePlayersTheServerKeepsWithTheOwnRank()
		{
			const string RIGHT = POPUP + "PopupLeaderboard/Panel/Mid/Right/";
			// Logging alice in first puts a second player on the board, ranked ahead of bob.
			TokenOf("alice");
			string screen = LoginAs("bob");
			Assert.Contains("Canvas/MainMenuPanel/Leaderboard/Ranks/Rank2/Avatar", screen);

			Click("Leaderboard/Button");
			screen = Screen();
			Assert.Contains(TextLine(RIGHT + "Scroll/Grid/LeaderboardItem#1/NameBox/Name", "alice"), screen);
			Assert.Contains(TextLine(RIGHT + "Scroll/Grid/LeaderboardItem#2/NameBox/Name", "bob"), screen);
			Assert.Contains(TextLine(RIGHT + "MyRank/Rank", "2"), screen);
			Assert.Contains(TextLine(RIGHT + "MyRank/NameBox/Name", "bob"), screen);
			Click("PopupLeaderboard/Panel/Exit");
			Assert.DoesNotContain("PopupLeaderboard", Screen());
			AssertClean();
		}

		// The daily reward shows by itself at the day's first login with the day signed in marked, again from
		// the HUD's Daily button, and not by itself at the day's second login
		[Fact]
		public void DailyRewardShowsAtTheFirstLoginOfTheDayOnly()
		{
			const string GRID = POPUP + "PopupDaily/Board/Scroll/Grid/";
			// The login is done by hand so the daily popup that opens at login can be seen; the
			// second login reuses the fields already filled in.
			Player.Start();
			Type("Login_01/Username", "fred");
			Type("Login_01/Password", "secret");
			Click("Login_01/Login");
			string screen = Screen();
			Assert.Contains(GRID + "RewardItem#1/Dim", screen);
			Assert.DoesNotContain(GRID + "RewardItem#2/Dim", screen);
			Click("PopupDaily/Board/Exit");
			Assert.DoesNotContain("PopupDaily/", Screen());

			Click("BG_Bot/Daily");
			Assert.Contains(GRID + "RewardItem#1/Dim", Screen());
			Click("PopupDaily/Board/Exit");

			Click("HUDUser");
			Click("Logout");
			Click("Login_01/Login");
			screen = Screen();
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.DoesNotContain("PopupDaily/", screen);
			AssertClean();
		}

		// A second player's chat connection, as JChatManager makes one, with the token of that player's login
		private SocketIO.JSocketIO ChatAs(string userName, List<string> lines)
		{
			// The token and display name travel in the socket.io query, and the handler is set
			// before Connect.
			SocketIO.JSocketIO socket = new SocketIO.JSocketIO("ws://127.0.0.1:" + Server.Port + "/socket.io/?EIO=4&transport=websocket&token=" + TokenOf(userName) + "&displayName=" + userName);
			socket.Init();
			socket.On("public", e => lines.Add(e.data.str));
			socket.Connect();
			return socket;
		}

		// A line sent from the chat popup reaches another player, and another player's line shows in the popup and
		// on the HUD; an empty line is not sent; a second login of the account elsewhere ends this one with the code's dialog
		[Fact]
		public void ChatLinesReachTheOtherPlayerAndASecondLoginEndsTheFirst()
		{
			List<string> received = new List<string>();
			SocketIO.JSocketIO other = ChatAs("zoe", received);
			SocketIO.JSocketIO elsewhere = null;
			try
			{
				LoginAs("yan");
				Click("ChatBox");
				Type("BG/Bot/ChatBox", "hello zoe");
				Click("BG/Bot/Send");
				Type("BG/Bot/ChatBox", string.Empty);
				Click("BG/Bot/Send");
				// Waits at most 100 frames for the first line, pumping the other player's socket
				// each frame.
				for (int i = 0; i < 100 && received.Count == 0; i++)
				{
					other.Update();
					Run("frames 1");
				}
				// The extra frames mean an empty line, had it been sent, would also have arrived
				// before Single is checked.
				Run("frames 20");
				other.Update();
				Assert.Single(received);
				Assert.Contains("hello zoe", received[0]);

				// a line with quotes reaches the screen as typed
				other.Emit("chat message", new SocketIO.JSONObject(new Dictionary<string, string> { { "n", "zoe" }, { "c", "hi \"yan\"" } }));
				Run("frames 40");
				string screen = Screen();
				Assert.Contains(POPUP + "PopupChat/BG/Mid/Scroll/Grid/ChatLine", screen);
				// On the screen, the quotes in the line show escaped with backslashes.
				Assert.Contains("/Chat  text \"<color=#7FD4FFFF>zoe</color>: hi \\\"yan\\\"\"", screen);
				Assert.Contains(TextLine(HUD + "BotBar/BG_Bot/ChatBox/Chat_1", "<color=#7FD4FFFF>zoe</color>: hi \\\"yan\\\""), screen);
				Click("PopupChat/Dim");

				// A second connection as yan ends this login and brings up a dialog.
				elsewhere = ChatAs("yan", new List<string>());
				Run("frames 100");
				Assert.Contains(POPUP + "Dialog1Button/Title", Screen());
				AssertClean();
			}
			finally
			{
				// Both sockets are closed even when an assertion fails.
				other.Close();
				if (elsewhere != null)
				{
					elsewhere.Close();
				}
			}
		}

		// A locked feature shows its unlock level, Arena its "coming soon"; HUDBack returns to the screen before;
		// energy below its maximum regenerates from its BeginTime, one each RegenSecond
		[Fact]
		public void NavigationShowsLockedFeaturesReturnsBackAndRegeneratesEnergy()
		{
			const string ENERGY = HUD + "TopBar/Information/Consumables/Energy/Text";
			const string DIALOG = POPUP + "Dialog0Button/BG/Content";
			string screen = LoginAs("hugo");
			Assert.Contains(TextLine(ENERGY, "<color=#F5F9D1FF>60</color>/90"), screen);

			Click("Content/GuildWar");
			Assert.Contains(TextLine(DIALOG, "Guild war is locked. <color=#FFFFFFFF>Unlocks at level 18</color>"), Screen());
			Click("Dialog0Button/Dim");
			Click("Content/Arena");
			Assert.Contains(TextLine(DIALOG, "Coming soon!"), Screen());
			Click("Dialog0Button/Dim");

			Click("BG_Bot/Mail");
			Assert.Contains("Canvas/MailBoxPanel/", Screen());
			Click("HUDBack");
			screen = Screen();
			Assert.DoesNotContain("Canvas/MailBoxPanel/", screen);
			Assert.Contains("Canvas/MainMenuPanel/Mode/Content/Campaign  image  button", screen);

			// Five minutes later: the energy's BeginTime lies one RegenSecond further back; the HUD counts it at its next
			// two-second tick and shows it at the one after
			JUserProfile.Instance.Energy.BeginTime -= 301000;
			// 301000 ms is one second past five minutes.
			Run("frames 100");
			// Reading only from the energy line onward stops another text ending in /90 from
			// matching.
			Assert.Contains(">61</color>/90\"", Screen().Substring(Screen().IndexOf(ENERGY)));
			AssertClean();
		}

		// The running events are listed, the ended one not; a row shows its texts and progress, and Go opens the
		// panel the event names
		[Fact]
		public void EventsListTheRunningOnesAndGoOpensTheirPanel()
		{
			const string EVENTS = POPUP + "PopupMainEvent/";
			LoginAs("ivy");
			Click("Content/Events");
			string screen = Screen();
			Assert.Contains(TextLine(EVENTS + "ScrollView/Grid/EventName#1/Text", "Welcome"), screen);
			Assert.Contains(TextLine(EVENTS + "ScrollView/Grid/EventName#2/Text", "Festival"), screen);
			Assert.DoesNotContain("New Year", screen);
			Assert.Contains(TextLine(EVENTS + "Right/Description/Text", "A welcome gift waits in your mailbox."), screen);

			Click("EventName#2");
			Assert.Contains(TextLine(EVENTS + "Right/Point/Progress", "2/5"), Screen());
			Click("PopupMainEvent/Go");
			screen = Screen();
			Assert.DoesNotContain("PopupMainEvent", screen);
			// Go closes the popup and opens the achievement panel, where the Event button shows.
			Assert.Contains("Canvas/AchievementPanel/LeftBar/Event  image  button", screen);
			AssertClean();
		}
	}
}
