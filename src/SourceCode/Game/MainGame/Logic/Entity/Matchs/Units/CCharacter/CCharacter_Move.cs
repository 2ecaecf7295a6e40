/*
 * Moves a character along a list of waypoints. RefreshPath asks PathFindSystem for waypoints, but
 * only when the JTimer countdown allows. UpdateState rebuilds the path toward a live ally or
 * enemy, or toward a changed target point, then snaps past waypoints within 3 units and calls
 * MoveOnServer. MoveOnServer aims m_qtargetRotation at the first waypoint, can add sideways pushes
 * from same-team obstacles through Seperation, advances the transform in PerformMove scaled by
 * m_fReduceSpeed, and slerps the facing. ExitState pins the target point to the current position
 * and turns boosting off.
 */
using System.Collections.Generic;
using JCore;
using MOBA;
using UnityEngine;

public class CCharacter_Move : IState
{
    private CAnimEventController m_pAnimEventController;
    protected CCharacterController m_pController;
    protected CCharacter m_pEntity;
    private List<Vector3> m_lsWayPointList;
    private float m_fRotateSpeed;
    private Quaternion m_qtargetRotation;
    private Vector3 m_vTarget;
    private Vector3 m_vVelocityTMP;
    protected Transform m_pTransform;

    /// <summary>
    /// Countdown that gates RefreshPath; a new search runs only when IsJustDone reports true after
    /// the update.
    /// </summary>
    private JTimer m_RemainTimePathFind;
    /// <summary>
    /// Countdown length restarted after each search. The constructor's 0.75 is replaced by 0 at the
    /// end of EnterState, so later searches restart with a zero countdown.
    /// </summary>
    float m_fScanIntervalPathFind;

    /// <summary>
    /// Target point recorded at the last search; UpdateState compares against it to detect a new
    /// destination.
    /// </summary>
    Vector3 m_vTempPos = Vector3.zero;
    /// <summary>
    /// Speed multiplier written by Seperation and floored at 0.2 in PerformMove; 1 means no
    /// slowdown.
    /// </summary>
    float m_fReduceSpeed = 1.0f;

    protected float RotateSpeed
    {
        set { m_fRotateSpeed = value; }
    }

    protected Vector3 Velocity
    {
        get { return m_vVelocityTMP; }
        set { m_vVelocityTMP = value; }
    }

    public CCharacter_Move(CCharacterController controller)
    {
        m_pController = controller;
        m_pEntity = m_pController.GetEntity() as CCharacter;
        m_pTransform = m_pController.transform;
        m_lsWayPointList = new List<Vector3>();
        m_RemainTimePathFind = new JTimer();
        m_fScanIntervalPathFind = 0.75f;
    }

