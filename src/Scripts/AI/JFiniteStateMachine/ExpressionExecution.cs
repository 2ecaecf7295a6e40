using System;
using System.Collections.Generic;
using EB.Math;

namespace JFSM
{
	/// <summary>
	/// Runs the condition of a transition. LoadExpression(List&lt;Symbol&gt;) compiles a postfix expression (from
	/// EB.Math.ExpressionParser) into a small stack program of OpCodes; GetCompileData gives that program so that it
	/// can be kept and loaded again (LoadExpression(Instruction[])) without compiling. Eval runs the loaded program:
	/// variables and functions are asked to VariableEvalHandler and FunctionEvalHandler; Result holds the value.
	/// Comparisons and logical operators give 1 (true) or 0 (false); any value but 0 is true.
	/// &amp;&amp; and || do not evaluate their right side when the left one decides (functions may change the game).
	/// </summary>
	public class ExpressionExecution
	{
		#region Types
		public delegate double EvaluateVariableDelegate(string name);

		public delegate double EvaluateFunctionDelegate(string name, params object[] args);

		/// <summary>
		/// One step of a compiled program:
		/// - OpConstant: pushes Value.
		/// - OpVariableEval: pushes the value of the variable Name.
		/// - OpFunctionEval: pops Count arguments and pushes what the function Name gives for them
		///   (the name MODULO is the operator %, run here).
		/// - OpAdd, OpSub, OpMul, OpDiv, OpPow, OpLT, OpGT, OpEqual: pop b then a, push a (op) b.
		/// - OpNot: pops a, pushes !a.
		/// - OpAnd, OpOr with Jump >= 0 (after the left side): pops a; when a decides (0 for &amp;&amp;, not 0 for ||), pushes
		///   the result and goes on at Jump, else goes on with the right side.
		///   OpAnd, OpOr with Jump &lt; 0 (after the right side): turns the value on top into 1 or 0.
		/// - opResult: pops the value of the expression into Result.
		/// </summary>
		public struct Instruction
		{
			public OpCode Code;
			public double Value;
			public string Name;
			public int Count;
			public int Jump;
		}

		/// <summary>
		/// A node of the expression tree built from the postfix list, before emitting.
		/// </summary>
		private class Node
		{
			public Symbol Symbol;
			public Node[] Children;
		}

		/// <summary>
		/// Function name under which the operator % is compiled (no function of the expression can have it).
		/// </summary>
		private const string MODULO = "%";
		#endregion

		#region Members
		private static readonly object[] s_NoArgument = new object[0];

		private EvaluateVariableDelegate m_VariableEvalHandler;
		private EvaluateFunctionDelegate m_FunctionEvalHandler;

		private Instruction[] m_Program;
		private double[] m_Stack = new double[16];
		private double m_Result;
		#endregion

		#region Properties
		public EvaluateVariableDelegate VariableEvalHandler
		{
			get { return m_VariableEvalHandler; }
			set { m_VariableEvalHandler = value; }
		}

		public EvaluateFunctionDelegate FunctionEvalHandler
		{
			get { return m_FunctionEvalHandler; }
			set { m_FunctionEvalHandler = value; }
		}

		/// <summary>
		/// Value of the last Eval.
		/// </summary>
		public double Result
		{
			get { return m_Result; }
		}
		#endregion

		#region Load
		/// <summary>
		/// Compiles a postfix expression and loads the program.
		/// </summary>
		public void LoadExpression(List<Symbol> byteCode)
		{
			if (byteCode == null)
			{
				throw new ArgumentNullException("byteCode");
			}

			Node root = BuildTree(byteCode);
			List<Instruction> program = new List<Instruction>(byteCode.Count * 2 + 1);
			Emit(root, program);
			program.Add(new Instruction() { Code = OpCode.opResult });
			LoadExpression(program.ToArray());
		}

		/// <summary>
		/// Loads a program compiled before (GetCompileData).
		/// </summary>
		public void LoadExpression(Instruction[] compiledByteCode)
		{
			if (compiledByteCode == null)
			{
				throw new ArgumentNullException("compiledByteCode");
			}

			m_Program = compiledByteCode;
			if (m_Stack.Length < m_Program.Length)
			{
				m_Stack = new double[m_Program.Length];
			}
		}

