/*
 * Plays a stun and, depending on the stun data taken from the entity, starts a thrown trajectory
 * that sets the character's position on each update until it completes. Type Raize throws it
 * toward a point one unit along world left with height 50 over duration 1. Type Stop knocks it 20
 * units horizontally away from the caster with height 10 over 0.25. Any other type plays the
 * animation without motion.
 */
using System.Collections.Generic;
using JAnimationPath;
using MOBA;
using UnityEngine;

public class CCharacter_Stun : IState
{
    protected CCharacterController m_pController;
    protected CCharacter m_pEntity;
    protected Transform m_pTransform;
    protected ITrajectoryPath m_pAnimationPath;
    /// <summary>
    /// Parameter bag reused by AnimPath; each branch sets all four keys before calling Create.
    /// </summary>
    protected Dictionary<string, object> m_AnimationPathExtraData;

    public CCharacter_Stun(CCharacterController controller)
    {
        m_pController = controller;
        m_pEntity = m_pController.GetEntity() as CCharacter;
        m_pTransform = m_pController.transform;
        m_AnimationPathExtraData = new Dictionary<string, object>();
    }

    public void EnterState(IState PreviousState)
    {
        m_pController.SetAnimState(EAnimState.Stun);
        // Any trajectory left from an earlier stun is given back to the factory before a new one
        // is created.
        m_pAnimationPath = JTrajectoryPathFactory.Instance.Return(m_pAnimationPath);
        AnimPath(m_pEntity.GetStunPhysicalValue());
    }

    public void UpdateState(float dt)
    {
        if (m_pAnimationPath == null)
        {
            return ;
        }

        // The position is set before the completion check, so the last computed point is applied
        // before the path is returned.
        m_pController.transform.position = m_pAnimationPath.Calculate(dt);

        if (m_pAnimationPath.IsComplete())
        {
            m_pAnimationPath = JTrajectoryPathFactory.Instance.Return(m_pAnimationPath);
        }
    }

    public void ExitState()
    {
        m_pController.ExitState(EAnimState.Stun);
    }

    public void AnimPath(Dictionary<string, object> values)
    {
        if (values == null)
        {
            Debug.LogError("[CCharacter_Stun] AnimPath(). Values is null. Character: " + m_pEntity.Name);
            return;
        }

        if (!values.ContainsKey("stuntype"))
        {
            Debug.LogError("[CCharacter_Stun] AnimPath(). Values doesn't contains key \"stuntype\". Character: " + m_pEntity.Name);
            return;
        }

        // stuntype may hold any object whose text is an integer; int.Parse throws otherwise.
        int stunType = int.Parse(values["stuntype"].ToString());
        switch (stunType)
        {
            case (int)EStunPhysicalType.Raize:
                {
                    m_AnimationPathExtraData["begin"] = m_pController.transform.position;
                    m_AnimationPathExtraData["end"] = m_pController.transform.position + Vector3.left;
                    m_AnimationPathExtraData["duration"] = 1;
                    m_AnimationPathExtraData["height"] = 50;
                    m_pAnimationPath = JTrajectoryPathFactory.Instance.Create(ETrajectoryType.Throw, m_AnimationPathExtraData);
                    m_pAnimationPath.Start();
                    break;
                }

            case (int)EStunPhysicalType.Stop:
                {
                    ushort casterID = 0;
                    CCharacter casterChar = null;
                    Vector3 force = Vector3.zero;

                    // Stop needs a "Caster" entry holding a ushort entity id; the push runs from
                    // the caster toward this character, flattened to the ground.
                    casterID = ushort.Parse(values["Caster"].ToString());
                    casterChar = CEntityManager.Instance.FindEntityByUDID(casterID) as CCharacter;

                    force = m_pEntity.GetPosition() - casterChar.GetPosition();
                    force.y = 0;
                    // If both stand at the same spot, the normalized force is zero and the end
                    // equals the begin.
                    force = force.normalized;

                    m_AnimationPathExtraData["begin"] = m_pController.transform.position;
                    m_AnimationPathExtraData["end"] = m_pController.transform.position + force * 20;
                    m_AnimationPathExtraData["duration"] = 0.25;
                    m_AnimationPathExtraData["height"] = 10;
                    m_pAnimationPath = JTrajectoryPathFactory.Instance.Create(ETrajectoryType.Throw, m_AnimationPathExtraData);
                    m_pAnimationPath.Start();
                    break;
                }

            default:
                break;
        }
    }
}
