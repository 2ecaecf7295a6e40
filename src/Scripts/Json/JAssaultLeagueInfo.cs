/*
 * Describes one assault league loaded from JSON (ID, name, entry counts and ticket cost) and
 * fetches its reward table and avatar sprite lazily on first access.
 */
using UnityEngine;
using System.Collections.Generic;

public class JAssaultLeagueInfo {
	private JAssaultLeagueRewardInfo mRewardInfo;

	private int mID;
	private string mName;
	private int mMaxEntry;
	private int mTopEntry;
	private int mBotEntry;

	private int mTicketUse;

	private Sprite mImage;

	public JAssaultLeagueInfo () {
	}


	public JAssaultLeagueRewardInfo RewardInfo {
		get {
			// Refetches when nothing is cached or the cached table's _ID no longer matches mID,
			// for example after LoadJSON loads a different _ID.
			if (mRewardInfo == null || mRewardInfo._ID != mID) {
				mRewardInfo = CDataManager.Instance.GetAssaultLeagueRewardInfo(mID);
			}
			return mRewardInfo;
		}
	}

	public Sprite Image {
		get {
			// Loads "ava_League" plus the ID, for example ava_League2 for ID 2, and caches it; a
			// later ID change does not reload a sprite already cached.
			if (mImage == null) {
				mImage = CUGUIAssetManager.LoadAvatar("ava_League" + mID);
			}
			return mImage;
		}
	}

	public int _ID {
		get { return mID; }
	}

	public string Name {
		get { return mName; }
	}

	public int MaxEntry {
		get { return mMaxEntry; }
	}
	
	public int TopEntry {
		get { return mTopEntry; }
	}

	public int BotEntry {
		get { return mBotEntry; }
	}

	public int TicketUse {
		get { return mTicketUse; }
	}

	public void LoadJSON(Dictionary<string, object> data) {
		if (data.ContainsKey("_ID")) {
			mID = int.Parse(data["_ID"].ToString());
		}
		if (data.ContainsKey("Name")) {
			mName = data["Name"].ToString();
		}
		if (data.ContainsKey("MaxEntries")) {
			mMaxEntry = int.Parse(data["MaxEntries"].ToString());
		}
		if (data.ContainsKey("TopEntry")) {
			mTopEntry = int.Parse(data["TopEntry"].ToString());
		}
		if (data.ContainsKey("BotEntry")) {
			mBotEntry = int.Parse(data["BotEntry"].ToString());
		}
		if (data.ContainsKey("TicketUse")) {
			mTicketUse = int.Parse(data["TicketUse"].ToString());
		}
	}
}