		/// <summary>
		/// The program loaded now; it is never changed, so that several machines can share it.
		/// </summary>
		public Instruction[] GetCompileData()
		{
			return m_Program;
		}
		#endregion

		#region Compile
		private static Node BuildTree(List<Symbol> byteCode)
		{
			Stack<Node> operands = new Stack<Node>();
			for (int i = 0; i < byteCode.Count; i++)
			{
				Symbol symbol = byteCode[i];
				Node node = new Node();
				node.Symbol = symbol;

				switch (symbol.m_type)
				{
					case EB.Math.Type.Value:
					case EB.Math.Type.Variable:
						node.Children = new Node[0];
						break;
					case EB.Math.Type.Operator:
					case EB.Math.Type.Function:
						int count = (int)symbol.m_value;
						if (operands.Count < count)
						{
							throw new FormatException("[ExpressionExecution] '" + symbol.m_name + "' lacks operands.");
						}
						node.Children = new Node[count];
						for (int j = count - 1; j >= 0; j--)
						{
							node.Children[j] = operands.Pop();
						}
						break;
					default:
						throw new FormatException("[ExpressionExecution] unexpected symbol '" + symbol.m_name + "' (" + symbol.m_type + ").");
				}
				operands.Push(node);
			}

			if (operands.Count != 1)
			{
				throw new FormatException("[ExpressionExecution] the expression holds " + operands.Count + " values instead of one.");
			}
			return operands.Pop();
		}

		private static void Emit(Node node, List<Instruction> program)
		{
			Symbol symbol = node.Symbol;
			switch (symbol.m_type)
			{
				case EB.Math.Type.Value:
					program.Add(new Instruction() { Code = OpCode.OpConstant, Value = symbol.m_value });
					return;

				case EB.Math.Type.Variable:
					program.Add(new Instruction() { Code = OpCode.OpVariableEval, Name = symbol.m_name });
					return;

				case EB.Math.Type.Function:
					for (int i = 0; i < node.Children.Length; i++)
					{
						Emit(node.Children[i], program);
					}
					program.Add(new Instruction() { Code = OpCode.OpFunctionEval, Name = symbol.m_name, Count = node.Children.Length });
					return;
			}

			if (node.Children.Length == 1)
			{
				switch (symbol.m_name)
				{
					case "!":
						Emit(node.Children[0], program);
						program.Add(new Instruction() { Code = OpCode.OpNot });
						return;
					case Symbol.NEGATE:
						program.Add(new Instruction() { Code = OpCode.OpConstant, Value = 0 });
						Emit(node.Children[0], program);
						program.Add(new Instruction() { Code = OpCode.OpSub });
						return;
				}
				throw new FormatException("[ExpressionExecution] unknown unary operator '" + symbol.m_name + "'.");
			}

			if (symbol.m_name == "&&" || symbol.m_name == "||")
			{
				OpCode code = symbol.m_name == "&&" ? OpCode.OpAnd : OpCode.OpOr;
				Emit(node.Children[0], program);
				int test = program.Count;
				program.Add(new Instruction() { Code = code });
				Emit(node.Children[1], program);
				program.Add(new Instruction() { Code = code, Jump = -1 });

				Instruction instruction = program[test];
				instruction.Jump = program.Count;
				program[test] = instruction;
				return;
			}

			Emit(node.Children[0], program);
			Emit(node.Children[1], program);
			switch (symbol.m_name)
			{
				case "+": program.Add(new Instruction() { Code = OpCode.OpAdd }); return;
				case "-": program.Add(new Instruction() { Code = OpCode.OpSub }); return;
				case "*": program.Add(new Instruction() { Code = OpCode.OpMul }); return;
				case "/": program.Add(new Instruction() { Code = OpCode.OpDiv }); return;
				case "^": program.Add(new Instruction() { Code = OpCode.OpPow }); return;
				case "%": program.Add(new Instruction() { Code = OpCode.OpFunctionEval, Name = MODULO, Count = 2 }); return;
				case "<": program.Add(new Instruction() { Code = OpCode.OpLT }); return;
				case ">": program.Add(new Instruction() { Code = OpCode.OpGT }); return;
				case "==": program.Add(new Instruction() { Code = OpCode.OpEqual }); return;
				case "<=":
					program.Add(new Instruction() { Code = OpCode.OpGT });
					program.Add(new Instruction() { Code = OpCode.OpNot });
					return;
				case ">=":
					program.Add(new Instruction() { Code = OpCode.OpLT });
					program.Add(new Instruction() { Code = OpCode.OpNot });
					return;
				case "!=":
					program.Add(new Instruction() { Code = OpCode.OpEqual });
					program.Add(new Instruction() { Code = OpCode.OpNot });
					return;
			}
			throw new FormatException("[ExpressionExecution] unknown operator '" + symbol.m_name + "'.");
		}
		#endregion

