namespace JCore
{
	/// <summary>
	/// Log levels of the MOBA panels. Written through JLog.Log.
	/// </summary>
	public enum ELogLevel
	{
		LOG_LEVEL_ERROR,
	}
}
