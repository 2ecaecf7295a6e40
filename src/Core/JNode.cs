using System.Collections.Generic;
using JCore.Priority_Queue;
using UnityEngine;

/// <summary>
/// Description: Một node của lưới dò đường (PathFindSystem).
///     - Rank: số node tới chướng ngại gần nhất; 0 là không đi được. Rank = min(RankStatic, RankDynamic):
///       RankStatic đọc từ file dữ liệu, RankDynamic do chướng ngại động (nhân vật) đặt mỗi lượt cập nhật.
///     - Cost: quãng đường (tính theo node) từ node bắt đầu của lượt dò hiện tại; MAX_VALUE là chưa tới.
/// The search is A*: SetDistanceNeighbor relaxes the neighbours into PathFindSystem.NodesChecking with
/// priority = Cost + estimate to the target; NextNode walks back from the target to the start.
/// </summary>
public class JNode : PriorityQueueNode
{
	// ========================================
	// const - static variable

	/// <summary>
	/// Cost of a node not reached yet, and the rank of a node without dynamic obstacle.
	/// </summary>
	public const int MAX_VALUE = 100000;

	/// <summary>
	/// A node of rank above MAX_RANK is far enough from walls and units: a straight move through such nodes is
	/// safe, and the search adds no extra cost for walking on it.
	/// </summary>
	public const int MAX_RANK = 2;

	private const float STRAIGHT_COST = 1.0f;
	private const float DIAGONAL_COST = 1.41421356f;

	/// <summary>
	/// Extra cost, per missing rank, of walking on a node of rank 1..MAX_RANK (close to a wall or a unit).
	/// </summary>
	private const float LOW_RANK_PENALTY = 0.5f;

	private static readonly int[] s_NeighborOffsetX = new int[] { 1, -1, 0, 0, 1, 1, -1, -1 };
	private static readonly int[] s_NeighborOffsetZ = new int[] { 0, 0, 1, -1, 1, -1, 1, -1 };

	/// <summary>
	/// Each search (SetDistance on its start node) has a new stamp; a Cost written during an older search
	/// reads as MAX_VALUE.
	/// </summary>
	private static int s_nSearchStamp = 0;

	// ========================================
	// member variable

	private PathFindSystem m_PathFindSystem;
	private float m_fCost = MAX_VALUE;
	private int m_nSearchStamp = -1;
	private int m_nRankDynamic = MAX_VALUE;
	private List<object> m_lsMask = new List<object>();

	// ========================================
	// constructor

	public JNode(PathFindSystem pathFindSystem)
	{
		m_PathFindSystem = pathFindSystem;
	}

	// ========================================
	// properties

	public int ID { get; set; }

	/// <summary>
	/// Index on the first axis of PathFindSystem.Grid (below the grid width).
	/// </summary>
	public int X { get; set; }

	/// <summary>
	/// Index on the second axis of PathFindSystem.Grid (below the grid height).
	/// </summary>
	public int Z { get; set; }

	public Vector3 Position { get; set; }

	public int RankStatic { get; set; }

	public int RankDynamic
	{
		get { return m_nRankDynamic; }
		set { m_nRankDynamic = value; }
	}

	public int Rank
	{
		get { return RankStatic < m_nRankDynamic ? RankStatic : m_nRankDynamic; }
	}

	/// <summary>
	/// The dynamic obstacles (objects) that cover this node.
	/// </summary>
	public List<object> Mask
	{
		get { return m_lsMask; }
	}

	public float Cost
	{
		get { return m_nSearchStamp == s_nSearchStamp ? m_fCost : MAX_VALUE; }
		set
		{
			m_fCost = value;
			m_nSearchStamp = s_nSearchStamp;
		}
	}

	// ========================================
	// public function

	/// <summary>
	/// Start a new search from this node: it gets the given distance, every other node reads as not reached.
	/// </summary>
	public void SetDistance(float distance)
	{
		s_nSearchStamp++;
		Cost = distance;
	}

