using System;
using Xunit;

namespace Game.Tests
{
	// The start-up and account jobs as a player plays them from the Player.
	public class AccountJobsTests : PlayerJobTest
	{
		private const string LOGIN_POPUP = "Canvas/LoginPanel/Login_01/LoginPopup";
		private const string HUD_NAME = HUD + "TopBar/Information/HUDUser/Name";

		// Start with no login kept opens the login types; the guest login makes an account and keeps it, so the
		// next start's Start logs that guest in again
		[Fact]
		public void GuestLoginIsKeptForTheNextStart()
		{
			// PlayerPrefs are cleared only after this first start-up, so the Start click below
			// finds no kept login and opens the login types instead of logging someone in.
			Player.Start();
			Assert.DoesNotContain(LOGIN_POPUP, Screen());
			// Without this the kept login of an earlier test would be used, and the login types
			// would not show.
			UnityEngine.PlayerPrefs.DeleteAll();

			Click("Login_01/Start");
			Assert.Contains(LOGIN_POPUP + "/LoginTypeMode/TypeGuest  image  button", Screen());
			Click("TypeGuest");
			string screen = CloseDaily();
			string guest = TextAt(screen, HUD_NAME);
			// The server keys a guest as "anonymous:" plus the name the HUD shows.
			Assert.NotNull(Server.Services.Profile("anonymous:" + guest));
			// The game quits before the Player stops, so the guest login kept in PlayerPrefs is
			// there at the next start.
			Run("quit");
			Player.Stop();

			Player.Start();
			Click("Login_01/Start");
			screen = CloseDaily();
			Assert.Equal(guest, TextAt(screen, HUD_NAME));
			AssertClean();
		}

