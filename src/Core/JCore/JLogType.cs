namespace JCore
{
	/// <summary>
	/// Log types of the network layer. Written through JLog.Log.
	/// </summary>
	public enum JLogType
	{
		JE_Server,
		JE_Client,
		JE_Error,
	}
}
