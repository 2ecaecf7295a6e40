/*
 * Operation codes for transition expressions: comparisons, arithmetic, logic and operand kinds.
 */
namespace JFSM
{
	public enum OpCode
	{
		OpVariableEval,
		OpFunctionEval,
		OpLT,
		OpGT,
		OpAdd,
		OpSub,
		OpMul,
		OpDiv,
		OpPow,
		OpEqual,
		OpAnd,
		OpOr,
		OpNot,
		OpConstant,
		OpVariable,
		opResult
	}
}
