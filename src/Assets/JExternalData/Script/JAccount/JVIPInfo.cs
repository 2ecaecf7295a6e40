/// <summary>
/// Holds the limits granted by one VIP level: required experience, a skill point cap, per-shop
/// exchange caps, guild wish and reply levels, a guild coin bonus, gem and recipe capacities, and
/// elite reset counts and costs. LoadJSON fills only the fields whose keys are present, parsing
/// each from its string form. Missing keys leave the numbers at zero and the cost list null.
/// Loading MaxGem or MaxRecipe also increments counters on the CArtisan singleton, so a load
/// changes shared state beyond this object.
/// </summary>
public class JVIPInfo
{
    private int mVIP;

    private int mRequiredExp;

    private int mMaxSkillPoint;

    private int mExchangeGoldMax;

    private int mExchangeSkillPointMax;

    private int mExchangeEnergyMax;

    private int mExchangeAssaultMax;

    private int mExchangeCrusadeMax;

    private int mGuildWishLevel;

    private int mGuildReplyLevel;

    private int mGuildCoinBonus;

    private int mMaxGem;

    private int mMaxRecipe;

    private int mEliteResetTimes;

    /// <summary>
    /// Stays null unless Elite_ResetCost was loaded, so readers of EliteResetCostList must handle
    /// null.
    /// </summary>
    private global::System.Collections.Generic.List<int> mEliteResetCostList;

    public JVIPInfo()
    {
    }

    public int _VIP
    {
        get
        {
            return this.mVIP;
        }
    }

    public int RequiredExp
    {
        get
        {
            return this.mRequiredExp;
        }
    }

    public int MaxSkillPoint
    {
        get
        {
            return this.mMaxSkillPoint;
        }
    }

    public int ExchangeGoldMax
    {
        get
        {
            return this.mExchangeGoldMax;
        }
    }

    public int ExchangeSkillPointMax
    {
        get
        {
            return this.mExchangeSkillPointMax;
        }
    }

    public int ExchangeEnergyMax
    {
        get
        {
            return this.mExchangeEnergyMax;
        }
    }

    public int ExchangeAssaultMax
    {
        get
        {
            return this.mExchangeAssaultMax;
        }
    }

    public int ExchangeCrusadeMax
    {
        get
        {
            return this.mExchangeCrusadeMax;
        }
    }

    public int GuildWishLevel
    {
        get
        {
            return this.mGuildWishLevel;
        }
    }

    public int GuildReplyLevel
    {
        get
        {
            return this.mGuildReplyLevel;
        }
    }

    public int GuildCoinBonus
    {
        get
        {
            return this.mGuildCoinBonus;
        }
    }

    public int MaxGem
    {
        get
        {
            return this.mMaxGem;
        }
    }

    public int MaxRecipe
    {
        get
        {
            return this.mMaxRecipe;
        }
    }

    public int EliteResetTimes
    {
        get
        {
            return this.mEliteResetTimes;
        }
    }

    /// <summary>
    /// Returns the internal list itself, so a caller that modifies it changes this info.
    /// </summary>
    public global::System.Collections.Generic.List<int> EliteResetCostList
    {
        get
        {
            return this.mEliteResetCostList;
        }
    }

    /// <summary>
    /// Several keys differ from the property names. For example, Shop_exchangeGold feeds
    /// ExchangeGoldMax, GuildWish feeds GuildWishLevel and Elite_ResetTimes feeds EliteResetTimes.
    /// </summary>
    public void LoadJSON(global::System.Collections.Generic.Dictionary<string, object> data)
    {
        if (data.ContainsKey("_VIP"))
        {
            this.mVIP = global::System.Int32.Parse(data["_VIP"].ToString());
        }
        if (data.ContainsKey("RequiredExp"))
        {
            this.mRequiredExp = global::System.Int32.Parse(data["RequiredExp"].ToString());
        }
        if (data.ContainsKey("MaxSkillPoint"))
        {
            this.mMaxSkillPoint = global::System.Int32.Parse(data["MaxSkillPoint"].ToString());
        }
        if (data.ContainsKey("Shop_exchangeGold"))
        {
            this.mExchangeGoldMax = global::System.Int32.Parse(data["Shop_exchangeGold"].ToString());
        }
        if (data.ContainsKey("Shop_exchangeSkillPoint"))
        {
            this.mExchangeSkillPointMax = global::System.Int32.Parse(data["Shop_exchangeSkillPoint"].ToString());
        }
        if (data.ContainsKey("Shop_exchangeEnergy"))
        {
            this.mExchangeEnergyMax = global::System.Int32.Parse(data["Shop_exchangeEnergy"].ToString());
        }
        if (data.ContainsKey("Shop_exchangeAssault"))
        {
            this.mExchangeAssaultMax = global::System.Int32.Parse(data["Shop_exchangeAssault"].ToString());
        }
        if (data.ContainsKey("Shop_exchangeCrusade"))
        {
            this.mExchangeCrusadeMax = global::System.Int32.Parse(data["Shop_exchangeCrusade"].ToString());
        }
        if (data.ContainsKey("GuildWish"))
        {
            this.mGuildWishLevel = global::System.Int32.Parse(data["GuildWish"].ToString());
        }
        if (data.ContainsKey("GuildReply"))
        {
            this.mGuildReplyLevel = global::System.Int32.Parse(data["GuildReply"].ToString());
        }
        if (data.ContainsKey("GuildCoinBonus"))
        {
            this.mGuildCoinBonus = global::System.Int32.Parse(data["GuildCoinBonus"].ToString());
        }
        if (data.ContainsKey("MaxGem"))
        {
            // The counter rises before the parse, so it is incremented even if the value then
            // throws.
            CArtisan.Instance.HasChangeGemContain++;
            this.mMaxGem = global::System.Int32.Parse(data["MaxGem"].ToString());
        }
        if (data.ContainsKey("MaxRecipe"))
        {
            CArtisan.Instance.HasChangeRecipeContain++;
            this.mMaxRecipe = global::System.Int32.Parse(data["MaxRecipe"].ToString());
        }
        if (data.ContainsKey("Elite_ResetTimes"))
        {
            this.mEliteResetTimes = global::System.Int32.Parse(data["Elite_ResetTimes"].ToString());
        }
        // Returning here skips nothing else only because this is the last key; any key handled
        // after this point would be skipped whenever Elite_ResetCost is absent.
        if (!data.ContainsKey("Elite_ResetCost"))
        {
            return;
        }
        // Costs arrive as one pipe-separated string, so "100|200|400" becomes [100, 200, 400]. An
        // empty part, such as one left by a trailing pipe, makes Int32.Parse throw.
        string[] array = data["Elite_ResetCost"].ToString().Split('|');
        // A fresh list replaces any earlier one, so a reload does not append to the old costs.
        this.mEliteResetCostList = new global::System.Collections.Generic.List<int>();
        for (int i = 0; i < array.Length; i++)
        {
            this.mEliteResetCostList.Add(global::System.Int32.Parse(array[i]));
        }
    }
}
