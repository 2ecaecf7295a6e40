/*
 * Runs a repeating revival cycle around the character named by Values["Target"]. It makes nearby
 * characters found with the configured scan mode immortal, polls for the lowest-HP one whose
 * health has fallen to 1 or less, and locks both characters in animations with tie and silence
 * counts during a channel. It then heals that character by a percentage of its HP property and
 * waits a cooldown before starting over. UpdateStep drives the EStep state machine each update,
 * and every counter added is recorded so StepRevival, Reset or StopBuff return exactly that
 * amount. The target's OnIntoEndPiece event calls Reset, which restarts the cycle and releases
 * held counts.
 */
using System;
using System.Collections.Generic;
using JCore;
using UnityEngine;

public class CBuffDragonyRevival : CBuffBase
{
    /// <summary>
    /// These are the cycle's steps in order: Active runs once, TriggerRevival polls, Channeling and
    /// CoolDown wait on their timers, and Revival runs once before the cycle returns to Active.
    /// </summary>
    enum EStep : byte
    {
        Active,
        TriggerRevival,
        Channeling,
        Revival,
        CoolDown,
    }

    private string m_strParticleActive = string.Empty;
    private string m_strParticleRevival = string.Empty;
    private string m_strSoundStart = string.Empty;
    private string m_strSoundHit = string.Empty;
    private EStep m_eStep;

    private CCharacter m_pCaster;
    private CCharacter m_pTarget;
    private ushort m_nCasterID;
    private ushort m_nTargetID;
    private float m_fBuffTime;
    private float m_fCoolDown;
    private float m_fChanneling;
    private JTimer m_pCoolDownTimer;
    private JTimer m_pChannelingTimer;
    private ushort m_nRange;
    private ushort m_nScanMode;
    private float m_fHealthPercent;
    private Vector3 m_vActionPos = Vector3.zero;
    private GameObject m_goParticleActive;
    private string[] m_pParticleActive;
    private GameObject m_goParticleRevival;
    private string[] m_pParticleRevival;
    private AudioSource m_pSoundStart = null;
    /// <summary>
    /// m_nFrameTrigger cycles through 0 to m_nDelayFrameTrigger-1, so the min-HP scan runs only on
    /// every tenth TriggerRevival update.
    /// </summary>
    private int m_nFrameTrigger = 0;
    private int m_nDelayFrameTrigger = 10;
    private CCharacter m_pCharacterBeRevivaled = null;
    private List<CCharacter> m_lsCharacter = new List<CCharacter>();
    /// <summary>
    /// These fields hold the values returned by the Add*Count calls in IsTriggerRevival. Each one
    /// is passed back to the matching Remove*Count and then zeroed, so a later Reset passes 0.
    /// </summary>
    private int m_nCharacterRevival_TieCount;
    private int m_nCharacterRevival_SetAnimCount;
    private int m_nCharacterBeRevivaled_TieCount;
    private int m_nCharacterBeRevivaled_SetAnimCount;
    private int m_nCharacterBeRevivaled_SilentCount;
    /// <summary>
    /// Holds the immortal count returned for each character by StepActive; it is removed in
    /// StepRevival, Reset and StopBuff. Clearing the dictionary after each removal keeps the counts
    /// from being returned twice.
    /// </summary>
    private Dictionary<CCharacter, int> m_dicImmortalCount = new Dictionary<CCharacter, int>();

    public CBuffDragonyRevival(CCharacter character, Int32 id, Dictionary<string, object> values)
        : base(character, id, values)
    {
        m_pCoolDownTimer = new JTimer();
        m_pChannelingTimer = new JTimer();
    }

    public override void InitBuff()
    {
        m_nCasterID = ushort.Parse(Values["Caster"].ToString());
        m_nTargetID = ushort.Parse(Values["Target"].ToString());
        m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
        m_pTarget = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;

        m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
        m_fCoolDown = float.Parse(Values["CoolDown"].ToString());
        m_fChanneling = float.Parse(Values["Channeling"].ToString());
        m_nRange = ushort.Parse(Values["Range"].ToString());
        m_nScanMode = ushort.Parse(Values["ScanMode"].ToString());
        m_fHealthPercent = float.Parse(Values["HealthPercent"].ToString());

        if (Values.ContainsKey("ParticleRevival")) m_strParticleRevival = Values["ParticleRevival"].ToString();
        if (Values.ContainsKey("ParticleActive")) m_strParticleActive = Values["ParticleActive"].ToString();
        if (Values.ContainsKey("SoundHit")) m_strSoundHit = Values["SoundHit"].ToString();
        if (Values.ContainsKey("SoundStart")) m_strSoundStart = Values["SoundStart"].ToString();

        // Each particle string is split once here. StepActive and StepRevival use part 0 and the
        // integer parsed from part 1, and they need at least two parts; an empty string leaves the
        // array null, so nothing spawns.
        if (!m_strParticleRevival.Equals(string.Empty)) m_pParticleRevival = m_strParticleRevival.Split('-');
        if (!m_strParticleActive.Equals(string.Empty)) m_pParticleActive = m_strParticleActive.Split('-');
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(m_fBuffTime);
        m_eStep = EStep.Active;

        // Reset is subscribed here and unsubscribed in StopBuff, so the event restarts the cycle
        // only while the buff runs.
        m_pTarget.OnIntoEndPiece += Reset;
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // คำนวณเวลาที่จะสร้าง หรือ ทำลาย บัพ
        if (buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
            return;
        }
        if (!m_pTarget.IsAlive())
        {
            eState = EBuffState.Stop;
            return;
        }

        // Besides timeout and the target's death, an immortal target at health 1 or below also
        // ends the buff, before any step runs that update.
        if (m_pTarget.IsImmortal() && m_pTarget.GetHealth() <= 1)
        {
            eState = EBuffState.Stop;
            return;
        }

        UpdateStep(deltaTime);
    }

