/*
 * Handles the idle state. It plays the Idle animation and turns the character toward its target
 * entity on every update. Like the move and attack states, it also consumes a pending
 * INSTANT_NOT_INTERRUPT skill by activating slot 0 and clearing the skill type and fury.
 */
using JCore;
using MOBA;
using UnityEngine;

public class CCharacter_Idle : IState
{
    private CCharacter m_pEntity;
    private CCharacterController m_pController;
    private PathFindSystem m_pPathFindSystem;
    private float m_RotationSpeed;

    public CCharacter_Idle(CCharacterController controller)
    {
        m_pController = controller;
        m_pEntity = m_pController.GetEntity() as CCharacter;
        m_RotationSpeed = 8.0f;
    }

    public void EnterState(IState PreviousState)
    {
        m_pController.SetAnimState(EAnimState.Idle);
    }

    public void UpdateState(float dt)
    {
        RotateToTarget(dt);

        if (m_pEntity.GetSkillType() == ESkillSlotType.INSTANT_NOT_INTERRUPT)
        {
            m_pEntity.ActiveSkillIndex(0);
            m_pEntity.SetSkillType(0);
            m_pEntity.SetFury(0.0f);
        }
    }


    public void ExitState()
    {
        m_pController.ExitState(EAnimState.Idle);
    }

    private void RotateToTarget(float dt)
    {
        if (m_pEntity.GetTargetEntity() == null)
        {
            return ;
        }

        Vector3 target, deltaRot, forward;
        Vector3 targetPostion = m_pEntity.GetTargetEntity().GetPosition() ;

        forward = m_pController.transform.forward;
        target = targetPostion - m_pController.transform.position;
        // Copying forward.y into the offset keeps the turn close to horizontal when the target
        // stands at a different height.
        target.y = forward.y;
        // At a rate of 8 and dt 0.02, the forward vector turns at most 0.16 radians this frame; a
        // maxMagnitudeDelta of 0 keeps its length unchanged.
        deltaRot = Vector3.RotateTowards(forward, target, m_RotationSpeed * dt, 0.0f);

        if (!JMathHelper.IsEqualVector3Fast(deltaRot, Vector3.zero))
        {
            m_pController.transform.rotation = Quaternion.LookRotation(deltaRot);
        }
        
    }

}
