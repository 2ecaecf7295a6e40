using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The assault's jobs (I1, I2, I3 and I8 of the inventory) as a player plays them from the Player, against a second player,
	// bob, who sets his defense through the stand-in's own requests.
	public class AssaultJobsTests : PlayerJobTest
	{
		private JsonObject Kept(string userName)
		{
			return Server.Services.Profile("anonymous:" + userName);
		}

		// A second player's defense through the stand-in's own requests, as the game sends them: the login, the first opening of
		// the assault (the first league's last place) and a team set on one defense node
		private void DefendAs(string userName, string nodeID, string team)
		{
			string answer = Server.Services.Answer("/auth", new Dictionary<string, string> { { "type", "anonymous" }, { "userName", userName }, { "pass", "secret" } });
			string token = JsonNode.Parse(answer)["d"].ToString();
			string actions = "[{\"name\":\"new_arena_init\",\"args\":{}},{\"name\":\"new_arena_set_defend_team\",\"args\":{\"nodeID\":\"" + nodeID + "\",\"hero\":\"" + team + "\"}}]";
			answer = Server.Services.Answer("/profile", new Dictionary<string, string> { { "token", token }, { "method", "action" }, { "data", actions } });
			Assert.Equal(0, Number(JsonNode.Parse(answer)["e"]));
		}

		// The team kept on a defense node of the player's Arena2
		private string DefenseTeam(string userName, string nodeID)
		{
			foreach (JsonNode node in (JsonArray)Kept(userName)["Arena2"]["ListDefenseNode"])
			{
				if (node["_Node"].ToString() == nodeID)
				{
					return node["CharacterIDs"]?.ToString() ?? string.Empty;
				}
			}
			return null;
		}

		// I1 and I2: bob, who set a defense, is among the opponents with his rank; the own defense node's popup edits its team,
		// Go with a team not full asks first, and the team is kept by the server and shown on the node
		[Fact]
		public void OpponentsShowTheDefenderAndTheOwnNodeKeepsTheTeamEdited()
		{
			UnityEngine.PlayerPrefs.DeleteAll();
			DefendAs("bob", "M", "h1");
			LoginAs("alice");
			Click("Content/Assault");
			string screen = Screen();
			const string ENEMY = "Canvas/AssaultPanel/TabMain/Enemy/Enemies/0/";
			Assert.Contains(TextLine(ENEMY + "Name", "bob"), screen);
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
			Assert.Equal(string.Empty, DefenseTeam("alice", "D1"));
			Click("Dialog2Buttons/Button_2");
			Assert.Equal("h3", DefenseTeam("alice", "D1"));
			Assert.Equal("h1", DefenseTeam("bob", "M"));

			Click("Nodes/D1");
			Assert.Contains(MY_NODE + "Team/1/SampleHeroV2/Avatar  image h3", Screen());
			AssertClean();
		}

		// I3 and I8: an opponent's info shows his outpost and a node his team; Fight with no ticket opens the exchange popup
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
	}
}
