/*
 * Maps gem ability offsets to rates, built from a list of row dictionaries and shared through a
 * lazily created singleton.
 */
using System;
using System.Collections.Generic;

public class JGemOffsetRate
{
    /// <summary>
    /// GemOffsetRateObject
    /// </summary>
    public class GemOffsetRateObject
    {
        public int Offset;
        public float Rate;
    }

    /// <summary>
    /// Null until the first LoadJSON; GemOffsetRateDictionary returns it as is.
    /// </summary>
    private Dictionary<int, GemOffsetRateObject> m_dicGemOffsetRateObject;

    /// <summary>
    /// JGemOffsetRate
    /// </summary>
    public JGemOffsetRate()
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
        if (m_dicGemOffsetRateObject == null)
        {
            m_dicGemOffsetRateObject = new Dictionary<int, GemOffsetRateObject>();
        }
        else
        {
            // Reloading replaces the whole table, dropping any offsets the new data lacks.
            m_dicGemOffsetRateObject.Clear();
        }

        // Parse data
        for (int i = 0; i < data.Count; ++i)
        {
            Dictionary<string, object> temp = data[i] as Dictionary<string, object>;

            string failedList = string.Empty;

            GemOffsetRateObject instance = new GemOffsetRateObject();

            // A row that is not a dictionary, lacks Offset or Rate, or holds unparsable text is
            // skipped silently. When Offset values repeat, the last row wins.
            try
            {
                failedList = "Offset";
                instance.Offset = int.Parse(temp["Offset"].ToString());

                failedList = "Rate";
                instance.Rate = float.Parse(temp["Rate"].ToString());

                // Add instance into map
                m_dicGemOffsetRateObject[instance.Offset] = instance;
            }
            catch (Exception)
            {

            }
        }
    }
    #endregion

    #region Self reference
    private static object s_SingletonLock = new object();
    private static JGemOffsetRate s_Instance = null;

    public static JGemOffsetRate Instance
    {
        get
        {
            // Locked so that two first accesses cannot create separate instances.
            lock (JGemOffsetRate.s_SingletonLock)
            {
                if (JGemOffsetRate.s_Instance == null)
                {
                    JGemOffsetRate.s_Instance = new JGemOffsetRate();
                }
                return JGemOffsetRate.s_Instance;
            }
        }
    }

    public static void DestroyInstance()
    {
        // Not locked; the next Instance access creates a fresh, empty table that must be loaded
        // again.
        JGemOffsetRate.s_Instance = null;
    }
    #endregion

    #region Interface
    public Dictionary<int, GemOffsetRateObject> GemOffsetRateDictionary()
    {
        return m_dicGemOffsetRateObject;
    }
    #endregion
}
