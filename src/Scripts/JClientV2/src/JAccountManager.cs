namespace JClientV2
{
	/// <summary>
	/// The account logged in through JServerConnector: whether there is one, its social network
	/// and its user name there.
	/// </summary>
	public class JAccountManager
	{
		private static object				s_SingletonLock = new object();
		private static JAccountManager		s_Instance = null;

		private JAccountManager()
		{
		}

		public static JAccountManager GetInstance()
		{
			if (s_Instance == null)
			{
				lock (s_SingletonLock)
				{
					if (s_Instance == null)
					{
						s_Instance = new JAccountManager();
					}
				}
			}

			return s_Instance;
		}

		public bool IsLoggedIn()
		{
			return JServerConnector.GetInstance().GetState() == JServerConnector.JServerConnectorState.Connected;
		}

		public SNSType GetCurrentUserSnS()
		{
			return JServerConnector.GetInstance().UserCredentialType;
		}

		/// <summary>
		/// The user name of the current credential (the connector keeps it as "type:username").
		/// </summary>
		public string GetCurrentCredential()
		{
			string credential = JServerConnector.GetInstance().UserCredential;
			if (string.IsNullOrEmpty(credential))
			{
				return string.Empty;
			}

			int separator = credential.IndexOf(':');
			return (separator >= 0) ? credential.Substring(separator + 1) : credential;
		}
	}
}