    public override void StopBuff()
    {
        m_pTarget.OnIntoEndPiece -= Reset;

        if (m_pSoundStart != null)
        {
            m_pSoundStart.Stop();
        }

        if (m_goParticleRevival != null)
        {
            CPoolerManager.Instance.ReturnParticle(m_goParticleRevival);
        }

        if (m_goParticleActive != null)
        {
            CPoolerManager.Instance.ReturnParticle(m_goParticleActive);
        }

        // Immortal counts are returned and the dictionary is cleared before Reset, so Reset's own
        // loop over it finds nothing to remove a second time.
        foreach (KeyValuePair<CCharacter, int> pair in m_dicImmortalCount)
        {
            pair.Key.RemoveImmortalCount(pair.Value);
        }
        m_dicImmortalCount.Clear();

        Reset();
    }

    public override void DestroyBuff()
    {

    }

    /// <summary>
    /// Called from StopBuff and by OnIntoEndPiece. It returns the cycle to Active and gives back
    /// every immortal, set-anim, tie and silence count still held, zeroing each field so repeated
    /// calls pass 0.
    /// </summary>
    private void Reset()
    {
        m_eStep = EStep.Active;

        foreach (KeyValuePair<CCharacter, int> pair in m_dicImmortalCount)
        {
            pair.Key.RemoveImmortalCount(pair.Value);
        }
        m_dicImmortalCount.Clear();

        if (m_pCharacterBeRevivaled != null)
        {
            m_pCharacterBeRevivaled.RemoveSetAnimCount(m_nCharacterBeRevivaled_SetAnimCount);
        }
        m_nCharacterBeRevivaled_SetAnimCount = 0;

        m_pTarget.RemoveSetAnimCount(m_nCharacterRevival_SetAnimCount);
        m_nCharacterRevival_SetAnimCount = 0;

        if (m_pCharacterBeRevivaled != null)
        {
            m_pCharacterBeRevivaled.RemoveTieCount(m_nCharacterBeRevivaled_TieCount);
        }
        m_nCharacterBeRevivaled_TieCount = 0;

        m_pTarget.RemoveTieCount(m_nCharacterRevival_TieCount);
        m_nCharacterRevival_TieCount = 0;

        if (m_pCharacterBeRevivaled != null)
        {
            m_pCharacterBeRevivaled.RemoveSilentCount(m_nCharacterBeRevivaled_SilentCount);
        }
        m_nCharacterBeRevivaled_SilentCount = 0;
    }

    private void UpdateStep(float dt)
    {
        if (m_pTarget == null) return;

        switch (m_eStep)
        {
            case EStep.Active:
                {
                    StepActive();
                    // Moves on at once, so the immortality set up in StepActive lasts until
                    // StepRevival or Reset returns it.
                    m_eStep = EStep.TriggerRevival;
                }
                break;
            case EStep.TriggerRevival:
                {
                    if (IsTriggerRevival())
                    {
                        m_eStep = EStep.Channeling;
                    }
                }
                break;
            case EStep.Channeling:
                {
                    m_pChannelingTimer.Update(dt);
                    if (m_pChannelingTimer.IsDone())
                    {
                        m_eStep = EStep.Revival;
                    }
                }
                break;
            case EStep.Revival:
                {
                    StepRevival();
                    // The cooldown timer was armed inside StepRevival, so CoolDown counts it down
                    // from the next update.
                    m_eStep = EStep.CoolDown;
                }
                break;
            case EStep.CoolDown:
                {
                    m_pCoolDownTimer.Update(dt);
                    if (m_pCoolDownTimer.IsDone())
                    {
                        m_eStep = EStep.Active;
                    }
                }
                break;
        }
    }

