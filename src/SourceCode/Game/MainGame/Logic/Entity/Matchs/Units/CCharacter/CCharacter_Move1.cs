/*
 * Moves a character by delegating path following to CMoveToTargetBehavior, with this class acting
 * as its IPathFindController. The behavior reads and writes position, speed and body size through
 * the members at the bottom. EnterState sets the target and a recalculation cycle of 3; heroes
 * pass the extra arguments 2 and 1. UpdateState resets the target when the entity's target point
 * moves beyond a 0.001 tolerance, steps the behavior, and slerps the facing toward the next
 * waypoint. DrawDebug traces the remaining path as debug lines.
 */
using System.Collections.Generic;
using JCore;
using MOBA;
using UnityEngine;

public class CCharacter_Move1 : IPathFindController, IState
{
    /// <summary>
    /// Target point last handed to the behavior; it is compared on each update to spot a new
    /// destination.
    /// </summary>
    protected Vector3 m_pTempTargetPos = Vector3.zero;
    protected CCharacterController m_pController;
    protected CCharacter m_pEntity;
    private CAnimEventController m_pAnimEventController;
    private CMoveToTargetBehavior m_pMoveToTargetBehavior;
    
    public CCharacter_Move1(CCharacterController controller)
    {
        m_pController = controller;
        m_pEntity = m_pController.GetEntity() as CCharacter;
        m_pMoveToTargetBehavior = new CMoveToTargetBehavior(this);
    }

    public void EnterState(IState PreviousState)
    {
        m_pController.SetAnimState(EAnimState.Run);
        m_pTempTargetPos = m_pEntity.GetTargetPoint();
        if (m_pEntity.IsHero())
        {
            Vector3 newTarget = m_pMoveToTargetBehavior.SetTarget(m_pTempTargetPos,2,1);
        }
        else
        {
            m_pMoveToTargetBehavior.SetTarget(m_pTempTargetPos);
        }
        m_pMoveToTargetBehavior.RecalculatePathCycle = 3;

        if (m_pAnimEventController == null)
        {
            m_pAnimEventController = m_pController.GetComponent<CAnimEventController>();
        }
        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.EnterState(EAnimState.Run.ToString(), 0, null, null);
        }

    }

    public void UpdateState(float dt)
    {
        if (m_pEntity.GetSkillType() == ESkillSlotType.INSTANT_NOT_INTERRUPT)
        {
            m_pEntity.ActiveSkillIndex(0);
            m_pEntity.SetSkillType(0);
            m_pEntity.SetFury(0.0f);
        }

        if (!JMathHelper.IsEqualVector3V2(m_pTempTargetPos, m_pEntity.GetTargetPoint(),0.001f,0.001f,0.001f))
        {
            m_pTempTargetPos = m_pEntity.GetTargetPoint();
            m_pMoveToTargetBehavior.SetTarget(m_pTempTargetPos);
        }

        m_pMoveToTargetBehavior.ManualFixedUpdate(dt);
        // Unit direction toward the next waypoint, or zero when the entity stands on it.
        Vector3 target = (m_pMoveToTargetBehavior.GetNextWayPoint() - m_pEntity.GetPosition()).normalized;
        // Because target is unit length or zero, the exponent is 9 or 10 and 0.05 raised to it is
        // tiny, so speed is effectively 16.
        float speed = 8.0f + 8.0f / (1.0f + Mathf.Pow(0.05f, 10 - target.magnitude));

        if (target != Vector3.zero)
        {
            Quaternion rot = Quaternion.LookRotation(target);
            m_pEntity.UnityGameObject.transform.rotation = Quaternion.Slerp(m_pEntity.UnityGameObject.transform.rotation, rot, dt * speed);
        }
        DrawDebug();
    }

    private void DrawDebug()
    {
        List<Vector3> list = m_pMoveToTargetBehavior.GetCurrentPath();
        Vector3 lastPoint = m_pEntity.GetPosition();
        // Starts at the behavior's current waypoint index, so only the remaining segments are
        // drawn, beginning at the entity's position.
        for (int nIndex = m_pMoveToTargetBehavior.GetWaypointIndex(); nIndex < list.Count; nIndex++)
        {
            Debug.DrawLine(lastPoint, list[nIndex]);
            lastPoint = list[nIndex];
        }
    }

    public void ExitState()
    {
        CCharacterData charData = m_pController.Data;
        // Leaves the target point at the position where the movement stopped.
        m_pEntity.SetTargetPoint(m_pController.transform.position);

        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.ClearEvents();
        }

        if (m_pEntity.GetBoostingMovement())
        {
            m_pEntity.SetBoostingMovement(false);
        }

        m_pController.ExitState(EAnimState.Run);
    }


    /// <summary>
    /// The behavior moves the entity through this method and reads its position and character-data
    /// speed through the two below.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        m_pEntity.SetPosition(pos);
    }

    public Vector3 GetPosition()
    {
        return m_pEntity.GetPosition();
    }

    public float GetSpeed()
    {
        return m_pController.Data.GetMovementSpeed();
    }

    public void RefreshObstacles()
    {
    }

    /// <summary>
    /// Never asks the behavior to wait at a checkpoint node.
    /// </summary>
    public bool ShouldWait(JNode checkPointNode)
    {
        return false;
    }

    /// <summary>
    /// Body radius truncated toward zero; a radius of 2.9 reports 2.
    /// </summary>
    public int GetObjectSize()
    {
        return (int)m_pEntity.GetCharacterData().GetBodyRadius();
    }
}
