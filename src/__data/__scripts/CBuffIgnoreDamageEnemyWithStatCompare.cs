/*
 * Makes the buffed character ignore damage from its current target while one of the character's
 * stats passes a comparison against a percentage of the same stat on that target. InitBuff reads
 * the settings from Values and InstanceBuff starts the countdown. Each UpdateBuff then either ends
 * the buff when the timer finishes or re-checks the target. The enemy being compared is kept in
 * m_pTargetToCompare; while the test passes, its UDID is registered as a special attacker on the
 * character and a pooled particle is shown. StopBuff unregisters that enemy and returns the
 * particle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class CBuffIgnoreDamageEnemyWithStatCompare : CBuffBase
{
    float m_fBuffTime;
    ushort m_nCasterID;
    ushort m_nTargetID;
    CCharacter m_pCasterBuff;
    CCharacter m_pTargetBuff;
    /// <summary>
    /// Enemy last read from the character's target; RemoveIgnoreDamage and StopBuff use it to know
    /// which UDID to unregister.
    /// </summary>
    CCharacter m_pTargetToCompare;
    MOBA.EEntityDataFields m_eCompareField;
    ECompare m_eCompareType;
    float m_fComparePercent;
    GameObject m_goParticle;
    string m_strParticle = string.Empty;

    /// <summary>
    /// Particle split on '-', so "name-2" gives {"name","2"}; stays null when Particle is empty.
    /// </summary>
    string[] m_pParticle;

    public CBuffIgnoreDamageEnemyWithStatCompare(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        string strCatch = string.Empty;
        // strCatch records the key being parsed; a failure is swallowed, so that key and every
        // later one keep their defaults.
        try
        {
            strCatch = "Caster";
            m_nCasterID = ushort.Parse(Values["Caster"].ToString());
            strCatch = "Target";
            m_nTargetID = ushort.Parse(Values["Target"].ToString());

            m_pCasterBuff = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
            m_pTargetBuff = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;

            strCatch = "Bufftime";
            m_fBuffTime = float.Parse(Values["Bufftime"].ToString());

            strCatch = "Particle";
            m_strParticle = Values["Particle"].ToString();

            strCatch = "CompareDataField";
            m_eCompareField = (MOBA.EEntityDataFields)byte.Parse(Values["CompareDataField"].ToString());                       
            strCatch = "CompareType";
            m_eCompareType = (ECompare)byte.Parse(Values["CompareType"].ToString());
            strCatch = "ComparePercent";
            m_fComparePercent = float.Parse(Values["ComparePercent"].ToString());


            if (m_strParticle.Length > 0)
            {
                m_pParticle = m_strParticle.Split('-');
            }
        }
        catch (Exception exc)
        {
        }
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
        RemoveIgnoreDamage(m_pTargetToCompare);
    }

    public override void DestroyBuff()
    {

    }



    /// <summary>
    /// Runs the comparison only when the character's target differs from the cached enemy, so a
    /// stat change against the same enemy is not re-checked until the target switches.
    /// </summary>
    void UpdateIgnoreDamage(float dt)
    {
        #region checking null
        if (m_eCompareType == ECompare.None)
        {
            return;
        }
        if (m_eCompareField == MOBA.EEntityDataFields.NONE)
        {
            return;
        }
        if (m_pTargetBuff == null || m_pTargetBuff.GetTargetEntity() == m_pTargetToCompare)
        {
            return;
        }
        #endregion

        // uncompare
        RemoveIgnoreDamage(m_pTargetToCompare);

        // compare
        if (isActiveIgnoreDamage())
        {
            // isActiveIgnoreDamage has already replaced m_pTargetToCompare with the new target,
            // which is why the old enemy had to be removed first.
            ActiveIgnoreDamage(m_pTargetToCompare);
        }
    }

    /// <summary>
    /// Caches the character's current target even when the test fails, then compares the
    /// character's value n1 with the target's value n2 scaled by ComparePercent. For example, with
    /// ComparePercent 150 and a target value of 200, the threshold is 300, so Less passes for n1 =
    /// 250. Returns false if the target isn't a CCharacter.
    /// </summary>
    private bool isActiveIgnoreDamage()
    {
        if (m_pTargetBuff == null)
        {
            return false;
        }

        m_pTargetToCompare = m_pTargetBuff.GetTargetEntity() as CCharacter;
        if (m_pTargetToCompare == null)
        {
            return false;
        }

        float n1 = float.Parse(m_pTargetBuff.GetPropertyValue(m_eCompareField).ToString());
        float n2 = float.Parse(m_pTargetToCompare.GetPropertyValue(m_eCompareField).ToString());

        switch (m_eCompareType)
        {
            case ECompare.Equals:
                return n1 == n2 * m_fComparePercent / 100;

            case ECompare.Less:
                return n1 < n2 * m_fComparePercent / 100;

            case ECompare.Greater:
                return n1 > n2 * m_fComparePercent / 100;

            case ECompare.LessEqual:
                return n1 <= n2 * m_fComparePercent / 100;

            case ECompare.GreaterEqual:
                return n1 >= n2 * m_fComparePercent / 100;

            case ECompare.NotEqual:
                return n1 != n2 * m_fComparePercent / 100;

            default:
                return false;
        }
    }

    void ActiveIgnoreDamage(CCharacter target)
    {
        if (target == null)
        {
            return;
        }

        m_pTargetBuff.AddSpecialAttacker(target.UDID);

        // Returns any earlier particle so only one pooled instance is held.
        if (m_goParticle != null)
        {
            CPoolerManager.Instance.ReturnParticle(m_goParticle);
        }

        if (m_pParticle != null)
        {
            // Needs a name and a second part; int.Parse throws if that part isn't an integer.
            if (m_pParticle.Length > 1)
            {
                m_goParticle = CPoolerManager.Instance.UseParticle(m_pTargetBuff, m_pParticle[0], int.Parse(m_pParticle[1]));
            }
        }
    }

    void RemoveIgnoreDamage(CCharacter target)
    {
        if (target == null)
        {
            return;
        }

        m_pTargetBuff.RemoveSpecialAttacker(target.UDID);
        if (m_goParticle != null)
        {
            CPoolerManager.Instance.ReturnParticle(m_goParticle);
            m_goParticle = null;
        }
    }

    /// <summary>
    /// Values match the CompareType byte read in InitBuff; None disables the check.
    /// </summary>
    private enum ECompare : byte
    {
        None = 0,
        Equals = 1, // ==
        Less = 2, // <
        Greater = 3, // >
        LessEqual = 4, // <=
        GreaterEqual = 5, // >=
        NotEqual = 6, // <>,
    }
}
