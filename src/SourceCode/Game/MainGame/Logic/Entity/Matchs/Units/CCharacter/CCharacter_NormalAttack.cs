/*
 * Runs automatic attacks. On entry it clears the user-chosen target and schedules ToAttack through
 * CJobScheduler: after a fixed 100 for towers, otherwise after delay attack time times attack
 * speed, rounded. ToAttack and each later BeginNewAttack choose an animation from the auto-cast
 * item: a random normal attack, the skill's animation, or the combo. They register that animation
 * with CAnimEventController, passing BeginNewAttack as the callback, which re-registers the same
 * way. Each update syncs animator speed to attack speed and turns toward the target. ExitState
 * cancels the pending callback and closes the attack animation states.
 */
using JCore;
using MOBA;
using UnityEngine;

public class CCharacter_NormalAttack : IState
{
    private CCharacterController m_pController;
    private CAnimEventController m_pAnimEventController;

    private CCharacter m_pEntity;
    private CCharacterData m_charData;
    private float m_RotationSpeed;
    /// <summary>
    /// Animation picked by SwitchAttack; its name is the key given to the event controller.
    /// </summary>
    private EAnimState m_currentAnimState;
    /// <summary>
    /// Reset to -1 in ToAttack so that the following UpdateAttackSpeed sees a change and calls
    /// UpdateEvents.
    /// </summary>
    private float m_LastAttackSpeed;
    /// <summary>
    /// Handle for the scheduled first attack, kept so ExitState can unregister it.
    /// </summary>
    private CallBackItem m_DelayAttackCallback;

    public CCharacter_NormalAttack(CCharacterController controller)
    {
        m_RotationSpeed = 8.0f;
        m_pController = controller;
        m_pEntity = m_pController.GetEntity() as CCharacter;
        m_charData = m_pEntity.GetCharacterData();
    }

    public void EnterState(IState PreviousState)
    {
        m_pController.SetAnimState(EAnimState.Idle);

        // Fetched again here in case the constructor got no data.
        if (m_charData == null)
        {
            m_charData = m_pEntity.GetCharacterData();
        }

        m_pEntity.SetTargetEntityFromUser(null);

        if (m_charData.GetCharacterType() == ECharacterType.Tower)
        {
            m_DelayAttackCallback = CJobScheduler.Instance.RegisterCallback(100, ToAttack, false);
        }
        else
        {
            // Example: delay 500 at attack speed 1.2 becomes 600 after rounding.
            float fDelayTime = m_charData.GetDelayAttackTime();
            fDelayTime *= m_charData.GetAttackSpeed();
            m_DelayAttackCallback = CJobScheduler.Instance.RegisterCallback(Mathf.RoundToInt(fDelayTime), ToAttack, false);
        }
    }

    public void UpdateState(float dt)
    {
        UpdateAttackSpeed();
        RotateToTarget(dt);
    }

    public void ExitState()
    {
        if (m_pEntity.GetSkillType() == ESkillSlotType.INSTANT_NOT_INTERRUPT)
        {
            m_pEntity.ActiveSkillIndex(0);
            m_pEntity.SetSkillType(0);
            m_pEntity.SetFury(0.0f);
        }

        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.ClearEvents();
        }