    public void EnterState(IState PreviousState)
    {
        m_pController.SetAnimState(EAnimState.Run);
        m_lsWayPointList.Clear();

        // The countdown is zeroed and RefreshPath is given a dt of 1, so the first path is
        // requested on entry rather than after waiting out an interval.
        m_RemainTimePathFind.SetCountDown(0.0f);
        RefreshPath(m_pEntity.GetTargetPoint(), m_lsWayPointList, 1f);
        // Recorded after RefreshPath, so the current target point counts as already handled even
        // if that search was skipped.
        m_vTempPos = m_pEntity.GetTargetPoint();

        if (m_pAnimEventController == null)
        {
            m_pAnimEventController = m_pController.GetComponent<CAnimEventController>();
        }
        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.EnterState(EAnimState.Run.ToString(), 0, null, null);
        }
        m_fScanIntervalPathFind = 0.0f;
    }

    public void UpdateState(float dt)
    {
        if (m_pEntity.GetSkillType() == ESkillSlotType.INSTANT_NOT_INTERRUPT)
        {
            m_pEntity.ActiveSkillIndex(0);
            m_pEntity.SetSkillType(0);
            m_pEntity.SetFury(0.0f);
        }

        // When the target is an ally or enemy that still exists, the path is rebuilt toward its
        // live position each time the timer allows; otherwise only a changed target point triggers
        // a rebuild.
        if (m_pEntity.GetTargetType() == ETargetType.ALLY || m_pEntity.GetTargetType() == ETargetType.ENEMY)
        {
            if (m_pEntity.GetTargetEntity() != null)
            {
                RefreshPath(m_pEntity.GetTargetEntity().GetPosition(), m_lsWayPointList, dt);
            }
            else if (!JMathHelper.IsEqualVector3V2(m_pEntity.GetTargetPoint(), m_vTempPos))
            {
                RefreshPath(m_pEntity.GetTargetPoint(), m_lsWayPointList, dt);
            }
        }
        else
        {
            if (!JMathHelper.IsEqualVector3V2(m_pEntity.GetTargetPoint(), m_vTempPos))
            {
                RefreshPath(m_pEntity.GetTargetPoint(), m_lsWayPointList, dt);
            }
        }

        if (m_lsWayPointList.Count == 0)
        {
            return;
        }

        bool a;
        Vector3 b = m_pTransform.position;
        Vector3 c = m_pEntity.GetTargetPoint();
        b.y = 0.0f;
        c.y = 0.0f;

        // a decides whether Seperation runs. It is true when the horizontal distance to the target
        // point exceeds 50, or whenever a target type is set. Example: a point 30 away with type
        // NULL gives false, so there is no crowd avoidance near the destination.
        a = JMathHelper.Distance(b, c) > 50.0f;
        a = a || m_pEntity.GetTargetType() != ETargetType.NULL;
        CCharacterData charData = m_pController.Data;

        float f = JMathHelper.Distance(m_lsWayPointList[0], m_pEntity.GetPosition());
        // Waypoints within 3 units are consumed by snapping the entity onto them, so several close
        // points can be skipped in one frame; the loop stops once the list empties.
        while (f <= 3.0f && m_lsWayPointList.Count > 0)
        {
            m_pEntity.SetPosition(m_lsWayPointList[0]);
            m_lsWayPointList.RemoveAt(0);
            if (m_lsWayPointList.Count <= 0)
            {
                break;
            }
            f = JMathHelper.Distance(m_lsWayPointList[0], m_pEntity.GetPosition());
        }

        // No waypoints here means the last one was just snapped to, so there is nothing left to
        // steer toward this frame.
        if (m_lsWayPointList.Count == 0)
        {
            return ;
        }

        MoveOnServer(dt, m_lsWayPointList, a);
    }

    public void ExitState()
    {
        CCharacterData charData = m_pController.Data;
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

    protected void MoveForward(float dt, Vector3 target)
    {
        // The direction is normalized before y is zeroed, so for a waypoint above or below it is
        // not unit length; LookRotation only needs its direction.
        Vector3 dir = (target - m_pEntity.GetPosition()).normalized;

        dir.y = 0.0f;

        if (dir != Vector3.zero)
        {
            m_qtargetRotation = Quaternion.LookRotation(dir);
            // Velocity is expressed in the frame of m_qtargetRotation. It starts as straight ahead
            // here, Seperation may offset it sideways, and MoveOnServer turns it into world space.
            this.Velocity = Vector3.forward;
        }
    }

    /// <summary>
    /// For each same-team obstacle in the front half whose body edge is within SeperateDistance,
    /// adds a sideways push to Velocity. Those nearly dead ahead and within half that distance also
    /// lower m_fReduceSpeed.
    /// </summary>
    protected void Seperation(float dt, float SeperateDistance)
    {
        // The inverse heading turns world offsets into heading-relative ones, where +z is ahead
        // and +x is to the right.
        Quaternion rot = Quaternion.Inverse(m_qtargetRotation);
        float Angle = 180.0f;
        float AngleBlock = 20.0f;
        float CloseDistance = SeperateDistance * 0.5f;
        Vector3 pushDir = Vector3.zero;

        ETeam myTeam = m_pEntity.GetTeam();
        m_fReduceSpeed = 0.0f;
        int CollisionCount = 0;
        for (int nIndex = 0; nIndex < m_pController.ObstacleEntity.Count; nIndex++)
        {
            bool IsSameTeam = (myTeam == m_pController.ObstacleEntity[nIndex].GetTeam());
            if (!IsSameTeam)
            {
                continue;
            }

            Vector3 target = m_pController.ObstacleEntity[nIndex].GetPosition() - m_pEntity.GetPosition();
            Vector3 ComparePosition = rot * target;
            // Distance is measured to the obstacle's body edge and clamped to 0 when the bodies
            // overlap.
            float mag = Vector3.Magnitude(target) - (m_pController.ObstacleEntity[nIndex].GetEntityData() as CCharacterData).GetBodyRadius();

            if (mag < 0)
            {
                mag = 0;
            }

            if (mag <= SeperateDistance)
            {
                // Angle from straight ahead in degrees; the quadrant fix pushes points behind past
                // 90. Example: x=1, z=-1 gives atan -45, plus 180 gives 135, which exceeds 90, so
                // that obstacle is skipped.
                float CompareAngle = Mathf.Atan(ComparePosition.x / ComparePosition.z) * 180.0f / 3.1415926f;
                if (ComparePosition.x > 0.0f && ComparePosition.z < 0.0f)
                {
                    CompareAngle += 180.0f;
                }
                else if (ComparePosition.x < 0 && ComparePosition.z < 0.0f)
                {
                    CompareAngle -= 180.0f;
                }

                CompareAngle = Mathf.Abs(CompareAngle);
                if (CompareAngle > Angle / 2.0f)
                {
                    continue;
                }

                // The push goes away from the obstacle's side: an obstacle on the left (x<0)
                // pushes right (+1).
                float fDir = 0.0f;
                if (ComparePosition.x < 0)
                {
                    fDir = 1.0f;
                }
                else if (ComparePosition.x > 0)
                {
                    fDir = -1.0f;
                }
                // Push strength falls linearly from 1 at contact to 0 at SeperateDistance, so mag
                // 25 out of 100 gives 0.75. Only x is written, so pushDir.z stays 0.
                pushDir.x = fDir * (1 - mag / SeperateDistance);

                this.Velocity += pushDir;

                // Only obstacles within CloseDistance and within 10 degrees of straight ahead slow
                // the character, each adding 1 - mag/CloseDistance.
                if (mag <= CloseDistance && CompareAngle < AngleBlock / 2.0f)
                {
                    m_fReduceSpeed += (1 - mag / CloseDistance);
                    CollisionCount++;
                }
            }
        }

        if (CollisionCount != 0)
        {
            // Averages the blocking, scales it by 0.8 and subtracts it from 1. Example: obstacles
            // at mag 0 and 25 with CloseDistance 50 sum to 1.5, giving 1 - 1.5*0.8/2 = 0.4.
            m_fReduceSpeed = (1 - m_fReduceSpeed * 0.8f / CollisionCount);
            m_vVelocityTMP *= CollisionCount;
        }
        else
        {
            m_fReduceSpeed = 1.0f;
        }
    }

    protected void MoveOnClient(float dt)
    {
    }

    /// <summary>
    /// Steers toward listWayPoint[0], which the caller has checked exists. Once within body radius
    /// on the ground plane, that waypoint is removed, unless it is the last one.
    /// </summary>
    protected void MoveOnServer(float dt, List<Vector3> listWayPoint, bool isSeperation = true)
    {
        CCharacterData charData = m_pController.Data;

        MoveForward(dt, listWayPoint[0]);

        if (isSeperation)
        {
            this.Seperation(dt, 100.0f);
        }

        // Converts the heading-relative Velocity into world space.
        this.Velocity = m_qtargetRotation * Velocity;

        if (!JMathHelper.IsEqualVector3Fast(Velocity, Vector3.zero))
        {
            float fVelocity = charData.GetMovementSpeed();

            // Boosting multiplies speed by movement power only outside MP mode.
            if (m_pEntity.GetBoostingMovement() && !CMatchManager.Instance.IsMPMode())
            {
                fVelocity *= charData.GetMovementPower();
            }

            PerformMove(dt, fVelocity);

            Quaternion target = Quaternion.LookRotation(this.Velocity);
            var Angle = Quaternion.Angle(m_pTransform.rotation, target);
            // Within 10 degrees of the move direction the turn rate drops to 2. Otherwise it is 8
            // + 8/(1 + 0.05^|m_vTarget|), which is 12 at zero length and approaches 16 as the
            // length grows.
            if (Mathf.Abs(Angle) < 10.0f)
            {
                m_fRotateSpeed = 2.0f;
            }
            else
            {
                m_fRotateSpeed = 8.0f + 8.0f / (1.0f + Mathf.Pow(
                                                   0.05f,
                                                   m_vTarget.magnitude));
            }

            m_pTransform.rotation = Quaternion.Slerp(m_pTransform.rotation, target, dt * m_fRotateSpeed);
        }

        // The final waypoint is never removed here; the 3-unit snap in UpdateState consumes it.
        if (listWayPoint.Count == 1)
        {
            return;
        }

        Vector3 mPos = m_pTransform.position;
        Vector3 wayPoint = listWayPoint[0];
        mPos.y = 0;
        wayPoint.y = 0;
        float Distance = JMathHelper.Distance(mPos, wayPoint);
        float BodyRadius = charData.GetBodyRadius();
        // Example: with body radius 5, a waypoint 4 away on the ground plane is dropped, and the
        // next frame steers at the following one.
        if (Distance < BodyRadius)
        {
            listWayPoint.RemoveAt(0);
        }
    }

    private void PerformMove(float dt, float speed)
    {
        Vector3 pos1 = m_pTransform.position;
        // The 0.2 floor keeps a fully blocked character creeping forward instead of stopping.
        m_fReduceSpeed= Mathf.Max(m_fReduceSpeed, 0.2f);
        // Velocity is normalized, so pushes change only the direction. The step is 1.2 * speed *
        // dt * factor; for example, speed 10, dt 0.02 and factor 1 move 0.24.
        m_pTransform.position += (this.Velocity.normalized) * 1.2f * speed * dt * m_fReduceSpeed;
        m_pTransform.position = m_pTransform.position;
    }

    /// <summary>
    /// The timer is advanced by dt, and only when it reports just done does FindWay write waypoints
    /// from the current position to target into listWayPoint; the countdown then restarts.
    /// </summary>
    protected void RefreshPath(Vector3 target, List<Vector3> listWayPoint, float dt)
    {
        m_RemainTimePathFind.Update(dt);
        if (!m_RemainTimePathFind.IsJustDone())
        { 
            return;
        }
        // Records the entity's target point even when target is an entity's position, so the
        // change check in UpdateState keeps following the point.
        m_vTempPos = m_pEntity.GetTargetPoint();

        Vector3 myPos = m_pTransform.position;
        // 找路
        PathFindSystem.Instance.FindWay(myPos, target, listWayPoint,m_pEntity.UDID);

        m_RemainTimePathFind.SetCountDown(m_fScanIntervalPathFind);
    }
}
