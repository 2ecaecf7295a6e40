/*
 * Grants damage-element immunity to the character looked up from Target whenever its health falls
 * below HPThreshHold. Each grant lasts Duration seconds, with a cooldown of CountDown seconds
 * before the next. InitBuff creates both phase timers, so it must run before InstanceBuff, which
 * arms the BuffTime lifetime and starts in Ready. UpdateBuff moves through Ready, Active and
 * CountDown, calling ActiveIgnoreDamage on entering Active and RemoveIgnoreDamage on leaving it.
 * StopBuff releases the grant if the buff ends during Active.
 */
using MOBA;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBuffIgnoreDamageElementWithHPTrigger : CBuffBase
{
    #region Variables
    /// <summary>
    /// The phase cycle is Ready until the HP trigger fires, Active while immunity is held, and
    /// CountDown while retriggering is blocked.
    /// </summary>
    private enum EState : byte { Ready, Active, CountDown }

    //-------------------------------------------
    // init by value properties
    private float m_fBuffTime;
    private ushort m_nCasterID;
    private ushort m_nTargetID;
    private CCharacter m_pCaster;
    private CCharacter m_pTarget;
    /// <summary>
    /// These are element flags: any nonzero value enables an element, and an absent key leaves it
    /// at 0.
    /// </summary>
    private byte m_isIgnoreDmgPhysic;
    private byte m_isIgnoreDmgFire;
    private byte m_isIgnoreDmgIce;
    private byte m_isIgnoreDmgLightning;
    private byte m_isIgnoreDmgPoison;
    private byte m_isIgnoreDmgDarkness;
    private byte m_isIgnoreDmgArcane;
    private byte m_isIgnoreDmgLight;
    private ushort m_nHPThreshHold;
    private float m_fCountDown;
    private JCore.JTimer m_pCountDownTimer;
    private float m_fDuration;
    private JCore.JTimer m_pDurationTimer;
    private string m_strParticle = string.Empty;

    // working properties
    private EState m_eState;
    private GameObject m_goParticle;
    private string[] m_pParticle;

    #endregion

    public CBuffIgnoreDamageElementWithHPTrigger(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
        m_pCountDownTimer = new JCore.JTimer();
        m_fCountDown = float.Parse(Values["CountDown"].ToString());
        m_pDurationTimer = new JCore.JTimer();
        m_fDuration = float.Parse(Values["Duration"].ToString());
        m_nHPThreshHold = ushort.Parse(Values["HPThreshHold"].ToString());
        m_nCasterID = ushort.Parse(Values["Caster"].ToString());
        m_nTargetID = ushort.Parse(Values["Target"].ToString());
        m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
        m_pTarget = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;

        if (Values.ContainsKey("isIgnoreDmgPhysic")) { m_isIgnoreDmgPhysic = byte.Parse(Values["isIgnoreDmgPhysic"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgFire")) { m_isIgnoreDmgFire = byte.Parse(Values["isIgnoreDmgFire"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgIce")) { m_isIgnoreDmgIce = byte.Parse(Values["isIgnoreDmgIce"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgLightning")) { m_isIgnoreDmgLightning = byte.Parse(Values["isIgnoreDmgLightning"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgPoison")) { m_isIgnoreDmgPoison = byte.Parse(Values["isIgnoreDmgPoison"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgDarkness")) { m_isIgnoreDmgDarkness = byte.Parse(Values["isIgnoreDmgDarkness"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgArcane")) { m_isIgnoreDmgArcane = byte.Parse(Values["isIgnoreDmgArcane"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgLight")) { m_isIgnoreDmgLight = byte.Parse(Values["isIgnoreDmgLight"].ToString()); }
        m_strParticle = string.Empty;
        // An empty or absent Particle leaves m_pParticle unset, so ActiveIgnoreDamage spawns no
        // effect.
        if (Values.ContainsKey("Particle")) { m_strParticle = Values["Particle"].ToString(); }
        if (!m_strParticle.Equals(string.Empty))
        {
            m_pParticle = m_strParticle.Split('-');
        }
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(m_fBuffTime);
        m_eState = EState.Ready;
        m_pCountDownTimer.SetCountDown(0f);
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // This is checked before the phase machine, so nothing is granted on or after the frame
        // the lifetime ends or the target dies.
        if (buffTimer.IsDone() || m_pTarget.IsAlive() == false)
        {
            eState = EBuffState.Stop;
            return;
        }

        switch (m_eState)
        {
            //-------------------------------------------------------------
            case EState.Ready:
                {
                    // Worked example with HPThreshHold 300, Duration 3 and CountDown 10: health
                    // 250 grants immunity for 3 s, and it is then withdrawn for 10 s. Back in
                    // Ready, health still under 300 reactivates on the next update, while health
                    // of exactly 300 does not.
                    if (m_pTarget.GetHealth() < m_nHPThreshHold)
                    {
                        // Granting before switching to Active keeps the counters and the phase in
                        // step, and StopBuff relies on that to remove only what was granted.
                        ActiveIgnoreDamage();
                        m_eState = EState.Active;
                        m_pDurationTimer.SetCountDown(m_fDuration);
                    }
                    break;
                }
            //-------------------------------------------------------------
            case EState.Active:
                {
                    m_pDurationTimer.Update(deltaTime);

                    if (m_pDurationTimer.IsDone())
                    {
                        RemoveIgnoreDamage();
                        m_eState = EState.CountDown;
                        m_pCountDownTimer.SetCountDown(m_fCountDown);
                    }
                    break;
                }
            //-------------------------------------------------------------
            case EState.CountDown:
                {
                    m_pCountDownTimer.Update(deltaTime);

                    if (m_pCountDownTimer.IsDone())
                    {
                        // Ready re-reads the target's health on every update, so no damage event
                        // is needed to retrigger.
                        m_eState = EState.Ready;
                    }
                    break;
                }

            default: break;
        }
    }

    public override void StopBuff()
    {
        // Only the Active phase holds counters, so releasing them in any other phase would lower
        // them below what this buff added.
        if (m_eState == EState.Active)
        { RemoveIgnoreDamage(); }
    }

    public override void DestroyBuff()
    {
    }

    /// <summary>
    /// This also arms the duration timer, which UpdateBuff then sets again to the same value right
    /// after this call.
    /// </summary>
    private void ActiveIgnoreDamage()
    {
        m_pDurationTimer.SetCountDown(m_fDuration);

        // The counters go on m_pTarget, the same character whose health triggered them, not on
        // Character.
        if (m_isIgnoreDmgPhysic > 0) { m_pTarget.AddIgnorePhysicDamageCount(); }
        if (m_isIgnoreDmgFire > 0) { m_pTarget.AddIgnoreFireDamageCount(); }
        if (m_isIgnoreDmgIce > 0) { m_pTarget.AddIgnoreIceDamageCount(); }
        if (m_isIgnoreDmgLightning > 0) { m_pTarget.AddIgnoreLightningDamageCount(); }
        if (m_isIgnoreDmgPoison > 0) { m_pTarget.AddIgnorePoisonDamageCount(); }
        if (m_isIgnoreDmgDarkness > 0) { m_pTarget.AddIgnoreDarknessDamageCount(); }
        if (m_isIgnoreDmgArcane > 0) { m_pTarget.AddIgnoreArcaneDamageCount(); }
        if (m_isIgnoreDmgLight > 0) { m_pTarget.AddIgnoreLightDamageCount(); }

        // A spec that splits into fewer than two parts spawns no particle.
        if (m_pParticle != null && m_pParticle.Length > 1)
        {
            m_goParticle = CPoolerManager.Instance.UseParticle(m_pTarget, m_pParticle[0], int.Parse(m_pParticle[1]));
        }
    }

    private void RemoveIgnoreDamage()
    {
        // Arms the cooldown timer; UpdateBuff re-arms it with the same value after this call.
        m_pCountDownTimer.SetCountDown(m_fCountDown);

        // Lowers by one each counter that ActiveIgnoreDamage raised, using the same unchanged
        // flags.
        if (m_isIgnoreDmgPhysic > 0) { m_pTarget.RemoveIgnorePhysicDamageCount(1); }
        if (m_isIgnoreDmgFire > 0) { m_pTarget.RemoveIgnoreFireDamageCount(1); }
        if (m_isIgnoreDmgIce > 0) { m_pTarget.RemoveIgnoreIceDamageCount(1); }
        if (m_isIgnoreDmgLightning > 0) { m_pTarget.RemoveIgnoreLightningDamageCount(1); }
        if (m_isIgnoreDmgPoison > 0) { m_pTarget.RemoveIgnorePoisonDamageCount(1); }
        if (m_isIgnoreDmgDarkness > 0) { m_pTarget.RemoveIgnoreDarknessDamageCount(1); }
        if (m_isIgnoreDmgArcane > 0) { m_pTarget.RemoveIgnoreArcaneDamageCount(1); }
        if (m_isIgnoreDmgLight > 0) { m_pTarget.RemoveIgnoreLightDamageCount(1); }

        if (m_goParticle != null)
        {
            CPoolerManager.Instance.ReturnParticle(m_goParticle);
        }
    }
}
