/// <summary>
/// Shadow quality setting with explicit values, where Low is 0 and High is 1.
/// </summary>
public enum EShadowQuality
{
	Low = 0,
	High = 1,
}
