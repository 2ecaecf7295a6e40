using System;
using System.Globalization;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The crusade jobs as a new player plays them from the Player: its 50 diamonds buy a crusade
	// ticket and a revival. The server keeps the run in the profile's "CRUSADE".
	public class CrusadeJobsTests : PlayerJobTest
	{
		private const string PACKAGES = "Canvas/CrusadePackagePanel/";
		private const string MAP = "Canvas/CrusadeMapPanel/";
		private const string TODAY_LEVEL = "CrusadePack#1/Levels/CrusadeLevelButton#1/Enable";

		/// <summary>
		/// Null while the server keeps no crusade for the player.
		/// </summary>
		private JsonObject CrusadeOf(string userName)
		{
			return Kept(userName)["CRUSADE"] as JsonObject;
		}

		// A hero of the run at no health
		private static bool Fallen(JsonNode hero)
		{
			// HP is parsed as text in invariant culture; 0 and below count as fallen.
			return double.Parse(hero["HP"].ToString(), CultureInfo.InvariantCulture) <= 0;
		}

		// The map of the Today package's first level, its run started with a ticket bought with diamonds
		private void StartRun()
		{
			Click("Content/Crusade");
			Click(TODAY_LEVEL);
			// A new player has no ticket, so Start opens the exchange. Buy spends 20 of the 50
			// diamonds and starts the run.
			Click("Start/Start");
			Assert.Contains(POPUP + "PopupChangeCurrency/", Screen());
			Click("PopupChangeCurrency/Board/Buy");
		}

		// The Today, Weekly and Event tabs show their packages, a package's hint shows, the New Year event package is over (dimmed,
		// its level is not entered) and a level of Today opens its map
		[Fact]
		public void PackagesShowTheirTabsAndHintAndAnOpenLevelOpensItsMap()
		{
			LoginAs("hugo");
			Click("Content/Crusade");
			string screen = Screen();
			Assert.Contains(PACKAGES + "LeftBar/Tabs/Today/Active", screen);
			Assert.Contains(TextLine(PACKAGES + "Scroll/Grid/CrusadePack#2/Date", "Every week"), screen);

			Click("Tabs/Weekly");
			Assert.Contains("/Name  text \"Weekly Crusade\"", Screen());
			Click("Tabs/Event");
			screen = Screen();
			Assert.Contains(PACKAGES + "LeftBar/Tabs/Event/Active", screen);
			// the event package's row, wherever the grid lists it
			string dates = "/Date  text \"01/01/2024 - 31/01/2024\"";
			string line = Array.Find(screen.Split('\n'), l => l.EndsWith(dates, StringComparison.Ordinal));
			Assert.NotNull(line);
			string row = line.Substring(0, line.Length - dates.Length);
			Assert.Contains(row + "/Dim", screen);
			Click(row + "/Hint");
			Assert.Contains(TextLine(POPUP + "PopupCrusadeHint/Panel/Pack", "New Year Crusade"), Screen());
			Click("PopupCrusadeHint/Panel/Exit");
			// The over package's level opens neither the map nor the hint.
			Click(row + "/Levels/CrusadeLevelButton/Enable");
			screen = Screen();
			Assert.DoesNotContain(MAP, screen);
			Assert.DoesNotContain(POPUP + "PopupCrusadeHint/", screen);

			Click("Tabs/Today");
			screen = Screen();
			string name = "/Name  text \"Daily Crusade\"";
			line = Array.Find(screen.Split('\n'), l => l.EndsWith(name, StringComparison.Ordinal));
			// The Daily package's first level, wherever its row is.
			Click(line.Substring(0, line.Length - name.Length) + "/Levels/CrusadeLevelButton#1/Enable");
			screen = Screen();
			Assert.Contains(TextLine(MAP + "Title", "Daily Crusade"), screen);
			Assert.Contains(MAP + "Start/Start", screen);
			// No ticket yet, so the map shows 0.
			Assert.Contains(TextLine(MAP + "Start/Ticket", "0"), screen);
			JsonObject crusade = CrusadeOf("hugo");
			// Opening a map starts no run: there is no CRUSADE, or one at level 0.
			Assert.True(crusade == null || Number(crusade["CurrentLevelID"]) == 0);
			AssertClean();
		}

		// The crusade button with a run going: Start without a ticket opens the exchange popup, whose Buy starts the run; the
		// Crusade button then opens the run's map; Retreat, once confirmed, ends it and the reward popup shows its total: nothing won
		[Fact]
		public void StartBuysATicketAndRetreatEndsTheRun()
		{
			LoginAs("iris");
			StartRun();
			JsonObject run = CrusadeOf("iris");
			// The run starts at level 101 with three nodes, the first one open. The ticket is
			// spent: 50 - 20 = 30 diamonds.
			Assert.Equal(101, Number(run["CurrentLevelID"]));
			Assert.Equal(3, ((JsonArray)run["ListNode"]).Count);
			Assert.True((bool)run["ListNode"][0]["Available"]);
			Assert.Equal(0, Number(Kept("iris")["CrusadeTicket"]));
			Assert.Equal(30, Number(Kept("iris")["Diamond"]));
			string screen = Screen();
			Assert.Contains(MAP + "Retreat/Retreat", screen);
			Assert.Contains(MAP + "Packs/Pack_1/Node_0/CrusadeArrow", screen);

			// Back to the main menu and in again: the Crusade button now opens the running map.
			Click("HUDBack");
			Click("HUDBack");
			Click("Content/Crusade");
			Assert.Contains(MAP + "Retreat/Retreat", Screen());

			Click("Retreat/Retreat");
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Retreat"), Screen());
			Click("Dialog2Buttons/Button_2");
			screen = Screen();
			Assert.Contains(MAP + "Start/Start", screen);
			Assert.DoesNotContain(MAP + "Retreat/Retreat", screen);
			Assert.Contains(POPUP + "PopupCrusadeReward/Exit", screen);
			// A run retreated before any win lists no reward.
			Assert.DoesNotContain("PopupCrusadeReward/Scroll/Grid/RewardItem", screen);
			run = CrusadeOf("iris");
			Assert.Equal(0, Number(run["CurrentLevelID"]));
			Assert.Empty((JsonArray)run["ListNode"]);
			Assert.Empty((JsonArray)run["TotalReward"]);
			Click("PopupCrusadeReward/Exit");
			Assert.DoesNotContain(POPUP + "PopupCrusadeReward/", Screen());
			AssertClean();
		}

		// The first node's party set up plays its battle to a victory, the weakest hero fallen for the run and the map
		// opening the next node; the treasure node picked shows its reward; the fallen hero revived for the revival's diamonds; Retreat
		// shows the run's total
		[Fact]
		public void RunWinsANodePicksTheTreasureAndRevivesTheFallenHero()
		{
			// Clears prefs left by earlier tests, so the party set up here is the one that fights.
			UnityEngine.PlayerPrefs.DeleteAll();
			LoginAs("jude");
			StartRun();
			Click("Pack_1/Node_0");
			string screen = Screen();
			Assert.Contains(POPUP + "PopupCrusadeNode/CharacterParty/Left", screen);
			Assert.Contains(POPUP + "PopupCrusadeNode/CharacterParty/Right", screen);
			Assert.Contains(TextLine(POPUP + "PopupCrusadeNode/EnemyTitle", "Enemies"), screen);
			Click("PopupCrusadeNode/CharacterParty/Btn_SetupParty");
			Click("Characters/Grid/0");
			Click("Characters/Grid/1");
			Click("Characters/Grid/2");
			Click("TeamSelectionPanel/Go");
			Assert.Contains(POPUP + "PopupCrusadeNode/CharacterParty/Character/SampleHeroV2#3/Health", Screen());

			Click("PopupCrusadeNode/GO");
			string victory = TextLine(POPUP + "Dialog1Button/Title", "Victory");
			screen = Screen();
			// Up to 40 rounds of 50 frames for the battle to end.
			for (int i = 0; i < 40 && !screen.Contains(victory); i++)
			{
				Run("frames 50");
				screen = Screen();
			}
			Assert.Contains(victory, screen);
			Assert.StartsWith("scene PlayScene01", screen);
			JsonObject run = CrusadeOf("jude");
			Assert.True((bool)run["ListNode"][0]["Passed"]);
			Assert.True((bool)run["ListNode"][1]["Available"]);
			Assert.Single((JsonArray)run["TotalReward"]);
			// One hero of the party stays at no health for the rest of the run.
			Assert.Contains((JsonArray)run["ListCharacter"], Fallen);

			Click("Dialog1Button/Button_1");
			screen = Screen();
			Assert.Contains(MAP + "Packs/Pack_1/Node_1/CrusadeArrow", screen);
			Assert.Contains(TextLine(MAP + "Reward/Items/Item_0/Text", "30"), screen);

			Click("Pack_1/Node_1");
			screen = Screen();
			// The treasure node gives its reward without a battle: 40 of one item and a potion,
			// for two entries in the run's total.
			Assert.Contains(TextLine(POPUP + "PopupCrusadeReward/Scroll/Grid/RewardItem#1/Value", "40"), screen);
			Assert.Contains(POPUP + "PopupCrusadeReward/Scroll/Grid/RewardItem#2  image i_potion", screen);
			run = CrusadeOf("jude");
			Assert.True((bool)run["ListNode"][1]["Passed"]);
			Assert.True((bool)run["ListNode"][2]["Available"]);
			Assert.Equal(2, ((JsonArray)run["TotalReward"]).Count);
			Click("PopupCrusadeReward/Exit");

			Click("Pack_1/Node_2");
			// The revival costs 10 of the 30 diamonds left, so 20 remain.
			Click("Character/SampleHeroV2#1/SignRevival");
			screen = Screen();
			Assert.Contains(TextLine(POPUP + "PopupCrusadeRevival/TextOwnerDiamond", "30"), screen);
			Assert.Contains(TextLine(POPUP + "PopupCrusadeRevival/TextRequiredDiamond", "10"), screen);
			Click("PopupCrusadeRevival/Yes");
			screen = Screen();
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Revived"), screen);
			Assert.DoesNotContain("/SignRevival", screen);
			Assert.Equal(20, Number(Kept("jude")["Diamond"]));
			// Once revived, no hero of the run is fallen.
			Assert.DoesNotContain((JsonArray)CrusadeOf("jude")["ListCharacter"], Fallen);

			// With a run that won: Retreat shows the run's total
			Click("Dialog1Button/Button_1");
			Click("PopupCrusadeNode/Exit");
			Click("Retreat/Retreat");
			Click("Dialog2Buttons/Button_2");
			screen = Screen();
			// 70 is the battle's 30 plus the treasure's 40 in one row; i_iron is the third row.
			Assert.Contains(TextLine(POPUP + "PopupCrusadeReward/Scroll/Grid/RewardItem#1/Value", "70"), screen);
			Assert.Contains(POPUP + "PopupCrusadeReward/Scroll/Grid/RewardItem#3  image i_iron", screen);
			AssertClean();
		}
	}
}
