using JBehaviorTree.Components;

namespace JBehaviorTree
{
	/// <summary>
	/// A behaviour tree: its root component, run once per Behave.
	/// </summary>
	public class JBehavior
	{
		private BehaviorComponent m_Root;
		private BehaviorReturnCode m_ReturnCode = BehaviorReturnCode.Failure;

		public JBehavior(BehaviorComponent root)
		{
			m_Root = root;
		}

		public BehaviorReturnCode ReturnCode
		{
			get { return m_ReturnCode; }
		}

		/// <summary>
		/// Runs the tree from its root and returns what the root returned.
		/// </summary>
		public BehaviorReturnCode Behave()
		{
			if (m_Root == null)
			{
				m_ReturnCode = BehaviorReturnCode.Failure;
				return m_ReturnCode;
			}

			m_ReturnCode = m_Root.Behave();
			return m_ReturnCode;
		}
	}
}
