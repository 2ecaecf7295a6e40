/*
 * Collects short string keys, each a static field, for match entries such as team, hero choice,
 * version, seed and phase timer.
 */
namespace MOBA
{
	public class ENetworkUserDataKey
	{
		public static string TEAM = "_t";

		public static string MATCHRESULT = "_mr";

		public static string MATCHDATA = "_m";

		public static string CLIENT_HERO_CHOICE = "_h";

		public static string CLIENT_TURN_AHEAD = "_ta";

		public static string CLIENT_TURN_AHEAD_CONFIRM = "_tac";

		public static string VERSION = "_v";

		public static string GAME_PROGRESSION = "_p";

		public static string SEED = "_s";

		public static string MATCH_ID = "_mid";

		public static string PHASE_TIMER = "_pt";
	}
}
