using System;
using UnityEngine;

namespace JCore
{
	/// <summary>
	/// The device's clock and identity. Times are milliseconds; dates are in UTC.
	/// </summary>
	public static class JSystem
	{
		private static readonly DateTime s_UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		#region Clock
		/// <summary>
		/// Milliseconds since the Unix epoch by the device's clock.
		/// </summary>
		public static long GetUnixLocalTime()
		{
			return (long)(DateTime.UtcNow - s_UnixEpoch).TotalMilliseconds;
		}

		/// <summary>
		/// Milliseconds since the game started, on Unity's real-time clock.
		/// </summary>
		public static long RealtimeSinceStartup()
		{
			return (long)((double)Time.realtimeSinceStartup * 1000.0);
		}
		#endregion

		#region Dates
		public static DateTime FromMillisecondsSinceUnixEpoch(long milliseconds)
		{
			return s_UnixEpoch.AddMilliseconds(milliseconds);
		}

		/// <summary>
		/// The start of today (UTC), plus the given milliseconds.
		/// </summary>
		public static DateTime MillisecondsSinceBeginDayInUTC(long milliseconds)
		{
			return DateTime.UtcNow.Date.AddMilliseconds(milliseconds);
		}

		/// <summary>
		/// The start of this week (Monday 00:00 UTC), plus the given milliseconds.
		/// </summary>
		public static DateTime MillisecondsSinceBeginWeekInUTC(long milliseconds)
		{
			DateTime today = DateTime.UtcNow.Date;
			int daysSinceMonday = ((int)today.DayOfWeek + 6) % 7;
			return today.AddDays(-daysSinceMonday).AddMilliseconds(milliseconds);
		}
		#endregion

		#region Device
		public static string GetDeviceUniqueID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
		#endregion
	}
}
