/*
 * Caches a summary of another guild read from the GameData part of a dictionary. Each load stamps
 * an expiry time that is a fixed offset after the current server time. The avatar details are
 * resolved lazily from CDataManager.
 */
using System.Collections.Generic;

public class JGuildVCard
{
	private string mID;

	private string mName = string.Empty;

	/// <summary>
	/// The avatar index defaults to 1 when the data has no Avatar.
	/// </summary>
	private int mAvatar = 1;

	private int mGuildPoint;

	private int mMember;

	private long mExpireTime;

	private JGuildAvatarInfo mAvatarInfo;

	public JGuildAvatarInfo AvatarInfo
	{
		get
		{
			// Fetches the avatar data again when nothing is cached or the cached entry's _Index no
			// longer matches mAvatar, as happens after a reload changes the avatar. A null result
			// is fetched again on the next read.
			if (this.mAvatarInfo == null || this.mAvatarInfo._Index != this.mAvatar)
			{
				this.mAvatarInfo = CDataManager.Instance.GetGuildAvatarInfo(this.mAvatar);
			}
			return this.mAvatarInfo;
		}
	}

	public string _ID
	{
		get
		{
			return this.mID;
		}
	}

	public string Name
	{
		get
		{
			return this.mName;
		}
	}

	public int GuildPoint
	{
		get
		{
			return this.mGuildPoint;
		}
	}

	public int Member
	{
		get
		{
			return this.mMember;
		}
	}

	public long ExpireTime
	{
		get
		{
			return this.mExpireTime;
		}
	}

	public JGuildVCard(string id, Dictionary<string, object> data)
	{
		this.mID = id;
		this.LoadJSON(data);
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		// The expiry is refreshed on every load, even when GameData is missing and no other field
		// changes.
		this.mExpireTime = JTimeManager.GetServerTimeNow() + 1800000L;
		if (data.ContainsKey("GameData"))
		{
			Dictionary<string, object> dictionary = (Dictionary<string, object>)data["GameData"];
			if (dictionary.ContainsKey("Name"))
			{
				this.mName = CGameUtility.ConvertName(dictionary["Name"].ToString());
			}
			if (dictionary.ContainsKey("Avatar"))
			{
				this.mAvatar = int.Parse(dictionary["Avatar"].ToString());
			}
			if (dictionary.ContainsKey("GuildPoint"))
			{
				this.mGuildPoint = int.Parse(dictionary["GuildPoint"].ToString());
			}
			if (dictionary.ContainsKey("MemberCount"))
			{
				this.mMember = int.Parse(dictionary["MemberCount"].ToString());
			}
		}
	}
}
