using System;
using System.Collections.Generic;
using JBehaviorTree.CommonData;
using JBehaviorTree.Components;
using JBehaviorTree.Factory;
using JCore.MiniJSON;

namespace JBehaviorTree.IO
{
	/// <summary>
	/// Reads a behaviour tree config: a JSON list of nodes (see IOData.Node), the first one being the root,
	/// and builds the tree from it.
	/// </summary>
	public class JDataReader
	{
		private List<IOData.Node> m_ListNode = new List<IOData.Node>();
		private Dictionary<int, IOData.Node> m_DicNode = new Dictionary<int, IOData.Node>();

		/// <summary>
		/// Reads the nodes of a config text. A text that is not a list of nodes leaves the reader empty.
		/// </summary>
		public void Load(string content)
		{
			m_ListNode.Clear();
			m_DicNode.Clear();

			List<object> root = Json.Deserialize(content) as List<object>;
			if (root == null)
			{
				UnityEngine.Debug.LogError("[JDataReader] Load(): the content is not a list of nodes.");
				return;
			}

			for (int i = 0; i < root.Count; i++)
			{
				Dictionary<string, object> data = root[i] as Dictionary<string, object>;
				if (data == null)
				{
					continue;
				}

				IOData.Node node = new IOData.Node();
				node.LoadJSON(data);
				if (m_DicNode.ContainsKey(node.ID))
				{
					UnityEngine.Debug.LogError("[JDataReader] Load(): node " + node.ID + " is declared twice.");
					continue;
				}
				m_ListNode.Add(node);
				m_DicNode.Add(node.ID, node);
			}
		}

		/// <summary>
		/// The nodes read by Load, in their order in the file.
		/// </summary>
		public List<IOData.Node> GetData()
		{
			return m_ListNode;
		}

		/// <summary>
		/// Builds the tree from the first node, binding its leaves to the given functions. Null when nothing was read.
		/// </summary>
		public JBehavior CreateTree(Dictionary<string, Func<BehaviorComponent, BehaviorReturnCode>> actionMap,
									Dictionary<string, Func<BehaviorComponent, bool>> conditionMap)
		{
			if (m_ListNode.Count == 0)
			{
				return null;
			}

			JBehaviorFactory factory = new JBehaviorFactory(actionMap, conditionMap);
			return new JBehavior(CreateComponent(factory, m_ListNode[0], new HashSet<int>()));
		}

		private BehaviorComponent CreateComponent(JBehaviorFactory factory, IOData.Node node, HashSet<int> path)
		{
			if (!path.Add(node.ID))
			{
				throw new Exception("[JDataReader] CreateTree(): node " + node.ID + " is its own ancestor.");
			}

			List<BehaviorComponent> children = new List<BehaviorComponent>();
			for (int i = 0; i < node.Children.Count; i++)
			{
				IOData.Node child;
				if (!m_DicNode.TryGetValue(node.Children[i], out child))
				{
					throw new Exception("[JDataReader] CreateTree(): node " + node.ID + " has an unknown child " + node.Children[i] + ".");
				}
				children.Add(CreateComponent(factory, child, path));
			}

			path.Remove(node.ID);
			return factory.Create(node, children);
		}
	}
}