		#region Eval
		/// <summary>
		/// Runs the loaded program; its value goes to Result.
		/// </summary>
		public void Eval()
		{
			if (m_Program == null)
			{
				throw new InvalidOperationException("[ExpressionExecution] Eval(): no expression is loaded.");
			}

			Instruction[] program = m_Program;
			double[] stack = m_Stack;
			int top = 0;
			int pc = 0;

			while (pc < program.Length)
			{
				Instruction instruction = program[pc];
				pc++;

				switch (instruction.Code)
				{
					case OpCode.OpConstant:
						stack[top++] = instruction.Value;
						break;

					case OpCode.OpVariableEval:
						if (m_VariableEvalHandler == null)
						{
							throw new InvalidOperationException("[ExpressionExecution] no handler for the variable " + instruction.Name + ".");
						}
						stack[top++] = m_VariableEvalHandler(instruction.Name);
						break;

					case OpCode.OpFunctionEval:
						top -= instruction.Count;
						stack[top] = CallFunction(instruction, stack, top);
						top++;
						break;

					case OpCode.OpAdd:
						top--;
						stack[top - 1] = stack[top - 1] + stack[top];
						break;
					case OpCode.OpSub:
						top--;
						stack[top - 1] = stack[top - 1] - stack[top];
						break;
					case OpCode.OpMul:
						top--;
						stack[top - 1] = stack[top - 1] * stack[top];
						break;
					case OpCode.OpDiv:
						top--;
						stack[top - 1] = stack[top - 1] / stack[top];
						break;
					case OpCode.OpPow:
						top--;
						stack[top - 1] = Math.Pow(stack[top - 1], stack[top]);
						break;
					case OpCode.OpLT:
						top--;
						stack[top - 1] = stack[top - 1] < stack[top] ? 1d : 0d;
						break;
					case OpCode.OpGT:
						top--;
						stack[top - 1] = stack[top - 1] > stack[top] ? 1d : 0d;
						break;
					case OpCode.OpEqual:
						top--;
						stack[top - 1] = stack[top - 1] == stack[top] ? 1d : 0d;
						break;
					case OpCode.OpNot:
						stack[top - 1] = stack[top - 1] == 0d ? 1d : 0d;
						break;

					case OpCode.OpAnd:
					case OpCode.OpOr:
						if (instruction.Jump < 0)
						{
							stack[top - 1] = stack[top - 1] != 0d ? 1d : 0d;
						}
						else
						{
							bool isLeftTrue = stack[top - 1] != 0d;
							if (instruction.Code == OpCode.OpAnd ? !isLeftTrue : isLeftTrue)
							{
								stack[top - 1] = isLeftTrue ? 1d : 0d;
								pc = instruction.Jump;
							}
							else
							{
								top--;
							}
						}
						break;

					case OpCode.opResult:
						top--;
						m_Result = stack[top];
						break;

					default:
						throw new InvalidOperationException("[ExpressionExecution] unexpected op code " + instruction.Code + ".");
				}
			}
		}

		private double CallFunction(Instruction instruction, double[] stack, int first)
		{
			if (instruction.Name == MODULO)
			{
				return stack[first] % stack[first + 1];
			}

			if (m_FunctionEvalHandler == null)
			{
				throw new InvalidOperationException("[ExpressionExecution] no handler for the function " + instruction.Name + ".");
			}

			object[] args = s_NoArgument;
			if (instruction.Count > 0)
			{
				args = new object[instruction.Count];
				for (int i = 0; i < instruction.Count; i++)
				{
					args[i] = stack[first + i];
				}
			}
			return m_FunctionEvalHandler(instruction.Name, args);
		}
		#endregion
	}
}
