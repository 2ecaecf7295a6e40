/*
 * Heals a buff holder each time a watched character is attacked, but only while that character's
 * health is under a threshold. The watched character is the one looked up from the Target UDID.
 * InitBuff parses the values and creates the phase timers, so it must run before InstanceBuff.
 * InstanceBuff arms the BuffTime lifetime and subscribes to the target's OnAttacked event.
 * UpdateBuff cycles through Ready, Active and CountDown, OnAttacked heals only during Active, and
 * StopBuff removes the subscription.
 */
using MOBA;
using System.Collections.Generic;
using UnityEngine;

public class CBuffHealHPEachTimeBeBeatenWithHPTrigger : CBuffBase
{
    #region Variables
    /// <summary>
    /// Ready waits for the HP trigger. Active allows heals for Duration seconds. CountDown blocks
    /// retriggering for CountDown seconds, then returns to Ready.
    /// </summary>
    private enum EState : byte { Ready, Active, CountDown }

    // init by value properties
    private float m_fBuffTime;
    private ushort m_nCasterID;
    private ushort m_nTargetID;
    private CCharacter m_pCaster;
    private CCharacter m_pTarget;
    private ushort m_nHealth;
    private ushort m_nHPThreshHold;
    private float m_fCountDown;
    private JCore.JTimer m_pCountDownTimer;
    private float m_fDuration;
    private JCore.JTimer m_pDurationTimer;

    // working properties
    private EState m_eState;
    #endregion

    public CBuffHealHPEachTimeBeBeatenWithHPTrigger(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        // Every key read here is required: a missing key throws KeyNotFoundException from the
        // dictionary indexer, and malformed text throws from Parse.
        m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
        m_pCountDownTimer = new JCore.JTimer();
        m_fCountDown = float.Parse(Values["CountDown"].ToString());
        m_pDurationTimer = new JCore.JTimer();
        m_fDuration = float.Parse(Values["Duration"].ToString());
        m_nHealth = ushort.Parse(Values["Health"].ToString());
        m_nHPThreshHold = ushort.Parse(Values["HPThreshHold"].ToString());
        m_nCasterID = ushort.Parse(Values["Caster"].ToString());
        m_nTargetID = ushort.Parse(Values["Target"].ToString());
        m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
        m_pTarget = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(m_fBuffTime);
        m_eState = EState.Ready;
        m_pCountDownTimer.SetCountDown(0f);

        // The handler is attached to the target, not to Character, so attacks on the target drive
        // the heals; StopBuff detaches this same handler.
        m_pTarget.OnAttacked += OnAttacked;
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // Returning here stops the phase machine from advancing on the frame the buff ends,
        // whether the lifetime ran out or the target died.
        if (buffTimer.IsJustDone() || m_pTarget.IsAlive() == false)
        {
            eState = EBuffState.Stop;
            return;
        }

        switch (m_eState)
        {
            //-------------------------------------------------------------
            case EState.Ready:
                {
                    // The comparison is strict: with HPThreshHold 500, health 499 activates and
                    // health 500 does not. The check repeats on every update while in Ready.
                    if (m_pTarget.GetHealth() < m_nHPThreshHold)
                    {
                        m_eState = EState.Active;
                        m_pDurationTimer.SetCountDown(m_fDuration);
                    }
                    break;
                }
            //-------------------------------------------------------------
            case EState.Active:
                {
                    m_pDurationTimer.Update(deltaTime);

                    // When Duration expires the heal window closes and the cooldown starts, so the
                    // next activation is at least CountDown seconds away.
                    if (m_pDurationTimer.IsDone())
                    {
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
                        m_eState = EState.Ready;
                    }
                    break;
                }

            default: break;
        }
    }

    public override void StopBuff()
    {
        if (m_pTarget != null)
        {
            m_pTarget.OnAttacked -= OnAttacked;
        }
    }

    public override void DestroyBuff()
    {
    }

    private void OnAttacked(CEntity character, MOBA.EHitType hitType, Dictionary<MOBA.EElemental, ushort> dicDamage)
    {
        // Each attack event heals the full Health amount, whatever the hit type or damage dealt,
        // and Character is credited as its own healer.
        if (m_eState == EState.Active)
        {
            Character.ApplyHeal(Character, m_nHealth);
        }
    }
}
