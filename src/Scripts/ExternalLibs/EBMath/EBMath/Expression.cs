/*
 * Callback types an expression evaluator uses to resolve variables and functions by name.
 */
using System;
namespace EB.Math {
    public delegate System.Object EvaluateVariableDelegate(string name);
    public delegate Symbol EvaluateFunctionDelegate(string name, params Object[] args);
}
