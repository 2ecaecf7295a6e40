using System;

using Facebook.Unity;

/// <summary>
/// Sign-in with Facebook, over the Facebook SDK. The SDK is ready once its initialisation has
/// completed (one update after Init, as the SDK's init callback comes). Sign-in itself is not part of
/// this build: a login is never granted, so Login reports a cancelled result (false) through
/// OnLoginResult on the next update, as the SDK's login callback would, and ID and Token stay those
/// of the SDK's current access token (none).
/// </summary>
public class JFacebookSdk
{
	/// <summary>
	/// Raised when a login ends: true and the access token when it was granted, false otherwise.
	/// </summary>
	public event Action<bool, object> OnLoginResult;

	#region Member
	private bool	m_IsInitStarted		= false;
	private bool	m_IsInitialized		= false;
	private bool	m_IsLoginPending	= false;
	private string	m_LoginScope		= string.Empty;
	#endregion

	public JFacebookSdk()
	{
	}

	#region Properties
	public bool IsReady
	{
		get { return m_IsInitialized; }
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
		m_IsInitStarted = true;
	}

	/// <summary>
	/// Asks for a login with the comma-separated read permissions in scope; the result comes through OnLoginResult.
	/// </summary>
	public void Login(string scope)
	{
		m_LoginScope		= scope ?? string.Empty;
		m_IsLoginPending	= true;
	}

	public void Logout()
	{
		m_IsLoginPending	= false;
		m_LoginScope		= string.Empty;
	}

	public void Update()
	{
		if (m_IsInitStarted && !m_IsInitialized)
		{
			m_IsInitialized = true;
		}

		if (m_IsLoginPending)
		{
			m_IsLoginPending = false;

			JCore.JLog.Log(1, "[JFacebookSdk] Login (" + m_LoginScope + ") cancelled: sign-in with Facebook is not available in this build");

			if (OnLoginResult != null)
			{
				OnLoginResult(false, null);
			}
		}
	}
	#endregion
}
