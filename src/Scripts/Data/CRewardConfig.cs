/// <summary>
/// Holds a stage reward: a coin range, an experience amount and an array of item drops, each an
/// item ID with a percent. Both copy constructors build new objects, so a copied config gets its
/// own ItemInfo instances.
/// </summary>
public class CRewardConfig
{
    private int m_nMinCoin; // 最小获得金币数量
    private int m_nMaxCoin; // 最大获得金币数量
    private int m_nExp; // 获得经验数量

    public class ItemInfo
    {
        private int m_nPercent;
        private string m_sItemID;

        public ItemInfo(ItemInfo item)
        {
            m_nPercent = item.Percent;
            m_sItemID = item.ID;
        }

        public ItemInfo(int percent, string itemID)
        {
            m_nPercent = percent;
            m_sItemID = itemID;
        }

        public int Percent
        {
            get { return m_nPercent; }
        }

        public string ID
        {
            get { return m_sItemID; }
        }
    }

    private ItemInfo[] m_pItems; // 掉落物品表；

    public CRewardConfig()
    {
    }

    public CRewardConfig(CRewardConfig reward)
    {
        m_nMinCoin = reward.MinCoin;
        m_nMaxCoin = reward.MaxCoin;
        m_nExp = reward.Exp;

        // Requires a non-null Items array on the source; the copy has the same length, with each
        // ItemInfo copied.
        m_pItems = new ItemInfo[reward.Items.Length];
        for (int i = 0; i < m_pItems.Length; i++)
        {
            m_pItems[i] = new ItemInfo(reward.Items[i]);
        }
    }

    public int MinCoin
    {
        get { return m_nMinCoin; }
        set { m_nMinCoin = value; }
    }

    public int MaxCoin
    {
        get { return m_nMaxCoin; }
        set { m_nMaxCoin = value; }
    }

    public int Exp
    {
        get { return m_nExp; }
        set { m_nExp = value; }
    }

    public ItemInfo[] Items
    {
        get { return m_pItems; }
        set { m_pItems = value; }
    }
}
