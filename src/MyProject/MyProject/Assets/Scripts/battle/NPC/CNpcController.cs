/*
 * Drives one NPC character by running a queue of behaviors one at a time on the fixed step. Init
 * takes the character and its controller, records the starting position and queues a CNPCHero
 * behavior. ManualFixupdate then advances only the front behavior and dequeues it once it
 * completes. ChangeBehavior unloads and discards everything queued.
 */
using System;
using System.Collections.Generic;
using MOBA.NPC;
using UnityEngine;
using UnityEngine.EventSystems;

public class CNpcController : MonoBehaviour, IBehaviorTreeEditor, IMobaFixupdate
{
    public string Lane = "mid";
    public string Info;

    private CCharacter m_pCharEntity;
    private CInput m_pGameController;
    private CCharacterController m_pCharController;
    private float m_waitingTime = 0;

    private Queue<CNPCBaseBehavior> m_pBehaviorQueue = new Queue<CNPCBaseBehavior>();
    private Vector3 defaultPos = Vector3.zero;
    private Vector3 outsidePos = new Vector3(999, 999, 999);
    public int valuenob = 1;
    public void Init(CCharacter characterEntity)
    {
        JUnityControllerInterface unityController = gameObject.GetComponent<JUnityControllerInterface>();
        m_pCharEntity = characterEntity;
        m_pCharController = m_pCharEntity.CharController;
        defaultPos = m_pCharController.transform.position;

        m_pBehaviorQueue.Enqueue(new CNPCHero(m_pCharEntity));

		DebugInitChainBehavior(20);
    }

    public CEntity GetObjectEntity()
    {
        return m_pCharEntity;
    }


    public bool IsActive()
    {
        return enabled;
    }

    /// <summary>
    /// Each call either counts the wait down by one fixed step or advances the front behavior. A
    /// behavior that completes on this tick is removed, and the next one first runs on the
    /// following call.
    /// </summary>
    public void ManualFixupdate()
    {
        if (m_waitingTime > 0)
        {
            m_waitingTime -= Time.fixedDeltaTime;
            return;
        }

        if (m_pBehaviorQueue.Count <= 0)
            return;

        CNPCBaseBehavior behavior = m_pBehaviorQueue.Peek();
        behavior.Update(Time.fixedDeltaTime);

        if (behavior.IsComplete())
        {
            m_pBehaviorQueue.Dequeue();

            DebugNextBehavior();
        }
    }

    public void AddBehavior(CNPCBaseBehavior behavior)
    {
        m_pBehaviorQueue.Enqueue(behavior);
    }

    private Queue<CNPCBaseBehavior> m_ChainBehavior = new Queue<CNPCBaseBehavior>();

    private void DebugInitChainBehavior(int waitTime = 20)
    {
		if( valuenob == 1 )
		{
		}
    }

    public void ChangeBehavior()
    {
        // valuenob++ yields the old value before the assignment overwrites it, so the value
        // toggles: 1 gives (1 % 2) + 1 = 2, and 2 gives (2 % 2) + 1 = 1.
        valuenob = (valuenob++ % 2) + 1;
        foreach (var item in m_pBehaviorQueue)
        {
            // The base OnUnLoad moves each behavior to End before the queue is emptied.
            item.OnUnLoad();
        }
        m_pBehaviorQueue.Clear();

		DebugInitChainBehavior(1);
    }

    private void DebugNextBehavior()
    {

    }


    public void EnableAnimator(bool val)
    {

    }
}
