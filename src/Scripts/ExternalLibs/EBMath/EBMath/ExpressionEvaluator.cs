/*
 * Token kinds for the expression evaluator, including an Error kind.
 */
using System;

namespace EB.Math{
    public enum Type{
        Variable,
        Value,
        Operator,
        Function,
        Result,
        Bracket,
        Comma,
        Error
    }
}
