using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The campaign and battle jobs as a player plays them from the Player, on the
	// profile of a player past the tutorial: nodes 20001 (3 stars) and 20002 (2 stars) won, 20003 open, elite 22002 without turns.
	public class CampaignJobsTests : PlayerJobTest
	{
		private const string MAP = "Canvas/CampaignMapPanel/";
		private const string NODE = "Canvas/NodeInfoPanel/";
		private const string PLAY = "Canvas/Play/";
		private const string VICTORY = POPUP + "PopupCampaignVictory/";
		private const string RAID = POPUP + "PopupRaidTicket/";
		private const string PAUSE = POPUP + "PopupPause/";
		private const string ENERGY = HUD + "TopBar/Information/Consumables/Energy/Text";
		private const string DIAMOND = HUD + "TopBar/Information/Consumables/Diamond/Text";

		// Runs frames, a few at a time and at most some thousands, until the screen shows path (a battle's end popup, a hero's full fury)
		private string RunUntilShown(string path, int frames)
		{
			string screen = Screen();
			// At most 60 rounds: at 50 frames a round, a battle gets 3000 frames before the assert
			// fails.
			for (int i = 0; i < 60 && !screen.Contains(path); i++)
			{
				Run("frames " + frames);
				screen = Screen();
			}
			Assert.Contains(path, screen);
			return screen;
		}

		// The value a slider of the screen shows
		private static float SliderAt(string screen, string path)
		{
			string start = path + "  slider ";
			foreach (string line in screen.Split('\n'))
			{
				if (line.StartsWith(start, StringComparison.Ordinal))
				{
					// Invariant culture, so "0.5" parses the same on any machine.
					return float.Parse(line.Substring(start.Length), System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			// -1 is below every range asserted, so a slider gone from the screen fails an InRange
			// rather than passing.
			return -1;
		}

		// The avatars of the party the node panel shows, in order of name
		private static List<string> PartyShown(string screen)
		{
			const string PARTY = NODE + "CharacterParty/Character/";
			List<string> avatars = new List<string>();
			foreach (string line in screen.Split('\n'))
			{
				int image = line.IndexOf("/Avatar  image ", StringComparison.Ordinal);
				if (line.StartsWith(PARTY, StringComparison.Ordinal) && image > 0)
				{
					avatars.Add(line.Substring(image + "/Avatar  image ".Length));
				}
			}
			// Sorted, so the assert doesn't depend on which slots the party fills.
			avatars.Sort(StringComparer.Ordinal);
			return avatars;
		}

		// The map of chapter 1 shows the nodes won, the node open next and the one still locked (which opens nothing);
		// a node won opens its panel, with its elite tabs
		[Fact]
		public void CampaignMapOpensANodeWithItsNormalAndEliteTabs()
		{
			LoginAs("ada");
			Click("Content/Campaign");
			string screen = Screen();
			Assert.Contains(TextLine(MAP + "Info/Title", "Chapter 1"), screen);
			Assert.Contains(MAP + "Chapters/Chap_1/Node_1/FX_Node_Complete", screen);
			Assert.Contains(MAP + "Chapters/Chap_1/Node_2/CampaignArrow", screen);
			Assert.DoesNotContain(MAP + "Chapters/Chap_1/Node_3/", screen);
			Assert.DoesNotContain(MAP + "Next", screen);

			// Locked
			Click("Chap_1/Node_3");
			Assert.DoesNotContain(NODE, Screen());

			Click("Chap_1/Node_1");
			screen = Screen();
			Assert.Contains(TextLine(NODE + "TextTitle", "1-2 Old Bridge"), screen);
			Assert.Contains(NODE + "Elite/Normal/Enable/Active", screen);
			Assert.Contains(NODE + "Elite/Elite_1/Enable", screen);
			Assert.Contains(NODE + "Elite/Elite_3/Disable", screen);
			Assert.Contains(NODE + "InfoView/ItemInfo/SampleItemV2#1/Image  image i_boots", screen);

			Click("Elite/Elite_1");
			screen = Screen();
			Assert.Contains(TextLine(NODE + "TextTitle", "E1-2 Bridge Guard"), screen);
			Assert.Contains(TextLine(NODE + "NodeCondition/Turn", "Turns (3/3)"), screen);
			Assert.Contains(NODE + "Elite/Elite_1/Enable/Active", screen);
			Assert.Contains(NODE + "InfoView/ItemInfo/SampleItemV2#1/Image  image s_h4", screen);

			Click("Elite/Normal");
			Assert.Contains(TextLine(NODE + "TextTitle", "1-2 Old Bridge"), Screen());
			AssertClean();
		}

		// A party of two is asked to be filled; the full party (heroes and pets) is kept and fights node 20003 to
		// its victory, which the server keeps with the next node; the next node, with the same party, is won too: the account
		// gets its exp and chapter 2 opens, which the map's Next and Previous go over
		[Fact]
		public void PartyWinsANodeThatOpensTheNextAndItsChapter()
		{
			// Clears what PlayerPrefs kept from earlier tests, so nothing they left carries into
			// this party.
			PlayerPrefs.DeleteAll();
			LoginAs("bram");
			Click("Content/Campaign");
			Click("Chap_1/Node_2");
			Click("CharacterParty/Btn_SetupParty");
			Click("Grid/0");
			Click("Grid/1");
			Click("TeamSelectionPanel/Go");

			// Not full
			Click("NodeInfoPanel/Go");
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Team Not Full"), Screen());
			Click("Dialog2Buttons/Button_1");
			// Declining starts nothing: energy is still 60.
			Assert.Equal(60, Number(Kept("bram")["Energy"]["Quantity"]));

			Click("CharacterParty/Btn_SetupParty");
			Click("Grid/2");
			Click("Pet");
			Click("Grid/3");
			Click("Grid/4");
			Click("TeamSelectionPanel/Go");
			string screen = Screen();
			Assert.Equal(new[] { "ava_h1", "ava_h2", "ava_h3", "ava_p1", "ava_p2" }, PartyShown(screen));

			Click("NodeInfoPanel/Go");
			Assert.StartsWith("scene PlayScene01", Screen());
			screen = RunUntilShown(VICTORY, 50);
			Assert.Contains(TextLine(VICTORY + "Info/AccountExp", "+40"), screen);
			Assert.Contains(TextLine(VICTORY + "Gold", "+150"), screen);
			Assert.Contains(VICTORY + "Characters/Char_4/SampleHeroV2/Avatar", screen);
			JsonObject kept = Kept("bram");
			Assert.Equal(3, Number(kept["Campaign"]["ListNode"]["20003"]));
			Assert.Equal(0, Number(kept["Campaign"]["ListNode"]["20004"]));
			Assert.Equal(20004, Number(kept["Campaign"]["HighestNodeID"]));
			// 60 - 52: the victory cost 8 energy. Gold is 1000 + 150.
			Assert.Equal(52, Number(kept["Energy"]["Quantity"]));
			Assert.Equal(1150, Number(kept["Gold"]));

			// The victory popup takes Next only once its stars are shown.
			Run("frames 100");
			Click("PopupCampaignVictory/Next");
			screen = Screen();
			Assert.Contains(TextLine(NODE + "TextTitle", "1-4 Watchtower"), screen);
			Assert.Equal(new[] { "ava_h1", "ava_h2", "ava_h3", "ava_p1", "ava_p2" }, PartyShown(screen));

			Click("NodeInfoPanel/Go");
			RunUntilShown(VICTORY, 50);
			Run("frames 100");
			Click("PopupCampaignVictory/Quit");
			screen = Screen();
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Contains(TextLine(MAP + "Info/Title", "Chapter 1"), screen);
			Click("CampaignMapPanel/Next");
			screen = Screen();
			Assert.Contains(TextLine(MAP + "Info/Title", "Chapter 2"), screen);
			Assert.Contains(MAP + "Chapters/Chap_2/Node_0/CampaignArrow", screen);
			Click("CampaignMapPanel/Previous");
			Assert.Contains(TextLine(MAP + "Info/Title", "Chapter 1"), Screen());
			kept = Kept("bram");
			// Two wins from 20003 reach 20005, the node that opens chapter 2.
			Assert.Equal(2, Number(kept["Campaign"]["HighestChapter"]));
			Assert.Equal(20005, Number(kept["Campaign"]["HighestNodeID"]));
			Assert.Equal(890, Number(kept["Exp"]));
			AssertClean();
		}

		// A node won with 2 stars is refused a raid; ten raids of node 20001 take ten tickets and their energy and list
		// the rewards the server gave; with no energy left, a raid offers the energy exchange
		[Fact]
		public void RaidClearsANodeWonWithThreeStarsForTicketsAndEnergy()
		{
			LoginAs("cleo");
			Click("Content/Campaign");
			Click("Chap_1/Node_1");
			// Node_1 is 20002, won with only 2 stars.
			Click("RaidTicketPanel/Raid");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "Clear this stage with 3 stars to unlock raids."), Screen());
			Assert.False(Logged("campaign_raid"));
			Click("Dialog0Button/Dim");
			Click("HUDBack");

			JsonObject before = Kept("cleo");
			Click("Chap_1/Node_0");
			// Node_0 is 20001. Ten raids leave 2 tickets and no energy, and gold goes from 1000 to
			// 1000 + 1200.
			Click("RaidTicketPanel/Raid10");
			string screen = Screen();
			Assert.Contains(TextLine(RAID + "Title", "10 BATTLE "), screen);
			Assert.Contains(TextLine(RAID + "AmountGold", "1200"), screen);
			Assert.Contains(TextLine(NODE + "RaidTicketPanel/TicketAmount", "2"), screen);
			Assert.Contains(TextLine(ENERGY, "<color=#F5F9D1FF>0</color>/90"), screen);
			Assert.True(Logged("\"campaign_raid\""));
			JsonObject kept = Kept("cleo");
			Assert.Equal(2, Number(kept["RaidTicket"]));
			Assert.Equal(0, Number(kept["Energy"]["Quantity"]));
			Assert.Equal(2200, Number(kept["Gold"]));

			// Each row an item the server gave that many of
			Dictionary<string, long> rows = new Dictionary<string, long>();
			const string ROW = RAID + "Battle/Grid/RewardItem#";
			foreach (string line in screen.Split('\n'))
			{
				if (line.StartsWith(ROW, StringComparison.Ordinal) && line.Contains("  image "))
				{
					// The row's path; its Value child holds the count.
					string row = line.Substring(0, line.IndexOf("  image ", StringComparison.Ordinal));
					string item = line.Substring(line.IndexOf("  image ", StringComparison.Ordinal) + "  image ".Length);
					rows[item] = long.Parse(TextAt(screen, row + "/Value"));
				}
			}
			Assert.NotEmpty(rows);
			foreach (KeyValuePair<string, long> row in rows)
			{
				Assert.Contains(row.Key, new[] { "i_armor", "i_boots", "i_plank" });
				// An item not held before counts from 0.
				long had = before["ListItem"][row.Key] == null ? 0 : Number(before["ListItem"][row.Key]);
				Assert.Equal(had + row.Value, Number(kept["ListItem"][row.Key]));
			}

			// No energy
			Click("PopupRaidTicket/Exit");
			// Tickets are left but no energy.
			Click("RaidTicketPanel/Raid");
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Out of Energy"), Screen());
			Click("Dialog2Buttons/Button_2");
			Assert.Contains(TextLine(POPUP + "PopupChangeCurrency/Board/Title", "Buy Energy"), Screen());
			// Opening the exchange spends no ticket.
			Assert.Equal(2, Number(Kept("cleo")["RaidTicket"]));
			AssertClean();
		}

		// Energy grown back since the last raid (six RegenSeconds, the BeginTime the server and the client keep moved back)
		// pays a raid, as the HUD counts it
		[Fact]
		public void RaidSpendsTheEnergyGrownBack()
		{
			LoginAs("gus");
			Click("Content/Campaign");
			Click("Chap_1/Node_0");
			Click("RaidTicketPanel/Raid10");
			Click("PopupRaidTicket/Exit");
			// The server keeps its players in a private field, so reflection reaches the profile
			// kept for "anonymous:gus".
			object players = Server.Services.GetType().GetField("m_PlayersByName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server.Services);
			object player = ((System.Collections.IDictionary)players)["anonymous:gus"];
			JsonNode energy = ((JsonObject)player.GetType().GetField("Profile").GetValue(player))["Energy"];
			// The server's and the client's BeginTime both move back six RegenSeconds (1800000 / 6
			// = 300000 each); moving only one would leave the HUD and the server counting
			// different energy.
			energy["BeginTime"] = Number(energy["BeginTime"]) - 1800000;
			JUserProfile.Instance.Energy.BeginTime -= 1800000;
			// Frames for the HUD to count the energy again.
			Run("frames 100");
			Assert.Contains(TextLine(ENERGY, "<color=#F5F9D1FF>6</color>/90"), Screen());

			Click("RaidTicketPanel/Raid");
			string screen = Screen();
			// A single raid spends all six energy and one ticket.
			Assert.Contains(TextLine(RAID + "Title", "1 BATTLE "), screen);
			Assert.Contains(TextLine(ENERGY, "<color=#F5F9D1FF>0</color>/90"), screen);
			JsonObject kept = Kept("gus");
			Assert.Equal(1, Number(kept["RaidTicket"]));
			Assert.Equal(0, Number(kept["Energy"]["Quantity"]));
			AssertClean();
		}

		// The elite node without turns gets them back for the diamonds its dialog asks
		[Fact]
		public void EliteResetGivesTheTurnsBackForDiamonds()
		{
			LoginAs("dirk");
			Click("Content/Campaign");
			Click("Chap_1/Node_1");
			Click("Elite/Elite_2");
			Assert.Contains(TextLine(NODE + "NodeCondition/Turn", "Turns (0/3)"), Screen());
			Click("NodeInfoPanel/Reset");
			string screen = Screen();
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Reset Turns"), screen);
			// StartsWith, since the content may go on after the question.
			Assert.StartsWith("Reset the turns of this stage for 20 diamonds?", TextAt(screen, POPUP + "Dialog2Buttons/Content"));

			Click("Dialog2Buttons/Button_2");
			screen = Screen();
			Assert.Contains(TextLine(NODE + "NodeCondition/Turn", "Turns (3/3)"), screen);
			// 30 diamonds left after the 20 asked; ResetTimes stays 0.
			Assert.Contains(TextLine(DIAMOND, "30"), screen);
			JsonObject kept = Kept("dirk");
			Assert.Equal(30, Number(kept["Diamond"]));
			Assert.Equal(3, Number(kept["Campaign"]["Status"]["22002"]["Turn"]));
			Assert.Equal(0, Number(kept["Campaign"]["Status"]["22002"]["ResetTimes"]));
			AssertClean();
		}

		// In a battle of node 20001 (won with 3 stars, so Auto shows), a full hero's skill is cast by its button, with Auto
		// on another's by itself once its fury is full, Pause stops the timer until Play, the music is switched, and Quit leaves for the map
		[Fact]
		public void BattleControlsCastAutoPauseAndQuit()
		{
			PlayerPrefs.DeleteAll();
			LoginAs("edda");
			Click("Content/Campaign");
			Click("Chap_1/Node_0");
			Click("CharacterParty/Btn_SetupParty");
			Click("Grid/0");
			Click("Grid/1");
			Click("Grid/2");
			Click("Pet");
			Click("Grid/3");
			Click("Grid/4");
			Click("TeamSelectionPanel/Go");
			Click("NodeInfoPanel/Go");
			// FuryClone shows on a hero whose fury is full. Auto's button shows because 20001 was
			// won with 3 stars.
			string screen = RunUntilShown(PLAY + "SkillV2_1/FuryClone", 10);
			Assert.Contains(PLAY + "Auto  image  button", screen);

			Click("Play/SkillV2_1");
			screen = Screen();
			Assert.DoesNotContain(PLAY + "SkillV2_1/FuryClone", screen);
			// Casting spends the fury.
			Assert.InRange(SliderAt(screen, PLAY + "SkillV2_1/Fury"), 0, 0.5f);

			// Auto on: the next hero casts its ultimate by itself once its fury is full
			Assert.InRange(SliderAt(screen, PLAY + "SkillV2_2/Fury"), 0.5f, 1f);
			Click("Play/Auto");
			Assert.NotEmpty(CEntityManager.Instance.OwnerHeroes);
			Assert.All(CEntityManager.Instance.OwnerHeroes, hero => Assert.True(hero.GetAutoPlaySkill()));
			// Runs until the second hero's fury drops below half, 300 frames at most. A slider
			// gone from the screen reads -1 and also stops the loop.
			for (int i = 0; i < 60 && SliderAt(screen, PLAY + "SkillV2_2/Fury") >= 0.5f; i++)
			{
				Run("frames 5");
				screen = Screen();
			}
			Assert.InRange(SliderAt(screen, PLAY + "SkillV2_2/Fury"), 0, 0.5f);
			Click("Play/Auto");
			Assert.All(CEntityManager.Instance.OwnerHeroes, hero => Assert.False(hero.GetAutoPlaySkill()));

			// The newline makes the match end where the line ends, so it is the Quit button's own
			// line and not a child's.
			RunUntilShown(PLAY + "Quit  image  button\n", 10);
			Click("Play/Quit");
			screen = Screen();
			Assert.Contains(PAUSE + "Play", screen);
			// The battle timer's text, which must not change while paused.
			string paused = TextAt(screen, PLAY + "Time/Text");
			Assert.NotNull(paused);
			Run("frames 40");
			Assert.Equal(paused, TextAt(Screen(), PLAY + "Time/Text"));
			Click("PopupPause/Music_Button");
			Assert.Contains(PAUSE + "Music_Button/Disable", Screen());
			// Pressed again, so the music is back as it was.
			Click("PopupPause/Music_Button");
			Click("PopupPause/Play");
			Run("frames 40");
			screen = Screen();
			Assert.DoesNotContain(PAUSE, screen);
			Assert.NotEqual(paused, TextAt(screen, PLAY + "Time/Text"));

			RunUntilShown(PLAY + "Quit  image  button\n", 10);
			Click("Play/Quit");
			Click("PopupPause/Quit");
			screen = RunUntilShown(MAP + "Info/Title", 10);
			Assert.StartsWith("scene MainMenuScene", screen);
			JsonObject kept = Kept("edda");
			Assert.Equal(59, Number(kept["Energy"]["Quantity"]));
			Assert.Equal(3, Number(kept["Campaign"]["ListNode"]["20001"]));
			AssertClean();
		}

		// The HUD's TestCampaign fights its battle to the victory popup and Quit and Back return to the main menu
		[Fact]
		public void TestCampaignRunsItsBattleAndReturnsToTheMainMenu()
		{
			LoginAs("fern");
			Click("TestCampaign");
			Assert.StartsWith("scene PlayScene01", Screen());
			string screen = RunUntilShown(VICTORY, 50);
			Assert.Contains(VICTORY + "DecorTitle  image Result_victory", screen);
			// the popup takes Quit once its stars are shown (CCampaignVictoryPopup.OnVisible)
			Run("frames 100");
			Click("PopupCampaignVictory/Quit");
			RunUntilShown("/HUDBack  image  button", 10);
			Click("HUDBack");
			screen = Screen();
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Contains("Canvas/MainMenuPanel/Mode/Content/Campaign", screen);
			AssertClean();
		}
	}
}
