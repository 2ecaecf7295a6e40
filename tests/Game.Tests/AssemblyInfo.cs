using Xunit;

// The game runs on one frame loop (UnityEngine.PlayerLoop), as Unity's main thread: tests take turns on it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
