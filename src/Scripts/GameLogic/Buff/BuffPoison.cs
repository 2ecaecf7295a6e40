/*
 * Deals damage over time to the owning character on behalf of a caster, with a hit of configured
 * per-element amounts every IntervalTime seconds until BuffTime runs out or the character dies.
 * InitBuff parses the config, and InstanceBuff starts the buff countdown and sets the interval
 * timer to zero. UpdateBuff advances both timers and passes each finished interval to
 * CGameUtility.ApplyDamage. StopBuff only stops the particle.
 */
using System;
using System.Collections.Generic;

using MOBA;
using JCore;

public class CBuffPoison : CBuffBase
{
    #region Constructor

    public CBuffPoison(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
        // Created here rather than in InitBuff, so the timer exists before any other lifecycle
        // call.
        m_pIntervalTimer = new JTimer();
    }

    #endregion

    #region Public methods

    public override void InitBuff()
    {
        GetParticle("ParticlePoison");

        string strException = string.Empty;

        // Required keys are read in order, with strException naming the current one; a failed
        // parse is swallowed, so it and every later key keep their defaults of zero or empty.
        try
        {            
            strException = "BuffTime";
            m_fBuffTime = float.Parse(Values["BuffTime"].ToString());

            strException = "IntervalTime";
            m_fIntervalTime = float.Parse(Values["IntervalTime"].ToString());

            strException = "Caster";
            m_nCasterUDID = ushort.Parse(Values["Caster"].ToString());
            m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterUDID) as CCharacter;

            #region Attack Damage

            strException = "PhysicDamage";
            m_nPhysicDamage = ushort.Parse(Values["PhysicDamage"].ToString());

            strException = "FireDamage";
            m_nFireDamage = ushort.Parse(Values["FireDamage"].ToString());

            strException = "IceDamage";
            m_nIceDamage = ushort.Parse(Values["IceDamage"].ToString());

            strException = "LightningDamage";
            m_nLightningDamage = ushort.Parse(Values["LightningDamage"].ToString());

            strException = "PoisonDamage";
            m_nPoisonDamage = ushort.Parse(Values["PoisonDamage"].ToString());

            strException = "DarknessDamage";
            m_nDarknessDamage = ushort.Parse(Values["DarknessDamage"].ToString());

            strException = "ArcaneDamage";
            m_nArcaneDamage = ushort.Parse(Values["ArcaneDamage"].ToString());

            strException = "LightDamage";
            m_nLightDamage = ushort.Parse(Values["LightDamage"].ToString());

            #endregion

            #region Critical flags

            // Optional flags are passed to ApplyDamage as bytes and default to 0 when absent.
            if (Values.ContainsKey("isCritical"))
            {
                strException = "isCritical";
                m_isCritical = byte.Parse(Values["isCritical"].ToString());
            }

            if (Values.ContainsKey("isAccuracy"))
            {
                strException = "isAccuracy";
                m_isAccuracy = byte.Parse(Values["isAccuracy"].ToString());
            }

            if (Values.ContainsKey("isPierceShield"))
            {
                strException = "isPierceShield";
                m_isPierceShield = byte.Parse(Values["isPierceShield"].ToString());
            }

            if (Values.ContainsKey("isPierceResistance"))
            {
                strException = "isPierceResistance";
                m_isPierceResistance = byte.Parse(Values["isPierceResistance"].ToString());
            }

            #endregion

            #region Particle

            // Without ParticleHit, ApplyDamage receives an empty string.
            if (Values.ContainsKey("ParticleHit"))
            {
                strException = "ParticleHit";
                m_strParticleHit = Values["ParticleHit"].ToString();
            }

            #endregion
        }
        catch (Exception)
        {
        }
    }

    public override void InstanceBuff()
    {
        PlayParticle(null);

        buffTimer.SetCountDown(m_fBuffTime);

        // A zero countdown lets the first hit come on an early update instead of after a full
        // IntervalTime.
        m_pIntervalTimer.SetCountDown(0f);
    }

    public override void UpgradeBuff()
    {
        
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // Checked before damage, so no hit lands on the tick the buff expires or on a dead
        // character.
        if (buffTimer.IsJustDone() || !Character.IsAlive())
        {
            this.eState = EBuffState.Stop;
            return;
        }

        UpdateApplyDamage(deltaTime);
    }

    public override void StopBuff()
    {
        StopParticle(null);
    }

    public override void DestroyBuff()
    {
        
    }

    #endregion

    #region Private methods

    private void UpdateApplyDamage(float dt)
    {
        m_pIntervalTimer.Update(dt);
        // Between hits the interval timer just runs down; with IntervalTime 1 and BuffTime 5, hits
        // come about once a second until the buff ends.
        if (!m_pIntervalTimer.IsDone())
        {
            return;
        }

        // Each hit uses the same fixed amounts parsed once in InitBuff, marked EHitType.Over.
        CGameUtility.ApplyDamage(m_pCaster, Character,
                                        m_nPhysicDamage,
                                        m_nFireDamage,
                                        m_nIceDamage,
                                        m_nLightningDamage,
                                        m_nPoisonDamage,
                                        m_nDarknessDamage,
                                        m_nArcaneDamage,
                                        m_nLightDamage,
                                        m_isCritical,
                                        m_isAccuracy,
                                        m_isPierceShield,
                                        m_isPierceResistance,
                                        EHitType.Over,
                                        m_strParticleHit, string.Empty, true);

        // Restarted only after a hit, so the spacing is measured from each hit.
        m_pIntervalTimer.SetCountDown(m_fIntervalTime);
    }

    #endregion

    #region Attributes

    /// <summary>
    /// Paces the hits separately from buffTimer, which bounds the buff's total length.
    /// </summary>
    private JTimer m_pIntervalTimer;

    private float m_fIntervalTime;
    private float m_fBuffTime;
    
    private ushort m_nCasterUDID;
    private CCharacter m_pCaster;

    /// <summary>
    /// Per-element damage amounts, each limited to 0 to 65535 by ushort.Parse.
    /// </summary>
    private ushort m_nPhysicDamage;
    private ushort m_nFireDamage;
    private ushort m_nIceDamage;
    private ushort m_nLightningDamage;
    private ushort m_nPoisonDamage;
    private ushort m_nDarknessDamage;
    private ushort m_nArcaneDamage;
    private ushort m_nLightDamage;
    private byte m_isCritical;
    private byte m_isAccuracy;
    private byte m_isPierceShield;
    private byte m_isPierceResistance;

    private string m_strParticleHit = string.Empty;

    #endregion
}
