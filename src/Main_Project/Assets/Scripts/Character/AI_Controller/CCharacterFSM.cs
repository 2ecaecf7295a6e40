/*
 * Runs a character's state machine for the JFSM framework by mapping state names to IState objects
 * bound to one controller and answering transition expressions. Eval loads a transition's
 * bytecode, compiling it and caching the result on the transition the first time. The expression
 * engine then calls back into EvaluateFunction, which runs a named controller predicate and
 * returns 1 or 0. DoEnter, DoUpdate and DoExit forward to the state registered under the
 * CStateInfo name. The controller is stored before the states and the function map are built,
 * because all of them bind to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JFSM;
using EB.Math;

public class CCharacterFSM : IContext, INotification
{
    CCharacterController m_pController;
    JFSM.ExpressionExecution m_Exe = new JFSM.ExpressionExecution();
    /// <summary>
    /// Maps function names used in transition expressions to controller predicates;
    /// RegisterFunctionMap fills it once, in the constructor.
    /// </summary>
    Dictionary<string, Func<bool>> m_EvalulationFunc = new Dictionary<string, Func<bool>>();
    Dictionary<string, List<Symbol>> m_ExpressionCache = new Dictionary<string, List<Symbol>>();

    /// <summary>
    /// Keyed by CStateInfo.StateName; a name not added in the constructor makes DoEnter, DoUpdate
    /// and DoExit throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, IState> m_charStates = new Dictionary<string, IState>();

    public CCharacterFSM(CCharacterController controller)
    {
        m_pController = controller;
        m_charStates.Add("Die", new CCharacter_Die(m_pController));
        m_charStates.Add("Idle", new CCharacter_Idle(m_pController));
        // Ready gets its own CCharacter_Idle instance, so it shares Idle's behaviour but not its
        // object fields.
        m_charStates.Add("Ready", new CCharacter_Idle(m_pController));
        m_charStates.Add("Move", new CCharacter_Move(m_pController));
        m_charStates.Add("Stun", new CCharacter_Stun(m_pController));
        m_charStates.Add("Action", new CCharacter_Action(m_pController));
        m_charStates.Add("NormalAttack", new CCharacter_NormalAttack(m_pController));
        m_charStates.Add("PlaySkill", new CCharacter_PlaySkill(m_pController));

        RegisterFunctionMap();
        m_Exe.VariableEvalHandler = new ExpressionExecution.EvaluateVariableDelegate(EvaluateVariable);
        m_Exe.FunctionEvalHandler = new ExpressionExecution.EvaluateFunctionDelegate(EvaluateFunction);
    }


    public bool Eval(CTransitionInfo trans)
    {
        // Compiles only on a transition's first evaluation and stores the result on the
        // transition, so later calls skip compiling.
        if (trans.CompiledByteCode == null)
        {
            m_Exe.LoadExpression(trans.ByteCode);
            trans.CompiledByteCode = m_Exe.GetCompileData();
        }
        else
        {
            m_Exe.LoadExpression(trans.CompiledByteCode);
        }
        m_Exe.Eval();
        // The engine yields a double, and only an exact 1 counts as true.
        return m_Exe.Result == 1d;
    }
    
    public double EvaluateFunction(string name, params object[] args)
    {
        double value = 0d;
        try
        {
            // An unknown name throws from the dictionary indexer, and exceptions from the
            // predicate itself are caught here too; both are logged and give 0, which Eval reads
            // as false.
            value = m_EvalulationFunc[name]() == true ? 1d : 0d;
        }
        catch(Exception e)
        {
            Debug.LogError("[CCharacterFSM] Could not found function " + name + "\n" + e);
            value = 0d;
            return value;
        }
        return value;
    }


    public double EvaluateVariable(string name)
    {
        // Every variable in an expression reads as 0.
        return 0d;
    }

    public void DoEnter(CStateInfo stateInfo, CStateInfo previousStateInfo)
    {
        if (previousStateInfo != null)
        {
            // The previous state's IState is passed so the entered state can see where it came
            // from; on the first entry it gets null.
            m_charStates[stateInfo.StateName].EnterState(m_charStates[previousStateInfo.StateName]);
        } 
        else
        {
            m_charStates[stateInfo.StateName].EnterState(null);
        }
    }

    public void DoUpdate(CStateInfo stateInfo, float dt)
    {
        m_charStates[stateInfo.StateName].UpdateState(dt);
    }

    public void DoExit(CStateInfo stateInfo)
    {
        m_charStates[stateInfo.StateName].ExitState();
    }

    public void DoExcuteFunction(CStateInfo stateInfo, float dt)
    {
    }

    public void DoBeginEvent()
    {
    }

    public void DoEndEvent()
    {
    }

    private void RegisterFunctionMap()
    {
        m_EvalulationFunc["IsBreakAnim"] = m_pController.IsBreakAnim;
        m_EvalulationFunc["IsOnDie"] = m_pController.IsOnDie;
        // The key differs from the method name: expressions use IsPlaySkill, which runs
        // IsOnPlaySkill.
        m_EvalulationFunc["IsPlaySkill"] = m_pController.IsOnPlaySkill;
        m_EvalulationFunc["IsCancelSkill"] = m_pController.IsCancelSkill;
        m_EvalulationFunc["IsStun"] = m_pController.IsStun;
        m_EvalulationFunc["IsCancelStun"] = m_pController.IsCancelStun;
        m_EvalulationFunc["IsTargetEnemy"] = m_pController.IsTargetEnemy;
        m_EvalulationFunc["IsTargetAlly"] = m_pController.IsTargetAlly;
        m_EvalulationFunc["IsTargetNull"] = m_pController.IsTargetNull;
        m_EvalulationFunc["IsReachTargetPoint"] = m_pController.IsReachTargetPoint;
        m_EvalulationFunc["IsCanAttack"] = m_pController.IsCanAttack;
        m_EvalulationFunc["IsCanMove"] = m_pController.IsCanMove;
        m_EvalulationFunc["IsTargetOutOfRange"] = m_pController.IsTargetOutOfRange;
        m_EvalulationFunc["IsTargetOutOfSight"] = m_pController.IsTargetOutOfSight;
        m_EvalulationFunc["IsLostTarget"] = m_pController.IsLostTarget;
        m_EvalulationFunc["IsInFightingZone"] = m_pController.IsInFightingZone;
    }
}
