using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The assault's jobs as a player plays them from the Player, against a second player,
	// bob, who sets his defense through the stand-in's own requests.
	public class AssaultJobsTests : PlayerJobTest
	{
		private const string BATTLEFIELD = "Canvas/AssaultPanel/BattleField/";

		// A second player's defense through the stand-in's own requests, as the game sends them: the login, the first opening of
		// the assault (the first league's last place) and a team set on one defense node
		private void DefendAs(string userName, string nodeID, string team)
		{
			// Both actions go in one request, the arena opened before the team is set, so the node
			// exists.
			string actions = "[{\"name\":\"new_arena_init\",\"args\":{}},{\"name\":\"new_arena_set_defend_team\",\"args\":{\"nodeID\":\"" + nodeID + "\",\"hero\":\"" + team + "\"}}]";
			Ask(userName, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", actions } });
		}

		// The team kept on a defense node of the player's Arena2
		private string DefenseTeam(string userName, string nodeID)
		{
			foreach (JsonNode node in (JsonArray)Kept(userName)["Arena2"]["ListDefenseNode"])
			{
				if (node["_Node"].ToString() == nodeID)
				{
					// A node with no team gives the empty string; a node not found gives null.
					return node["CharacterIDs"]?.ToString() ?? string.Empty;
				}
			}
			return null;
		}

		// The histories of the campaigns a player fought or defended, as the stand-in answers them to the player
		private JsonArray Histories(string userName)
		{
			return (JsonArray)Ask(userName, "/replay", new Dictionary<string, string> { { "method", "history" } });
		}

		// From the main menu to the battlefield of a campaign against bob: the first Fight buys five tickets (ten diamonds), and the
		// campaign takes alice's three heroes and two pets
		private void StartCampaign()
		{
			Click("Content/Assault");
			Click("Enemies/0");
			Click("Info/Fight");
			// The first Fight has no ticket, so the exchange popup opens and Buy takes ten
			// diamonds for five tickets.
			Click("PopupChangeCurrency/Board/Buy");
			Click("Grid/SampleHeroV2#1");
			Click("Grid/SampleHeroV2#2");
			Click("Grid/SampleHeroV2#3");
			Click("Resource/PETS");
			Click("Grid/SampleHeroV2#1");
			Click("Grid/SampleHeroV2#2");
			Click("Selection/Go");
			Assert.Contains(BATTLEFIELD + "Levels/1/A1/Team/5/SampleHeroV2/Avatar  image h1", Screen());
		}

		// Runs frames, fifty at a time, until the screen shows path (the end of a battle or of a replay)
		private string RunUntilShown(string path)
		{
			string screen = Screen();
			// At most 40 rounds of 50 frames, 2000 frames, before the test fails.
			for (int i = 0; i < 40 && !screen.Contains(path); i++)
			{
				Run("frames 50");
				screen = Screen();
			}
			Assert.Contains(path, screen);
			return screen;
		}

		// Bob, who set a defense, is among the opponents with his rank; the own defense node's popup edits its team,
		// Go with a team not full asks first, and the team is kept by the server and shown on the node
		[Fact]
		public void OpponentsShowTheDefenderAndTheOwnNodeKeepsTheTeamEdited()
		{
			// Clears options kept by earlier tests.
			UnityEngine.PlayerPrefs.DeleteAll();
			DefendAs("bob", "M", "h1");
			LoginAs("alice");
			Click("Content/Assault");
			string screen = Screen();
			const string ENEMY = "Canvas/AssaultPanel/TabMain/Enemy/Enemies/0/";
			Assert.Contains(TextLine(ENEMY + "Name", "bob"), screen);
			// bob opened the assault first and took rank 1; alice joining later is placed behind
			// him at 2.
			Assert.Contains(TextLine(ENEMY + "Rank", "1"), screen);
			Assert.Contains(TextLine("Canvas/AssaultPanel/TabMain/User/Info/Rank", "2"), screen);
			Assert.Contains(TextLine("Canvas/AssaultPanel/TabMain/User/Info/League", "Bronze League"), screen);
			JsonObject kept = (JsonObject)Kept("alice")["Arena2"];
			Assert.Equal(1, Number(kept["LeagueID"]));
			Assert.Equal(2, Number(kept["Rank"]));

			const string MY_NODE = POPUP + "PopupAssaultMyNode/";
			Click("Nodes/D1");
			screen = Screen();
			Assert.Contains(TextLine(MY_NODE + "Extra/Node", "D1"), screen);
			Assert.Contains(MY_NODE + "Edit  image  button", screen);
			Assert.DoesNotContain(MY_NODE + "Team/1/SampleHeroV2/Avatar", screen);
			Click("PopupAssaultMyNode/Edit");
			Click("Grid/SampleHeroV2#1");
			Click("Selection/Go");
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Team Not Full"), Screen());
			// While the dialog asks, nothing is saved on D1.
			Assert.Equal(string.Empty, DefenseTeam("alice", "D1"));
			Click("Dialog2Buttons/Button_2");
			// Button_2 confirms the team that is not full; Grid#1 is h3 here.
			Assert.Equal("h3", DefenseTeam("alice", "D1"));
			// Editing alice's node leaves bob's defense as it was.
			Assert.Equal("h1", DefenseTeam("bob", "M"));

			Click("Nodes/D1");
			Assert.Contains(MY_NODE + "Team/1/SampleHeroV2/Avatar  image h3", Screen());
			AssertClean();
		}

		// An opponent's info shows his outpost and a node his team; Fight with no ticket opens the exchange popup
		// that sells five, no campaign starting; the ladder ranks both players of the league
		[Fact]
		public void OpponentInfoFightWithoutTicketAndTheLadder()
		{
			UnityEngine.PlayerPrefs.DeleteAll();
			DefendAs("bob", "M", "h1");
			LoginAs("alice");
			Click("Content/Assault");
			Click("Enemies/0");
			string screen = Screen();
			const string INFO = "Canvas/AssaultPanel/EnemyInfo/Info/";
			Assert.Contains(TextLine(INFO + "Name", "bob"), screen);
			Assert.Contains(TextLine(INFO + "Rank", "1"), screen);
			Assert.Contains(TextLine(INFO + "Piece/Current/Amount", "0"), screen);
			Assert.Contains(TextLine(INFO + "Piece/Cost/Amount", "1"), screen);

			const string ENEMY_NODE = POPUP + "PopupAssaultEnemyNode/";
			Click("EnemyInfo/Info/Levels/1/Nodes/M");
			screen = Screen();
			Assert.Contains(TextLine(ENEMY_NODE + "Extra/Node", "M"), screen);
			Assert.Contains(ENEMY_NODE + "Team/1/SampleHeroV2/Avatar  image h1", screen);
			Assert.Contains(TextLine(ENEMY_NODE + "Team/1/SampleHeroV2/Level/Text", "12"), screen);
			Click("PopupAssaultEnemyNode/Dim");

			Click("Info/Fight");
			screen = Screen();
			const string EXCHANGE = POPUP + "PopupChangeCurrency/Board/";
			Assert.Contains(TextLine(EXCHANGE + "Title", "Buy Assault Tickets"), screen);
			Assert.Contains(TextLine(EXCHANGE + "Piece1/RewardAmount", "5"), screen);
			Assert.Contains(TextLine(EXCHANGE + "Piece1/CostAmount", "10"), screen);
			Assert.Equal(string.Empty, Kept("alice")["Arena2"]["CurrentArenaID"].ToString());
			Click("PopupChangeCurrency/Board/Exit");

			Click("Tabs/BG/Ladder");
			screen = Screen();
			const string LADDER = "Canvas/AssaultPanel/TabLeaderboard/";
			Assert.Contains(TextLine(LADDER + "CurrentLeague/Name", "Bronze League"), screen);
			Assert.Contains(TextLine(LADDER + "Leaderboard/Scroll/Grid/AssaultLeaderboardMember#1/Rank", "1"), screen);
			Assert.Contains(TextLine(LADDER + "Leaderboard/Scroll/Grid/AssaultLeaderboardMember#1/Name/Text", "bob"), screen);
			Assert.Contains(TextLine(LADDER + "Leaderboard/Scroll/Grid/AssaultLeaderboardMember#2/Rank", "2"), screen);
			Assert.Contains(TextLine(LADDER + "Leaderboard/Scroll/Grid/AssaultLeaderboardMember#2/Name/Text", "alice"), screen);
			Assert.Equal(1, Number(Kept("bob")["Arena2"]["Rank"]));
			Assert.Equal(2, Number(Kept("alice")["Arena2"]["Rank"]));
			AssertClean();
		}

		// A node that the attack node reaches (bob left D1 empty: destroyed from the start, M open) shows the fight against
		// its team; Change picks another team (an empty one refused first: the heroes without the pets, a team not full asks
		// first), which fights M in the play scene; the campaign's last node won shows the victory, and the server keeps the
		// campaign won (lost in bob's history, as he sees it), alice in bob's place and the team that fought
		[Fact]
		public void BattlefieldNodeFoughtWithAnotherTeamWinsTheCampaign()
		{
			UnityEngine.PlayerPrefs.DeleteAll();
			DefendAs("bob", "M", "p2");
			LoginAs("alice");
			StartCampaign();
			const string FIGHT = POPUP + "PopupAssaultFight/BG/";
			Click("BattleField/Levels/1/M");
			string screen = Screen();
			Assert.Contains(TextLine(FIGHT + "Left/PowerBG/Name", "alice"), screen);
			Assert.Contains(FIGHT + "Left/Team/1/SampleHeroV2/Avatar  image p2", screen);
			Assert.Contains(TextLine(FIGHT + "Right/PowerBG/Name", "bob"), screen);
			Assert.Contains(FIGHT + "Right/Team/1/SampleHeroV2/Avatar  image p2", screen);

			Click("BG/Left/Change");
			// The team picked at the start is still there, p2 among it.
			Assert.Contains("Selection/Slots/Slot_4/SampleHeroV2/Avatar  image p2", Screen());
			// A click on an item already in the team takes it out, so these five clicks empty the
			// team.
			Click("Resource/PETS");
			Click("Grid/SampleHeroV2#1");
			Click("Grid/SampleHeroV2#2");
			Click("Resource/HEROES");
			Click("Grid/SampleHeroV2#1");
			Click("Grid/SampleHeroV2#2");
			Click("Grid/SampleHeroV2#3");
			Click("Selection/Go");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Empty Team"), Screen());
			Click("Dialog1Button/Button_1");
			Click("Grid/SampleHeroV2#1");
			Click("Grid/SampleHeroV2#2");
			Click("Grid/SampleHeroV2#3");
			screen = Screen();
			// Picked again, the three heroes fill slot 2 onwards; slot 3 stays empty.
			Assert.Contains("Selection/Slots/Slot_2/SampleHeroV2/Avatar  image h1", screen);
			Assert.DoesNotContain("Selection/Slots/Slot_3/SampleHeroV2", screen);
			Click("Selection/Go");
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Team Not Full"), Screen());
			Click("Dialog2Buttons/Button_2");

			const string VICTORY = POPUP + "PopupAssaultVictory/BG/";
			screen = RunUntilShown(VICTORY + "Quit");
			// The node is fought in the play scene, not on the battlefield.
			Assert.StartsWith("scene PlayScene01", screen);
			Assert.Contains(TextLine(VICTORY + "Player/Name", "alice"), screen);
			Assert.Contains(TextLine(VICTORY + "Enemy/Name", "bob"), screen);
			// Winning the last node swaps alice and bob: she takes rank 1, he drops to 2.
			Assert.Contains(TextLine(VICTORY + "Parenthesis_End/NewRank", "1"), screen);
			JsonObject kept = (JsonObject)Kept("alice")["Arena2"];
			Assert.Equal(string.Empty, kept["CurrentArenaID"].ToString());
			Assert.Equal(1, Number(kept["Rank"]));
			Assert.Equal(2, Number(Kept("bob")["Arena2"]["Rank"]));
			JsonNode history = Histories("bob")[0];
			// bob's history tells the campaign from his side, so alice's win reads as lose.
			Assert.Equal("lose", history["status"].ToString());
			Assert.Equal("lose", history["extraData"]["BattleLog"][0]["Result"]["status"].ToString());
			List<string> fought = new List<string>();
			foreach (JsonNode status in (JsonArray)history["extraData"]["BattleLog"][0]["Result"]["Info"]["mc"])
			{
				fought.Add(status["ID"].ToString());
			}
			// The team that fought, in the order the server keeps it.
			Assert.Equal(new[] { "h3", "h2", "h1" }, fought);
			AssertClean();
		}

		// An attacker's items: the phoenix down, for a fallen attacker, is off for one alive; the fury potion fills half his fury
		// for three diamonds: the popup and the battlefield count one less, and the server keeps the campaign's count and the
		// attacker's fury
		[Fact]
		public void AttackerUsesAFuryPotion()
		{
			UnityEngine.PlayerPrefs.DeleteAll();
			DefendAs("bob", "M", "p2");
			LoginAs("alice");
			StartCampaign();
			const string ITEM = POPUP + "PopupAssaultItem/Board/";
			Click("A1/Team/3/SampleHeroV2");
			string screen = Screen();
			Assert.Contains(ITEM + "Character/SampleHeroV2/Avatar  image h3", screen);
			Assert.Contains(ITEM + "PhoenixDown/Use/Disable  image", screen);
			Assert.Contains(ITEM + "FuryPotion/Use/Enable  image", screen);
			Assert.Contains(TextLine(ITEM + "FuryPotion/Amount", "2"), screen);
			Assert.Contains(TextLine(ITEM + "FuryPotion/Price", "3"), screen);
			// 40 is the count left after the ten diamonds of the ticket purchase.
			Assert.Equal(40, Number(Kept("alice")["Diamond"]));

			Click("FuryPotion/Use");
			screen = Screen();
			Assert.Contains(TextLine(ITEM + "FuryPotion/Amount", "1"), screen);
			// One potion fills half the fury: 0 to 0.5.
			Assert.Contains(ITEM + "Character/SampleHeroV2/Fury  slider 0.5", screen);
			Assert.Contains(TextLine(BATTLEFIELD + "Items/FuryPotion/Number", "1"), screen);
			Assert.Contains(BATTLEFIELD + "Levels/1/A1/Team/3/SampleHeroV2/Fury  slider 0.5", screen);
			// 40 minus the potion's price of 3 gives 37.
			Assert.Contains(TextLine(HUD + "TopBar/Information/Consumables/Diamond/Text", "37"), screen);
			Assert.Equal(37, Number(Kept("alice")["Diamond"]));

			// The campaign as the stand-in answers it (a new login: the Player's ends here)
			string arenaID = Kept("alice")["Arena2"]["CurrentArenaID"].ToString();
			JsonNode match = Ask("alice", "/match", new Dictionary<string, string> { { "method", "arena2_get" }, { "arenaID", arenaID } });
			// Two potions less the one used leave one; the phoenix down is untouched.
			Assert.Equal(1, Number(match["FuryPotion"]));
			Assert.Equal(1, Number(match["PhoenixDown"]));
			foreach (JsonNode status in (JsonArray)match["Attacker"]["ListCharacterStatus"])
			{
				Assert.Equal(status["ID"].ToString() == "h3" ? "0.5" : "0", status["Fury"].ToString());
				// Only h3's fury changed; every attacker is still at full HP.
				Assert.Equal("1", status["HP"].ToString());
			}
			AssertClean();
		}

		// Retreat asks first; confirmed, the campaign is lost: bob keeps his place, both players keep its history (won in bob's) and alice
		// rests (ClearCooldown ends the rest for five diamonds); a campaign whose time runs out on the battlefield retreats by itself
		[Fact]
		public void RetreatAndTheTimerEndTheCampaign()
		{
			UnityEngine.PlayerPrefs.DeleteAll();
			DefendAs("bob", "M", "p2");
			LoginAs("alice");
			StartCampaign();
			Assert.Equal("arena2_1", Kept("alice")["Arena2"]["CurrentArenaID"].ToString());
			Click("Time/Retreat");
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Retreat"), Screen());
			// The campaign lasts while the dialog asks.
			Assert.Equal("arena2_1", Kept("alice")["Arena2"]["CurrentArenaID"].ToString());
			Click("Dialog2Buttons/Button_2");
			string screen = Screen();
			Assert.DoesNotContain(BATTLEFIELD, screen);
			Assert.Contains("Canvas/AssaultPanel/TabMain/User/Info/ClearCooldown  image  button", screen);
			JsonObject kept = Kept("alice");
			Assert.Equal(string.Empty, kept["Arena2"]["CurrentArenaID"].ToString());
			Assert.Equal(2, Number(kept["Arena2"]["Rank"]));
			// The ticket block holds a time in the future: alice rests until then.
			Assert.True(Number(kept["_CurrencyBlock"]["ArenaTicket"]) > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			Assert.Equal(1, Number(Kept("bob")["Arena2"]["Rank"]));
			JsonArray histories = Histories("bob");
			Assert.Single(histories);
			Assert.Equal("win", histories[0]["status"].ToString());

			Click("Info/ClearCooldown");
			// ClearCooldown costs five: 40 down to 35.
			Assert.Equal(35, Number(Kept("alice")["Diamond"]));
			Click("Enemies/0");
			Click("Info/Fight");
			// No Buy this time: tickets are left from the five bought.
			Click("Selection/Go");
			Assert.Contains(BATTLEFIELD + "Levels/1/A1/Team/5/SampleHeroV2/Avatar  image h1", Screen());
			Assert.Equal("arena2_2", Kept("alice")["Arena2"]["CurrentArenaID"].ToString());

			// Much later alice comes back to the campaign a few seconds before its end (its deadline, that the battlefield counts
			// down to, that near)
			Click("HUDBack");
			JAssaultMatch match = JUserProfile.Instance.AssaultMatch;
			// Only the client's deadline moves, 3000 ms after the server time; the retreat it then
			// sets off reaches the server.
			match.LoadJSON(new Dictionary<string, object> { { "idA", match.AttackerID }, { "idB", match.DefenderID }, { "Deadline", JTimeManager.GetServerTimeNow() + 3000 } });
			Click("Content/Assault");
			screen = Screen();
			Assert.DoesNotContain(BATTLEFIELD, screen);
			Assert.Contains("Canvas/AssaultPanel/TabMain/User/Info/ClearCooldown  image  button", screen);
			Assert.Equal(string.Empty, Kept("alice")["Arena2"]["CurrentArenaID"].ToString());
			histories = Histories("bob");
			Assert.Equal(2, histories.Count);
			// The second campaign, ended by its timer, is kept as a win for bob as well.
			Assert.Equal("arena2_2", histories[1]["key"].ToString());
			Assert.Equal("win", histories[1]["status"].ToString());
			AssertClean();
		}

		// The campaign won is listed in the history with its opponent; its popup shows the battle fought, and Replay plays the
		// match uploaded in the replay viewer, which ends paused; Quit goes back to the main menu
		[Fact]
		public void HistoryListsTheCampaignAndReplaysItsMatch()
		{
			UnityEngine.PlayerPrefs.DeleteAll();
			DefendAs("bob", "M", "p2");
			LoginAs("alice");
			StartCampaign();
			Click("BattleField/Levels/1/M");
			// Fought with the team picked at the start, no change.
			Click("BG/Right/Fight");
			RunUntilShown(POPUP + "PopupAssaultVictory/BG/Quit");
			Click("PopupAssaultVictory/BG/Quit");

			const string ROW = "Canvas/AssaultPanel/TabHistory/Scroll/Grid/ArenaHistoryItem/";
			Click("Tabs/BG/History");
			string screen = Screen();
			Assert.Contains(TextLine(ROW + "Info/Name", "bob"), screen);
			Assert.Contains(ROW + "Win  image", screen);
			Assert.Contains(TextLine(ROW + "RankOffset", "1"), screen);

			const string BATTLE = POPUP + "PopupAssaultHistory/BG/Scroll/Grid/AssaultHistoryAttack/";
			Click("Grid/ArenaHistoryItem");
			screen = Screen();
			Assert.Contains(TextLine(BATTLE + "Node", "M"), screen);
			Assert.Contains(BATTLE + "Status/Win  image", screen);
			Assert.Contains(BATTLE + "Attackers/5/SampleHeroV2/Avatar  image h1", screen);
			Assert.Contains(BATTLE + "Defenders/1/SampleHeroV2/SignDead  image", screen);
			JsonNode history = Histories("bob")[0];
			string replay = history["extraData"]["BattleLog"][0]["Result"]["Info"]["replay"].ToString();
			JsonNode uploaded = Ask("bob", "/replay", new Dictionary<string, string> { { "method", "download" }, { "key", replay } });
			// The replay key in bob's history downloads the uploaded match.
			Assert.NotEmpty(uploaded.ToString());

			Click("AssaultHistoryAttack/Replay");
			screen = RunUntilShown(POPUP + "PopupPause/Quit");
			Assert.StartsWith("scene PlayScene01", screen);
			Assert.Contains("Canvas/Play/Time/Text", screen);
			// A replay starts no campaign and costs no ticket: five bought, one used by the
			// campaign, four left.
			Assert.Equal(string.Empty, Kept("alice")["Arena2"]["CurrentArenaID"].ToString());
			Assert.Equal(4, Number(Kept("alice")["ArenaTicket"]));
			Click("PopupPause/Quit");
			screen = Screen();
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Contains("Canvas/MainMenuPanel/Mode/Content/Assault  image  button", screen);
			AssertClean();
		}
	}
}
