using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks an IPathFindController to a target along a way found by PathFindSystem.
/// SetTarget moves the target onto the closest walkable node (of a given rank when asked) and asks for a way;
/// the way comes from PathFindSystem (in its FixedUpdate, or at once) and the controller goes on along the old one
/// until then. ManualFixedUpdate moves the controller by its speed along the waypoints, waits while the
/// controller says the next node is taken, and asks for a new way every RecalculatePathCycle updates (obstacles
/// move). The walk ends on the last waypoint, or as soon as the target is within the stop distance.
/// </summary>
class CMoveToTargetBehavior : IPathFindBehavior
{
	/// <summary>
	/// Ids of the path requests of the behaviours, counted down from the top so as not to meet the entity UDIDs
	/// that CCharacter_Move uses as request ids.
	/// </summary>
	private static ushort s_nNextRequestID = ushort.MaxValue;

	private IPathFindController m_pController;
	private ushort m_nRequestID;

	private Vector3 m_vTarget;
	private float m_fStopDistance;
	private bool m_bIsWalking;

	/// <summary>
	/// Filled by PathFindSystem when the requested way is found.
	/// </summary>
	private List<Vector3> m_lsRequestResult = new List<Vector3>();
	private bool m_bIsWaitingPath;

	private List<Vector3> m_lsPath = new List<Vector3>();
	private int m_nWaypointIndex;

	private int m_nRecalculatePathCycle;
	private int m_nCycleCount;

	public CMoveToTargetBehavior(IPathFindController controller)
	{
		m_pController = controller;
		// Ids count down from ushort.MaxValue and reset before reaching 0, so 0 is never handed
		// out.
		m_nRequestID = s_nNextRequestID--;
		if (s_nNextRequestID == 0)
		{
			s_nNextRequestID = ushort.MaxValue;
		}
	}

	/// <summary>
	/// Number of updates between two searches of the way while walking; 0 searches only on SetTarget.
	/// </summary>
	public int RecalculatePathCycle
	{
		get { return m_nRecalculatePathCycle; }
		set { m_nRecalculatePathCycle = value; }
	}

	#region IPathFindBehavior
	public void SetTarget(Vector3 target)
	{
		SetTarget(target, -1, 0);
	}

	public void ManualFixedUpdate(float dt)
	{
		if (!m_bIsWalking)
		{
			return;
		}

		// A non-empty result is the signal that PathFindSystem delivered the requested way.
		if (m_bIsWaitingPath && m_lsRequestResult.Count > 0)
		{
			m_lsPath.Clear();
			m_lsPath.AddRange(m_lsRequestResult);
			m_nWaypointIndex = 0;
			m_bIsWaitingPath = false;
		}

		// Cycles are counted only while no request is pending, so requests never stack.
		if (m_nRecalculatePathCycle > 0 && !m_bIsWaitingPath)
		{
			m_nCycleCount++;
			if (m_nCycleCount >= m_nRecalculatePathCycle)
			{
				RequestPath();
			}
		}

		// There is no way yet, or it is finished, so there is nothing to move along.
		if (m_nWaypointIndex >= m_lsPath.Count)
		{
			return;
		}

		Vector3 position = m_pController.GetPosition();
		// Height is ignored, so a target above or below still counts as reached.
		if (GroundDistance(position, m_vTarget) <= m_fStopDistance)
		{
			Stop();
			return;
		}

		PathFindSystem pathFindSystem = PathFindSystem.Instance;
		// The controller holds position while the node of its next waypoint is taken.
		if (pathFindSystem != null && m_pController.ShouldWait(pathFindSystem.GetClosestNode(m_lsPath[m_nWaypointIndex], false)))
		{
			return;
		}

		float step = m_pController.GetSpeed() * dt;
		// Leftover step carries across waypoints. Speed 4 and dt 0.5 give a step of 2: a waypoint
		// 1.5 away is reached, and 0.5 more is spent toward the next.
		while (step > 0.0f && m_nWaypointIndex < m_lsPath.Count)
		{
			Vector3 waypoint = m_lsPath[m_nWaypointIndex];
			float distance = Vector3.Distance(position, waypoint);
			if (distance <= step)
			{
				position = waypoint;
				step -= distance;
				m_nWaypointIndex++;
			}
			else
			{
				position = Vector3.MoveTowards(position, waypoint, step);
				step = 0.0f;
			}
		}
		m_pController.SetPosition(position);

		// A pending way keeps the walk alive; it replaces the finished path on a later update.
		if (m_nWaypointIndex >= m_lsPath.Count && !m_bIsWaitingPath)
		{
			Stop();
		}
	}
	#endregion

	/// <summary>
	/// Walks to the closest node of the target whose rank is at least priority (any walkable node when priority
	/// is -1), stopping within stopDistance of it; returns that node's position, the target of the walk.
	/// </summary>
	public Vector3 SetTarget(Vector3 target, int priority, int stopDistance)
	{
		PathFindSystem pathFindSystem = PathFindSystem.Instance;
		if (pathFindSystem != null && pathFindSystem.Grid != null)
		{
			// A node of the given rank or higher, as the summary says; -1 accepts any walkable
			// node.
			JNode node = pathFindSystem.GetClosestNode(target, true, priority);
			if (node != null)
			{
				target = node.Position;
			}
		}

		m_vTarget = target;
		m_fStopDistance = stopDistance;
		// While already walking, the old path is kept so the controller moves on until the new way
		// arrives.
		if (!m_bIsWalking)
		{
			m_lsPath.Clear();
			m_nWaypointIndex = 0;
		}
		m_bIsWalking = true;
		RequestPath();
		return m_vTarget;
	}

	/// <summary>
	/// The point the controller walks to now: its next waypoint, or its own position when it does not walk.
	/// </summary>
	public Vector3 GetNextWayPoint()
	{
		if (m_bIsWalking && m_nWaypointIndex < m_lsPath.Count)
		{
			return m_lsPath[m_nWaypointIndex];
		}
		return m_pController.GetPosition();
	}

	public List<Vector3> GetCurrentPath()
	{
		return m_lsPath;
	}

	public int GetWaypointIndex()
	{
		return m_nWaypointIndex;
	}

	/// <summary>
	/// Asks PathFindSystem for a way from the controller to the target. Without a grid, the way is the straight line.
	/// </summary>
	private void RequestPath()
	{
		// Each request restarts the recalculation count.
		m_nCycleCount = 0;
		m_lsRequestResult.Clear();

		PathFindSystem pathFindSystem = PathFindSystem.Instance;
		if (pathFindSystem == null || pathFindSystem.Grid == null)
		{
			// Without a grid the way is the target alone, and the waiting flag makes the next
			// update adopt it.
			m_lsRequestResult.Add(m_vTarget);
			m_bIsWaitingPath = true;
			return;
		}

		// Obstacles are refreshed before the search so it sees their current places.
		m_pController.RefreshObstacles();
		m_bIsWaitingPath = true;
		pathFindSystem.FindWay(m_pController.GetPosition(), m_vTarget, m_lsRequestResult, m_nRequestID);
	}

	private void Stop()
	{
		m_bIsWalking = false;
		m_bIsWaitingPath = false;
		// The index is set past the end so GetNextWayPoint returns the controller position.
		m_nWaypointIndex = m_lsPath.Count;
	}

	private static float GroundDistance(Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dz = a.z - b.z;
		return Mathf.Sqrt(dx * dx + dz * dz);
	}
}
