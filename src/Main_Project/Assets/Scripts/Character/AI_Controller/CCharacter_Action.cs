/*
 * IState registered under Action: it caches the controller and its entity as CCharacter, and its
 * enter, update and exit handlers do nothing.
 */
using UnityEngine;

public class CCharacter_Action : IState
{
    CCharacterController m_Controller;
    private CCharacter m_Entity; 

    public CCharacter_Action(CCharacterController controller)
    {
        m_Controller = controller;
        m_Entity = m_Controller.GetEntity() as CCharacter;
    }

    public void EnterState(IState PreviousState)
    {
    }

    public void UpdateState(float dt)
    {
    }

    public void ExitState()
    {
    }
}
