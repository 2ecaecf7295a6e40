/*
 * Checks that a CGAReportRule sends a game-mode report as one event hit to the tracker on a
 * "GAInit" object. It also checks that a rule made before any such object exists sends nothing.
 */
using MOBA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AnalyticsTests
	{
		[Fact]
		public void GameModeReportBecomesOneEventHitAndNothingIsSentWithoutTheTracker()
		{
			// No GAInit exists yet, so this report reaches no tracker; the Assert.Empty below
			// confirms it was not queued for later either.
			CGAReportRule untracked = new CGAReportRule(EAnalyticType.GoogleAnalytics);
			untracked.ReportGameMode(new CGameModeReportData("Campaign", "Win", "", 95, "10001", "h1|h2", "7", "2", "T1"));

			GameObject init = new GameObject("GAInit");
			GoogleAnalyticsV3 tracker = init.AddComponent<GoogleAnalyticsV3>();
			try
			{
				Assert.Empty(tracker.Hits);
				// A rule made after the tracker exists sends this report to it.
				CGAReportRule rule = new CGAReportRule(EAnalyticType.GoogleAnalytics);
				rule.ReportGameMode(new CGameModeReportData("Campaign", "Win", "", 95, "10001", "h1|h2", "7", "2", "T1"));

				GoogleAnalyticsHit hit = Assert.Single(tracker.Hits);
				Assert.Equal("Campaign", hit.Fields["EventCategory"]);
				Assert.Equal("Win", hit.Fields["EventAction"]);
				Assert.Equal("95", hit.Fields["EventValue"]);
				Assert.Equal("h1|h2", hit.CustomDimensions[2]);
				Assert.Equal("T1", hit.CustomDimensions[4]);
			}
			finally
			{
				Object.DestroyImmediate(init);
			}
		}
	}
}
