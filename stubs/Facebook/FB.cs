// Stands in for the Facebook SDK for Unity: FB, the SDK's entry point (init, login with read permissions, logout).
using System;
using System.Collections.Generic;
using System.Text;

namespace Facebook.Unity
{
	/// <summary>
	/// The SDK's calls that the game makes. No Facebook app is reached: a login is granted for the Facebook
	/// user whose id the environment variable FACEBOOK_USER_ID names, with an access token derived from that id,
	/// and it is answered cancelled when the variable is not set. As the SDK's, the answers come on a later
	/// frame, through the SDK's own object in the scene (FacebookGameObject).
	/// </summary>
	public static class FB
	{
		public const string ENV_USER_ID = "FACEBOOK_USER_ID";

		private const int TOKEN_DAYS = 60;		// a long-lived token's life

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get
			{
				AccessToken token = AccessToken.CurrentAccessToken;
				return token != null && token.ExpirationTime > DateTime.UtcNow;
			}
		}

		public static void Init(InitDelegate onInitComplete)
		{
			FacebookGameObject.Post(delegate
			{
				IsInitialized = true;

				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		/// <summary>
		/// Logs in the user that FACEBOOK_USER_ID names, granting the permissions asked; the variable is read now.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LoginResult result;
			string userId = Environment.GetEnvironmentVariable(ENV_USER_ID);

			if (!IsInitialized)
			{
				result = LoginResult.Failed("FB.Init() has not completed");
			}
			else if (string.IsNullOrEmpty(userId))
			{
				result = LoginResult.Cancel();
			}
			else
			{
				List<string> granted = new List<string>(permissions ?? new string[0]);
				string tokenString = Convert.ToBase64String(Encoding.UTF8.GetBytes("facebook|" + userId));
				result = new LoginResult(new AccessToken(tokenString, userId, DateTime.UtcNow.AddDays(TOKEN_DAYS), granted));
			}

			FacebookGameObject.Post(delegate
			{
				if (result.AccessToken != null)
				{
					AccessToken.CurrentAccessToken = result.AccessToken;
				}

				if (callback != null)
				{
					callback(result);
				}
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}
	}
}
