// Stands in for the EB.Math expression library's missing part, written from its callers: the parser of an expression into postfix Symbols.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EB.Math
{
	/// <summary>
	/// Turns an infix expression into its postfix (reverse Polish) list of Symbols.
	/// Syntax:
	/// - numbers: 12, 0.5, .5, 1e3; true and false (1 and 0)
	/// - variables: names of letters, digits, '_' and '.', not starting with a digit
	/// - function calls: name(), name(a), name(a, b, ...)
	/// - operators, from the tightest to the loosest (all of one line bind from the left, except ^ and the unary ones):
	///   ^ (power, from the right); unary ! - +; * / %; + -; &lt; &gt; &lt;= &gt;=; == !=; &amp;&amp;; ||
	/// - parentheses
	/// A syntax error throws a FormatException that tells where it is.
	/// </summary>
	public static class ExpressionParser
	{
		#region Operators
		private const int PRECEDENCE_UNARY = 6;

		private static readonly Dictionary<string, int> s_BinaryPrecedence = new Dictionary<string, int>()
		{
			{ "^", 7 },
			{ "*", 5 }, { "/", 5 }, { "%", 5 },
			{ "+", 4 }, { "-", 4 },
			{ "<", 3 }, { ">", 3 }, { "<=", 3 }, { ">=", 3 },
			{ "==", 2 }, { "!=", 2 },
			{ "&&", 1 },
			{ "||", 0 },
		};

		private static readonly string[] s_TwoCharOperators = new string[] { "<=", ">=", "==", "!=", "&&", "||" };

		private const string SINGLE_CHAR_OPERATORS = "+-*/%^<>!";
		#endregion

		#region Parse
		/// <summary>
		/// The postfix list of the expression: operands come before their operator, arguments before their function.
		/// </summary>
		public static List<Symbol> Parse(string expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException("expression");
			}

			List<Symbol> tokens = new List<Symbol>();
			List<int> positions = new List<int>();
			Tokenize(expression, tokens, positions);

			if (tokens.Count == 0)
			{
				throw Error(expression, 0, "empty expression");
			}

			List<Symbol> output = new List<Symbol>(tokens.Count);
			Stack<Symbol> operators = new Stack<Symbol>();
			// For each open call bracket: the number of commas met in it.
			Stack<int> commas = new Stack<int>();
			bool isExpectingOperand = true;

			for (int i = 0; i < tokens.Count; i++)
			{
				Symbol token = tokens[i];
				int position = positions[i];

				switch (token.m_type)
				{
					case Type.Value:
					case Type.Variable:
						if (!isExpectingOperand)
						{
							throw Error(expression, position, "an operator is missing before '" + token.m_name + "'");
						}
						output.Add(token);
						isExpectingOperand = false;
						break;

					case Type.Function:
						if (!isExpectingOperand)
						{
							throw Error(expression, position, "an operator is missing before '" + token.m_name + "'");
						}
						// Tokenize puts the call's open bracket right after it.
						operators.Push(token);
						break;

					case Type.Bracket:
						if (token.m_name == "(")
						{
							if (!isExpectingOperand)
							{
								throw Error(expression, position, "an operator is missing before '('");
							}
							bool isCall = i > 0 && tokens[i - 1].m_type == Type.Function;
							operators.Push(new Symbol(Type.Bracket, "(", isCall ? 1 : 0));
							if (isCall)
							{
								commas.Push(0);
							}
						}
						else
						{
							bool isEmptyBrackets = i > 0 && tokens[i - 1].m_type == Type.Bracket && tokens[i - 1].m_name == "(";
							PopUntilBracket(expression, position, operators, output);
							Symbol bracket = operators.Pop();
							bool isCall = bracket.m_value != 0;

							if (isEmptyBrackets)
							{
								if (!isCall)
								{
									throw Error(expression, position, "empty brackets");
								}
							}
							else if (isExpectingOperand)
							{
								throw Error(expression, position, "an operand is missing before ')'");
							}

							if (isCall)
							{
								int nCommas = commas.Pop();
								Symbol function = operators.Pop();
								function.m_value = isEmptyBrackets ? 0 : nCommas + 1;
								output.Add(function);
							}
							isExpectingOperand = false;
						}
						break;

					case Type.Comma:
						if (isExpectingOperand)
						{
							throw Error(expression, position, "an argument is missing before ','");
						}
						PopUntilBracket(expression, position, operators, output);
						if (operators.Peek().m_value == 0)
						{
							throw Error(expression, position, "',' outside of a function call");
						}
						commas.Push(commas.Pop() + 1);
						isExpectingOperand = true;
						break;

					case Type.Operator:
						if (isExpectingOperand)
						{
							// Prefix operators: pushed as they are, they bind to what follows.
							if (token.m_name == "-")
							{
								operators.Push(new Symbol(Type.Operator, Symbol.NEGATE, 1));
							}
							else if (token.m_name == "!")
							{
								operators.Push(new Symbol(Type.Operator, "!", 1));
							}
							else if (token.m_name != "+")
							{
								throw Error(expression, position, "an operand is missing before '" + token.m_name + "'");
							}
							break;
						}

						if (token.m_name == "!")
						{
							throw Error(expression, position, "'!' between two operands");
						}

						int precedence = s_BinaryPrecedence[token.m_name];
						bool isRightAssociative = token.m_name == "^";
						while (operators.Count > 0 && operators.Peek().m_type == Type.Operator)
						{
							int topPrecedence = Precedence(operators.Peek());
							if (topPrecedence > precedence || (topPrecedence == precedence && !isRightAssociative))
							{
								output.Add(operators.Pop());
							}
							else
							{
								break;
							}
						}
						operators.Push(new Symbol(Type.Operator, token.m_name, 2));
						isExpectingOperand = true;
						break;

					default:
						throw Error(expression, position, "unexpected '" + token.m_name + "'");
				}
			}

			if (isExpectingOperand)
			{
				throw Error(expression, expression.Length, "the expression ends without its last operand");
			}

			while (operators.Count > 0)
			{
				Symbol symbol = operators.Pop();
				if (symbol.m_type != Type.Operator)
				{
					throw Error(expression, expression.Length, "'(' is not closed");
				}
				output.Add(symbol);
			}
			return output;
		}

		private static int Precedence(Symbol symbol)
		{
			return symbol.m_value == 1 ? PRECEDENCE_UNARY : s_BinaryPrecedence[symbol.m_name];
		}

		/// <summary>
		/// Moves the operators above the innermost open bracket to the output; that bracket stays on the stack.
		/// </summary>
		private static void PopUntilBracket(string expression, int position, Stack<Symbol> operators, List<Symbol> output)
		{
			while (operators.Count > 0 && operators.Peek().m_type == Type.Operator)
			{
				output.Add(operators.Pop());
			}
			if (operators.Count == 0 || operators.Peek().m_type != Type.Bracket)
			{
				throw Error(expression, position, "')' or ',' without its '('");
			}
		}
		#endregion

		#region Tokenize
		private static void Tokenize(string expression, List<Symbol> tokens, List<int> positions)
		{
			int i = 0;
			while (i < expression.Length)
			{
				char c = expression[i];
				int start = i;

				if (char.IsWhiteSpace(c))
				{
					i++;
					continue;
				}

				if (char.IsDigit(c) || (c == '.' && i + 1 < expression.Length && char.IsDigit(expression[i + 1])))
				{
					i = ReadNumber(expression, i);
					string text = expression.Substring(start, i - start);
					double value;
					if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					{
						throw Error(expression, start, "bad number '" + text + "'");
					}
					tokens.Add(new Symbol(Type.Value, text, value));
					positions.Add(start);
					continue;
				}

				if (char.IsLetter(c) || c == '_')
				{
					while (i < expression.Length && (char.IsLetterOrDigit(expression[i]) || expression[i] == '_' || expression[i] == '.'))
					{
						i++;
					}
					string name = expression.Substring(start, i - start);

					int next = i;
					while (next < expression.Length && char.IsWhiteSpace(expression[next]))
					{
						next++;
					}

					if (next < expression.Length && expression[next] == '(')
					{
						tokens.Add(new Symbol(Type.Function, name, 0));
					}
					else if (name == "true" || name == "false")
					{
						tokens.Add(new Symbol(Type.Value, name, name == "true" ? 1 : 0));
					}
					else
					{
						tokens.Add(new Symbol(Type.Variable, name, 0));
					}
					positions.Add(start);
					continue;
				}

				if (c == '(' || c == ')')
				{
					tokens.Add(new Symbol(Type.Bracket, c.ToString(), 0));
					positions.Add(start);
					i++;
					continue;
				}

				if (c == ',')
				{
					tokens.Add(new Symbol(Type.Comma, ",", 0));
					positions.Add(start);
					i++;
					continue;
				}

				string op = null;
				if (i + 1 < expression.Length)
				{
					string pair = expression.Substring(i, 2);
					if (Array.IndexOf(s_TwoCharOperators, pair) >= 0)
					{
						op = pair;
					}
				}
				if (op == null && SINGLE_CHAR_OPERATORS.IndexOf(c) >= 0)
				{
					op = c.ToString();
				}
				if (op == null)
				{
					throw Error(expression, start, "unknown character '" + c + "'");
				}

				tokens.Add(new Symbol(Type.Operator, op, 0));
				positions.Add(start);
				i += op.Length;
			}
		}

		/// <summary>
		/// Index just past the number that starts at start: digits, an optional fraction, an optional exponent.
		/// </summary>
		private static int ReadNumber(string expression, int start)
		{
			int i = start;
			while (i < expression.Length && char.IsDigit(expression[i]))
			{
				i++;
			}
			if (i < expression.Length && expression[i] == '.')
			{
				i++;
				while (i < expression.Length && char.IsDigit(expression[i]))
				{
					i++;
				}
			}
			if (i < expression.Length && (expression[i] == 'e' || expression[i] == 'E'))
			{
				int exponent = i + 1;
				if (exponent < expression.Length && (expression[exponent] == '+' || expression[exponent] == '-'))
				{
					exponent++;
				}
				if (exponent < expression.Length && char.IsDigit(expression[exponent]))
				{
					i = exponent;
					while (i < expression.Length && char.IsDigit(expression[i]))
					{
						i++;
					}
				}
			}
			return i;
		}
		#endregion

		private static FormatException Error(string expression, int position, string message)
		{
			return new FormatException("[EB.Math] " + message + " at " + position + " in \"" + expression + "\"");
		}
	}
}
