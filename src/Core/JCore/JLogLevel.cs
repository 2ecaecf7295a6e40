namespace JCore
{
	/// <summary>
	/// Log levels of the assault and replay code. Written through JLog.Log.
	/// </summary>
	public enum JLogLevel
	{
		FunctionCall,
		eDEBUG,
	}
}
