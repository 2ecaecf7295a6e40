/// <summary>
/// Holds one VIP bonus entry read from JSON: a VIP level, a VIP point amount and a reward ID. Each
/// value is parsed from its string form only when its key exists.
/// </summary>
public class JVIPBonusReward
{
    private int mVIPLevel;

    private int mVIPPoint;

    private int mRewardID;

    public JVIPBonusReward()
    {
    }

    public int VIPLevel
    {
        get
        {
            return this.mVIPLevel;
        }
    }

    public int VIPPoint
    {
        get
        {
            return this.mVIPPoint;
        }
    }

    public int RewardID
    {
        get
        {
            return this.mRewardID;
        }
    }

    public void LoadJSON(global::System.Collections.Generic.Dictionary<string, object> data)
    {
        if (data.ContainsKey("VIPLevel"))
        {
            this.mVIPLevel = global::System.Int32.Parse(data["VIPLevel"].ToString());
        }
        if (data.ContainsKey("VIPPoint"))
        {
            this.mVIPPoint = global::System.Int32.Parse(data["VIPPoint"].ToString());
        }
        // The source key is Reward, while the property is RewardID.
        if (data.ContainsKey("Reward"))
        {
            this.mRewardID = global::System.Int32.Parse(data["Reward"].ToString());
        }
    }
}
