namespace JCore
{
	/// <summary>
	/// Log types of the test modes. Written through JLog.Log.
	/// </summary>
	public enum eLogType
	{
		WARNING,
	}
}
