/*
 * Holds the rank-range rewards of one league, parsed from JSON keys shaped like Rank|1|10, and
 * answers which range a given rank falls in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JAssaultLeagueRewardInfo {
	private int mID;

	private List<RankReward> mListReward = new List<RankReward>();

	public JAssaultLeagueRewardInfo () {}

	public int _ID {
		get { return mID; }
	}

	public List<RankReward> ListReward {
		get { return mListReward; }
	}

	/// <summary>
	/// Bounds are inclusive at both ends; returns null when no range contains the rank.
	/// </summary>
	public RankReward GetReward(int rank) {
		for (int i = 0, count = mListReward.Count; i < count; i++) {
			if (mListReward[i].From <= rank && rank <= mListReward[i].To) {
				return mListReward[i];
			}
		}
		return null;
	}

	public void LoadJSON(Dictionary<string, object> data) {
		if (data.ContainsKey("_ID")) {
			mID = int.Parse(data["_ID"].ToString());
		}
		// Only keys that split on '|' into exactly three parts beginning with Rank are read;
		// Rank|1|10 gives From 1 and To 10, while _ID and other keys are skipped. Both bounds go
		// through int.Parse, which throws on non-numeric text.
		foreach (KeyValuePair<string, object> pair in data) {
			string key = pair.Key;
			string[] splits = key.Split('|');
			if (splits.Length == 3) {
				if (splits[0] == "Rank") {
					RankReward reward = new RankReward(int.Parse(splits[1]), int.Parse(splits[2]), (Dictionary<string, object>)pair.Value);
					mListReward.Add(reward);
				}
			}
		}

		// Sorting by From lets GetReward return the range with the lowest start when ranges
		// overlap; the order of ranges with equal starts is not fixed.
		mListReward.Sort(new RankReward.CompareUtility());
	}

	public class RankReward {
		public RankReward(int from, int to, Dictionary<string, object> data) {
			From = from;
			To = to;
			if (data.ContainsKey("Gold")) {
				Gold = int.Parse(data["Gold"].ToString());
			}
			if (data.ContainsKey("AGold")) {
				AGold = int.Parse(data["AGold"].ToString());
			}
			if (data.ContainsKey("Diamond")) {
				Diamond = int.Parse(data["Diamond"].ToString());
			}
		}

		public int From { get; private set; }
		public int To { get; private set; }
		public int Gold { get; private set; }
		public int AGold { get; private set; }
		public int Diamond { get; private set; }

		public class CompareUtility : IComparer<RankReward> {

			public CompareUtility() { }

			public int Compare(RankReward a, RankReward b) {
				return a.From.CompareTo(b.From);
			}
		}
	}
}
