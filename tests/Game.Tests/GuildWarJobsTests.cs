using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The guild war's jobs as a player plays them from the Player, against a guild whose players, and the
	// player's own guild mates, play through the stand-in's own requests.
	public class GuildWarJobsTests : PlayerJobTest
	{
		private const string REPORT = "Canvas/GuildWarPanel/TabWarReport/WarReport/";
		private const string BATTLEFIELD = "Canvas/GuildWarPanel/BattleField/";

		// The player at level 18, where the guild war opens, as the game's SaveProfile (cl_save) sends the level
		private void LevelUp(string userName)
		{
			// The level goes through /profile the way the game saves it, not through a guild
			// action.
			Ask(userName, "/profile", new Dictionary<string, string> { { "method", "cl_save" }, { "data", "{\"Level\":18}" } });
		}

		// Two guilds at war: the defender's guild (its leader with a hero on the assault's main node) registered first, then the
		// attacker's, whose other members join before
		private void War(string defender, string attacker, params string[] mates)
		{
			// The defender's hero is placed on node M before its guild exists; WinAs attacks that
			// node.
			Act(defender, "new_arena_set_defend_team", "{\"nodeID\":\"M\",\"hero\":\"h1\"}");
			// With no guildName, the guild shows under its leader's name, as "omar" and "alice" do
			// on the boards below.
			Act(defender, "guild_create", "{}");
			// An empty targetid registers the guild to wait; the attacker, registered second, is
			// matched with it.
			Assert.NotNull(Act(defender, "guild_war_start", "{\"targetid\":\"\"}"));
			// base.Act returns the whole answer here, so "guild" is read explicitly.
			string guild = Act(attacker, "guild_create", "{}")["guild"]["_id"].ToString();
			foreach (string mate in mates)
			{
				// The mates join before the attacker registers, so they are part of the war.
				Act(mate, "guild_join", "{\"guildName\":\"" + guild + "\"}");
			}
			Assert.NotNull(Act(attacker, "guild_war_start", "{\"targetid\":\"\"}"));
		}

		// An attack won through the stand-in's own requests: the attacker's hero h1 takes the defender's main node
		private void WinAs(string userName, int targetIndex)
		{
			Assert.NotNull(Act(userName, "guild_war_match_start", "{\"targetIndex\":" + targetIndex + ",\"heroTeamA\":\"h1\",\"heroTeamB\":\"\"}"));
			string mission = Act(userName, "guild_war_match_mission_start", "{\"targetNode\":\"M\",\"selectedHeros\":\"0\"}")["GWMissionData"]["ID"].ToString();
			// The attacker's hero ends at half HP and the defender's at 0, so the mission reports
			// a win.
			string result = "{\"mid\":\"" + mission + "\",\"mc\":[{\"Index\":0,\"HP\":0.5,\"Fury\":0.2}],\"npc\":[{\"Index\":0,\"HP\":0,\"Fury\":0}],\"num_def\":1}";
			Assert.Equal("win", Act(userName, "guild_war_match_mission_end", new JsonObject { { "result", result } }.ToJsonString())["GWMatchStatus"].ToString());
			Assert.NotNull(Act(userName, "guild_war_match_end", "{\"status\":true}"));
		}

		// The path of the row of a board that shows the name
		private static string Row(string screen, string board, string name)
		{
			foreach (string line in screen.Split('\n'))
			{
				// The board prefix keeps a name on the other guild's list from matching.
				if (line.StartsWith(board, StringComparison.Ordinal) && line.EndsWith("/Name  text \"" + name + "\"", StringComparison.Ordinal))
				{
					return line.Substring(0, line.IndexOf("/Name  text ", StringComparison.Ordinal));
				}
			}
			return null;
		}

		// A player without a guild is told to join one; the registration of the player's guild matches it with the guild waiting,
		// and the chat's gw_start closes its dialog and opens the report on the war; Retreat, confirmed, ends it for both guilds
		[Fact]
		public void RegisterMatchesTheGuildsAndRetreatEndsTheWar()
		{
			LevelUp("nina");
			Act("omar", "new_arena_set_defend_team", "{\"nodeID\":\"M\",\"hero\":\"h1\"}");
			Act("omar", "guild_create", "{\"guildName\":\"Owls\"}");
			// omar's guild is left waiting for an opponent.
			Act("omar", "guild_war_start", "{\"targetid\":\"\"}");
			LoginAs("nina");
			Click("Content/GuildWar");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "No Guild"), Screen());
			Click("Dialog1Button/Button_1");

			Click("Guild");
			Click("Top/Create");
			Click("Bot/Create");
			Click("HUDBack");
			Click("Content/GuildWar");
			// Registration costs 0 guild points.
			Assert.Contains(TextLine("Canvas/GuildWarPanel/TabWarReport/Registration/Cost", "Cost: 0 guild points"), Screen());
			Click("Registration/Register");
			// The match is made on nina's registration: omar's battle already names her guild as
			// side B.
			Assert.Equal("nina", Act("omar", "guild_war_battle_info", "{}")["GWBattle"]["History"]["nameB"].ToString());
			for (int i = 0; i < 100 && !Logged("gw_start"); i++)
			{
				Run("frames 1");
			}
			// A few frames more after gw_start before reading the screen.
			Run("frames 5");
			string screen = Screen();
			Assert.DoesNotContain(POPUP + "Dialog1Button", screen);
			Assert.Contains(TextLine(REPORT + "Team", "nina"), screen);
			Assert.Contains(TextLine(REPORT + "Enemy", "Owls"), screen);
			Assert.Contains(TextLine(REPORT + "ScrollEnemy/Grid/GuildWarEnemyMember/Name", "omar"), screen);
			Click("Info/Retreat");
			Assert.Contains(TextLine(POPUP + "Dialog2Buttons/Title", "Retreat"), Screen());
			Click("Dialog2Buttons/Button_2");
			Assert.Contains("Canvas/MainMenuPanel/Mode/Content/GuildWar", Screen());
			// After the retreat, omar's guild has no battle left.
			Assert.Null(Act("omar", "guild_war_battle_info", "{}"));
			AssertClean();
		}

		// The report lists both guilds' members, a guild mate's stars and attacks used; the mate's personal report shows the attack
		// won and the stars it took
		[Fact]
		public void WarReportShowsAMateAttackAndItsPersonalReport()
		{
			LevelUp("alice");
			War("omar", "alice", "pete");
			WinAs("pete", 0);
			LoginAs("alice");
			Click("Content/GuildWar");
			string screen = Screen();
			string pete = Row(screen, REPORT + "ScrollTeam/Grid/", "pete");
			Assert.Contains(TextLine(pete + "/Star/Value", "1"), screen);
			// One of the two attacks has been used.
			Assert.Contains(TextLine(pete + "/Turn/Value", "1/2"), screen);
			Assert.Contains(TextLine(Row(screen, REPORT + "ScrollTeam/Grid/", "alice") + "/Turn/Value", "0/2"), screen);
			Assert.Contains(TextLine(REPORT + "ScrollEnemy/Grid/GuildWarEnemyMember/Name", "omar"), screen);

			Click(pete + "/BG");
			screen = Screen();
			const string PERSONAL = POPUP + "PopupGuildWarPersonalReport/Board/Grid/1/";
			Assert.Contains(TextLine(PERSONAL + "Attacker/Name", "pete"), screen);
			Assert.Contains(TextLine(PERSONAL + "Defender/Name", "omar"), screen);
			Assert.Contains(TextLine(PERSONAL + "Star", "+1"), screen);
			// Only one attack, so there is no second row.
			Assert.DoesNotContain(POPUP + "PopupGuildWarPersonalReport/Board/Grid/2/Time", screen);
			AssertClean();
		}

		// An enemy member's Fight opens the popup of his defense, the force selection and the battlefield; a fury potion is paid and
		// kept, Retreat loses that attack; the next attack's node popup, Change and Go play the battle, won: the defender's stars taken
		[Fact]
		public void AttackUsesAnItemRetreatsThenWinsABattle()
		{
			LevelUp("alice");
			War("omar", "alice");
			LoginAs("alice");
			Click("Content/GuildWar");
			Click("GuildWarEnemyMember/Fight");
			Assert.Contains(TextLine(POPUP + "PopupGuildWarEnemyMember/Info/Name", "omar"), Screen());
			Click("Info/Fight");
			Click("Grid/SampleHeroV2#1");
			Click("Grid/SampleHeroV2#2");
			Click("Grid/SampleHeroV2#3");
			Click("Selection/Go");
			// Button_2 confirms the selection and opens the battlefield.
			Click("Dialog2Buttons/Button_2");
			Assert.Contains(BATTLEFIELD + "Time/Retreat", Screen());
			Click("A1/Team/1/SampleHeroV2");
			Click("FuryPotion/Use");
			// One fury potion is left after the use.
			Assert.Contains(TextLine(POPUP + "PopupAssaultItem/Board/FuryPotion/Amount", "1"), Screen());
			Click("PopupAssaultItem/Board/Exit");
			Click("Time/Retreat");
			Click("Dialog2Buttons/Button_2");
			// Retreating still uses up one of the two attacks.
			Assert.Contains(TextLine(REPORT + "ScrollTeam/Grid/GuildWarMyMember/Turn/Value", "1/2"), Screen());

			Click("GuildWarEnemyMember/Fight");
			Click("Info/Fight");
			Click("Selection/Go");
			Click("Dialog2Buttons/Button_2");
			// Node M of level 1 opens the fight popup.
			Click("BattleField/Levels/1/M");
			string screen = Screen();
			Assert.Contains(TextLine(POPUP + "PopupGuildWarFight/BG/Left/PowerBG/Name", "alice"), screen);
			Assert.Contains(TextLine(POPUP + "PopupGuildWarFight/BG/Right/PowerBG/Name", "omar"), screen);
			Click("BG/Left/Change");
			Assert.Contains("Canvas/TeamSelection2DPanel 4/Selection/Go", Screen());
			Click("Selection/Go");
			// The battle plays out over these frames.
			Run("frames 900");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "YOU WIN"), Screen());
			Click("Dialog1Button/Button_1");
			screen = Screen();
			Assert.Contains(TextLine(REPORT + "ScrollTeam/Grid/GuildWarMyMember/Star/Value", "1"), screen);
			Assert.Contains(TextLine(REPORT + "ScrollEnemy/Grid/GuildWarEnemyMember/Status", "Defeated"), screen);

			Assert.Equal(17, Number(Server.Services.Profile("anonymous:alice")["Diamond"]));
			JsonNode war = Act("alice", "guild_war_battle_info", "{}")["GWBattle"];
			// Log[0] is the retreat, recorded as lost; Log[1] is the win.
			Assert.Equal("lose", war["Log"][0]["status"].ToString());
			Assert.Equal("win", war["Log"][1]["status"].ToString());
			Assert.Equal(1, Number(war["History"]["LostStar"]));
			AssertClean();
		}

		// A war over is in both guilds' history, attack and defense, with the members' stars in its popup; the guild's board ranks its
		// members by their stars, and the leaderboard's guild war tab the guilds by their war points
		[Fact]
		public void HistoryAndBoardsShowAWarOver()
		{
			LevelUp("alice");
			War("omar", "alice", "pete");
			WinAs("pete", 0);
			// omar ends the war, so both guilds record it in their history.
			Assert.NotNull(Act("omar", "guild_war_end", "{}"));
			LoginAs("alice");
			Click("Content/GuildWar");
			Click("BG_Left/History");
			string screen = Screen();
			const string HISTORY = "Canvas/GuildWarPanel/TabHistory/Scroll/Grid/GuildWarHistory#";
			Assert.Contains(TextLine(HISTORY + "1/Name", "omar"), screen);
			Assert.Contains(TextLine(HISTORY + "1/Star", "Gained 1/1"), screen);
			Assert.Contains(TextLine(HISTORY + "1/Point", "Rank points +1"), screen);
			// Row 2 is the defense: no stars out of 3 lost.
			Assert.Contains(TextLine(HISTORY + "2/Star", "Defended 0/3"), screen);
			Click("GuildWarHistory#1/BG");
			screen = Screen();
			string pete = Row(screen, POPUP + "PopupGuildWarHistory/Board/Scroll/Grid/", "pete");
			Assert.Contains(TextLine(pete + "/Star", "1"), screen);
			Assert.Contains(TextLine(Row(screen, POPUP + "PopupGuildWarHistory/Board/Scroll/Grid/", "alice") + "/Star", "0"), screen);
			Click("PopupGuildWarHistory/Dim");

			Click("BG_Left/Leaderboard");
			screen = Screen();
			const string BOARD = "Canvas/GuildWarPanel/TabLeaderboard/Scroll/Grid/GuildWarMiniHistory#";
			// pete, with 1 star, ranks above alice with 0.
			Assert.Contains(TextLine(BOARD + "1/Name", "pete"), screen);
			Assert.Contains(TextLine(BOARD + "1/Star", "1"), screen);
			Assert.Contains(TextLine(BOARD + "2/Name", "alice"), screen);

			Click("HUDBack");
			Click("Leaderboard/Button");
			Click("Tabs/GuildWar");
			screen = Screen();
			const string GUILDS = POPUP + "PopupLeaderboard/Panel/Mid/Right/Scroll/Grid/LeaderboardItem#";
			// alice's guild is first, with 1 war point.
			Assert.Contains(TextLine(GUILDS + "1/NameBox/Name", "alice"), screen);
			Assert.Contains(TextLine(GUILDS + "1/Info_2/Text", "1"), screen);
			Assert.Contains(TextLine(GUILDS + "2/NameBox/Name", "omar"), screen);
			Assert.Contains(TextLine(POPUP + "PopupLeaderboard/Panel/Mid/Right/MyRank/Rank", "1"), screen);
			AssertClean();
		}
	}
}
