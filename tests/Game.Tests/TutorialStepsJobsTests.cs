using System.Collections.Generic;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

namespace Game.Tests
{
	// The tutorial's guided steps (CTutorialManager's overlays and checkpoints) as a new account plays them
	// from the Player: the server gives a new player the profile of a new account, whose progress the stand-in's own requests
	// take to a saved checkpoint before the login, as the game's requests would have.
	public class TutorialStepsJobsTests : PlayerJobTest
	{
		private const string USER = "pupil";
		/// <summary>
		/// The two spaces are part of the name matched on screen, and a single space would not
		/// match.
		/// </summary>
		private const string CRUSADE_STEP = "CanvasOnTop/Step_TutCrusade  image";
		private const string PARTY = "h18,h1";	// the tutorial's party: the starting hero and the lottery step's
		private const string MOVE_STEP = "CanvasOnTop/Tut_Move  image";
		private const string TARGET_STEP = "CanvasOnTop/Tut_Target  image";

		public TutorialStepsJobsTests() : base(GameServerHost.NEW_ACCOUNT_PROFILE)
		{
		}

		private long KeptTutorial()
		{
			return Number(Kept(USER)["Tutorial"]);
		}

		// The nodes won (3 stars) through the stand-in's own campaign requests, by the party (its heroes' ids) when one is given
		private void WinNodes(string party, params string[] nodes)
		{
			foreach (string node in nodes)
			{
				Dictionary<string, string> begin = new Dictionary<string, string> { { "method", "campaign_begin" }, { "nodeId", node } };
				// With no party given, selectedHero is left out of the begin request.
				if (party != null)
				{
					begin["selectedHero"] = party;
				}
				// The match's _id ties the end request to this begin.
				JsonNode match = Ask(USER, "/match", begin);
				Ask(USER, "/match", new Dictionary<string, string> { { "method", "campaign_end" }, { "matchID", match["_id"].ToString() }, { "result", "1" }, { "star", "3" } });
			}
		}

		// The campaign's node played from the main menu, its party the heroes at those places of the team selection
		private void PlayNode(string node, string first, string second)
		{
			Click("Content/Campaign");
			Click(node);
			Click("CharacterParty/Btn_SetupParty");
			Click("Characters/Grid/" + first);
			Click("Characters/Grid/" + second);
			Click("TeamSelectionPanel/Go");
			Click("NodeInfoPanel/Go");
		}

