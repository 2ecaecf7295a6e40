using System;
using UnityEngine;

namespace JBehaviorTree.Components
{
	/// <summary>
	/// Runs its children in order until one succeeds or is running; fails when all fail.
	/// </summary>
	public class Selector : BehaviorComponent
	{
		private BehaviorComponent[] m_Children;

		public Selector(params BehaviorComponent[] children)
		{
			m_Children = children;
		}

		public override BehaviorReturnCode Behave()
		{
			for (int i = 0; i < m_Children.Length; i++)
			{
				BehaviorReturnCode code = m_Children[i].Behave();
				if (code != BehaviorReturnCode.Failure)
				{
					m_ReturnCode = code;
					return m_ReturnCode;
				}
			}

			m_ReturnCode = BehaviorReturnCode.Failure;
			return m_ReturnCode;
		}
	}

	/// <summary>
	/// Runs its children in order until one fails or is running; succeeds when all succeed.
	/// </summary>
	public class Sequence : BehaviorComponent
	{
		private BehaviorComponent[] m_Children;

		public Sequence(params BehaviorComponent[] children)
		{
			m_Children = children;
		}

		public override BehaviorReturnCode Behave()
		{
			for (int i = 0; i < m_Children.Length; i++)
			{
				BehaviorReturnCode code = m_Children[i].Behave();
				if (code != BehaviorReturnCode.Success)
				{
					m_ReturnCode = code;
					return m_ReturnCode;
				}
			}

			m_ReturnCode = BehaviorReturnCode.Success;
			return m_ReturnCode;
		}
	}

	/// <summary>
	/// Turns its child's success into failure and failure into success.
	/// </summary>
	public class Inverter : BehaviorComponent
	{
		private BehaviorComponent m_Child;

		public Inverter(BehaviorComponent child)
		{
			m_Child = child;
		}

		public override BehaviorReturnCode Behave()
		{
			switch (m_Child.Behave())
			{
				case BehaviorReturnCode.Failure:
					m_ReturnCode = BehaviorReturnCode.Success;
					break;
				case BehaviorReturnCode.Success:
					m_ReturnCode = BehaviorReturnCode.Failure;
					break;
				default:
					m_ReturnCode = BehaviorReturnCode.Running;
					break;
			}
			return m_ReturnCode;
		}
	}

	/// <summary>
	/// Runs its child and succeeds unless the child is still running.
	/// </summary>
	public class Succeeder : BehaviorComponent
	{
		private BehaviorComponent m_Child;

		public Succeeder(BehaviorComponent child)
		{
			m_Child = child;
		}

		public override BehaviorReturnCode Behave()
		{
			m_ReturnCode = m_Child.Behave() == BehaviorReturnCode.Running ? BehaviorReturnCode.Running : BehaviorReturnCode.Success;
			return m_ReturnCode;
		}
	}

	/// <summary>
	/// Keeps running its child, once per Behave, until the child fails; then succeeds.
	/// </summary>
	public class RepeatUntilFail : BehaviorComponent
	{
		private BehaviorComponent m_Child;

		public RepeatUntilFail(BehaviorComponent child)
		{
			m_Child = child;
		}

		public override BehaviorReturnCode Behave()
		{
			m_ReturnCode = m_Child.Behave() == BehaviorReturnCode.Failure ? BehaviorReturnCode.Success : BehaviorReturnCode.Running;
			return m_ReturnCode;
		}
	}

	/// <summary>
	/// A leaf that runs a game action, given the component (for its node parameters).
	/// </summary>
	public class BehaviorAction : BehaviorComponent
	{
		private Func<BehaviorComponent, BehaviorReturnCode> m_Action;

		public BehaviorAction(Func<BehaviorComponent, BehaviorReturnCode> action)
		{
			m_Action = action;
		}

		public override BehaviorReturnCode Behave()
		{
			try
			{
				m_ReturnCode = m_Action(this);
			}
			catch (Exception e)
			{
				Debug.LogError("[BehaviorAction] Behave(): " + (Data != null ? Data.Name : string.Empty) + "\n" + e);
				m_ReturnCode = BehaviorReturnCode.Failure;
			}
			return m_ReturnCode;
		}
	}

	/// <summary>
	/// A leaf that succeeds when its game condition holds and fails otherwise.
	/// </summary>
	public class Conditional : BehaviorComponent
	{
		private Func<BehaviorComponent, bool> m_Condition;

		public Conditional(Func<BehaviorComponent, bool> condition)
		{
			m_Condition = condition;
		}

		public override BehaviorReturnCode Behave()
		{
			try
			{
				m_ReturnCode = m_Condition(this) ? BehaviorReturnCode.Success : BehaviorReturnCode.Failure;
			}
			catch (Exception e)
			{
				Debug.LogError("[Conditional] Behave(): " + (Data != null ? Data.Name : string.Empty) + "\n" + e);
				m_ReturnCode = BehaviorReturnCode.Failure;
			}
			return m_ReturnCode;
		}
	}
}