        if (m_DelayAttackCallback != null)
        {
            CJobScheduler.Instance.UnRegisterCallback(m_DelayAttackCallback);
            m_DelayAttackCallback = null;
        }
        // Rotation and animation breaking are re-enabled, whatever the attack left them at.
        m_pController.isRotate = true;
        m_pController.CanBreakAnim = true;
        // The normal, combo and passive-skill animation states are all closed, regardless of which
        // ones ran.
        m_pController.ExitState(EAnimState.NormalAttack_1);
        m_pController.ExitState(EAnimState.NormalAttack_2);
        m_pController.ExitState(EAnimState.ComboAttack);
        m_pController.ExitState(EAnimState.PassiveSkill_1);
        m_pController.ExitState(EAnimState.PassiveSkill_2);
        m_pController.ExitState(EAnimState.PassiveSkill_3);
        m_pController.ExitState(EAnimState.PassiveSkill_4);
    }


    private void ToAttack()
    {
        SwitchAttack();
        m_LastAttackSpeed = -1.0f;

        // The event controller is looked up on the first attack; without one, no events are
        // registered and BeginNewAttack is never passed on.
        if (m_pAnimEventController == null)
        {
            m_pAnimEventController = m_pController.GetComponent<CAnimEventController>();
        }
        if (m_pAnimEventController != null)
        {
            UpdateAttackSpeed();

            float fDelayTime = m_charData.GetDelayAttackTime();
            fDelayTime *= m_charData.GetAttackSpeed();

            m_pAnimEventController.EnterState(m_currentAnimState.ToString(),
                                              Mathf.RoundToInt(fDelayTime),
                                              null,
                                              BeginNewAttack);
        }
    }

    private void SwitchAttack()
    {
        CAutoCastCompoment.AutoCastItem castItem = m_pEntity.AutoCastComponent.GetAutoCastItem();
        if (castItem.AutoCastType == EAutoCastType.Normal)
        {
            // The parity of a logical random number picks the attack: 0 gives NormalAttack_1 and 1
            // gives NormalAttack_2.
            int a = CGameUtility.LogicalRandomInRange(0, 10) % 2;
            if (a == 0)
            {
                m_currentAnimState = EAnimState.NormalAttack_1;
                m_pController.SetAnimState(EAnimState.NormalAttack_1);
            }
            else if (a == 1)
            {
                m_currentAnimState = EAnimState.NormalAttack_2;
                m_pController.SetAnimState(EAnimState.NormalAttack_2);
            }
            else
            {
                m_currentAnimState = EAnimState.NormalAttack_1;
                m_pController.SetAnimState(EAnimState.NormalAttack_1);
            }
        }
        else if (castItem.AutoCastType == EAutoCastType.Skill)
        {
            // Skill auto-casts store their animation as a number that is cast directly to
            // EAnimState.
            m_pController.SetAnimState((EAnimState)castItem.AnimState);
            m_currentAnimState = (EAnimState)castItem.AnimState;
        }
        else if (castItem.AutoCastType == EAutoCastType.Combo)
        {
            m_pController.SetAnimState(EAnimState.ComboAttack);
            m_currentAnimState = EAnimState.ComboAttack;
        }
    }


    /// <summary>
    /// Unlike ToAttack, this clears old events before registering the next attack and leaves
    /// m_LastAttackSpeed as it is.
    /// </summary>
    private void BeginNewAttack()
    {
        SwitchAttack();

        if (m_pAnimEventController != null)
        {
            UpdateAttackSpeed();

            float fDelayTime = m_charData.GetDelayAttackTime();
            fDelayTime *= m_charData.GetAttackSpeed();

            m_pAnimEventController.ClearEvents();
            m_pAnimEventController.EnterState(m_currentAnimState.ToString(),
                                              Mathf.RoundToInt(fDelayTime),
                                              null,
                                              BeginNewAttack);
        }
    }

    void RotateToTarget(float dt)
    {
        if (!m_pController.isRotate)
        {
            return ;
        }

        if (m_pEntity.GetTargetEntity() == null)
        {
            return ;
        }

        Vector3 target, deltaRot, forward;
        Vector3 targetPostion;

        // Towers aim at a point 20 units along their own forward, so the requested turn follows
        // their current facing.
        if (m_charData.GetCharacterType() == ECharacterType.Tower)
        {
            targetPostion = m_pEntity.GetPosition() + m_pEntity.UnityGameObject.transform.forward * 20f;
        }
        else
        {
            targetPostion = m_pEntity.GetTargetEntity().GetPosition() ;
        }

        forward = m_pController.transform.forward;
        target = targetPostion - m_pController.transform.position;
        target.y = forward.y;
        deltaRot = Vector3.RotateTowards(forward, target, m_RotationSpeed * dt, 0.0f);

        if (!JMathHelper.IsEqualVector3Fast(deltaRot, Vector3.zero))
        {
            m_pController.transform.rotation = Quaternion.LookRotation(deltaRot);
        }
    }

    void UpdateAttackSpeed()
    {
        // Converts base attack time to attacks per 100, adds IAS, divides by 100 and scales by
        // attack speed. Example: base time 1.7, IAS 20 and attack speed 1 give 58.8 + 20 = 78.8,
        // so about 0.79.
        float fResult = 1f / m_charData.GetBaseAttackTime() * 100f;
        fResult = (fResult + m_pEntity.GetIAS()) / 100f;
        fResult *= m_charData.GetAttackSpeed();

        // The animator speed changes only beyond a 0.01 difference, but events are refreshed on
        // any exact change.
        if (!JMathHelper.IsEqualFloat(m_pController.CharAnimator.speed, fResult, 0.01f))
        {
            m_pController.CharAnimator.speed = fResult;
        }

        if (m_pAnimEventController != null && fResult != m_LastAttackSpeed)
        {
            m_LastAttackSpeed = fResult;
            m_pAnimEventController.UpdateEvents();
        }
    }
}
