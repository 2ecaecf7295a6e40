namespace JCore
{
	/// <summary>
	/// Log levels of the DLC utilities. Written through JLog.Log.
	/// </summary>
	public enum ELoglevel
	{
		WARN,
		ERROR,
	}
}
