/*
 * Turns the shop catalog published by JShop into a flat list of ShopItem objects and answers
 * lookups by category, type and id. The lazily created singleton subscribes to OnShopDataRefresh
 * in its constructor. Every refresh rebuilds the list from scratch, and a single malformed item
 * empties it.
 */
using System.Collections.Generic;
namespace JClientV2
{
    class JShopManager
    {
        /// <summary>
        /// One catalog entry read from a JSON object whose field names carry an "m_" prefix; every
        /// field is required.
        /// </summary>
        public class ShopItem
        {


            public ShopItem(Dictionary<string, object> rawData)
            {
                LoadData(rawData);
            }
            public string ID
            {
                get; private set;
            }

            public string CurrencyID
            {
                get; private set;
            }

            public string Type
            {
                get; private set;
            }
            public string Cat
            {
                get; private set;
            }

            public bool Enable
            {
                get; private set;
            }
            public bool CanBuy
            {
                get; private set;
            }

            public int Cost
            {
                get; private set;
            }

            public Dictionary<string, object> Data
            {
                get; private set;
            }

            public void LoadData(Dictionary<string, object> rawData)
            {   
                ID = GetKey<string>("m_ID", rawData);
                CurrencyID = GetKey<string>("m_CurrencyID", rawData);
                Type = GetKey<string>("m_Type", rawData);
                Cat = GetKey<string>("m_Cat", rawData);
                Enable = GetKey<bool>("m_Enable", rawData);
                CanBuy = GetKey<bool>("m_CanBuy", rawData);
                // The value must be boxed exactly as Int64 before narrowing to int; any other
                // boxed numeric type throws InvalidCastException.
                Cost = (int)GetKey<System.Int64>("m_Cost", rawData);
                Data = GetKey<Dictionary<string, object>>("m_Data", rawData);
            }
            /// <summary>
            /// Unboxing cast that throws when the key is missing or the stored value is not exactly
            /// a T; both failures propagate to JShopManager.Refresh.
            /// </summary>
            T GetKey<T>(string name, Dictionary<string, object> rawData)
            {
                
                if (!rawData.ContainsKey(name))
                {
                    throw new System.Exception("[ShopItem]Missing Key " + name);
                }

                return (T)rawData[name];
            }

            /// <summary>
            /// Never throws: a missing key, a null Data or a value of another type all yield
            /// default(T).
            /// </summary>
            public T GetDataField<T>(string name)
            {
                try
                {
                    if (Data.ContainsKey(name))
                        return (T)Data[name];

                    return default(T);
                }
                catch
                {
                    return default(T);
                }
            }

            public override string ToString()
            {
                return ID.ToString();
            }
        }

        List<ShopItem> m_Data;

        static JShopManager s_Instance;
        /// <summary>
        /// Calling JShop.GetInstance here creates the JShop component if it does not exist yet.
        /// </summary>
        private JShopManager()
        {
            m_Data = new List<ShopItem>();
            JShop.GetInstance().OnShopDataRefresh += JShopManager_OnShopDataRefresh;
        }

        public static JShopManager GetInstance()
        {
            if(s_Instance == null)
            {
                s_Instance = new JShopManager();
            }
            return s_Instance;
        }

        void JShopManager_OnShopDataRefresh(Dictionary<string, object> obj)
        {
            Refresh(obj);
        }

        /// <summary>
        /// Each top-level value that is a JSON array contributes its elements as items, in order;
        /// other values are skipped. Any exception clears the whole list, so callers see every item
        /// or none. Causes include a missing field, a wrong type, a non-object element or a null
        /// catalog.
        /// </summary>
        public void Refresh(Dictionary<string, object> rawData)
        {
            try
            {                
                m_Data.Clear();
                foreach (KeyValuePair<string, object> pair in rawData)
                {
                    List<object> itemArray = pair.Value as List<object>;
                    if (itemArray == null)
                        continue;
                    foreach (object x in itemArray)
                    {                     
                        ShopItem item = new ShopItem(x as Dictionary<string, object>);
                        m_Data.Add(item);
                    }
                }
            }
            catch (System.Exception ex)
            {
                m_Data.Clear();
                JCore.JLog.Log(-1, "[JShopManager] RefreshItem Error " + ex);
            }            
        }

        /// <summary>
        /// Clears the caller's list first, then adds items whose Cat matches case-insensitively, so
        /// one list can be reused across queries.
        /// </summary>
        public void QueryItemByCat(string catName, List<ShopItem> output)
        {
            output.Clear();
            for (int i = 0; i < m_Data.Count; ++i)
            {
                ShopItem item = m_Data[i];
                if (string.Compare(catName, item.Cat, true) == 0)
                {
                    output.Add(item);
                }
            }
        }

        public void QueryItemByType(string type, List<ShopItem> output)
        {
            output.Clear();
            for (int i = 0; i < m_Data.Count; ++i)
            {
                ShopItem item = m_Data[i];
                if (string.Compare(type, item.Type, true) == 0)
                {
                    output.Add(item);
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match that returns the first item with that ID, or null.
        /// </summary>
        public ShopItem QueryItemByID(string id)
        {
            for (int i = 0; i < m_Data.Count; ++i)
            {
                ShopItem item = m_Data[i];
                if (item.ID == id)
                {
                    return item;
                }
            }
            return null;
        }


    }
}
