using System;
using System.Collections.Generic;

using Facebook.Unity;

/// <summary>
/// Sign-in with Facebook, over the Facebook SDK (FB). The SDK is ready once FB.Init has completed. A login
/// asks the SDK for the read permissions of its scope; its result is handed to OnLoginResult in Update (the
/// game's own tick, from JServerManager), and ID and Token are those of the SDK's current access token.
/// </summary>
public class JFacebookSdk
{
	/// <summary>
	/// Raised when a login ends: true and the access token when it was granted, false otherwise.
	/// </summary>
	public event Action<bool, object> OnLoginResult;

	#region Member
	private bool		m_IsLoginEnded		= false;
	private bool		m_IsLoginGranted	= false;
	private AccessToken	m_LoginToken		= null;
	#endregion

	public JFacebookSdk()
	{
	}

	#region Properties
	public bool IsReady
	{
		get { return FB.IsInitialized; }
	}

	public string ID
	{
		get
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			return token != null ? token.UserId : string.Empty;
		}
	}

	public string Token
	{
		get
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			return token != null ? token.TokenString : string.Empty;
		}
	}
	#endregion

	#region Public funcs
	public void Init()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(_OnInitComplete);
		}
	}

	/// <summary>
	/// Asks for a login with the comma-separated read permissions in scope; the result comes through OnLoginResult.
	/// </summary>
	public void Login(string scope)
	{
		if (!FB.IsInitialized)
		{
			JCore.JLog.Log(0, "[JFacebookSdk] Login before the SDK is ready");
			// A login before the SDK is ready still ends through Update like any other result, as
			// not granted.
			_EndLogin(false, null);
			return;
		}

		List<string> permissions = new List<string>();
		// A null scope counts as empty, and blank entries are dropped: "public_profile, ,email"
		// gives two permissions.
		foreach (string permission in (scope ?? string.Empty).Split(','))
		{
			if (permission.Trim() != string.Empty)
			{
				permissions.Add(permission.Trim());
			}
		}

		FB.LogInWithReadPermissions(permissions, _OnLoginComplete);
	}

	public void Logout()
	{
		// Drops a result not yet delivered, so no OnLoginResult follows this logout.
		m_IsLoginEnded	= false;
		m_LoginToken	= null;

		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
	}

	public void Update()
	{
		if (!m_IsLoginEnded)
		{
			return;
		}

		bool		isGranted	= m_IsLoginGranted;
		AccessToken	token		= m_LoginToken;

		// Cleared before raising, so a handler that logs in again never gets this result twice.
		m_IsLoginEnded	= false;
		m_LoginToken	= null;

		if (OnLoginResult != null)
		{
			OnLoginResult(isGranted, token);
		}
	}
	#endregion

	#region Private funcs
	private void _OnInitComplete()
	{
		JCore.JLog.Log(1, "[JFacebookSdk] SDK ready" + (FB.IsLoggedIn ? ", logged in as " + ID : string.Empty));
	}

	private void _OnLoginComplete(ILoginResult result)
	{
		// Granted only when the SDK also reports being logged in, not just when a token came back.
		if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || result.AccessToken == null || !FB.IsLoggedIn)
		{
			JCore.JLog.Log(1, "[JFacebookSdk] Login not granted: " + (result != null ? result.RawResult : "no result"));
			_EndLogin(false, null);
			return;
		}

		JCore.JLog.Log(1, "[JFacebookSdk] Logged in as " + result.AccessToken.UserId);
		_EndLogin(true, result.AccessToken);
	}

	private void _EndLogin(bool isGranted, AccessToken token)
	{
		// If two logins end before an Update, only the last result is delivered.
		m_IsLoginEnded		= true;
		m_IsLoginGranted	= isGranted;
		m_LoginToken		= token;
	}
	#endregion
}
