namespace JCore
{
	/// <summary>
	/// Log types of the character controllers. Written through JLog.Log.
	/// </summary>
	public enum LogType
	{
		Normal,
		GameLogic,
	}
}
