/*
 * Tests how queued analytics reports reach the Google Analytics tracker on a scene's "GAInit"
 * object. Each test builds a fresh scene and manager with StartScene, queues a match's game-mode
 * and character reports, then advances frames by whole seconds and checks the tracker's hits.
 * Reports go out one every five seconds, newest first. Pausing the game writes the unsent reports
 * to GAData.txt, and a later launch reads that file back and sends them. EndScene must run after
 * every scene so the next StartScene finds no stale manager or handler.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AnalyticReportHandlerTests
	{
		private static string SavedFile
		{
			// The file where the handler keeps unsent reports on pause; tests delete it first so
			// an earlier run cannot feed hits in.
			get { return Path.Combine(Application.persistentDataPath, "GAData.txt"); }
		}

		// The scene's root "GAInit" with the tracker and the handler. CAnalyticReportManager builds its rule once and the
		// rule looks "GAInit" up once, so each scene starts a fresh manager: the first touch after this finds this GAInit.
		private static GameObject StartScene(out GoogleAnalyticsV3 tracker)
		{
			ForgetManager();
			GameObject init = new GameObject("GAInit");
			tracker = init.AddComponent<GoogleAnalyticsV3>();
			init.AddComponent<CAnalyticReportHandler>();
			return init;
		}

		private static void EndScene(GameObject init)
		{
			Object.DestroyImmediate(init);
			CAnalyticReportHandler.Instance = null;
			ForgetManager();
		}

		private static void ForgetManager()
		{
			// Clearing the private static instance by reflection makes the next
			// CAnalyticReportManager.Instance build a new manager and rule.
			typeof(CAnalyticReportManager).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		private static void RunSeconds(int seconds)
		{
			for(int i = 0; i < seconds; i++)
			{
				// Each frame counts as one second, so RunSeconds(5) is five one-second frames.
				PlayerLoop.RunFrame(1f);
			}
		}

		// As CCrusadeMode.SendGameModeAnalyticReport and SendCharacterAnalyticReport queue them at the end of a match.
		private static void QueueMatchReports(string side)
		{
			CAnalyticReportManager manager = CAnalyticReportManager.Instance;
			// Each action is added with its data at the same position; the character pair is
			// queued last.
			manager.AnalyticReportActionList.Add(manager.AnalyticReportRule.ReportGameMode);
			manager.AnalyticReportDataList.Add(new CGameModeReportData("CrusadeMode", "Win", string.Empty, 95, "10001", "h1,h2", "007", "02", "T1"));

			CCharacterReportData character = new CCharacterReportData();
			character.AssignValue("Char_h1", "Win", "CrusadeMode", 95, "10001", "12", "3", "4", "007", "02", "T2", side);
			manager.AnalyticReportActionList.Add(manager.AnalyticReportRule.ReportCharacter);
			manager.AnalyticReportDataList.Add(character);
		}

		private static void AssertCharacterHit(GoogleAnalyticsHit hit, string side)
		{
			Assert.Equal("Char_h1", hit.Fields["EventCategory"]);
			Assert.Equal("Win", hit.Fields["EventAction"]);
			Assert.Equal("CrusadeMode", hit.Fields["EventLabel"]);
			Assert.Equal("95", hit.Fields["EventValue"]);
			Assert.Equal("10001", hit.CustomDimensions[1]);
			Assert.Equal("T2", hit.CustomDimensions[4]);
			Assert.Equal("12", hit.CustomDimensions[7]);
			Assert.Equal("4", hit.CustomDimensions[9]);
			// Custom dimension 10 is absent when the side is empty, so string.Empty expects null
			// here.
			Assert.Equal(side, hit.CustomDimensions.TryGetValue(10, out string value) ? value : null);
		}

		private static void AssertGameModeHit(GoogleAnalyticsHit hit)
		{
			Assert.Equal("CrusadeMode", hit.Fields["EventCategory"]);
			Assert.Equal("Win", hit.Fields["EventAction"]);
			// The empty label queued in the game-mode data leaves no EventLabel field at all.
			Assert.False(hit.Fields.ContainsKey("EventLabel"));
			Assert.Equal("95", hit.Fields["EventValue"]);
			Assert.Equal("h1,h2", hit.CustomDimensions[2]);
			Assert.Equal("007", hit.CustomDimensions[3]);
			Assert.Equal(5, hit.CustomDimensions.Count);
		}

		[Fact]
		public void QueuedReportsBecomeOneHitEveryFiveSecondsNewestFirst()
		{
			File.Delete(SavedFile);
			GameObject init = StartScene(out GoogleAnalyticsV3 tracker);
			try
			{
				QueueMatchReports(string.Empty);

				RunSeconds(4);
				Assert.Empty(tracker.Hits);
				RunSeconds(1);
				// After five seconds the first hit is the character report, the one queued last.
				AssertCharacterHit(Assert.Single(tracker.Hits), null);

				RunSeconds(5);
				Assert.Equal(2, tracker.Hits.Count);
				AssertGameModeHit(tracker.Hits[1]);

				RunSeconds(10);
				// Both queued reports have been sent, so ten more seconds add no hit.
				Assert.Equal(2, tracker.Hits.Count);
			}
			finally
			{
				EndScene(init);
			}
		}

		[Fact]
		public void ReportsUnsentWhenTheGameIsPausedAreSentAfterTheNextLaunches()
		{
			File.Delete(SavedFile);
			GameObject[] launches = new GameObject[3];
			try
			{
				launches[0] = StartScene(out GoogleAnalyticsV3 first);
				QueueMatchReports("Red");
				RunSeconds(1);
				// Sends the Unity pause message directly, as if the app had gone to the background
				// after only one second.
				launches[0].SendMessage("OnApplicationPause", true);
				Assert.Empty(first.Hits);
				Assert.True(File.Exists(SavedFile));

				// The paused game is killed; the next launch reads the file at Start and is paused again before it sends.
				EndScene(launches[0]);
				launches[1] = StartScene(out GoogleAnalyticsV3 second);
				RunSeconds(1);
				// One second after Start the file has been read and removed.
				Assert.False(File.Exists(SavedFile));
				launches[1].SendMessage("OnApplicationPause", true);
				Assert.Empty(second.Hits);

				// The third launch sends what the file kept, one hit every five seconds.
				EndScene(launches[1]);
				launches[2] = StartScene(out GoogleAnalyticsV3 third);
				RunSeconds(10);
				Assert.Equal(2, third.Hits.Count);
				AssertCharacterHit(third.Hits[0], "Red");
				AssertGameModeHit(third.Hits[1]);
			}
			finally
			{
				foreach(GameObject launch in launches)
				{
					EndScene(launch);
				}
				// Removing the file keeps these saved reports out of other tests.
				File.Delete(SavedFile);
			}
		}
	}
}
