/// <summary>
/// Constants of the in-battle UI.
/// </summary>
public static class CUGUIConfigs
{
	// Seconds between two status texts of the same character, so that they do not overlap.
	public const float STATUS_TEXT_DELAY_SECONDS = 0.3f;
}