    private void StepActive()
    {
        m_vActionPos = m_pTarget.GetPosition();

        if (m_pParticleActive != null && m_pParticleActive.Length > 1)
        {
            m_goParticleActive = CPoolerManager.Instance.UseParticle(m_vActionPos, m_pParticleActive[0], System.Int32.Parse(m_pParticleActive[1]), false);
        }

        m_lsCharacter = new List<CCharacter>();
        CGameUtility.FindTargetAOE(m_pTarget, m_lsCharacter, null, m_pTarget.GetPosition(), (MOBA.EScanMode)m_nScanMode, (ushort)1000, 0);

        // Clears entries left from an earlier cycle, which were already returned in StepRevival or
        // Reset.
        m_dicImmortalCount.Clear();
        for (int Index = 0; Index < m_lsCharacter.Count; ++Index)
        {
            CCharacter character = m_lsCharacter[Index];
            m_dicImmortalCount[character] = character.AddImmortalCount();
        }
    }

    private bool IsTriggerRevival()
    {
        // Starting from 0, calls one to nine leave the counter at 1 to 9 and return false; the
        // tenth wraps it to 0 and performs the scan.
        ++m_nFrameTrigger;
        m_nFrameTrigger %= m_nDelayFrameTrigger;
        if (m_nFrameTrigger != 0) return false;

        m_pCharacterBeRevivaled = CGameUtility.FindTargetMinHP(m_pTarget, m_pTarget.GetPosition(), (MOBA.EScanMode)m_nScanMode, 1000, 0);
        if (m_pCharacterBeRevivaled == null) return false;
        // Only a character at health 1 or less starts the channel; a healthier one keeps the step
        // polling.
        if (m_pCharacterBeRevivaled.GetHealth() > 1) return false;

        // From here on, the character being revived is set to Die and the target plays
        // PassiveSkill_2. Both take set-anim and tie counts, and the character being revived is
        // also silenced, until StepRevival or Reset releases them.
        m_pChannelingTimer.SetCountDown(m_fChanneling);
        m_pCharacterBeRevivaled.CharController.SetAnimState(MOBA.EAnimState.Die);
        m_nCharacterBeRevivaled_SetAnimCount = m_pCharacterBeRevivaled.AddSetAnimCount();
        m_pTarget.CharController.SetAnimState(MOBA.EAnimState.PassiveSkill_2);
        m_nCharacterRevival_SetAnimCount = m_pTarget.AddSetAnimCount();
        m_nCharacterBeRevivaled_TieCount = m_pCharacterBeRevivaled.AddTieCount();
        m_nCharacterRevival_TieCount = m_pTarget.AddTieCount();
        m_nCharacterBeRevivaled_SilentCount = m_pCharacterBeRevivaled.AddSilentCount();

        return true;
    }

    private void StepRevival()
    {
        // The cooldown is armed first, so the cycle still advances even when the early return
        // below is taken.
        m_pCoolDownTimer.SetCountDown(m_fCoolDown);

        foreach (KeyValuePair<CCharacter, int> pair in m_dicImmortalCount)
        {
            pair.Key.RemoveImmortalCount(pair.Value);
        }
        m_dicImmortalCount.Clear();

        m_vActionPos = m_pTarget.GetPosition();
        if (m_pParticleRevival != null && m_pParticleRevival.Length > 1)
        {
            m_goParticleRevival = CPoolerManager.Instance.UseParticle(m_vActionPos, m_pParticleRevival[0], System.Int32.Parse(m_pParticleRevival[1]), false);
        }
        if (m_pCharacterBeRevivaled == null) return;

        // ฟื้นคืนชีพ ตัวละครที่เลือดน้อยที่สุด
        String strHpMax = m_pCharacterBeRevivaled.GetPropertyValue(MOBA.EEntityDataFields.HP).ToString();
        // The heal is the HP property times HealthPercent, truncated by the int cast; for example,
        // 2000 * 0.35 gives 700.
        int nHpMax = int.Parse(strHpMax);
        int nHpHeal = (int)(nHpMax * m_fHealthPercent);
        m_pCharacterBeRevivaled.ApplyHeal(m_pTarget, nHpHeal);
        // Releases exactly the counts taken in IsTriggerRevival and zeroes them, so Reset will not
        // remove them again.
        m_pCharacterBeRevivaled.RemoveSetAnimCount(m_nCharacterBeRevivaled_SetAnimCount);
        m_nCharacterBeRevivaled_SetAnimCount = 0;
        m_pTarget.RemoveSetAnimCount(m_nCharacterRevival_SetAnimCount);
        m_nCharacterRevival_SetAnimCount = 0;
        m_pCharacterBeRevivaled.RemoveTieCount(m_nCharacterBeRevivaled_TieCount);
        m_nCharacterBeRevivaled_TieCount = 0;
        m_pTarget.RemoveTieCount(m_nCharacterRevival_TieCount);
        m_nCharacterRevival_TieCount = 0;
        m_pCharacterBeRevivaled.RemoveSilentCount(m_nCharacterBeRevivaled_SilentCount);
        m_nCharacterBeRevivaled_SilentCount = 0;
    }
}