		// A player who won the first node (past the battle steps) and reached the crusade's level at checkpoint 120000 logs in:
		// the main menu points at the crusade and saves checkpoint 130000, which the server keeps; the game quits there, and
		// once the player is past the artisan's level a new login resumes from it: the main menu saves the last checkpoint
		// by itself, the server ends the tutorial (Tutorial 0, IsTutorial false), and no step shows any more
		[Fact]
		public void TutorialResumesFromItsCheckpointToItsEnd()
		{
			// The first node is won without a party, which puts the account past the battle steps.
			WinNodes(null, "20001");
			// Level 13 is the crusade's level.
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "cl_save" }, { "data", "{\"Level\":13}" } });
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":120000}}]" } });

			// Preferences are cleared before each login so no client-side tutorial state carries
			// over.
			UnityEngine.PlayerPrefs.DeleteAll();
			string screen = LoginAs(USER);
			Assert.Contains(CRUSADE_STEP, screen);
			// The main menu moved the kept checkpoint from 120000 to 130000.
			Assert.Equal(130000, KeptTutorial());
			// The game is quit and the Player stopped, so the next login starts fresh.
			Run("quit");
			Player.Stop();

			// Level 16 is past the artisan's level.
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "cl_save" }, { "data", "{\"Level\":16}" } });
			screen = LoginAs(USER);
			Assert.DoesNotContain("CanvasOnTop/Step_", screen);
			Assert.Equal(0, KeptTutorial());
			Assert.False(JUserProfile.Instance.IsTutorial());

			Click("Content/Campaign");
			Assert.DoesNotContain("CanvasOnTop/Step_", Screen());
			AssertClean();
		}

		// The tutorial's guild level from play: a new account at the guild's checkpoint, 70005, 10 exp short of level 2 (UserProfileLevelInfo's
		// 100), is refused the guild; the second node won again (30 exp) raises it to level 2, which the level-up popup shows with the
		// next unlock; the main menu then points at the guild, which opens
		[Fact]
		public void WonNodeRaisesTheLevelThatOpensTheGuild()
		{
			// The starting hero is chosen first, then checkpoint 20000 and the tutorial draw give
			// h1, the second hero of PARTY.
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}}]" } });
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":20000}},{\"name\":\"lottery\",\"args\":{\"shopID\":\"401\"}}]" } });
			// Node 20001 is won twice, which leaves the account 10 exp short of level 2 at the
			// checkpoint below.
			WinNodes(PARTY, "20001", "20002", "20001");
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":70005}}]" } });

			UnityEngine.PlayerPrefs.DeleteAll();
			// Below level 2 the main menu shows no guild pointer.
			Assert.DoesNotContain("CanvasOnTop/Step_TutGuild1", LoginAs(USER));
			Click("Guild");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "Guilds are locked. <color=#FFFFFFFF>Unlocks at level 2</color>"), Screen());
			Click("Dialog0Button/Dim");
			PlayNode("Chap_1/Node_1", "1", "0");
			// Enough frames for the battle to end: 90 exp + 30 = 120 reaches level 2 at 100 with
			// 20 left, as asserted below.
			Run("frames 900");
			Assert.Contains(TextLine(POPUP + "PopupUpAcc/BG/TeamLvUpNext", "2"), Screen());
			Click("PopupUpAcc/BG/Exit");
			Click("PopupCampaignVictory/Quit");
			Click("HUDBack");
			// The guild pointer shows only after the level-up.
			Assert.Contains("CanvasOnTop/Step_TutGuild1", Screen());
			Click("Guild");
			Assert.Contains("Canvas/GuildsPanel/Top/Create", Screen());
			JsonObject kept = Kept(USER);
			Assert.Equal(2, Number(kept["Level"]));
			Assert.Equal(20, Number(kept["Exp"]));
			AssertClean();
		}

		// The tutorial's lottery step: a new account past its starting hero follows the main menu's pointer to the lottery, whose tutorial
		// draw saves checkpoint 20000 and gives the tutorial's second hero, the party of the first nodes
		[Fact]
		public void TutorialDrawGivesTheSecondHero()
		{
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}}]" } });

			UnityEngine.PlayerPrefs.DeleteAll();
			Assert.Contains("CanvasOnTop/Step_Tut01", LoginAs(USER));
			Click("Menu/Lottery");
			Assert.Contains("CanvasOnTop/Step_Tut02", Screen());
			Click("TicketLottery (0)/1/BUY1");
			// The tutorial draw is given 60 frames to resolve before the step and hero are read.
			Run("frames 60");
			string screen = Screen();
			Assert.Contains("CanvasOnTop/Step_Tut03", screen);
			Assert.Contains("\"Stone Warden\"", screen);
			Assert.Equal(20000, KeptTutorial());
			JsonArray heroes = (JsonArray)Kept(USER)["ListHero"];
			Assert.Contains(heroes, hero => hero["_ID"].ToString() == "h1");
			AssertClean();
		}

		// The tutorial's assault steps: past the first node, at the assault's level (checkpoint 90000, the name already changed), the main menu
		// points at the assault, whose panel finds a second player who set a defense team; the opponent's info, then the attack team
		// sent against him, which saves checkpoint 100000 on the server
		[Fact]
		public void TutorialAssaultAttacksASecondPlayersDefense()
		{
			// A second player needs a defense team for the assault panel to find. The hero, the
			// arena and the team are set in that order in one request.
			string defense = "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}},{\"name\":\"new_arena_init\",\"args\":{}},{\"name\":\"new_arena_set_defend_team\",\"args\":{\"nodeID\":\"M\",\"hero\":\"h18\"}}]";
			Ask("bob", "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", defense } });
			WinNodes(null, "20001");
			// The name is set before the login, since the assault step comes only with the name
			// already changed.
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}},{\"name\":\"set_name\",\"args\":{\"name\":\"Rookie\"}},{\"name\":\"tutorial\",\"args\":{\"step\":90000}}]" } });
			// Level 7 is the assault's level.
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "cl_save" }, { "data", "{\"Level\":7}" } });

			UnityEngine.PlayerPrefs.DeleteAll();
			Assert.Contains("CanvasOnTop/Step_TutAssault  image", LoginAs(USER));
			Click("Content/Assault");
			string screen = Screen();
			Assert.Contains("CanvasOnTop/Step_TutAssault0", screen);
			Assert.Contains(TextLine("Canvas/AssaultPanel/TabMain/Enemy/Enemies/0/Name", "bob"), screen);
			Click("Enemies/0");
			Assert.Contains("CanvasOnTop/Step_TutAssault1", Screen());
			Click("Info/Fight");
			Click("PopupChangeCurrency/Board/Buy");
			Click("Grid/SampleHeroV2");
			Click("Selection/Go");
			Assert.Contains("Canvas/AssaultPanel/BattleField/Levels/1/M", Screen());
			Assert.Equal(100000, KeptTutorial());
			AssertClean();
		}

		// The tutorial's skill-up steps: past the third node (chapter 1, node 20004 open), the guild made (checkpoint 80000) and at the
		// skill-up's level, the main menu points at the heroes, the campaign's pointer back to it, then the heroes, the hero's
		// skill tab and its skill; the skill raised saves checkpoint 90000 and the hero's skill level on the server
		[Fact]
		public void TutorialSkillUpRaisesASkill()
		{
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}}]" } });
			WinNodes(null, "20001", "20002", "20003");
			// The guild is made and checkpoint 80000 saved in one request.
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"guild_create\",\"args\":{\"guildName\":\"\",\"extra\":\"{}\"}},{\"name\":\"tutorial\",\"args\":{\"step\":80000}}]" } });
			// Level 3 is the skill-up's level.
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "cl_save" }, { "data", "{\"Level\":3}" } });

			UnityEngine.PlayerPrefs.DeleteAll();
			Assert.Contains("CanvasOnTop/Step_TutSkillUp2", LoginAs(USER));
			Click("Content/Campaign");
			Assert.Contains("CanvasOnTop/Step_TutSkillUp1", Screen());
			Click("HUDBack");
			Assert.Contains("CanvasOnTop/Step_TutSkillUp2", Screen());
			Click("Heroes");
			Assert.Contains("CanvasOnTop/Step_TutSkillUp3", Screen());
			Click("Scroll/Grid/0");
			Assert.Contains("CanvasOnTop/Step_TutSkillUp4", Screen());
			Click("TabBar/SKILL");
			Assert.Contains("CanvasOnTop/Step_TutSkillUp5", Screen());
			Click("Skill_1/UpSkill_img");
			Assert.Contains(TextLine("Canvas/HeroInfoPanel/Board_Skill/SkillSlot/Skill_1/SkillLevel", "Level: 1"), Screen());
			Click("HUDBack");
			Assert.Equal(90000, KeptTutorial());
			Assert.Equal(1, Number(Kept(USER)["ListHero"][0]["SkillUltimate"]));
			AssertClean();
		}

		// The tutorial's move step: a new account with the tutorial's two heroes (the lottery's tutorial draw), past the first node and the
		// sword, puts both in its party and plays the second node; in its second piece the creep c6 goes for the second hero, h1,
		// and the battle waits on Tut_Move until the player swipes that hero away (the other hero's swipe is refused), then goes
		// on to its victory, checkpoint 50000
		[Fact]
		public void TutorialMoveStepWaitsForTheSwipe()
		{
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}}]" } });
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":20000}},{\"name\":\"lottery\",\"args\":{\"shopID\":\"401\"}}]" } });
			WinNodes(PARTY, "20001");
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":40000}}]" } });

			UnityEngine.PlayerPrefs.DeleteAll();
			LoginAs(USER);
			// The first two grid places hold the tutorial's two heroes.
			PlayNode("Chap_1/Node_1", "1", "0");
			Run("frames 400");
			Assert.Contains(MOVE_STEP, Screen());

			// Swiping h18 is refused, and the step stays on screen.
			Run("swipe Character/h18 -120,-30");
			Assert.Contains(MOVE_STEP, Screen());
			Run("swipe Character/h1 -120,-30");
			Assert.DoesNotContain(MOVE_STEP, Screen());
			Run("frames 500");
			Assert.Contains("PopupCampaignVictory/Quit", Screen());
			Assert.Equal(50000, KeptTutorial());
			AssertClean();
		}

		// The tutorial's hero unlock steps: at checkpoint 80000 (the guild made, the tutorial's two heroes) past node 20007, node 20008 won
		// opens 20009; the victory popup, the campaign, the main menu and the lottery point on to the diamond draw (its ten draws
		// are refused, too few diamonds), which gives a third hero that the server keeps, and the pointers stop
		[Fact]
		public void TutorialUnlockHeroDrawGivesAThirdHero()
		{
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}}]" } });
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":20000}},{\"name\":\"lottery\",\"args\":{\"shopID\":\"401\"}}]" } });
			// Seven nodes won leave 20008 as the node to play next.
			WinNodes(PARTY, "20001", "20002", "20003", "20004", "20005", "20006", "20007");
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"guild_create\",\"args\":{\"guildName\":\"\",\"extra\":\"{}\"}},{\"name\":\"tutorial\",\"args\":{\"step\":80000}}]" } });

			UnityEngine.PlayerPrefs.DeleteAll();
			Assert.DoesNotContain("CanvasOnTop/Step_", LoginAs(USER));
			PlayNode("Chap_2/Node_3", "0", "1");
			Run("frames 1500");
			Assert.Contains("CanvasOnTop/Step_TutUnlockHero0", Screen());
			Click("PopupCampaignVictory/Quit");
			Assert.Contains("CanvasOnTop/Step_TutUnlockHero1", Screen());
			Click("HUDBack");
			Assert.Contains("CanvasOnTop/Step_TutUnlockHero2", Screen());
			Click("Menu/Lottery");
			Assert.Contains("CanvasOnTop/Step_TutUnlockHero3", Screen());
			// The ten-draw is refused for too few diamonds before the single draw gives the third
			// hero.
			Click("TicketLottery (1)/10/BUY10");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "You do not have enough money."), Screen());
			Click("Dialog0Button/Dim");
			Click("TicketLottery (1)/1/BUY1");
			Run("frames 60");
			string screen = Screen();
			Assert.Contains("\"Frost Oracle\"", screen);
			Assert.DoesNotContain("CanvasOnTop/Step_", screen);
			JsonArray heroes = (JsonArray)Kept(USER)["ListHero"];
			Assert.Equal(3, heroes.Count);
			Assert.Contains(heroes, hero => hero["_ID"].ToString() == "h4");
			// The single draw leaves 10 diamonds.
			Assert.Equal(10, Number(Kept(USER)["Diamond"]));
			Click("PopupLotteryItem/Character/ConfirmHero");
			Click("PopupLotteryItem/Confirm");
			Click("HUDBack");
			Assert.DoesNotContain("CanvasOnTop/Step_", Screen());
			AssertClean();
		}

		// The tutorial's target step: past the second node (50000), the third node's second piece holds the creep c5 behind c6, and the
		// battle waits on Tut_Target until the hero ahead, h1, is swiped onto c5 (the other hero's swipe and a swipe onto the
		// ground are refused); the node is then won, checkpoint 60000
		[Fact]
		public void TutorialTargetStepWaitsForTheSwipe()
		{
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"choose_started_hero\",\"args\":{\"choice\":\"h18\"}}]" } });
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":20000}},{\"name\":\"lottery\",\"args\":{\"shopID\":\"401\"}}]" } });
			WinNodes(PARTY, "20001", "20002");
			Ask(USER, "/profile", new Dictionary<string, string> { { "method", "action" }, { "data", "[{\"name\":\"tutorial\",\"args\":{\"step\":50000}}]" } });

			UnityEngine.PlayerPrefs.DeleteAll();
			LoginAs(USER);
			PlayNode("Chap_1/Node_2", "1", "0");
			Run("frames 500");
			Assert.Contains(TARGET_STEP, Screen());

			// Both wrong swipes are made before the check, so the step must survive each of them.
			Run("swipe Character/h18 Character/c5");
			Run("swipe Character/h1 40,-40");
			Assert.Contains(TARGET_STEP, Screen());
			Run("swipe Character/h1 Character/c5");
			Assert.DoesNotContain(TARGET_STEP, Screen());
			Run("frames 900");
			Assert.Contains("PopupCampaignVictory/Quit", Screen());
			Assert.Equal(60000, KeptTutorial());
			AssertClean();
		}
	}
}
