// Stands in for the Facebook SDK for Unity: LoginResult, what a login answers (ILoginResult).
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
	/// <summary>
	/// A granted login (its access token), a cancelled one or a failed one (its error). ResultDictionary holds the
	/// fields the SDK's native side reports, and RawResult their JSON text.
	/// </summary>
	internal class LoginResult : ILoginResult
	{
		public LoginResult(AccessToken accessToken)
		{
			AccessToken = accessToken;

			Dictionary<string, object> result = new Dictionary<string, object>();
			result["user_id"] = accessToken.UserId;
			result["access_token"] = accessToken.TokenString;
			result["expiration_timestamp"] = new System.DateTimeOffset(accessToken.ExpirationTime).ToUnixTimeSeconds();
			result["permissions"] = string.Join(",", accessToken.Permissions);
			_SetResult(result);
		}

		private LoginResult(bool isCancelled, string error)
		{
			Cancelled = isCancelled;
			Error = error;

			Dictionary<string, object> result = new Dictionary<string, object>();
			if (isCancelled)
			{
				result["cancelled"] = true;
			}
			if (error != null)
			{
				result["error"] = error;
			}
			_SetResult(result);
		}

		public static LoginResult Cancel()
		{
			return new LoginResult(true, null);
		}

		public static LoginResult Failed(string error)
		{
			return new LoginResult(false, error);
		}

		public AccessToken AccessToken { get; private set; }

		public string Error { get; private set; }

		public bool Cancelled { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }

		public string RawResult { get; private set; }

		// A login brings no picture
		public UnityEngine.Texture Texture
		{
			get { return null; }
		}

		private void _SetResult(Dictionary<string, object> result)
		{
			ResultDictionary = result;
			RawResult = JsonSerializer.Serialize(result);
		}
	}
}
