using System;

namespace JCore.Priority_Queue
{
	/// <summary>
	/// Min-priority queue over a binary heap of fixed capacity (the open list of PathFindSystem's search).
	/// An item can be in one queue at a time. Equal priorities come out in insertion order.
	/// </summary>
	public sealed class HeapPriorityQueue<T> where T : PriorityQueueNode
	{
		#region Data Member
		// 1-based heap: m_Nodes[1] is the first; m_Nodes[0] is unused.
		private T[] m_Nodes;
		private int m_nCount;
		private long m_nInsertionCount;
		#endregion

		#region Constructor
		public HeapPriorityQueue(int maxNodes)
		{
			if (maxNodes <= 0)
			{
				throw new ArgumentOutOfRangeException("maxNodes", "[HeapPriorityQueue] Capacity must be positive.");
			}
			m_Nodes = new T[maxNodes + 1];
			m_nCount = 0;
			m_nInsertionCount = 0;
		}
		#endregion

		#region Property
		public int Count
		{
			get { return m_nCount; }
		}
		#endregion

		#region Public Methods
		public void Clear()
		{
			for (int i = 1; i <= m_nCount; i++)
			{
				m_Nodes[i].QueueIndex = 0;
				m_Nodes[i] = null;
			}
			m_nCount = 0;
		}

		public bool Contains(T node)
		{
			int index = node.QueueIndex;
			return index > 0 && index <= m_nCount && ReferenceEquals(m_Nodes[index], node);
		}

		public void Enqueue(T node, double priority)
		{
			if (m_nCount >= m_Nodes.Length - 1)
			{
				throw new InvalidOperationException("[HeapPriorityQueue] Enqueue. Queue is full (" + m_nCount + ").");
			}

			node.Priority = priority;
			node.InsertionIndex = m_nInsertionCount++;
			m_nCount++;
			m_Nodes[m_nCount] = node;
			node.QueueIndex = m_nCount;
			_CascadeUp(node);
		}

		/// <summary>
		/// Remove and return the item of lowest priority.
		/// </summary>
		public T Dequeue()
		{
			if (m_nCount <= 0)
			{
				throw new InvalidOperationException("[HeapPriorityQueue] Dequeue. Queue is empty.");
			}

			T first = m_Nodes[1];
			T last = m_Nodes[m_nCount];
			m_Nodes[m_nCount] = null;
			m_nCount--;
			first.QueueIndex = 0;

			if (m_nCount > 0)
			{
				m_Nodes[1] = last;
				last.QueueIndex = 1;
				_CascadeDown(last);
			}
			else
			{
				m_Nodes[1] = null;
			}
			return first;
		}

		/// <summary>
		/// Change the priority of a queued item and move it to its new place.
		/// </summary>
		public void UpdatePriority(T node, double priority)
		{
			if (!Contains(node))
			{
				throw new InvalidOperationException("[HeapPriorityQueue] UpdatePriority. Node is not in this queue.");
			}

			double old = node.Priority;
			node.Priority = priority;
			if (priority < old)
			{
				_CascadeUp(node);
			}
			else
			{
				_CascadeDown(node);
			}
		}
		#endregion

		#region Private Methods
		private bool _IsHigherPriority(T a, T b)
		{
			if (a.Priority != b.Priority)
			{
				return a.Priority < b.Priority;
			}
			return a.InsertionIndex < b.InsertionIndex;
		}

		private void _Swap(int i, int j)
		{
			T tmp = m_Nodes[i];
			m_Nodes[i] = m_Nodes[j];
			m_Nodes[j] = tmp;
			m_Nodes[i].QueueIndex = i;
			m_Nodes[j].QueueIndex = j;
		}

		private void _CascadeUp(T node)
		{
			int index = node.QueueIndex;
			while (index > 1)
			{
				int parent = index / 2;
				if (!_IsHigherPriority(m_Nodes[index], m_Nodes[parent]))
				{
					break;
				}
				_Swap(index, parent);
				index = parent;
			}
		}

		private void _CascadeDown(T node)
		{
			int index = node.QueueIndex;
			while (true)
			{
				int left = index * 2;
				if (left > m_nCount)
				{
					break;
				}

				int best = left;
				int right = left + 1;
				if (right <= m_nCount && _IsHigherPriority(m_Nodes[right], m_Nodes[left]))
				{
					best = right;
				}

				if (!_IsHigherPriority(m_Nodes[best], m_Nodes[index]))
				{
					break;
				}
				_Swap(index, best);
				index = best;
			}
		}
		#endregion
	}
}
