using System.Collections.Generic;

/// <summary>
/// The player's statistics (profile "_Stat"): the totals are in "_sum".
/// </summary>
public class JStats
{
	/// <summary>
	/// Totals of the player's actions.
	/// </summary>
	public class StatSum
	{
		private int mCountRename;

		/// <summary>
		/// How many times the player changed name (the first change is free).
		/// </summary>
		public int CountRename
		{
			get { return mCountRename; }
		}

		public void LoadJSON(Dictionary<string, object> data)
		{
			if (data.ContainsKey("countRename"))
			{
				mCountRename = int.Parse(data["countRename"].ToString());
			}
		}
	}

	private StatSum mSum = new StatSum();

	public JStats()
	{
	}

	public StatSum Sum
	{
		get { return mSum; }
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}

		if (data.ContainsKey("_sum"))
		{
			Dictionary<string, object> sum = data["_sum"] as Dictionary<string, object>;
			if (sum != null)
			{
				mSum.LoadJSON(sum);
			}
		}
	}
}
