/*
 * Holds gem rarity rules keyed by rarity id, built from a list of row dictionaries. The table is
 * shared through a lazily created singleton that JGem reads for the sell price and currency.
 */
using System;
using System.Collections.Generic;

public class JGemRare
{
    /// <summary>
    /// GemRareObject
    /// </summary>
    public class GemRareObject
    {
        public int RareID;
        public string RareName = string.Empty;
        public float BonusRate;
        public float RewardRate;
        public string SellCurrency = string.Empty;
        public int SellPrice;
    }

    /// <summary>
    /// Null until the first LoadJSON; JGem's sell lookups call ContainsKey on it, so it must be
    /// loaded first.
    /// </summary>
    private Dictionary<int, GemRareObject> m_dicGemRare;

    /// <summary>
    /// JGemRare
    /// </summary>
    public JGemRare()
    {
    }

    #region Public Method
    /// <summary>
    /// Load
    /// </summary>
    /// <param name="data">The data.</param>
    public void LoadJSON(List<object> data)
    {
        // Clear component
        if (m_dicGemRare == null)
        {
            m_dicGemRare = new Dictionary<int, GemRareObject>();
        }
        else
        {
            // Reloading drops any rarities absent from the new data.
            m_dicGemRare.Clear();
        }

        // Parse data
        for (int i = 0; i < data.Count; ++i)
        {
            Dictionary<string, object> temp = data[i] as Dictionary<string, object>;

            string failedList = string.Empty;

            GemRareObject instance = new GemRareObject();

            // Any missing key or parse failure drops the whole row silently; a repeated ID keeps
            // the last row.
            try
            {
                failedList = "ID";
                instance.RareID = int.Parse(temp["ID"].ToString());

                failedList = "Level";
                // The source key Level holds the rarity's name text, not a number.
                instance.RareName = temp["Level"].ToString();

                failedList = "BonusRate";
                instance.BonusRate = float.Parse(temp["BonusRate"].ToString());

                failedList = "RewardRate";
                instance.RewardRate = float.Parse(temp["RewardRate"].ToString());

                failedList = "SellCurrency";
                instance.SellCurrency = temp["SellCurrency"].ToString();

                failedList = "SellPrice";
                instance.SellPrice = int.Parse(temp["SellPrice"].ToString());

                // Add instance into map
                m_dicGemRare[instance.RareID] = instance;
            }
            catch (Exception)
            {

            }
        }
    }
    #endregion

    #region Self reference
    private static object s_SingletonLock = new object();
    private static JGemRare s_Instance = null;

    public static JGemRare Instance
    {
        get
        {
            // Locked so that concurrent first accesses share one instance.
            lock (JGemRare.s_SingletonLock)
            {
                if (JGemRare.s_Instance == null)
                {
                    JGemRare.s_Instance = new JGemRare();
                }
                return JGemRare.s_Instance;
            }
        }
    }

    public static void DestroyInstance()
    {
        // Unlocked reset; the next access creates an empty table that needs LoadJSON.
        JGemRare.s_Instance = null;
    }
    #endregion

    #region Interface
    public Dictionary<int, GemRareObject> GemRareDictionary()
    {
        return m_dicGemRare;
    }
    #endregion
}
