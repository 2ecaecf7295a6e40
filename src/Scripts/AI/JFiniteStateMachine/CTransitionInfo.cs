using System.Collections.Generic;
using EB.Math;
using JFSM;

/// <summary>
/// A transition of a finite state machine config (CJsonStateTransitionInfo): the state it leads to and its condition.
/// ByteCode is the condition parsed into postfix symbols; CompiledByteCode is its program, compiled by the context's
/// ExpressionExecution on the first evaluation and kept here, so that every machine of the same config shares it.
/// </summary>
public class CTransitionInfo
{
	private CStateInfo m_pToState;
	private List<Symbol> m_lsByteCode;
	private ExpressionExecution.Instruction[] m_CompiledByteCode;

	public CTransitionInfo(CStateInfo toState, List<Symbol> byteCode)
	{
		m_pToState = toState;
		m_lsByteCode = byteCode;
	}

	public CStateInfo ToState
	{
		get { return m_pToState; }
	}

	public List<Symbol> ByteCode
	{
		get { return m_lsByteCode; }
	}

	public ExpressionExecution.Instruction[] CompiledByteCode
	{
		get { return m_CompiledByteCode; }
		set { m_CompiledByteCode = value; }
	}
}
