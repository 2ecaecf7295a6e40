/*
 * Asks the arena's path finder for a way around the wall and for a way to a walled-in node, and
 * records every exception the game logs through a log callback. Each result is read only after one
 * fixed frame has run. The finally block removes the callback and destroys the singleton so other
 * tests start without it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PathFindTests
	{
		// Configs/PathFind/NodeGraph_ArenaScene01: nodes of 10 from (-200, -80) to (200, 80), a wall on x = 0 from z = -30 to 10,
		// and a walled-in node at (40, -30); each node's rank is its distance to the closest wall or the edge
		[Fact]
		public void WayGoesRoundTheWallAndNoneReachesAWalledInNode()
		{
			List<string> exceptions = new List<string>();
			Application.LogCallback onLog = (condition, stackTrace, type) =>
			{
				if (type == LogType.Exception)
				{
					exceptions.Add(condition);
				}
			};
			Application.logMessageReceived += onLog;
			PathFindSystem pathFind = PathFindSystem.GetInstance("NodeGraph_ArenaScene01");
			try
			{
				Vector3 start = new Vector3(-30f, 0f, -20f);
				List<Vector3> way = new List<Vector3>();
				pathFind.FindWay(start, new Vector3(20f, 0f, -20f), way, 1);
				// The way list is filled only when a frame runs.
				PlayerLoop.RunFrame(Time.fixedDeltaTime);
				Assert.Equal(new Vector3(20f, 0f, -20f), way[way.Count - 1]);
				foreach (Vector3 point in way)
				{
					// Neighbouring nodes are 10 apart and diagonal ones about 14.14 (10√2), so any
					// step of 15 or more would skip a node.
					Assert.True(Vector3.Distance(start, point) < 15f, start + " to " + point + " skips a node");
					// A rank of 0 would put the point on a wall or the edge.
					Assert.NotEqual(0, pathFind.GetClosestNode(point, false).Rank);
					start = point;
				}
				Assert.Empty(exceptions);

				List<Vector3> none = new List<Vector3>();
				// The walled-in node at (40, -30) has no way to it, so the list stays empty and
				// the failure shows only as a logged exception.
				pathFind.FindWay(new Vector3(-30f, 0f, -20f), new Vector3(40f, 0f, -30f), none, 2);
				PlayerLoop.RunFrame(Time.fixedDeltaTime);
				Assert.Empty(none);
				Assert.Contains(exceptions, e => e.Contains("Can't get path result"));
			}
			finally
			{
				Application.logMessageReceived -= onLog;
				Object.DestroyImmediate(pathFind.gameObject);
				PathFindSystem.DestroyInstance();
			}
		}
	}
}
