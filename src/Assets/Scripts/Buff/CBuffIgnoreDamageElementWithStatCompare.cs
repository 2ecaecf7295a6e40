/*
 * Grants damage-element immunity to the character looked up from Target, depending on how one of
 * its stats compares with a percentage of the same stat on that character's current target entity.
 * InitBuff reads every setting inside a single try block, and InstanceBuff only arms the Bufftime
 * lifetime. Each UpdateBuff calls UpdateIgnoreDamage, which re-evaluates only when the character's
 * target entity changes. On a change, RemoveIgnoreDamage withdraws the previous grant and
 * isActiveIgnoreDamage decides whether ActiveIgnoreDamage grants it again.
 */
using MOBA;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBuffIgnoreDamageElementWithStatCompare : CBuffBase
{
    #region Variables
    /// <summary>
    /// The relation tested between the character's own stat and the scaled stat of its target; None
    /// disables the effect entirely.
    /// </summary>
    private enum ECompare : byte
    {
        None,
        Equals,
        Less,
        Greater,
        LessEqual,
        GreaterEqual,
        NotEqual
    }

    //-------------------------------------------
    // init by value properties
    private float m_fBuffTime;
    private ushort m_nCasterID;
    private ushort m_nTargetID;
    private CCharacter m_pCasterBuff;
    private CCharacter m_pTargetBuff;
    /// <summary>
    /// Caches the target entity from the last evaluation so that a target switch can be detected;
    /// it starts out null.
    /// </summary>
    private CCharacter m_pTargetToCompare;
    private EEntityDataFields m_eCompareField;
    private ECompare m_eCompareType;
    private float m_fComparePercent;
    /// <summary>
    /// Holds the values returned by the Add calls in ActiveIgnoreDamage, which are later passed
    /// back to the matching Remove calls; 0 means nothing is recorded.
    /// </summary>
    private int m_nIgnoreDmgPhysicCount;
    private int m_nIgnoreDmgFireCount;
    private int m_nIgnoreDmgIceCount;
    private int m_nIgnoreDmgLightningCount;
    private int m_nIgnoreDmgPoisonCount;
    private int m_nIgnoreDmgDarknessCount;
    private int m_nIgnoreDmgArcaneCount;
    private int m_nIgnoreDmgLightCount;
    private byte m_isIgnoreDmgPhysic;
    private byte m_isIgnoreDmgFire;
    private byte m_isIgnoreDmgIce;
    private byte m_isIgnoreDmgLightning;
    private byte m_isIgnoreDmgPoison;
    private byte m_isIgnoreDmgDarkness;
    private byte m_isIgnoreDmgArcane;
    private byte m_isIgnoreDmgLight;
    private string m_strParticle = string.Empty;

    // working properties
    private GameObject m_goParticle;
    private string[] m_pParticle;

    #endregion

    public CBuffIgnoreDamageElementWithStatCompare(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        // Keys are read in order and all of them are required. The first missing or unparsable key
        // throws, the catch discards the exception, and every field after it keeps its default.
        // For example, if CompareType fails, m_eCompareType stays None and the buff only waits out
        // its timer.
        string strKey = string.Empty;
        try
        {
            strKey = "Caster"; m_nCasterID = ushort.Parse(Values["Caster"].ToString());
            strKey = "Target"; m_nTargetID = ushort.Parse(Values["Target"].ToString());
            m_pCasterBuff = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
            m_pTargetBuff = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;

            strKey = "Bufftime"; m_fBuffTime = float.Parse(Values["Bufftime"].ToString());
            strKey = "Particle"; m_strParticle = Values["Particle"].ToString();
            strKey = "CompareDataField"; m_eCompareField = (EEntityDataFields)byte.Parse(Values["CompareDataField"].ToString());
            strKey = "CompareType"; m_eCompareType = (ECompare)byte.Parse(Values["CompareType"].ToString());
            strKey = "ComparePercent"; m_fComparePercent = float.Parse(Values["ComparePercent"].ToString());
            strKey = "isIgnoreDmgPhysic"; m_isIgnoreDmgPhysic = byte.Parse(Values["isIgnoreDmgPhysic"].ToString());
            strKey = "isIgnoreDmgFire"; m_isIgnoreDmgFire = byte.Parse(Values["isIgnoreDmgFire"].ToString());
            strKey = "isIgnoreDmgIce"; m_isIgnoreDmgIce = byte.Parse(Values["isIgnoreDmgIce"].ToString());
            strKey = "isIgnoreDmgLightning"; m_isIgnoreDmgLightning = byte.Parse(Values["isIgnoreDmgLightning"].ToString());
            strKey = "isIgnoreDmgPoison"; m_isIgnoreDmgPoison = byte.Parse(Values["isIgnoreDmgPoison"].ToString());
            strKey = "isIgnoreDmgDarkness"; m_isIgnoreDmgDarkness = byte.Parse(Values["isIgnoreDmgDarkness"].ToString());
            strKey = "isIgnoreDmgArcane"; m_isIgnoreDmgArcane = byte.Parse(Values["isIgnoreDmgArcane"].ToString());
            strKey = "isIgnoreDmgLight"; m_isIgnoreDmgLight = byte.Parse(Values["isIgnoreDmgLight"].ToString());
            // The particle spec needs a '-' to produce two parts; otherwise ActiveIgnoreDamage
            // spawns nothing.
            if (m_strParticle.Length > 0)
            {
                m_pParticle = m_strParticle.Split('-');
            }
        }
        catch (Exception)
        { }
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(m_fBuffTime);
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // The else branch ensures immunity is not re-evaluated on a frame after the lifetime has
        // ended.
        if (buffTimer.IsDone())
        {
            eState = EBuffState.Stop;
        }
        else
        {
            UpdateIgnoreDamage(deltaTime);
        }
    }

    public override void StopBuff()
    {
    }

    public override void DestroyBuff()
    {
    }

    /// <summary>
    /// Re-evaluates only on a target switch. While the target stays the same, stat changes do not
    /// flip the grant until the character retargets.
    /// </summary>
    private void UpdateIgnoreDamage(float dt)
    {
        if (m_eCompareType == ECompare.None)
        { return; }
        if (m_eCompareField == EEntityDataFields.None)
        { return; }

        // If GetTargetEntity returns an entity that is not a CCharacter, the cache becomes null
        // after the cast and differs from it on every update. The remove-and-check below then
        // repeats each frame and always fails.
        if (m_pTargetBuff.GetTargetEntity() == m_pTargetToCompare)
        { return; }

        // Withdrawing first means that switching to a target that fails the comparison leaves no
        // immunity behind.
        RemoveIgnoreDamage();
        if (isActiveIgnoreDamage())
        {
            ActiveIgnoreDamage();
        }
    }

    private bool isActiveIgnoreDamage()
    {
        m_pTargetToCompare = m_pTargetBuff.GetTargetEntity() as CCharacter;
        if (m_pTargetToCompare == null)
        { return false; }
        // Values go through ToString and float.Parse, so any numeric field type is compared as a
        // float.
        float valueCasterBuff = float.Parse(m_pTargetBuff.GetPropertyValue(m_eCompareField).ToString());
        float valueTargetCompare = float.Parse(m_pTargetToCompare.GetPropertyValue(m_eCompareField).ToString());
        // The target's value is scaled by ComparePercent/100. With ComparePercent 50 and a target
        // value of 200 the bound is 100, so Less holds when the character's value is 99 and fails
        // when it is 100.
        switch (m_eCompareType)
        {
            case ECompare.Equals: return valueCasterBuff == valueTargetCompare * m_fComparePercent / 100f; 
            case ECompare.Less: return valueCasterBuff < valueTargetCompare * m_fComparePercent / 100f; 
            case ECompare.Greater: return valueCasterBuff > valueTargetCompare * m_fComparePercent / 100f; 
            case ECompare.LessEqual: return valueCasterBuff <= valueTargetCompare * m_fComparePercent / 100f; 
            case ECompare.GreaterEqual: return valueCasterBuff >= valueTargetCompare * m_fComparePercent / 100f; 
            case ECompare.NotEqual: return valueCasterBuff != valueTargetCompare * m_fComparePercent / 100f; 

            default: return false;
        }
    }

    private void ActiveIgnoreDamage()
    {
        // Only flagged elements are raised, and their returned values are kept for
        // RemoveIgnoreDamage.
        if (m_isIgnoreDmgPhysic > 0) { m_nIgnoreDmgPhysicCount = m_pTargetBuff.AddIgnorePhysicDamageCount(); }
        if (m_isIgnoreDmgFire > 0) { m_nIgnoreDmgFireCount = m_pTargetBuff.AddIgnoreFireDamageCount(); }
        if (m_isIgnoreDmgIce > 0) { m_nIgnoreDmgIceCount = m_pTargetBuff.AddIgnoreIceDamageCount(); }
        if (m_isIgnoreDmgLightning > 0) { m_nIgnoreDmgLightningCount = m_pTargetBuff.AddIgnoreLightningDamageCount(); }
        if (m_isIgnoreDmgPoison > 0) { m_nIgnoreDmgPoisonCount = m_pTargetBuff.AddIgnorePoisonDamageCount(); }
        if (m_isIgnoreDmgDarkness > 0) { m_nIgnoreDmgDarknessCount = m_pTargetBuff.AddIgnoreDarknessDamageCount(); }
        if (m_isIgnoreDmgArcane > 0) { m_nIgnoreDmgArcaneCount = m_pTargetBuff.AddIgnoreArcaneDamageCount(); }
        if (m_isIgnoreDmgLight > 0) { m_nIgnoreDmgLightCount = m_pTargetBuff.AddIgnoreLightDamageCount(); }
        // Any particle left from an earlier grant is returned before a new one is spawned, so at
        // most one pooled effect stays attached.
        if (m_goParticle != null) 
        {
            CPoolerManager.Instance.ReturnParticle(m_goParticle);
        }
        if (m_pParticle != null && m_pParticle.Length > 1)
        {
            m_goParticle = CPoolerManager.Instance.UseParticle(m_pTargetBuff, m_pParticle[0], int.Parse(m_pParticle[1]));
        }
    }

    private void RemoveIgnoreDamage()
    {
        // All eight Remove calls run unconditionally; elements that were never granted pass their
        // stored 0.
        m_pTargetBuff.RemoveIgnorePhysicDamageCount(m_nIgnoreDmgPhysicCount);
        m_pTargetBuff.RemoveIgnoreFireDamageCount(m_nIgnoreDmgFireCount);
        m_pTargetBuff.RemoveIgnoreIceDamageCount(m_nIgnoreDmgIceCount);
        m_pTargetBuff.RemoveIgnoreLightningDamageCount(m_nIgnoreDmgLightningCount);
        m_pTargetBuff.RemoveIgnorePoisonDamageCount(m_nIgnoreDmgPoisonCount);
        m_pTargetBuff.RemoveIgnoreDarknessDamageCount(m_nIgnoreDmgDarknessCount);
        m_pTargetBuff.RemoveIgnoreArcaneDamageCount(m_nIgnoreDmgArcaneCount);
        m_pTargetBuff.RemoveIgnoreLightDamageCount(m_nIgnoreDmgLightCount);
        // Zeroing the stored values means a second removal without a new grant passes only zeros.
        m_nIgnoreDmgPhysicCount = 0;
        m_nIgnoreDmgFireCount = 0;
        m_nIgnoreDmgIceCount = 0;
        m_nIgnoreDmgLightningCount = 0;
        m_nIgnoreDmgPoisonCount = 0;
        m_nIgnoreDmgDarknessCount = 0;
        m_nIgnoreDmgArcaneCount = 0;
        m_nIgnoreDmgLightCount = 0;

        if (m_goParticle != null)
        {
            CPoolerManager.Instance.ReturnParticle(m_goParticle);
            // Clearing the reference keeps ActiveIgnoreDamage from returning the same particle a
            // second time.
            m_goParticle = null;
        }
    }
}
