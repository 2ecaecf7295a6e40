/*
 * Keeps, per currency name, a time until which that currency is blocked. Answers whether the
 * currency is usable now, and how long remains, by comparing that time with
 * JCore.JSystem.GetUnixLocalTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class JCurrencyBlock
{
	private Dictionary<string, long> mJsonData;

	//! Default constructor
	public JCurrencyBlock()
	{
		mJsonData = new Dictionary<string, long>();
	}

	public System.DateTime	GetBlockTime(string name)
	{
		if (mJsonData.ContainsKey(name))
		{
			return (JCore.JSystem.FromMillisecondsSinceUnixEpoch(long.Parse(mJsonData[name].ToString())));
		}

		// A name with no entry yields a zero-tick DateTime rather than an error.
		return new System.DateTime(0);
	}

	public bool	IsCurrencyAvailable(string name)
	{
		if (!mJsonData.ContainsKey(name))
		{
			return true;
		}

		long nCurrentTime = JCore.JSystem.GetUnixLocalTime();
		if (nCurrentTime >= mJsonData[name])
		{
			return true;
		}

		return false;
	}

	public long GetRemainingTimeMs(string name)
	{
		if (!mJsonData.ContainsKey(name))
		{
			return 0;
		}

		// Return the remaining time
		long nTimeMs = JCore.JSystem.GetUnixLocalTime();
		// For a stored 5000 and a current 3000 this gives 2000; once the current time passes the
		// stored one, the result is clamped to 0.
		nTimeMs = mJsonData[name] - nTimeMs;
		return (nTimeMs > 0) ? nTimeMs : 0;
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}

		foreach(KeyValuePair<string, object> objJson in data) 
		{
			long nBlockTime = 0;
			string strBlockTime = objJson.Value.ToString();

			// Values that do not parse as long are skipped, keeping any earlier entry for that
			// key; loads add or overwrite entries but never remove them.
			if (long.TryParse(strBlockTime, out nBlockTime))
			{
				mJsonData[objJson.Key] = nBlockTime;
			}
		}
	}
}
