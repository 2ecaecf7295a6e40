namespace JCore
{
	/// <summary>
	/// Log channels of the UI panels. Written through JLog.Log.
	/// </summary>
	public enum ELogChannel
	{
		Developer,
	}
}
