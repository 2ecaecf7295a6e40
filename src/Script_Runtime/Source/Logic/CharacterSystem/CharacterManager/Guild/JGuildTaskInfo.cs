/*
 * Holds one guild task definition read from a JSON-derived dictionary. LoadJSON copies each known
 * key into a private field, and read-only properties expose those fields. Missing keys leave most
 * strings null, Title and Description empty, and numbers 0. JGuildInfo.GetGuildPointTargets reads
 * Note and Turn from these objects.
 */
using System.Collections.Generic;
using System;

public class JGuildTaskInfo
{
	private string mID;

	private string mType;

	/// <summary>
	/// Title and Description start as empty strings, unlike the other string fields, which stay
	/// null when their key is absent.
	/// </summary>
	private string mTitle = string.Empty;

	private string mDescription = string.Empty;

	private string mNextID;

	private string mTarget;

	private string mNote;

	private int mGuildCoinForDonate;

	private int mGuildPoint;

	private int mTurn;

	private Dictionary<string, object> mReward;

	public string ID
	{
		get
		{
			return this.mID;
		}
	}

	public string Type
	{
		get
		{
			return this.mType;
		}
	}

	public string Title
	{
		get
		{
			return this.mTitle;
		}
	}

	public string Description
	{
		get
		{
			return this.mDescription;
		}
	}

	public string NextID
	{
		get
		{
			return this.mNextID;
		}
	}

	public string Target
	{
		get
		{
			return this.mTarget;
		}
	}

	public Dictionary<string, object> Reward
	{
		get
		{
			return this.mReward;
		}
	}

	public int GuildCoinForDonate
	{
		get
		{
			return this.mGuildCoinForDonate;
		}
	}

	public int GuildPoint
	{
		get
		{
			return this.mGuildPoint;
		}
	}

	public int Turn
	{
		get
		{
			return this.mTurn;
		}
	}

	public string Note
	{
		get
		{
			return this.mNote;
		}
	}

	public JGuildTaskInfo()
	{
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_ID"))
		{
			this.mID = data["_ID"].ToString();
		}
		if (data.ContainsKey("Type"))
		{
			this.mType = data["Type"].ToString();
		}
		if (data.ContainsKey("Title"))
		{
			this.mTitle = data["Title"].ToString();
		}
		if (data.ContainsKey("Des"))
		{
			this.mDescription = data["Des"].ToString();
		}
		if (data.ContainsKey("Target"))
		{
			this.mTarget = data["Target"].ToString();
		}
		if (data.ContainsKey("Reward"))
		{
			// The nested dictionary itself is stored, not copied, so the Reward property exposes
			// the parsed data object directly.
			this.mReward = (Dictionary<string, object>)data["Reward"];
		}
		if (data.ContainsKey("NextTask"))
		{
			this.mNextID = data["NextTask"].ToString();
		}
		// The literal text null for NextTask becomes an empty string. When the key is absent the
		// field keeps its earlier value, which is null on a fresh object.
		if (this.mNextID == "null")
		{
			this.mNextID = string.Empty;
		}
		// Only GuildCoin is read from the DonateReward object; its other keys are ignored.
		if (data.ContainsKey("DonateReward"))
		{
			Dictionary<string, object> dictionary = (Dictionary<string, object>)data["DonateReward"];
			if (dictionary.ContainsKey("GuildCoin"))
			{
				this.mGuildCoinForDonate = int.Parse(dictionary["GuildCoin"].ToString());
			}
		}
		if (data.ContainsKey("GuildPoint"))
		{
			this.mGuildPoint = int.Parse(data["GuildPoint"].ToString());
		}
		if (data.ContainsKey("Turn"))
		{
			this.mTurn = int.Parse(data["Turn"].ToString());
		}
		if (data.ContainsKey("Note"))
		{
			this.mNote = data["Note"].ToString();
		}
	}
}
