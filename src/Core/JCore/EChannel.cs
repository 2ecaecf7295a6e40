namespace JCore
{
	/// <summary>
	/// Log channels of the game modes. Written through JLog.Log.
	/// </summary>
	public enum EChannel
	{
		JNetwork,
		Error,
	}
}
