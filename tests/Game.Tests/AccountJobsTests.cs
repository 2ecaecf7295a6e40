using System;
using Xunit;

namespace Game.Tests
{
	// The start-up and account jobs (A1, A2, A4 to A8 of the inventory) as a player plays them from the Player.
	public class AccountJobsTests : PlayerJobTest
	{
		private const string LOGIN_POPUP = "Canvas/LoginPanel/Login_01/LoginPopup";
		private const string HUD_NAME = HUD + "TopBar/Information/HUDUser/Name";

		// Start with no login kept opens the login types; the guest login makes an account and keeps it, so the
		// next start's Start logs that guest in again
		[Fact]
		public void GuestLoginIsKeptForTheNextStart()
		{
			Player.Start();
			Assert.DoesNotContain(LOGIN_POPUP, Screen());
			UnityEngine.PlayerPrefs.DeleteAll();

			Click("Login_01/Start");
			Assert.Contains(LOGIN_POPUP + "/LoginTypeMode/TypeGuest  image  button", Screen());
			Click("TypeGuest");
			string screen = Screen();
			Assert.StartsWith("scene MainMenuScene", screen);
			string guest = TextAt(screen, HUD_NAME);
			Assert.NotNull(Server.Services.Profile("anonymous:" + guest));
			Run("quit");
			Player.Stop();

			Player.Start();
			Click("Login_01/Start");
			screen = Screen();
			Assert.StartsWith("scene MainMenuScene", screen);
			Assert.Equal(guest, TextAt(screen, HUD_NAME));
			AssertClean();
		}

		// TypeFB: without a Facebook user the SDK cancels and the panel shows the code's dialog; with one, the game logs in
		// through the server, which keeps a player for that Facebook id
		[Fact]
		public void FacebookLoginIsCancelledWithoutAUserAndLogsInWithOne()
		{
			string saved = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
			try
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);
				Player.Start();
				UnityEngine.PlayerPrefs.DeleteAll();
				Click("Login_01/Start");
				Click("TypeFB");
				string screen = Screen();
				Assert.StartsWith("scene StartingupScene", screen);
				Assert.Contains(TextLine(POPUP + "Dialog1Button/Content", "Failed to deal with Facebook!"), screen);
				Click("Dialog1Button/Button_1");

				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "1001");
				Click("TypeFB");
				screen = Screen();
				Assert.StartsWith("scene MainMenuScene", screen);
				Assert.Contains(TextLine(HUD_NAME, "1001"), screen);
				Assert.Equal("1001", Server.Services.Profile("facebook:1001")["Name"].ToString());
				AssertClean();
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", saved);
			}
		}
	}
}
