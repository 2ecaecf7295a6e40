/*
 * Plays the death sequence for a character. On entry it starts the Die animation and queues two
 * motion segments built from the position at that moment: a Zero-type segment of duration 3 whose
 * end equals its begin, then a Linear segment of duration 5 that ends 50 units along -up. Each
 * update runs the current segment, taking the next from the queue when none is active. Once the
 * queue is empty and no segment remains, the game object is deactivated, and ExitState reactivates
 * it. Segments are created by JTrajectoryPathFactory and handed back to it when they complete.
 */
using System.Collections.Generic;
using JAnimationPath;
using MOBA;
using UnityEngine;

public class CCharacter_Die : IState
{
    /// <summary>
    /// Parameter bag that GetForce reuses for every factory call; each call overwrites the same
    /// four keys before Create.
    /// </summary>
    private Dictionary<string, object> m_Extra = new Dictionary<string, object>();
    private CAnimEventController m_pAnimEventController;
    private CCharacter m_Entity;
    private CCharacterController m_pController;
    private CCharacterData m_pData;
    private ITrajectoryPath m_pForce;
    /// <summary>
    /// Segments still waiting to run, in order. UpdateForce dequeues one whenever m_pForce is
    /// empty.
    /// </summary>
    private Queue<ITrajectoryPath> m_pForceCollection;
    private Transform m_pTransform;

    public CCharacter_Die(CCharacterController controller)
    {
        m_pController = controller;
        m_Entity = m_pController.GetEntity() as CCharacter;
        m_pData = m_pController.Data;
        m_pTransform = m_pController.gameObject.transform;

        m_pForceCollection = new Queue<ITrajectoryPath>();
    }

    public void EnterState(IState PreviousState)
    {
        m_pController.SetAnimState(EAnimState.Die);
        m_pForce = null;
        m_pForceCollection.Clear();

        // Both segments take their begin point from the position at entry, so the linear segment's
        // end is 50 units below where the character died.
        m_pForceCollection.Enqueue(GetForce(ETrajectoryType.Zero, 0.0f, 3.0f, Vector3.zero));
        m_pForceCollection.Enqueue(GetForce(ETrajectoryType.Linear, 0.0f, 5.0f, m_pTransform.up*-50.0f));

        if (m_pAnimEventController == null)
        {
            m_pAnimEventController = m_pController.GetComponent<CAnimEventController>();
        }
        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.EnterState(EAnimState.Die.ToString(), 999999, null, null);
        }
    }

    public void UpdateState(float dt)
    {
        // UpdateForce returns true while a segment is running or has just completed this frame, so
        // deactivation happens only on a later frame where nothing is left to run.
        if (UpdateForce(dt, m_pTransform))
        {
            return;
        }

        m_pController.gameObject.SetActive(false);
    }

    public void ExitState()
    {
        // Reverses the deactivation performed at the end of UpdateState.
        m_pController.gameObject.SetActive(true);
        if (m_pAnimEventController != null)
        {
            m_pAnimEventController.ClearEvents();
        }
        m_pController.ExitState(EAnimState.Die);
    }

    private bool UpdateForce(float dt, Transform transform)
    {
        if (m_pForce == null)
        {
            if (m_pForceCollection != null)
            {
                if (m_pForceCollection.Count != 0)
                {
                    m_pForce = m_pForceCollection.Dequeue();
                    m_pForce.Start();
                }
            }
        }

        if (m_pForce == null)
        {
            return false;
        }

        if (m_pForce.IsComplete())
        {
            // Replacing m_pForce with the factory's Return value lets the next call dequeue the
            // following segment when that value is null.
            m_pForce = JTrajectoryPathFactory.Instance.Return(m_pForce);
        }
        else
        {
            // The position is overwritten rather than offset, so the segment fully controls the
            // transform while it runs.
            transform.position = m_pForce.Calculate(dt);
        }
        return true;
    }


    private ITrajectoryPath GetForce(ETrajectoryType type, float height, float duration, Vector3 direction)
    {
        m_Extra["begin"] = m_pTransform.position;
        m_Extra["end"] = m_pTransform.position + direction;
        m_Extra["duration"] = duration;
        m_Extra["height"] = height;

        return JTrajectoryPathFactory.Instance.Create(type, m_Extra);
    }
}
