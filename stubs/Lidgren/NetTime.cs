// Stands in for the Lidgren.Network library, written from the game's calls: NetTime, the clock of the peers.
using System.Diagnostics;

namespace Lidgren.Network
{
	/// <summary>
	/// Seconds since the library was first used, from a monotonic clock.
	/// </summary>
	internal static class NetTime
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();

		public static double Now
		{
			get { return s_clock.Elapsed.TotalSeconds; }
		}
	}
}
