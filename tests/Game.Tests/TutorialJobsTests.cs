using System.Text.Json.Nodes;
using GameServer;
using Xunit;

namespace Game.Tests
{
	// The tutorial as a new account plays it from the Player: the server gives a new player the
	// profile of a new account (Tutorial 1, level 1, no hero).
	public class TutorialJobsTests : PlayerJobTest
	{
		private const string LEFT = "CanvasOnTop/BubbleTalk_Left(Clone)/";
		private const string RIGHT = "CanvasOnTop/BubbleTalk_Right(Clone)/";
		private const string STARTING_HERO = "Canvas/StartingHeroPanel/";

		public TutorialJobsTests() : base(GameServerHost.NEW_ACCOUNT_PROFILE)
		{
		}

		// The frames a player waits until the screen shows the text (the hook plays on between its talks)
		private string WaitFor(string text)
		{
			string screen = Screen();
			// This waits at most 60 rounds of 10 frames before the assert fails.
			for (int i = 0; i < 60 && !screen.Contains(text); i++)
			{
				Run("frames 10");
				screen = Screen();
			}
			Assert.Contains(text, screen);
			return screen;
		}

		// A talk of the hook: the enemy's line in the right bubble, the hero's answer in the left one, each clicked on
		private void Talk(string enemy, string hero)
		{
			WaitFor(TextLine(RIGHT + "Name", enemy));
			Click(RIGHT + "Dim");
			Assert.Contains(TextLine(LEFT + "Name", hero), Screen());
			Click(LEFT + "Dim");
		}

		// The first login plays the hook intro (PlaySceneIntro) through its three talks to its storyline, then the starting
		// hero is shown and Start gives it: the main menu shows, the server keeps the hero, and the next login goes to the
		// main menu, not to the hook again
		[Fact]
		public void NewAccountPlaysTheHookAndGetsTheStartingHero()
		{
			// Stored preferences are cleared so the run starts as a first login.
			UnityEngine.PlayerPrefs.DeleteAll();
			Player.Start();
			// This waits at most 200 frames for the login form.
			for (int i = 0; i < 20 && !Screen().Contains("Login_01/Username"); i++)
			{
				Run("frames 10");
			}
			Type("Login_01/Username", "newbie");
			Type("Login_01/Password", "secret");
			Click("Login_01/Login");
			Assert.StartsWith("scene PlaySceneIntro", Screen());

			// The three talks must come in this order, each enemy line before its answer.
			Talk("Iron Duelist", "Stone Warden");
			Talk("Blade Dancer", "Iron Duelist");
			Talk("Iron Duelist", "Stone Warden");
			string screen = WaitFor(STARTING_HERO + "Start");
			// The starting hero panel shows over the main menu scene. The server keeps no hero
			// until Start is clicked.
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Contains(TextLine(STARTING_HERO + "Name", "Dawn Knight"), screen);
			Assert.Empty((JsonArray)Server.Services.Profile("anonymous:newbie")["ListHero"]);

			Click(STARTING_HERO + "Start");
			screen = CloseDaily();
			Assert.Contains("Canvas/MainMenuPanel/Mode/Content/Campaign", screen);
			Assert.DoesNotContain(STARTING_HERO, screen);
			JsonObject kept = Server.Services.Profile("anonymous:newbie");
			JsonArray heroes = (JsonArray)kept["ListHero"];
			Assert.Single(heroes);
			Assert.Equal("h18", heroes[0]["_ID"].ToString());
			// Giving the hero leaves the kept Tutorial at 1.
			Assert.Equal(1, Number(kept["Tutorial"]));

			Click("HUDUser");
			Click("Logout");
			// The second login is not retyped. It must reach the main menu, not PlaySceneIntro
			// again.
			Click("Login_01/Login");
			screen = CloseDaily();
			Assert.Contains("Canvas/MainMenuPanel/Mode/Content/Campaign", screen);
			AssertClean();
		}
	}
}
