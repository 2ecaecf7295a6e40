/// <summary>
/// Keeps the player's VIP level and VIP experience, which are set directly or loaded from JSON.
/// SaveJSON writes them under the same _VIP and Exp keys that LoadJSON reads, so saving and then
/// loading restores both values. Info resolves the level's static JVIPInfo from CDataManager and
/// refetches it only when the cached entry's _VIP differs from the current level.
/// </summary>
public class JVIP
{
    private JVIPInfo mVIPInfo;

    private int mVIP = 0;

    private int mExp = 0;

    public JVIP()
    {
    }

    public JVIPInfo Info
    {
        get
        {
            if (this.mVIPInfo == null || this.mVIPInfo._VIP != this.mVIP)
            {
                this.mVIPInfo = CDataManager.Instance.GetVIPInfo(this.mVIP);
            }
            return this.mVIPInfo;
        }
    }

    public int _VIP
    {
        get
        {
            return this.mVIP;
        }
    }

    public int Exp
    {
        get
        {
            return this.mExp;
        }
    }

    /// <summary>
    /// Does not touch the cached Info; the next Info read notices the mismatch and reloads.
    /// </summary>
    public void SetVIPLevel(int vipLevel)
    {
        this.mVIP = vipLevel;
    }

    public void SetVIPExp(int vipExp)
    {
        this.mExp = vipExp;
    }

    public global::System.Collections.Generic.Dictionary<string, object> SaveJSON()
    {
        return new global::System.Collections.Generic.Dictionary<string, object>
        {
            { "_VIP", this.mVIP },
            { "Exp", this.mExp }
        };
    }

    public void LoadJSON(global::System.Collections.Generic.Dictionary<string, object> data)
    {
        if (data.ContainsKey("_VIP"))
        {
            this.mVIP = global::System.Int32.Parse(data["_VIP"].ToString());
        }
        if (data.ContainsKey("Exp"))
        {
            this.mExp = global::System.Int32.Parse(data["Exp"].ToString());
        }
    }
}
