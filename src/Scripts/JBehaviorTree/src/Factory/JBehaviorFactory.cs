/*
 * Turns one saved node and its already built child components into a BehaviorComponent,
 * dispatching on the node's Type text. Composites take every child. Decorators take exactly one.
 * Action and Condition leaves take no children and are bound to the caller's function registered
 * under the node's Name. An unknown type, a missing function or a wrong child count throws instead
 * of building a partial tree.
 */
using System;
using System.Collections.Generic;
using JBehaviorTree.CommonData;
using JBehaviorTree.Components;

namespace JBehaviorTree.Factory
{
	/// <summary>
	/// Builds the component of a saved node, binding leaves to the game's action and condition functions by name.
	/// </summary>
	public class JBehaviorFactory
	{
		private Dictionary<string, Func<BehaviorComponent, BehaviorReturnCode>> m_ActionMap;
		private Dictionary<string, Func<BehaviorComponent, bool>> m_ConditionMap;

		public JBehaviorFactory(Dictionary<string, Func<BehaviorComponent, BehaviorReturnCode>> actionMap,
								Dictionary<string, Func<BehaviorComponent, bool>> conditionMap)
		{
			m_ActionMap = actionMap;
			m_ConditionMap = conditionMap;
		}

		/// <summary>
		/// The component of a node, over its already built children.
		/// </summary>
		public BehaviorComponent Create(IOData.Node node, List<BehaviorComponent> children)
		{
			BehaviorComponent component = null;
			switch (node.Type)
			{
				case "Selector":
					// Any child count is accepted here, even zero: by their loops an empty
					// Selector returns Failure and an empty Sequence returns Success.
					component = new Selector(children.ToArray());
					break;

				case "Sequence":
					component = new Sequence(children.ToArray());
					break;

				case "Inverter":
					component = new Inverter(GetOnlyChild(node, children));
					break;

				case "Succeeder":
					component = new Succeeder(GetOnlyChild(node, children));
					break;

				case "RepeatUntilFail":
					component = new RepeatUntilFail(GetOnlyChild(node, children));
					break;

				case "Action":
					{
						Func<BehaviorComponent, BehaviorReturnCode> action;
						// A null map counts the same as a missing name, so a tree with Action
						// nodes needs an action map.
						if (m_ActionMap == null || !m_ActionMap.TryGetValue(node.Name, out action))
						{
							throw new Exception("[JBehaviorFactory] Create(): no action \"" + node.Name + "\" for node " + node.ID + ".");
						}
						component = new BehaviorAction(action);
					}
					break;

				case "Condition":
					{
						Func<BehaviorComponent, bool> condition;
						if (m_ConditionMap == null || !m_ConditionMap.TryGetValue(node.Name, out condition))
						{
							throw new Exception("[JBehaviorFactory] Create(): no condition \"" + node.Name + "\" for node " + node.ID + ".");
						}
						component = new Conditional(condition);
					}
					break;

				default:
					throw new Exception("[JBehaviorFactory] Create(): unknown node type \"" + node.Type + "\" for node " + node.ID + ".");
			}

			// Every case above either assigns component or throws, so it is never null here. Data
			// lets the leaf functions read the node's name and parameters and puts the name into
			// their error logs.
			component.Data = node;
			return component;
		}

		private BehaviorComponent GetOnlyChild(IOData.Node node, List<BehaviorComponent> children)
		{
			// For example, an Inverter node with id 5 and two children throws "Inverter node 5
			// needs one child, has 2."
			if (children.Count != 1)
			{
				throw new Exception("[JBehaviorFactory] Create(): " + node.Type + " node " + node.ID + " needs one child, has " + children.Count + ".");
			}
			return children[0];
		}
	}
}