	/// <summary>
	/// Relax the neighbours of this node (taken from the open list) and queue the improved ones.
	/// Return true when the target was reached.
	/// </summary>
	public bool SetDistanceNeighbor(JNode target, int gridWidth, int gridHeight)
	{
		JNode[,] grid = m_PathFindSystem.Grid;
		HeapPriorityQueue<JNode> openList = m_PathFindSystem.NodesChecking;
		bool isTargetReached = false;
		float cost = Cost;

		for (int i = 0; i < s_NeighborOffsetX.Length; i++)
		{
			JNode neighbor = GetNeighbor(grid, i, gridWidth, gridHeight);
			if (neighbor == null)
				continue;
			if (neighbor.Rank == 0 && neighbor != target)
				continue;

			float newCost = cost + StepCost(i) * neighbor.RankFactor();
			if (newCost >= neighbor.Cost)
				continue;

			neighbor.Cost = newCost;
			double priority = newCost + neighbor.Estimate(target);
			if (openList.Contains(neighbor))
				openList.UpdatePriority(neighbor, priority);
			else
				openList.Enqueue(neighbor, priority);

			if (neighbor == target)
				isTargetReached = true;
		}
		return isTargetReached;
	}

	/// <summary>
	/// The node before this one on the shortest way from the start of the current search; null when this node
	/// was not reached.
	/// </summary>
	public JNode NextNode(int gridWidth, int gridHeight)
	{
		JNode[,] grid = m_PathFindSystem.Grid;
		float cost = Cost;
		JNode best = null;
		float bestCost = float.MaxValue;

		for (int i = 0; i < s_NeighborOffsetX.Length; i++)
		{
			JNode neighbor = GetNeighbor(grid, i, gridWidth, gridHeight);
			if (neighbor == null)
				continue;

			float neighborCost = neighbor.Cost;
			if (neighborCost >= cost)
				continue;

			float through = neighborCost + StepCost(i);
			if (through < bestCost)
			{
				bestCost = through;
				best = neighbor;
			}
		}
		return best;
	}

	// ========================================
	// private function

	/// <summary>
	/// Neighbour number index (4 straight then 4 diagonal), or null when it is off the grid or when a diagonal
	/// step would cut the corner of a blocked node.
	/// </summary>
	private JNode GetNeighbor(JNode[,] grid, int index, int gridWidth, int gridHeight)
	{
		int dx = s_NeighborOffsetX[index];
		int dz = s_NeighborOffsetZ[index];
		int x = X + dx;
		int z = Z + dz;
		if (x < 0 || z < 0 || x >= gridWidth || z >= gridHeight)
			return null;

		if (dx != 0 && dz != 0)
		{
			if (grid[x, Z].Rank == 0 || grid[X, z].Rank == 0)
				return null;
		}
		return grid[x, z];
	}

	private static float StepCost(int neighborIndex)
	{
		return neighborIndex < 4 ? STRAIGHT_COST : DIAGONAL_COST;
	}

	/// <summary>
	/// Walking on a node close to a wall or a unit costs more, so that ways keep some room when they can.
	/// </summary>
	private float RankFactor()
	{
		int rank = Rank;
		if (rank <= 0 || rank > MAX_RANK)
			return 1.0f;
		return 1.0f + (MAX_RANK + 1 - rank) * LOW_RANK_PENALTY;
	}

	/// <summary>
	/// Octile distance to the target, in nodes (never above the real cost).
	/// </summary>
	private float Estimate(JNode target)
	{
		int dx = Mathf.Abs(target.X - X);
		int dz = Mathf.Abs(target.Z - Z);
		int min = dx < dz ? dx : dz;
		return (dx + dz) * STRAIGHT_COST + (DIAGONAL_COST - 2.0f * STRAIGHT_COST) * min;
	}
}
