/*
 * Holds gem level-up rules as a table keyed by level, built from a list of row dictionaries. The
 * table is shared through a lazily created singleton that JGem reads for the remove price and
 * currency.
 */
using System;
using System.Collections.Generic;

public class JGemLevelUp
{
    /// <summary>
    /// JGemLevelUpObject
    /// </summary>
    public class GemLevelUpObject
    {
        public int      Level;
        public int      UpgradePrice;
        public int      RemovePrice;
        public float    ReducedRate;
        public string   UpgradeCurrency = string.Empty;
        public string   RemoveCurrency = string.Empty;
    }

    /// <summary>
    /// Null until the first LoadJSON; GemLevelUpDictionary returns it as is.
    /// </summary>
    private Dictionary<int, GemLevelUpObject> m_dicGemLevelUpObject;

    /// <summary>
    /// JGemLevelUp
    /// </summary>
    public JGemLevelUp()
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
        if (m_dicGemLevelUpObject == null)
        {
            m_dicGemLevelUpObject = new Dictionary<int, GemLevelUpObject>();
        }
        else
        {
            // Reloading starts from an empty table, so levels absent from the new data disappear.
            m_dicGemLevelUpObject.Clear();
        }

        // Parse data
        for (int i = 0; i < data.Count; ++i)
        {
            Dictionary<string, object> temp = data[i] as Dictionary<string, object>;

            string failedList = string.Empty;

            GemLevelUpObject instance = new GemLevelUpObject();

            // Any failure in a row, such as a missing key, a non-dictionary row or a bad number,
            // drops that whole row silently; other rows still load.
            try
            {
                failedList = "Level";
                // A later row with the same Level replaces an earlier one, because rows are stored
                // through the indexer.
                instance.Level = int.Parse(temp["Level"].ToString());

                failedList = "UpgradePrice";
                instance.UpgradePrice = int.Parse(temp["UpgradePrice"].ToString());

                failedList = "CurrencyUpgrade";
                // Source keys differ from the field names: CurrencyUpgrade, UnEquipPrice and
                // CurrencyUnEquip fill UpgradeCurrency, RemovePrice and RemoveCurrency.
                instance.UpgradeCurrency = temp["CurrencyUpgrade"].ToString();

                failedList = "UnEquipPrice";
                instance.RemovePrice = int.Parse(temp["UnEquipPrice"].ToString());

                failedList = "CurrencyUnEquip";
                instance.RemoveCurrency = temp["CurrencyUnEquip"].ToString();

                failedList = "ReducedRate";
                instance.ReducedRate = float.Parse(temp["ReducedRate"].ToString());

                // Add instance into map
                m_dicGemLevelUpObject[instance.Level] = instance;
            }
            catch(Exception)
            {

            }
        }
    }
    #endregion

    #region Self reference
    private static object s_SingletonLock = new object();
    private static JGemLevelUp s_Instance = null;

    public static JGemLevelUp Instance
    {
        get
        {
            // Creation happens under a lock, so concurrent first accesses share one instance.
            lock (JGemLevelUp.s_SingletonLock)
            {
                if (JGemLevelUp.s_Instance == null)
                {
                    JGemLevelUp.s_Instance = new JGemLevelUp();
                }
                return JGemLevelUp.s_Instance;
            }
        }
    }

    public static void DestroyInstance()
    {
        // Clears the reference without the lock; the next Instance access builds a new, empty
        // table that needs LoadJSON again.
        JGemLevelUp.s_Instance = null;
    }
    #endregion

    #region Interface
    public Dictionary<int, GemLevelUpObject> GemLevelUpDictionary()
    {
        return m_dicGemLevelUpObject;
    }
    #endregion
}
