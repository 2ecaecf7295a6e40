namespace MOBA
{
	// The progress a multiplayer client reports in its user data (ENetworkUserDataKey.GAME_PROGRESSION).
	public enum ENetworkGameProgression
	{
		NONE,
		CLICKED_READY,
	}
}
