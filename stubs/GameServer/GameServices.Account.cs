// The plain stand-in of the game's HTTP server: the account's renames (set_name), counted in the profile's statistics.
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The name itself is kept by Actions.json's mapping of set_name; each rename is counted as the profile's
	/// _Stat._sum.countRename (JStats: CChangeNamePopup makes the player pay a rename past the first, and the tutorial's
	/// change-name step shows at level 7 while it is 0), kept so that the next /data load hands it back, and answered
	/// with the rename. A rename past the first takes the diamonds that the popup shows (Data/Account.json).
	/// </summary>
	public partial class GameServices
	{
		private const string STAT = "_Stat";
		private const string STAT_SUM = "_sum";
		private const string COUNT_RENAME = "countRename";

		public const int ERROR_RENAME_UNPAID = 402;		// a rename past the first without its diamonds

		// set_name {"name"}: one rename more; false when it is not the first and its price is not paid
		private bool _CountRename(Player player, JsonObject answer)
		{
			JsonObject stat = player.Profile[STAT] as JsonObject;
			if (stat == null)
			{
				stat = new JsonObject();
				player.Profile[STAT] = stat;
			}
			JsonObject sum = stat[STAT_SUM] as JsonObject;
			if (sum == null)
			{
				sum = new JsonObject();
				stat[STAT_SUM] = sum;
			}
			if (_Number(sum[COUNT_RENAME]) > 0 && !_Pay(player, "Diamond", _Number(_ReadData("Account")["RenameDiamond"]), answer))
			{
				return false;
			}
			sum[COUNT_RENAME] = _Number(sum[COUNT_RENAME]) + 1;
			answer[STAT] = stat.DeepClone();
			return true;
		}
	}
}
