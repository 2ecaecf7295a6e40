using System;
using JCore;

/// <summary>
/// The server's clock. Each server response carries the server's time (milliseconds since the
/// Unix epoch); SyncOnlineTime keeps its offset from the device's clock, and GetServerTimeNow
/// adds that offset to the device's clock. Before the first sync it is the device's clock.
/// </summary>
public static class JTimeManager
{
	private static long s_ServerTimeOffset = 0;

	/// <summary>
	/// Raised after each sync: true when the response carried the server's time.
	/// </summary>
	public static event Action<bool> OnSyncTimeComplete;

	/// <summary>
	/// Forgets the last sync and its listeners (a new login).
	/// </summary>
	public static void Reset()
	{
		s_ServerTimeOffset = 0;
		OnSyncTimeComplete = null;
	}

	public static void SyncOnlineTime(JClientV2.JResponse response)
	{
		bool isSynced = (response != null && response.ServerTime > 0);
		if (isSynced)
		{
			s_ServerTimeOffset = response.ServerTime - JSystem.GetUnixLocalTime();
		}

		if (OnSyncTimeComplete != null)
		{
			OnSyncTimeComplete(isSynced);
		}
	}

	/// <summary>
	/// Milliseconds since the Unix epoch on the server's clock.
	/// </summary>
	public static long GetServerTimeNow()
	{
		return JSystem.GetUnixLocalTime() + s_ServerTimeOffset;
	}

	/// <summary>
	/// The server's time now, in UTC.
	/// </summary>
	public static DateTime GetServerTimeNowAsDateTime()
	{
		return JSystem.FromMillisecondsSinceUnixEpoch(GetServerTimeNow());
	}
}
