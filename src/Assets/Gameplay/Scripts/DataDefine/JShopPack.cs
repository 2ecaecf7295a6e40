/*
 * Models shop packs that arrive as a list: each JShopPackItem has an ID, the shop items it offers,
 * per-slot buy flags and a reset time. Item IDs are resolved through CDataManager.GetShopItemByID
 * while each pack loads, so IDs not yet known there are dropped. JShopPack keeps the loaded packs
 * and finds one by ID, while JShopPackInfo separately holds a pack's ID, currency and reset price.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class JShopPack
{
    public class JShopPackItem
    {
        private List<string> m_ItemStatus;
        public string ID { get; private set; }
        public List<JShopItemInfo> ListItems { get; private set; }
        public DateTime ResetTime { get; private set; }

        /// <summary>
        /// A slot can be bought only when its ListBuy entry is exactly "1"; any other text, or an
        /// index outside the list, gives false.
        /// </summary>
        public bool CanBuyItemAtIndex(int index)
        {
            if(index >= 0 && index < m_ItemStatus.Count)
            {
                return m_ItemStatus[index] == "1";
            }

            return false;
        }

        /// <summary>
        /// Returns false for null data or a missing _ID, leaving the later fields unset. Otherwise
        /// it rebuilds the items and flags from scratch and returns true.
        /// </summary>
        public bool LoadJSON(Dictionary<string, object> data)
        {
            if(data == null)
            {
                return false;
            }

            if (data.ContainsKey("_ID"))
            {
                ID = data["_ID"].ToString();
            }
            else
            {
                return false;
            }

            ListItems = new List<JShopItemInfo>();
            if (data.ContainsKey("ListItem"))
            {
                List<object> list = data["ListItem"] as List<object>;
                for (int cacheII = 0; cacheII < list.Count; ++cacheII)
                {
                    // IDs with no matching shop item are skipped, so ListItems can be shorter than
                    // the ID list.
                    JShopItemInfo item = CDataManager.Instance.GetShopItemByID(list[cacheII].ToString());
                    if(null != item)
                    {
                        ListItems.Add(item);
                    }
                }
            }

            m_ItemStatus = new List<string>();
            if (data.ContainsKey("ListBuy"))
            {
                List<object> list = data["ListBuy"] as List<object>;
                for (int cacheII = 0; cacheII < list.Count; ++cacheII)
                {
                    m_ItemStatus.Add(list[cacheII].ToString());
                }
            }

            // DateTime.Parse uses the current culture; without the key, ResetTime keeps its prior
            // value, which is DateTime.MinValue for a new pack.
            if (data.ContainsKey("ResetTime"))
            {
                ResetTime = DateTime.Parse(data["ResetTime"].ToString());
            }

            return true;
        }
    }

    private List<JShopPackItem> mPacks = new List<JShopPackItem>();

    public JShopPack()
    {

    }

    /// <summary>
    /// Does a linear search by ID and returns the first match, or null.
    /// </summary>
    public JShopPackItem GetShopPackByName(string name)
    {
        for(int cacheI = 0; cacheI < mPacks.Count; ++cacheI)
        {
            if(mPacks[cacheI].ID == name)
            {
                return mPacks[cacheI];
            }
        }

        return null;
    }

    /// <summary>
    /// Clears and rebuilds the whole list. Every entry produces a pack, in order, whatever its
    /// LoadJSON returns, and an entry that is not a dictionary is passed in as null.
    /// </summary>
    public void LoadJSON(List<object> data)
    {
        mPacks.Clear();

        for(int cacheI = 0; cacheI < data.Count; ++cacheI)
        {
            JShopPackItem item = new JShopPackItem();
            item.LoadJSON(data[cacheI] as Dictionary<string, object>);
            mPacks.Add(item);
        }
    }


}

public class JShopPackInfo
{ 
    public string ID { get; private set; }
    public string Currency { get; private set; }
    public int ResetPrice { get; private set; }

    public JShopPackInfo()
    {
    }

    /// <summary>
    /// Fields whose keys are absent keep their values; ResetPrice must be an integer string.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("ID"))
        {
            ID = data["ID"].ToString();
        }
        if(data.ContainsKey("Currency"))
        {
            Currency = data["Currency"].ToString();
        }
        if(data.ContainsKey("ResetPrice"))
        {
            ResetPrice = int.Parse(data["ResetPrice"].ToString());
        }
    }
}