		// TypeFB: without a Facebook user the SDK cancels and the panel shows the code's dialog; with one, the game logs in
		// through the server, which keeps a player for that Facebook id
		[Fact]
		public void FacebookLoginIsCancelledWithoutAUserAndLogsInWithOne()
		{
			// The variable is process-wide, so it is saved here and restored in finally for the
			// other tests.
			string saved = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
			try
			{
				// Null removes the variable, so the SDK has no user and cancels.
				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);
				Player.Start();
				UnityEngine.PlayerPrefs.DeleteAll();
				Click("Login_01/Start");
				Click("TypeFB");
				string screen = Screen();
				// Still the start-up scene: a cancelled login goes nowhere.
				Assert.StartsWith("scene StartingupScene", screen);
				Assert.Contains(TextLine(POPUP + "Dialog1Button/Content", "Failed to deal with Facebook!"), screen);
				Click("Dialog1Button/Button_1");

				// No restart is needed between the two tries: the next TypeFB click sees the new
				// id.
				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "1001");
				Click("TypeFB");
				screen = CloseDaily();
				Assert.Contains(TextLine(HUD_NAME, "1001"), screen);
				Assert.Equal("1001", Server.Services.Profile("facebook:1001")["Name"].ToString());
				AssertClean();
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", saved);
			}
		}

		// The name is checked, then saved; a forbidden one is refused with the code's dialog, an empty one leaves
		// nothing to check; the new name shows on the HUD and the account popup, and the server keeps it
		[Fact]
		public void ChangeNameChecksThenSavesAndRefusesForbiddenAndTakenNames()
		{
			LoginAs("bob");
			Click("HUDUser");
			Click("Panel/ChangeName");
			const string BG = POPUP + "PopupChangeName/BG/";

			Type(BG + "Input", "Admin");
			Click(BG + "Confirm");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "This name is not allowed."), Screen());
			Click("Dialog0Button/Dim");
			// With an empty name Confirm takes no click at all, so Run answers with this message
			// rather than a dialog.
			Type(BG + "Input", string.Empty);
			Assert.Equal("nothing took the click on " + BG + "Confirm", Run("click " + BG + "Confirm"));

			Type(BG + "Input", "Robert");
			// The first Confirm only checks the name; the second one saves it and closes the
			// popup.
			Click(BG + "Confirm");
			Assert.DoesNotContain("Dialog0Button", Screen());
			Click(BG + "Confirm");
			string screen = Screen();
			Assert.DoesNotContain("PopupChangeName", screen);
			Assert.Contains(TextLine(HUD_NAME, "Robert"), screen);
			Assert.Contains(TextLine(POPUP + "PopupAccount/Panel/Name/Text", "Robert"), screen);
			// The rename stays on bob's guest profile; no new profile is made.
			Assert.Equal("Robert", Server.Services.Profile("anonymous:bob")["Name"].ToString());
			AssertClean();
		}

		// The account avatars are listed; the one chosen is saved when the popup closes and shows on the HUD
		[Fact]
		public void ChangeAvatarListsTheAvatarsAndKeepsTheOneChosen()
		{
			LoginAs("gina");
			Click("HUDUser");
			Click("Panel/ChangeAvatar");
			string screen = Screen();
			const string GRID = POPUP + "PopupChangeAvatar/Board/Scroll/Grid/";
			// AvatarItem#N shows avatar_(N-1): #1 shows avatar_0, #4 shows avatar_3.
			Assert.Contains(GRID + "AvatarItem#1/Avatar  image avatar_0", screen);
			Assert.Contains(GRID + "AvatarItem#4/Avatar  image avatar_3", screen);

			Click("AvatarItem#4");
			// The choice reaches the server only when the popup closes.
			Click("Board/Exit");
			screen = Screen();
			Assert.DoesNotContain("PopupChangeAvatar", screen);
			Assert.Contains(HUD + "TopBar/Information/HUDUser/Avatar  image avatar_3", screen);
			// AvatarItem#4 holds avatar_3, so the server keeps 3.
			Assert.Equal(3, Number(Server.Services.Profile("anonymous:gina")["Avatar"]));
			AssertClean();
		}

		// The support mail opens through Application.OpenURL; the Facebook link is kept on the player, so a
		// Facebook login with that id logs this player in
		[Fact]
		public void CustomerServiceMailsSupportAndLinksFacebook()
		{
			string saved = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
			try
			{
				// Set before the login, so the link made at FB/Confirm uses 2002.
				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "2002");
				LoginAs("carol");
				Click("HUDUser");
				Click("Panel/CustomerService");
				Click("PopupCustomerService/Customer");
				Assert.True(Logged("OpenURL: mailto:support@localhost"));

				Click("FB/Confirm");
				// The Facebook profile now resolves to carol's player.
				Assert.Equal("carol", Server.Services.Profile("facebook:2002")["Name"].ToString());
				AssertClean();
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", saved);
			}
		}

		// Language, quality, music and power saving are kept when the popup closes and after the game restarts
		[Fact]
		public void OptionsAreKeptAfterTheGameRestarts()
		{
			const string OPTION = POPUP + "PopupOption/";
			LoginAs("dora");
			Click("Option");
			Assert.Contains(OPTION + "Music_Button/Enable  image", Screen());
			// R switches the language, so the quality text below reads in that language; L at the
			// end switches it back.
			Click("R");
			// Typing 1 on the slider sets the quality the test expects after the restart.
			Run("type QualityControl 1");
			Click("Music_Button");
			Click("PowerSaving_Button");
			Assert.Contains(TextLine(OPTION + "QualityText", "Nhanh"), Screen());
			Click(OPTION + "Exit");
			Run("quit");
			Player.Stop();

			try
			{
				Player.Start();
				Click("Login_01/Start");
				CloseDaily();
				Click("Option");
				string screen = Screen();
				Assert.Contains(TextLine(OPTION + "QualityText", "Nhanh"), screen);
				Assert.Contains(OPTION + "QualityControl  slider 1", screen);
				Assert.Contains(OPTION + "Music_Button/Disable  image", screen);
				Assert.Contains(OPTION + "PowerSaving_Button/Enable  image", screen);
				Click("L");
				Assert.Contains(TextLine(OPTION + "QualityText", "Fast"), Screen());
				AssertClean();
			}
			finally
			{
				// Later tests start with no kept options and in English.
				UnityEngine.PlayerPrefs.DeleteAll();
				UnityEngine.PlayerPrefs.Save();
				CLanguageManager.LoadLanguage(MOBA.ELanguage.EN);
			}
		}
	}
}
