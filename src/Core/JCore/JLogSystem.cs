namespace JCore
{
	/// <summary>
	/// Log system of the data loaders: the types that they write through JLog.Log.
	/// </summary>
	public static class JLogSystem
	{
		public enum ELogType
		{
			Notice,
			Error,
		}
	}
}
