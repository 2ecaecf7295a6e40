/*
 * Represents a recipe item built from a server JSON dictionary and from a shared table of
 * per-offset prices. JRecipe.LoadJSON reads the id, type, equip flag, level and skill list,
 * averages the skill offsets into Offset, and then calls FillData. FillData uses the item info
 * looked up by type to build the condition and description dictionaries. Grade, Star, GemCondition
 * and the description properties read those dictionaries. The price and currency properties look
 * up Offset in the JRecipeInfo singleton, so JRecipeInfo.LoadJSON must run before they are read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MOBA;

public class JRecipe : JItem
{
    /// <summary>
    /// Item type key from the "type" field; Info uses it, not the recipe's own id, to look up the
    /// item info.
    /// </summary>
    private string m_strType = string.Empty;
	/// <summary>
	/// Both dictionaries are created here because FillData writes descriptions into
	/// m_dicDescription without creating it first.
	/// </summary>
	public JRecipe()
	{
        m_dicCondition = new Dictionary<string, object>();
        m_dicDescription = new Dictionary<string, string>();
	}

	/// <summary>
	/// Sets mID and mQuantity again after the base constructor, then creates the same two
	/// dictionaries as the parameterless constructor.
	/// </summary>
	public JRecipe(string id, int quantity) : base(id, quantity)
    {
        mID = id;
        mQuantity = quantity;
        m_dicCondition = new Dictionary<string, object>();
        m_dicDescription = new Dictionary<string, string>();
    }

    public override JItemInfo Info
    {
        get {
            // Resolves the info by type on first read and caches it; a null lookup is not cached,
            // so it is tried again on the next read.
            if (mItemInfo == null) 
                mItemInfo = CDataManager.Instance.GetItemInfo(m_strType);
            return mItemInfo;
        }
    }

    private ushort m_nLevel;
    public ushort Level
    {
        get{
            return m_nLevel;
        }
    }
    
    /// <summary>
    /// Skill ids in the order of the JSON skill list; stays null until a load whose data has a
    /// "skill" entry.
    /// </summary>
    private List<uint>  m_lsAbilities;
    public List<uint> Abilities
    {
        get{
            return m_lsAbilities;
        }
    }

    /// <summary>
    /// Filled from the same skill entries, but an entry that lacks skillID or offset adds only to
    /// the other list, so the two lists can differ in length.
    /// </summary>
    private List<ushort>  m_lsAbilityOffsets;
    public List<ushort> AbilityOffsets
    {
        get{
            return m_lsAbilityOffsets;
        }
    }

    /// <summary>
    /// Rebuilt from scratch on each load that has a skill list, with one line per ability id and
    /// one per offset.
    /// </summary>
    private string m_strDesDebug = string.Empty;
    public string DescriptionDebug
    {
        get{
            return m_strDesDebug;
        }
    }

    private bool m_isEquiped = false;
    public bool isEquiped
    {
        get{
            return m_isEquiped;
        }
    }

    /// <summary>
    /// LoadJSON never touches this flag; only the setter changes it.
    /// </summary>
    private bool m_isWillActive = false;
    public bool WillActive
    {
        get{
            return m_isWillActive;
        }
        set{
            m_isWillActive = value;
        }
    }

    public int Grade
    {
        get
        {
            if (m_dicCondition == null)
                return 0;
            
            if (!m_dicCondition.ContainsKey("Grade"))
                return 0;

            // FillData stores an int here, so the ToString and Parse round trip returns the same
            // number; a missing dictionary or key gives 0.
            return int.Parse(m_dicCondition["Grade"].ToString());
        }
    }
    
    public int Star
    {
        get
        {
            if (m_dicCondition == null)
                return 0;

            if (!m_dicCondition.ContainsKey("Star"))
                return 0;
            
            return int.Parse(m_dicCondition["Star"].ToString());
        }
    }

    /// <summary>
    /// One entry per required gem, so two Fire gems appear as two Fire entries; null when the
    /// recipe has no gem condition.
    /// </summary>
    public List<EElemental> GemCondition
    {
        get
        {
            if (m_dicCondition == null)
                return null;

            if (!m_dicCondition.ContainsKey("Gems"))
                return null;

            return m_dicCondition["Gems"] as List<EElemental>;
        }
    }

    /// <summary>
    /// Each description getter returns the text FillData copied from the info's Description block
    /// for that key, or "....." when there is none.
    /// </summary>
    public string CharacterDescription
    {
        get
        {
            if (m_dicDescription == null)
                return ".....";

            if (!m_dicDescription.ContainsKey("CharID"))
                return ".....";

            return m_dicDescription["CharID"];           
        }
    }
    
    public string GemsDescription
    {
        get
        {
            if (m_dicDescription == null)
                return ".....";

            if (!m_dicDescription.ContainsKey("Gems"))
                return ".....";
            
            return m_dicDescription["Gems"];           
        }
    }

    public string StarDescription
    {
        get
        {
            if (m_dicDescription == null)
                return ".....";

            if (!m_dicDescription.ContainsKey("Star"))
                return ".....";
            
            return m_dicDescription["Star"];           
        }
    }

    public string GradeDescription
    {
        get
        {
            if (m_dicDescription == null)
                return ".....";

            if (!m_dicDescription.ContainsKey("Grade"))
                return ".....";
            
            return m_dicDescription["Grade"];           
        }
    }

    /// <summary>
    /// Rounded average of the skill offsets, set by LoadJSON; it is the key into the JRecipeInfo
    /// price table.
    /// </summary>
    private int m_nOffset;
    public int Offset
    {
        get{
            return m_nOffset;
        }
    }

    public int RemovePrice
    {
        get{
            // An offset missing from the shared table prices at 0, and the currency getters below
            // return an empty string in the same case.
            var recipeInfo = JRecipeInfo.Instance;
            if(recipeInfo.RecipeOffsetDictionary().ContainsKey(m_nOffset))
                return recipeInfo.RecipeOffsetDictionary()[m_nOffset].RemovePrice;
            return 0;
        }
    }

    public int SellPrice
    {
        get{
            var recipeInfo = JRecipeInfo.Instance;
            if(recipeInfo.RecipeOffsetDictionary().ContainsKey(m_nOffset))
                return recipeInfo.RecipeOffsetDictionary()[m_nOffset].SellPrice;
            return 0;
        }
    }

    public string RemoveCurrency
    {
        get{
            var recipeInfo = JRecipeInfo.Instance;
            if(recipeInfo.RecipeOffsetDictionary().ContainsKey(m_nOffset))
                return recipeInfo.RecipeOffsetDictionary()[m_nOffset].RemoveCurrency;
            return string.Empty;
        }
    }

    public string SellCurrency
    {
        get{
            var recipeInfo = JRecipeInfo.Instance;
            if(recipeInfo.RecipeOffsetDictionary().ContainsKey(m_nOffset))
                return recipeInfo.RecipeOffsetDictionary()[m_nOffset].SellCurrency;
            return string.Empty;
        }
    }
    
    /// <summary>
    /// Holds the keys CharID (List&lt;string&gt;), Star and Grade (int) and Gems
    /// (List&lt;EElemental&gt;), each present only when the info's filter has it.
    /// </summary>
    private Dictionary<string, object> m_dicCondition;

    /// <summary>
    /// Keyed by "LevelUp" and by the filter keys that also appear in the info's Description block.
    /// </summary>
    private Dictionary<string, string> m_dicDescription;

    /// <summary>
    /// A recipe with no CharID condition returns false, not true; any exception while reading the
    /// list is caught and also gives false.
    /// </summary>
    public bool IsContainHero(string heroID)
    {
        if (m_dicCondition == null)
            return false;

        if (!m_dicCondition.ContainsKey("CharID"))
            return false;  

        try
        {
            var lsHero = m_dicCondition["CharID"] as List<string>;
            return lsHero.Contains(heroID);
        }
        catch(Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Matches the selection as a multiset: each required element uses up one distinct selected
    /// gem, and the result is true only if no non-null gem is left. For required [Fire, Fire, Ice],
    /// selecting Fire, Ice, Fire matches; Fire, Ice fails on the second Fire; Fire, Fire, Ice, Ice
    /// fails on the leftover Ice. Ids that are not gems become null entries and are ignored.
    /// </summary>
    public bool GemsCorrect(string[] gemIDs)
    {
        List<JGem> lsGem = new List<JGem>();
        for (int k = 0; k < gemIDs.Length; k++)
        {
            JItem item = JUserProfile.Instance.GetItem(gemIDs[k]);
            lsGem.Add(item as JGem);
                
        }
        var lsRecipeGems = m_dicCondition["Gems"] as List<EElemental>;
        for (int k = 0; k < lsRecipeGems.Count; k++)
        {
            JGem gem = lsGem.Find(g => g != null && g.eElemental == lsRecipeGems[k]);
            if (gem == null)
                return false;

            lsGem.Remove(gem);
        }

        return !lsGem.Exists(g => g != null);
    }

    /// <summary>
    /// Rebuilds the conditions from the "filter" block of the info's ExtraData; if info, ExtraData
    /// or filter is missing it returns early and leaves the conditions untouched.
    /// </summary>
    private void FillData()
    {
        if (Info == null)
            return;

        if (Info.ExtraData == null)
            return;

        if (!Info.ExtraData.ContainsKey("filter"))
            return;

        var filter = Info.ExtraData["filter"] as Dictionary<string, object>;
        if (m_dicCondition == null)
            m_dicCondition = new Dictionary<string, object>();
        else
            m_dicCondition.Clear();

        if (filter.ContainsKey("CharID"))
        {
            // The ids are converted to strings so that IsContainHero can read the list as
            // List<string>.
            var lsCharID = filter["CharID"] as List<object>;
            var lsCharIDNew = new List<string>();
            for (int k = 0; k < lsCharID.Count; k++)
            {
                lsCharIDNew.Add(lsCharID[k].ToString());
            }
            m_dicCondition["CharID"] = lsCharIDNew;
        }

        if (filter.ContainsKey("Star"))
        {
            m_dicCondition["Star"] = int.Parse(filter["Star"].ToString());
        }

        if (filter.ContainsKey("Grade"))
        {
            m_dicCondition["Grade"] = int.Parse(filter["Grade"].ToString());
        }

        if (filter.ContainsKey("Gems"))
        {
            // Expands counts into repeated entries: {"Fire":2,"Ice":1} becomes [Fire, Fire, Ice].
            // An unrecognised name adds Unknown, which only a gem whose element is Unknown can
            // match.
            var lsGem = filter["Gems"] as Dictionary<string, object>;
            var lsGemNew = new List<EElemental>();
            foreach (var kvp in lsGem)
            {
                var count = int.Parse(kvp.Value.ToString());
                for (int k = 0; k < count; k++)
                {
                    switch(kvp.Key)
                    {
                    case "Fire" :
                        lsGemNew.Add(EElemental.Fire);
                        break;
                    case "Ice" :
                        lsGemNew.Add(EElemental.Ice);
                        break;
                    case "Lightning" :
                        lsGemNew.Add(EElemental.Lightning);
                        break;
                    case "Poison" :
                        lsGemNew.Add(EElemental.Poison);
                        break;
                    case "Arcane" :
                        lsGemNew.Add(EElemental.Arcane);
                        break;
                    default :
                        lsGemNew.Add(EElemental.Unknown);
                        break;
                    }
                }
            }
            m_dicCondition["Gems"] = lsGemNew;
        }


        // Only LevelUp and the keys present in the filter are copied, so a description with no
        // matching condition is ignored.
        if (!Info.ExtraData.ContainsKey("Description"))
            return;

        var description = Info.ExtraData["Description"] as Dictionary<string, object>;

        if( description.ContainsKey("LevelUp") )
            m_dicDescription["LevelUp"] = description["LevelUp"].ToString();

        foreach( var kvp in filter)
        {
            if (description.ContainsKey(kvp.Key))
                m_dicDescription[kvp.Key] = description[kvp.Key].ToString();
            else{
            }
        }
    }

    /// <summary>
    /// Order matters: basic fields first, then the skills, then the offset average that depends on
    /// them, then FillData, which needs m_strType for Info.
    /// </summary>
    public override void LoadJSON(Dictionary<string, object> data)
    {
        mQuantity = 1;
        if(data.ContainsKey("_id"))
            mID = data["_id"].ToString();

        if(data.ContainsKey("type"))
            m_strType = data["type"].ToString();

        if(data.ContainsKey("equip"))
            m_isEquiped = (bool)data["equip"];
        else
            m_isEquiped = false;

        if (data.ContainsKey("data"))
        {
            Dictionary<string, object> dicData = data["data"] as Dictionary<string, object>;
            // Level and the skill lists are not reset, so they keep earlier values when their keys
            // are absent from this payload.
            if (dicData.ContainsKey("level"))
                m_nLevel = ushort.Parse(dicData["level"].ToString());
            
            if (dicData.ContainsKey("skill"))
            {
                m_strDesDebug = string.Empty;

                if (m_lsAbilities == null)
                    m_lsAbilities = new List<uint>();
                else
                    m_lsAbilities.Clear();

                if (m_lsAbilityOffsets == null)
                    m_lsAbilityOffsets = new List<ushort>();
                else
                    m_lsAbilityOffsets.Clear();

                List<object> lsSkill = dicData["skill"] as List<object>;
                for(int k=0; k < lsSkill.Count; k++)
                {
                    Dictionary<string,object> skill = lsSkill[k] as Dictionary<string,object>;

                    if (skill.ContainsKey("skillID"))
                    {
                        m_lsAbilities.Add(uint.Parse(skill["skillID"].ToString()));
                        m_strDesDebug += "Ability " + (k+1) + ": " + m_lsAbilities[m_lsAbilities.Count - 1] + "\n";
                    }
                    else
                    {
                    }

                    if (skill.ContainsKey("offset"))
                    {
                        m_lsAbilityOffsets.Add(ushort.Parse(skill["offset"].ToString()));
                        m_strDesDebug += "Ability Offset " + (k+1) + ": " + m_lsAbilityOffsets[m_lsAbilityOffsets.Count - 1] + "\n";
                    }
                    else
                    {
                    }
                }
            }
        }

        if (m_lsAbilityOffsets != null && m_lsAbilityOffsets.Count > 0)
        {
            int sum = 0;
            for (int k = 0; k < m_lsAbilityOffsets.Count; k++)
                sum += m_lsAbilityOffsets[k];

            // Offsets 3, 4 and 4 sum to 11, and 11/3 = 3.67 rounds to 4. Mathf.RoundToInt sends
            // halves to the even number, so offsets 2 and 3 give 2.5, which rounds to 2.
            m_nOffset = UnityEngine.Mathf.RoundToInt((float)sum/m_lsAbilityOffsets.Count);
        }
        else
            m_nOffset = 0;

        FillData();
    }
}


/// <summary>
/// Lazily created singleton that holds the table mapping an offset to removal and selling prices
/// and currencies.
/// </summary>
public class JRecipeInfo
{
    public JRecipeInfo(){
    }

    static private object s_SingletonLock = new object();
    static private JRecipeInfo s_Instance = null;
    static public JRecipeInfo Instance
    {
        get
        {
            // The lock means only one instance is created even when first reads happen at the same
            // time; after DestroyInstance the next read creates a fresh instance whose table stays
            // null until LoadJSON.
            lock (s_SingletonLock)
            {
                if (s_Instance == null)
                    s_Instance = new JRecipeInfo();

                return s_Instance;
            }
        }
    }
    
    static public void DestroyInstance()
    {
        s_Instance = null;
    }

    public class RecipeOffsetObject 
    {
        public int RecipeOffset;
        public string RemoveCurrency = string.Empty;
        public int RemovePrice;
        public string SellCurrency = string.Empty;
        public int SellPrice;
    }
    
    private Dictionary<int, RecipeOffsetObject> m_dicRecipeOffset;
    /// <summary>
    /// Replaces the whole table. An entry is added only if all five keys exist and parse; otherwise
    /// the catch skips that entry silently.
    /// </summary>
    public void LoadJSON(List<object> data)
    {
        if (m_dicRecipeOffset == null)
            m_dicRecipeOffset = new Dictionary<int, RecipeOffsetObject>();
        else
            m_dicRecipeOffset.Clear();

        for(int k = 0; k < data.Count; k++)
        {
            var dic = data[k] as Dictionary<string, object>;
            string strTemp = string.Empty;
            try
            {
                RecipeOffsetObject recipeOffset = new RecipeOffsetObject();
                
                strTemp = "RecipeOffset";
                recipeOffset.RecipeOffset = int.Parse(dic["RecipeOffset"].ToString());

                strTemp = "RemovingCurrency";
                recipeOffset.RemoveCurrency = dic["RemovingCurrency"].ToString();

                strTemp = "RemovingPrice";
                recipeOffset.RemovePrice = int.Parse(dic["RemovingPrice"].ToString());

                strTemp = "SellingCurrency";
                recipeOffset.SellCurrency = dic["SellingCurrency"].ToString();

                strTemp = "SellingPrice";
                recipeOffset.SellPrice = int.Parse(dic["SellingPrice"].ToString());

                // The object is inserted only after every field has parsed, so a failed entry
                // never leaves a partial record; a repeated RecipeOffset overwrites the earlier
                // entry.
                m_dicRecipeOffset[recipeOffset.RecipeOffset] = recipeOffset;
            }
            catch(Exception)
            {
            }

        }
    }

    /// <summary>
    /// Returns the live dictionary itself, which is null before the first LoadJSON.
    /// </summary>
    public Dictionary<int, RecipeOffsetObject> RecipeOffsetDictionary()
    {
        return m_dicRecipeOffset;
    }
}
