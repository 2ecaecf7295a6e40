/// <summary>
/// Builds a card of another user's public profile from server JSON: last login, name, level,
/// avatar, and guild name and role. The constructor stores the ID and loads the data at once. Each
/// LoadJSON call also sets ExpireTime to the current server time plus 1800000. AvatarInfo looks up
/// avatar details lazily from CDataManager and fetches them again whenever the stored avatar index
/// changes.
/// </summary>
public class JUserVCard
{
    private JAccountAvatarInfo mAvatarInfo;

    private string mID;

    private string mName = string.Empty;

    private string mGuildName = string.Empty;

    private string mGuildRole = string.Empty;

    private long mLastLogin;

    /// <summary>
    /// Stays at level 1 until GameData supplies a Level.
    /// </summary>
    private int mLevel = 1;

    private int mAvatar;

    private long mExpireTime;

    public JUserVCard(string id, global::System.Collections.Generic.Dictionary<string, object> data)
    {
        this.mID = id;
        this.LoadJSON(data);
    }

    public JAccountAvatarInfo AvatarInfo
    {
        get
        {
            // Refetches when nothing is cached yet or when the cached info's _Index no longer
            // matches mAvatar. A reload that changes the avatar is therefore seen on the next
            // read.
            if (this.mAvatarInfo == null || this.mAvatarInfo._Index != this.mAvatar)
            {
                this.mAvatarInfo = CDataManager.Instance.GetAccountAvatarInfo(this.mAvatar);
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

    public string GuildName
    {
        get
        {
            return this.mGuildName;
        }
    }

    public string GuildRole
    {
        get
        {
            return this.mGuildRole;
        }
    }

    public long LastLogin
    {
        get
        {
            return this.mLastLogin;
        }
    }

    public int Level
    {
        get
        {
            return this.mLevel;
        }
    }

    public long ExpireTime
    {
        get
        {
            return this.mExpireTime;
        }
    }

    /// <summary>
    /// Changes only the local role; a later LoadJSON whose Guild entry has a Role key overwrites
    /// it.
    /// </summary>
    public void ManualUpdateGuildRole(string guildRole)
    {
        this.mGuildRole = guildRole;
    }

    public void LoadJSON(global::System.Collections.Generic.Dictionary<string, object> data)
    {
        // Set before any parsing, so the expiry is refreshed even when data has no usable keys;
        // for example, server time 1000 gives ExpireTime 1801000.
        this.mExpireTime = JTimeManager.GetServerTimeNow() + 1800000L;
        if (data.ContainsKey("m_LastLogin"))
        {
            this.mLastLogin = global::System.Int64.Parse(data["m_LastLogin"].ToString());
        }
        if (data.ContainsKey("GameData"))
        {
            // GameData must be a Dictionary<string, object>, because any other type makes this
            // cast throw.
            global::System.Collections.Generic.Dictionary<string, object> dictionary = (global::System.Collections.Generic.Dictionary<string, object>)data["GameData"];
            if (dictionary.ContainsKey("Name"))
            {
                this.mName = CGameUtility.ConvertName(dictionary["Name"].ToString());
            }
            if (dictionary.ContainsKey("Level"))
            {
                this.mLevel = global::System.Int32.Parse(dictionary["Level"].ToString());
            }
            // Avatar wins over AvatarID when both are present. Avatar is parsed strictly, while
            // TryParse on AvatarID sets mAvatar to 0 on bad text instead of throwing.
            if (dictionary.ContainsKey("Avatar"))
            {
                this.mAvatar = global::System.Int32.Parse(dictionary["Avatar"].ToString());
            }
            else if (dictionary.ContainsKey("AvatarID"))
            {
                global::System.Int32.TryParse(dictionary["AvatarID"].ToString(), out this.mAvatar);
            }
            // Without a Guild entry, or with a null one, the earlier guild name and role are kept.
            if (!dictionary.ContainsKey("Guild"))
            {
                return;
            }
            global::System.Collections.Generic.Dictionary<string, object> dictionary2 = (global::System.Collections.Generic.Dictionary<string, object>)dictionary["Guild"];
            if (dictionary2 == null)
            {
                return;
            }
            if (dictionary2.ContainsKey("Name"))
            {
                this.mGuildName = dictionary2["Name"].ToString();
            }
            if (dictionary2.ContainsKey("Role"))
            {
                this.mGuildRole = dictionary2["Role"].ToString();
            }
        }
    }
}
