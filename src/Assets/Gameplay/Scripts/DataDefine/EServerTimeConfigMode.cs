/// <summary>
///  How the times of a JTimeConfig.TimeRange are read: absolute (Normal), or repeating
///  every day (Daily) or every week (Weekly).
/// </summary>
public enum EServerTimeConfigMode
{
	Normal,
	Daily,
	Weekly,
}
