namespace JClientV2
{
	/// <summary>
	/// How a request to the game's server ended: None when the server answered (200), otherwise
	/// the failed HTTP status (408: no answer in time or unreachable, 401: not logged in, ...).
	/// It compares with the success value of each revision's error enum (JGMManagerClient.EErrorCode,
	/// JGMManagerClient.EGMError, JGMManagerClient.GMResponse.EGMResponse) and casts to the status.
	/// </summary>
	public struct JOnlineErrorCode
	{
		public static readonly JOnlineErrorCode None = new JOnlineErrorCode(0);

		private int m_Code;

		public JOnlineErrorCode(int code)
		{
			m_Code = code;
		}

		public static implicit operator JOnlineErrorCode(JGMManagerClient.EErrorCode code)
		{
			return new JOnlineErrorCode((int)code);
		}

		public static implicit operator JOnlineErrorCode(JGMManagerClient.EGMError code)
		{
			return new JOnlineErrorCode((int)code);
		}

		public static implicit operator JOnlineErrorCode(JGMManagerClient.GMResponse.EGMResponse code)
		{
			return new JOnlineErrorCode((int)code);
		}

		public static explicit operator int(JOnlineErrorCode code)
		{
			return code.m_Code;
		}

		public static bool operator ==(JOnlineErrorCode a, JOnlineErrorCode b)
		{
			return a.m_Code == b.m_Code;
		}

		public static bool operator !=(JOnlineErrorCode a, JOnlineErrorCode b)
		{
			return a.m_Code != b.m_Code;
		}
	}
}
