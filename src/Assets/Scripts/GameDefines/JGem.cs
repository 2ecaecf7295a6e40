/*
 * Describes one gem item loaded from a dictionary: its ID, type, equip state, level, rarity, bonus
 * and up to five ability slots. The type string, not the ID, selects the item info from
 * CDataManager, and that info's extra data supplies the description and element. Remove and sell
 * prices and currencies are read from the JGemLevelUp and JGemRare singleton tables by level and
 * rarity, so those tables must be loaded first. LoadJSON reads the fields, then fills the
 * info-derived data, then raises the rarity to match the level.
 */
using System.Collections.Generic;
using System;

public class JGem : JItem
{
    /// <summary>
    /// Rarity thresholds, checked in array order by both CalculateRare methods. Each is cast to
    /// ushort and compared with a level, and the scan stops at the first one above it, so the order
    /// here decides the result.
    /// </summary>
    public static MOBA.EGemRare[] UNLOCK_ABILITY = {
		MOBA.EGemRare.Common,
		MOBA.EGemRare.Uncommon,
		MOBA.EGemRare.Rare,
		MOBA.EGemRare.Epic,
		MOBA.EGemRare.Legendary
	};

    private ushort m_nLevel;
    public ushort Level { get { return m_nLevel; } }

    private ushort m_nRare;
    public ushort Rare { get { return m_nRare; } }

    private float m_fBonusRate;
    public float BonusRate { get { return m_fBonusRate; } }

    /// <summary>
    /// Allocated with five slots on the first load that has a skill list and reused afterwards, so
    /// a later load overwrites only the slots it supplies.
    /// </summary>
    private uint[] m_lsAbilities;
    public uint[] Abilities { get { return m_lsAbilities; } }
    
    private ushort[] m_lsAbilityOffsets;
    public ushort[] AbilityOffsets { get { return m_lsAbilityOffsets; } }

    /// <summary>
    /// Fire is kept only when FillData returns early for missing info or extra data; otherwise
    /// FillData sets this from the data or to Physical.
    /// </summary>
    private MOBA.EElemental m_eElemental = MOBA.EElemental.Fire;
    public MOBA.EElemental eElemental { get { return m_eElemental; } }

    private String m_strType = String.Empty;
    private String m_strDesDebug = String.Empty;
    private String m_strDescription = String.Empty;

    public String DescriptionDebug { get { return m_strDesDebug; } }
    public String Description { get { return m_strDescription; } }

    private bool m_isEquiped;

    public JGem() { }

    public JGem(string id, int quantity)
        :base(id, quantity)
    {
        mID = id;
        mQuantity = quantity;
    }

    public override JItemInfo Info
    {
        get
        {
            // Cached after the first non-null lookup; because the key is m_strType, a type read in
            // a later load does not change an info already cached.
            if (mItemInfo == null)
            {
                mItemInfo = CDataManager.Instance.GetItemInfo(m_strType);
            }

            return mItemInfo;
        }
    }

    public bool isEquiped
    {
        get { return m_isEquiped; }
    }

    public int RemovePrice
    {
        get
        {
            JGemLevelUp reader = JGemLevelUp.Instance;
            // GemLevelUpDictionary is null until JGemLevelUp.LoadJSON has run, so this lookup
            // expects the table to be loaded; a level without a row gives 0.
            if (reader.GemLevelUpDictionary().ContainsKey(m_nLevel))
            {
                return reader.GemLevelUpDictionary()[m_nLevel].RemovePrice;
            }
            return 0;
        }
    }

    public int SellPrice
    {
        get
        {
            JGemRare reader = JGemRare.Instance;
            // Keyed by rarity id, with the same precondition on JGemRare being loaded; a rarity
            // without a row gives 0.
            if (reader.GemRareDictionary().ContainsKey(m_nRare))
            {
                return reader.GemRareDictionary()[m_nRare].SellPrice;
            }
            return 0;
        }
    }

    public string RemoveCurrency
    {
        get
        {
            JGemLevelUp reader = JGemLevelUp.Instance;
            if (reader.GemLevelUpDictionary().ContainsKey(m_nLevel))
            {
                return reader.GemLevelUpDictionary()[m_nLevel].RemoveCurrency;
            }
            return string.Empty;
        }
    }

    public string SellCurrency
    {
        get
        {
            JGemRare reader = JGemRare.Instance;
            if (reader.GemRareDictionary().ContainsKey(m_nRare))
            {
                return reader.GemRareDictionary()[m_nRare].SellCurrency;
            }
            return string.Empty;
        }
    }

