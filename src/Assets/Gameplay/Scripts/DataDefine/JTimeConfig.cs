using System;
using System.Collections.Generic;
using JCore;

/// <summary>
///  Time windows in which something is available, on the server's clock (UTC).
///  Each range is "from-to" in milliseconds:
///  - Normal: since the Unix epoch;
///  - Daily: since 00:00 of the day (a range whose end is before its start runs past midnight);
///  - Weekly: since Monday 00:00 of the week.
/// </summary>
public class JTimeConfig
{
	public enum TimeMode
	{
		Normal,
		Daily,
		Weekly,
	}

	public class TimeRange
	{
		public const long DAY = 86400000L;
		public const long WEEK = 7 * DAY;
		// 1970-01-01 was a Thursday: weeks start on Monday 1970-01-05
		private const long WEEK_ORIGIN = 4 * DAY;

		private long mFrom;
		private long mTo;

		public TimeRange(EServerTimeConfigMode mode, long from, long to)
		{
			Mode = mode;
			mFrom = from;
			mTo = to;
		}

		public EServerTimeConfigMode Mode { get; private set; }

		/// <summary>
		///  Start of the window running now, or else of the next one
		/// </summary>
		public DateTime UTCFrom
		{
			get
			{
				long start, end;
				GetOccurrence(JTimeManager.GetServerTimeNow(), out start, out end);
				return JSystem.FromMillisecondsSinceUnixEpoch(start);
			}
		}

		/// <summary>
		///  End of the window running now, or else of the next one
		/// </summary>
		public DateTime UTCTo
		{
			get
			{
				long start, end;
				GetOccurrence(JTimeManager.GetServerTimeNow(), out start, out end);
				return JSystem.FromMillisecondsSinceUnixEpoch(end);
			}
		}

		public bool IsInRange(long time)
		{
			long start, end;
			GetOccurrence(time, out start, out end);
			return start <= time && time < end;
		}

		// the window (Unix ms) that contains time, or else the next one
		void GetOccurrence(long time, out long start, out long end)
		{
			if (Mode == EServerTimeConfigMode.Normal)
			{
				start = mFrom;
				end = mTo;
				return;
			}

			long period = (Mode == EServerTimeConfigMode.Daily) ? DAY : WEEK;
			long origin = (Mode == EServerTimeConfigMode.Daily) ? 0 : WEEK_ORIGIN;
			long length = mTo - mFrom;
			if (length <= 0)
			{
				length += period;
			}

			long periodStart = time - origin;
			periodStart -= ((periodStart % period) + period) % period;
			start = periodStart + origin + mFrom;

			if (start - period + length > time)
			{
				// the window of the last period is still running
				start -= period;
			}
			else if (start + length <= time)
			{
				// this period's window is over: the next one
				start += period;
			}
			end = start + length;
		}
	}

	private List<TimeRange> mListTimeRange = new List<TimeRange>();

	public JTimeConfig()
	{
	}

	public List<TimeRange> ListTimeRange
	{
		get { return mListTimeRange; }
	}

	public void AddTimeRange(TimeMode mode, string from, string to)
	{
		EServerTimeConfigMode serverMode = EServerTimeConfigMode.Normal;
		if (mode == TimeMode.Daily)
		{
			serverMode = EServerTimeConfigMode.Daily;
		}
		else if (mode == TimeMode.Weekly)
		{
			serverMode = EServerTimeConfigMode.Weekly;
		}
		mListTimeRange.Add(new TimeRange(serverMode, long.Parse(from.Trim()), long.Parse(to.Trim())));
	}

	/// <summary>
	///  True when the server's time now is inside one of the ranges
	/// </summary>
	public bool IsAvailable()
	{
		long now = JTimeManager.GetServerTimeNow();
		for (int i = 0; i < mListTimeRange.Count; i++)
		{
			if (mListTimeRange[i].IsInRange(now))
			{
				return true;
			}
		}
		return false;
	}
}
