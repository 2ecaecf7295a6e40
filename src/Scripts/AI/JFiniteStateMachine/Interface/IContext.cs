/*
 * Evaluation context for transitions, named functions and named variables, with numeric results as
 * doubles.
 */
using JFSM;

public interface IContext
{
    bool Eval (CTransitionInfo trans);
    double EvaluateFunction (string name, params object[] args);
    double EvaluateVariable (string name);
}
