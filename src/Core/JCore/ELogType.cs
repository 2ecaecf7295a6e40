namespace JCore
{
	/// <summary>
	/// Log types of the UI panels. Written through JLog.Log.
	/// </summary>
	public enum ELogType
	{
		Error,
	}
}
