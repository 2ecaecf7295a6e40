namespace JCore
{
	/// <summary>
	/// Debug channels by game feature. Written through JLog.Log.
	/// </summary>
	public enum EDebug
	{
		Guild,
	}
}
