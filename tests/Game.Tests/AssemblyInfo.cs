using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The game runs on one frame loop (UnityEngine.PlayerLoop), as Unity's main thread: tests take turns on it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The jobs played from the Player run first, each in a game of its own, then the tests that drive the game's classes
// directly (their battles leave entities and data behind that a later match of the Player's would meet).
[assembly: TestCollectionOrderer("Game.Tests.PlayerJobsFirst", "Game.Tests")]

namespace Game.Tests
{
	public class PlayerJobsFirst : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
		{
			return testCollections.OrderBy(c => IsPlayerJob(c) ? 0 : 1).ThenBy(c => c.DisplayName, System.StringComparer.Ordinal);
		}

		private static bool IsPlayerJob(ITestCollection collection)
		{
			return collection.DisplayName.EndsWith("JobsTests") || collection.DisplayName.EndsWith("PlayerLoginTests");
		}
	}
}