    private void FillData()
    {
        if (Info == null) return;
        if (Info.ExtraData == null) return;

        var extraData = Info.ExtraData;
        if (extraData.ContainsKey("Description"))
        {
            m_strDescription = extraData["Description"].ToString();
        }

        if (extraData.ContainsKey("Elemental"))
        {
            // Enum.Parse needs the text to name an EElemental member exactly, or it throws.
            m_eElemental = (MOBA.EElemental)Enum.Parse(typeof(MOBA.EElemental), extraData["Elemental"].ToString());
        }
        else
        {
            m_eElemental = MOBA.EElemental.Physical;
        }
    }

    private void CalculateRare()
    {
        // Skips the scan when the stored rarity already reaches the level. Otherwise it takes each
        // threshold up to the first one above the level, so the rarity ends at the last threshold
        // not exceeding it. If the first threshold already exceeds the level, the stored rarity
        // stays.
        if (m_nRare >= m_nLevel) return;

        for (int i = 0; i < UNLOCK_ABILITY.Length; ++i)
        {
            if ((ushort)UNLOCK_ABILITY[i] > m_nLevel) break;
            m_nRare = (ushort)UNLOCK_ABILITY[i];
        }
    }

    /// <summary>
    /// Same rule as the private version, but applied to the given level; it returns the result
    /// without storing it.
    /// </summary>
    public ushort CalculateRare(ushort level)
    {
        ushort nRare = m_nRare;
        if (nRare >= level) return nRare;

        for (int i = 0; i < UNLOCK_ABILITY.Length; ++i)
        {
            if ((ushort)UNLOCK_ABILITY[i] > level) return nRare;

            nRare = (ushort)UNLOCK_ABILITY[i];
        }

        return nRare;
    }


    public override void LoadJSON(Dictionary<string, object> data)
    {
        // Every gem counts as one unit, except an equipped gem, which counts as zero.
        mQuantity = 1;

        if (data.ContainsKey("_id"))
        {
            mID = data["_id"].ToString();
        }

        if (data.ContainsKey("type"))
        {
            m_strType = data["type"].ToString();
        }
        
        if (data.ContainsKey("equip"))
        {
            // The value must be a boxed bool; a string or number here makes the cast throw.
            m_isEquiped = (bool)data["equip"];
            if (m_isEquiped)
            {
                mQuantity = 0;
            }
        }
        else
        {
            m_isEquiped = false;
        }
        
        if (data.ContainsKey("data"))
        {
            var dataItem = data["data"] as Dictionary<string, object>;
            if (dataItem.ContainsKey("level"))
            {
                m_nLevel = ushort.Parse(dataItem["level"].ToString());
            }

            if (dataItem.ContainsKey("rare"))
            {
                m_nRare = ushort.Parse(dataItem["rare"].ToString());
            }

            if (dataItem.ContainsKey("bonus"))
            {
                m_fBonusRate = float.Parse(dataItem["bonus"].ToString());
            }

            if (dataItem.ContainsKey("skill"))
            {
                m_strDesDebug = string.Empty;
                if (m_lsAbilities == null)
                {
                    m_lsAbilities = new uint[5];
                }

                if (m_lsAbilityOffsets == null)
                {
                    m_lsAbilityOffsets = new ushort[5];
                }

                var listSkill = dataItem["skill"] as List<object>;
                // Index i is both the list position and the slot. A skipped non-dictionary entry
                // leaves its slot unchanged, and later entries keep their positions.
                for (int i = 0; i < listSkill.Count; ++i)
                {
                    var skillData = listSkill[i] as Dictionary<string, object>;
                    if (skillData == null) continue;

                    if (skillData.ContainsKey("skillID"))
                    {
                        m_lsAbilities[i] = uint.Parse(skillData["skillID"].ToString());

                        // Rebuilt from empty on each load that has a skill list, with one line per
                        // skill id or offset found.
                        m_strDesDebug += "Ability " + (i + 1) + ": " + m_lsAbilities[i] + "\n";
                    }

                    if (skillData.ContainsKey("offset"))
                    {
                        m_lsAbilityOffsets[i] = ushort.Parse(skillData["offset"].ToString());

                        m_strDesDebug += "Ability Offset " + (i + 1) + ": " + m_lsAbilityOffsets[i] + "\n";
                    }
                }
            }
        }

        // Runs after "type" is read because Info looks up by m_strType, and before CalculateRare,
        // which uses the level and rarity read from "data" above.
        FillData();

        CalculateRare();
    }
}
