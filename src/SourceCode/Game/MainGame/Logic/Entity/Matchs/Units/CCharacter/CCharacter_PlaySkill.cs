/*
 * Plays an active skill. On entry it starts the ActiveSkill animation, stops movement by setting
 * the target point to the current position, faces the target entity if there is one, and registers
 * the animation with the event controller. Nothing happens per update. On exit the skill type is
 * reset to 0 and the events are cleared.
 */
using MOBA;
using UnityEngine;

public class CCharacter_PlaySkill : IState
{
    protected CCharacterController m_pController;
    protected CCharacter m_pEntity;
    private CAnimEventController m_pAnimEventController;

    public CCharacter_PlaySkill(CCharacterController controller)
    {
        m_pController = controller;
        m_pEntity = m_pController.GetEntity() as CCharacter;
    }

    public void EnterState(IState PreviousState)
    {
        m_pController.SetAnimState(EAnimState.ActiveSkill);
        m_pEntity.SetTargetPoint(m_pEntity.GetPosition());
        if (m_pEntity.GetTargetEntity() != null)
        {
            // LookAt uses the full 3D position, so a target at another height tilts the character.
            m_pController.transform.LookAt(m_pEntity.GetTargetEntity().GetPosition());
        }
        if (m_pAnimEventController == null)
        {
            m_pAnimEventController = m_pController.GetComponent<CAnimEventController>();
        }
        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.EnterState(EAnimState.ActiveSkill.ToString(), 0, null, null);
        }
    }

    public void UpdateState(float dt)
    {
    }

    public void ExitState()
    {
        m_pEntity.SetSkillType(0);

        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.ClearEvents();
        }

        m_pController.ExitState(EAnimState.ActiveSkill);
    }

}
