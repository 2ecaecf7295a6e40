/// <summary>
/// Holds one row of per-level account data: the experience needed, the hero level cap, energy
/// limits and a reward ID. Fields are set only by LoadJSON, so a new instance reads zero for all of
/// them until it is called.
/// </summary>
public class JUserProfileLevelInfo
{
    private ushort mLevel;

    private int mRequiredExp;

    private ushort mLimitHeroLevel;

    private int mMaxEnergy;

    private int mBonusEnergy;

    private int mRewardID;

    public JUserProfileLevelInfo()
    {
    }

    public ushort _Level
    {
        get
        {
            return this.mLevel;
        }
    }

    public int RequiredExp
    {
        get
        {
            return this.mRequiredExp;
        }
    }

    public ushort LimitHeroLevel
    {
        get
        {
            return this.mLimitHeroLevel;
        }
    }

    public int MaxEnergy
    {
        get
        {
            return this.mMaxEnergy;
        }
    }

    public int BonusEnergy
    {
        get
        {
            return this.mBonusEnergy;
        }
    }

    public int RewardID
    {
        get
        {
            return this.mRewardID;
        }
    }

    /// <summary>
    /// Each key is optional, and a missing key leaves its field unchanged. A present value is
    /// parsed from its string form, so non-numeric text throws, and so does an out-of-range number
    /// such as 70000 for the ushort fields.
    /// </summary>
    public void LoadJSON(global::System.Collections.Generic.Dictionary<string, object> data)
    {
        if (data.ContainsKey("_Level"))
        {
            this.mLevel = global::System.UInt16.Parse(data["_Level"].ToString());
        }
        if (data.ContainsKey("RequiredExp"))
        {
            this.mRequiredExp = global::System.Int32.Parse(data["RequiredExp"].ToString());
        }
        if (data.ContainsKey("LimitHeroLevel"))
        {
            this.mLimitHeroLevel = global::System.UInt16.Parse(data["LimitHeroLevel"].ToString());
        }
        if (data.ContainsKey("MaxEnergy"))
        {
            this.mMaxEnergy = global::System.Int32.Parse(data["MaxEnergy"].ToString());
        }
        // The source key is BonusEnergyLvlUp, not BonusEnergy, so this mapping differs from the
        // property name.
        if (data.ContainsKey("BonusEnergyLvlUp"))
        {
            this.mBonusEnergy = global::System.Int32.Parse(data["BonusEnergyLvlUp"].ToString());
        }
        if (data.ContainsKey("RewardID"))
        {
            this.mRewardID = global::System.Int32.Parse(data["RewardID"].ToString());
        }
    }
}
