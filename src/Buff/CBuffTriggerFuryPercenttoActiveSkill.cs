/*
 * Watches a target's fury as a fraction of its maximum and, while the buff lasts, fires configured
 * sub-skills from the caster whenever that fraction passes a compare rule. InitBuff reads the
 * settings and resolves the caster and target. UpdateBuff counts down the buff's life and then
 * advances a Ready, Active, Cooldown cycle. When IsTrigger holds in Ready, the next update runs
 * OnActive, which starts the cooldown and activates the skills. After the cooldown the cycle
 * returns to Ready and can fire again.
 */
using UnityEngine;
using MOBA;
using System.Collections.Generic;
using System;
using JCore;

public class CBuffTriggerFuryPercenttoActiveSkill : CBuffBase
{
    #region Member
    private ushort m_nCasterID;
    private ushort m_nTargetID;
    private CCharacter m_pCaster;
    private CCharacter m_pTarget;
    /// <summary>
    /// Separate from buffTimer: it times the gap between activations and is restarted in OnActive.
    /// </summary>
    private JTimer m_pCoolDownTimer;

    private float m_fCoolDown;
    private float m_fBuffTime;
	private int m_nPercentTrigger;

    /// <summary>
    /// Pipe-separated IDs: the first is a parent skill and each later entry is a child of it. For
    /// example, "7|21|22" activates children 21 and 22 of parent 7.
    /// </summary>
    private string[] m_lsSkillToMySelf;
    private string[] m_lsSkillToTarget;
    
    private EStep m_eStep;
    private ECompareOperator m_eTriggerOperator;
    #endregion

    #region Constructor
    public CBuffTriggerFuryPercenttoActiveSkill(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values) {
        m_pCoolDownTimer = new JTimer();
    }
    #endregion

    #region Interface
    public override void InitBuff() {
        String strTemp = string.Empty;
        // A missing key or bad value silently ends the read at that point, so the remaining fields
        // keep their defaults.
        try {
            strTemp = "BuffTime";
            m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
            
            strTemp = "CoolDown";
            m_fCoolDown = float.Parse(Values["CoolDown"].ToString());

            strTemp = "TriggerOperator";
            // The byte maps onto ECompareOperator in declaration order: 0 is None, 1 is Equals,
            // and so on up to 6 for NotEqual.
            m_eTriggerOperator = (ECompareOperator)byte.Parse(Values["TriggerOperator"].ToString());

            strTemp = "PercentTrigger";
            m_nPercentTrigger = int.Parse(Values["PercentTrigger"].ToString());

            strTemp = "SkillToMySelfs";
            m_lsSkillToMySelf = Values["SkillToMySelfs"].ToString().Split('|');

            strTemp = "SkillToTargets";
            m_lsSkillToTarget = Values["SkillToTargets"].ToString().Split('|');

            strTemp = "Caster";
            m_nCasterID = ushort.Parse(Values["Caster"].ToString());
            
            strTemp = "Target";
            m_nTargetID = ushort.Parse(Values["Target"].ToString());

            m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
            m_pTarget = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;
        }
        catch (Exception) {}
    }
    public override void InstanceBuff() {
        buffTimer.SetCountDown(m_fBuffTime);
    }
    public override void UpgradeBuff() {}
    public override void UpdateBuff(float deltaTime) {
        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone()) {
            eState = EBuffState.Stop;
        }
        // The cycle still advances on the tick the buff is marked stopped.
        UpdateStep(deltaTime);
    }
    public override void StopBuff() {   }
    public override void DestroyBuff() {  }
    #endregion

    #region Update Step
    private void UpdateStep(float dt) {
        switch (m_eStep) {
            // Ready is the default step, so watching starts at once; detection and activation
            // happen on consecutive updates.
            case EStep.Ready:
                if (IsTrigger()) {
                    m_eStep = EStep.Active;
                }
                break;
            case EStep.Active:
                OnActive();
                m_eStep = EStep.Cooldown;
                break;
            case EStep.Cooldown:
                m_pCoolDownTimer.Update(dt);
                if (m_pCoolDownTimer.IsDone()) {
                    m_eStep = EStep.Ready;
                }
                break;
            default: break;
        }
    }

    #endregion

    #region Private Method

    private bool IsTrigger()
    {
        float fCurFury = m_pTarget.GetFury();
        float fMaxFury = m_pTarget.GetCharacterData().GetFury();
		// Example: PercentTrigger 25 gives 0.25. With operator Less, 20 fury out of 100 gives 0.2,
		// which triggers.
		float nPercent = m_nPercentTrigger / 100f;

        switch (m_eTriggerOperator)
        {
            case ECompareOperator.Equals:
                return fCurFury/fMaxFury == nPercent;
            case ECompareOperator.Less:
                return fCurFury / fMaxFury < nPercent;
            case ECompareOperator.Greater:
                return fCurFury / fMaxFury > nPercent;
            case ECompareOperator.LessEqual:
                return fCurFury / fMaxFury <= nPercent;
            case ECompareOperator.GreaterEqual:
                return fCurFury / fMaxFury >= nPercent;
            // None and NotEqual have no case here, so they never trigger.
            default:
                return false;
        }
    }

    private void OnActive()
    {
        CCharacter pSelf = m_pCaster;
        CCharacter pTarget = m_pTarget;
        // The cooldown starts before the skills run, so it still applies if a parse failure below
        // cuts the activations short.
        m_pCoolDownTimer.SetCountDown(m_fCoolDown);

        String strTemp = string.Empty;
        try {
            strTemp = "MySelf";
            // A list with a single entry has a parent but no child, so it activates nothing.
            if (m_lsSkillToMySelf.Length > 1 && pSelf != null) {
                int nParentSkillID = int.Parse(m_lsSkillToMySelf[0]);
                for (int i = 1; i < m_lsSkillToMySelf.Length; i++) {
                    int nChildSkillID = int.Parse(m_lsSkillToMySelf[i]);
                    m_pCaster.ActiveSubSkill(nParentSkillID, nChildSkillID, m_pCaster.UDID);
                }
            }
            strTemp = "Target";
            // Target skills also need the caster, because the caster activates them using the
            // target's UDID.
            if (m_lsSkillToTarget.Length > 1 && pSelf != null && pTarget != null) {
                int nParentSkillID = int.Parse(m_lsSkillToTarget[0]);
                for (int i = 1; i < m_lsSkillToTarget.Length; i++) {
                    int nChildSkillID = int.Parse(m_lsSkillToTarget[i]);
                    m_pCaster.ActiveSubSkill(nParentSkillID, nChildSkillID, pTarget.UDID);
                }
            }
        }
        catch (Exception) {   }
    }

    #endregion    
    
    private enum ECompareOperator : byte
    {
        None,
        Equals,
        Less,
        Greater,
        LessEqual,
        GreaterEqual,
        NotEqual
    }

    private enum EStep : byte {
        Ready,
        Active,
        Cooldown
    }
}
