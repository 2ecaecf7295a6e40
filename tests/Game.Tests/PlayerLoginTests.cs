using System;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
	// The start as a player sees it: the Player's own commands (type, click, screen) against the game's server stand-in.
	public class PlayerLoginTests : PlayerJobTest
	{
		private const string LOGIN_BUTTON = "Canvas/LoginPanel/Login_01/Login";
		private const string USERNAME = "Canvas/LoginPanel/Login_01/Username";
		private const string PASSWORD = "Canvas/LoginPanel/Login_01/Password";
		private const string DIALOG = "CanvasOnTop/Popup/Dialog1Button";
		private const string HUD_USER = "CanvasOnTop/HUD/TopBar/Information/HUDUser";
		private const string CONSUMABLES = "CanvasOnTop/HUD/TopBar/Information/Consumables";
		private const string ACCOUNT = "CanvasOnTop/Popup/PopupAccount/Panel";

		// The player's profile as the stand-in keeps it (its data file, whose comments JSON skips).
		private static JsonElement StandInProfile()
		{
			string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", GameServer.GameServerHost.PAST_TUTORIAL_PROFILE + ".json"));
			JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };
			// Clone gives an element that does not depend on the parsed document.
			return JsonDocument.Parse(text, options).RootElement.Clone();
		}


		// The login panel of the first scene, with the user name and the password typed in
		private string StartAndType(string password)
		{
			Player.Start();
			string screen = Run("screen");
			Assert.StartsWith("scene StartingupScene", screen);
			Assert.Contains(USERNAME + "  image  input", screen);
			Assert.Contains(PASSWORD + "  image  input", screen);
			Assert.Contains(LOGIN_BUTTON + "  image  button", screen);

			// The echo has to match exactly, quotes around the text included.
			Assert.Equal("typed \"tester\" into " + USERNAME, Run("type " + USERNAME + " tester"));
			Assert.Equal("typed \"" + password + "\" into " + PASSWORD, Run("type " + PASSWORD + " " + password));
			return screen;
		}

		[Fact]
		public void LoginWithoutPasswordIsRefusedAndLoginReachesTheMainMenu()
		{
			// A login with the password left empty is refused by the panel itself, with a dialog
			StartAndType(string.Empty);
			Assert.Equal("clicked " + LOGIN_BUTTON, Run("click " + LOGIN_BUTTON));
			string screen = Run("screen");
			Assert.StartsWith("scene StartingupScene", screen);
			Assert.Contains(TextLine(DIALOG + "/Title", "Error"), screen);
			Assert.Contains(TextLine(DIALOG + "/Content", "Empty Username or Pass!"), screen);
			// A short path is enough; the answer names the full path.
			Assert.Equal("clicked " + DIALOG + "/Button_1", Run("click Dialog1Button/Button_1"));
			Assert.DoesNotContain(DIALOG, Run("screen"));

			// With a password the server logs the player in and the main menu takes the place of the login panel
			Run("type " + PASSWORD + " secret");
			Assert.Equal("clicked " + LOGIN_BUTTON, Run("click Login_01/Login"));
			screen = Run("screen");
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Contains("Canvas/MainMenuPanel/Mode/Content/Campaign  image  button", screen);
			Assert.Contains("Canvas/MainMenuPanel/Leaderboard/Button  image  button", screen);
			Assert.DoesNotContain("LoginPanel", screen);

			Assert.Equal("bye", Run("quit"));
			Assert.True(Player.IsQuit);
		}

		// CHUDPanel.SetActiveTopBar reads the VIP level below the player's (GetVIPInfo(_VIP - 1)): the game's VIP levels
		// start at 1, and the stand-in's Data/ProfilePastTutorial.json gives "_VIP": 0, so the HUD's OnEnter stops on a null VIP
		// info. With "_VIP": 1 there this test passes.
		[Fact]
		public void MainMenuHUDShowsTheProfileAndLogoutReturnsToTheLoginPanel()
		{
			StartAndType("secret");
			Assert.Equal("clicked " + LOGIN_BUTTON, Run("click Login_01/Login"));
			// The daily popup shows at this first login and covers the HUD until it is closed.
			Assert.Equal("clicked CanvasOnTop/Popup/PopupDaily/Board/Exit", Run("click PopupDaily/Board/Exit"));
			string screen = Run("screen");
			JsonElement profile = StandInProfile();
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Contains(HUD_USER + "  image  button", screen);
			Assert.Contains(TextLine(HUD_USER + "/Name", "tester"), screen);
			Assert.Contains(TextLine(HUD_USER + "/Level/Text", profile.GetProperty("Level").GetInt32().ToString()), screen);
			Assert.Contains(TextLine(CONSUMABLES + "/Coin/Text", profile.GetProperty("Gold").GetInt32().ToString()), screen);
			Assert.Contains(TextLine(CONSUMABLES + "/Diamond/Text", profile.GetProperty("Diamond").GetInt32().ToString()), screen);
			int energy = profile.GetProperty("Energy").GetProperty("Quantity").GetInt32();
			// The energy count comes inside a colour tag and is followed by a slash, so the search
			// starts at the energy text.
			Assert.Contains(">" + energy + "</color>/", screen.Substring(screen.IndexOf(CONSUMABLES + "/Energy/Text")));

			// The HUD's user button opens the account popup
			Assert.Equal("clicked " + HUD_USER, Run("click HUDUser"));
			screen = Run("screen");
			Assert.Contains(TextLine(ACCOUNT + "/Name/Text", "tester"), screen);
			Assert.Contains(ACCOUNT + "/Logout  image  button", screen);

			// Its Logout goes back to the login panel
			Assert.Equal("clicked " + ACCOUNT + "/Logout", Run("click Logout"));
			screen = Run("screen");
			Assert.StartsWith("scene StartingupScene", screen);
			Assert.Contains(LOGIN_BUTTON + "  image  button", screen);
			Assert.DoesNotContain("CanvasOnTop/HUD", screen);
			Assert.DoesNotContain("PopupAccount", screen);

			// A new login, as another player, reaches the main menu again with that player's profile
			Run("type " + USERNAME + " other");
			Run("type " + PASSWORD + " secret");
			Assert.Equal("clicked " + LOGIN_BUTTON, Run("click Login_01/Login"));
			screen = Run("screen");
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Contains(TextLine(HUD_USER + "/Name", "other"), screen);
		}
	}
}
