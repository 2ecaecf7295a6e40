// Stands in for the EB.Math expression library's missing part, written from its callers: Symbol, one token of an expression.
namespace EB.Math
{
	/// <summary>
	/// One token of an expression.
	/// - Value: a number, in m_value (true and false read as 1 and 0).
	/// - Variable: a name, in m_name.
	/// - Operator: m_name is its sign ("+", "&lt;=", "&amp;&amp;", "!", ... and NEGATE for the unary minus);
	///   m_value is the number of its operands (1 or 2).
	/// - Function: m_name is the function's name; m_value is the number of its arguments.
	/// - Bracket, Comma: only while parsing; a postfix list (ExpressionParser.Parse) holds none.
	/// </summary>
	public struct Symbol
	{
		/// <summary>
		/// Sign of the unary minus ("-x"), which a postfix list tells apart from the binary one.
		/// </summary>
		public const string NEGATE = "neg";

		public string m_name;
		public double m_value;
		public Type m_type;

		public Symbol(Type type, string name, double value)
		{
			m_type = type;
			m_name = name;
			m_value = value;
		}
	}
}
