using System;
using System.Collections.Generic;

using JClientV2;
using JCore;

/// <summary>
/// Cards of other players and guilds (name, level, avatar, guild) shown by the leaderboards, the guild
/// panels and the guild war reports. A card stays cached until it expires (ExpireTime, half an hour
/// after it was loaded). A query hands back the cached cards at once and asks the server
/// (/vcard, service jvcard, method user or guild, ids comma-separated) for the others, whose ids it
/// returns in newIDs; the response's data maps each id to its card's JSON, from which the caller
/// builds the new cards and hands them back through CacheUserVCards / CacheGuildVCards.
/// </summary>
public class JVCardManager
{
	#region Member
	private Dictionary<string, JUserVCard>		mUserVCards		= new Dictionary<string, JUserVCard>();
	private Dictionary<string, JGuildVCard>		mGuildVCards	= new Dictionary<string, JGuildVCard>();
	#endregion

	public JVCardManager()
	{
	}

	#region User VCard
	public void QueryUserVCards(string[] ids, List<JUserVCard> existedVCards, out string[] newIDs, Action<JResponse> callback)
	{
		// newIDs is set before the request is made. The caller needs it to know which cards the
		// answer carries.
		newIDs = _SplitCached(mUserVCards, ids, existedVCards, vcard => vcard.ExpireTime);
		_Query("user", newIDs, callback);
	}

	public void CacheUserVCards(List<JUserVCard> vcards)
	{
		// Keyed by _ID, which must not be null. A card with the same id replaces the cached one.
		_Cache(mUserVCards, vcards, vcard => vcard._ID);
	}

	/// <summary>
	/// Forgets the cards of these players (their guild or role changed), so the next query asks again.
	/// </summary>
	public void RemoveUserVCards(params string[] ids)
	{
		for (int i = 0; i < ids.Length; i++)
		{
			// Null ids are skipped because Dictionary.Remove throws on a null key.
			if (ids[i] != null)
			{
				mUserVCards.Remove(ids[i]);
			}
		}
	}

	/// <summary>
	/// The cached card of the player, or null when none was loaded.
	/// </summary>
	public JUserVCard GetExistedUserVCard(string id)
	{
		return _GetExisted(mUserVCards, id);
	}

	/// <summary>
	/// Fills output with the cached cards of these players, in the order of ids.
	/// </summary>
	public void GetExistedUserVCards(string[] ids, List<JUserVCard> output)
	{
		_GetExisted(mUserVCards, ids, output);
	}
	#endregion

	#region Guild VCard
	public void QueryGuildVCards(string[] ids, List<JGuildVCard> existedVCards, out string[] newIDs, Action<JResponse> callback)
	{
		newIDs = _SplitCached(mGuildVCards, ids, existedVCards, vcard => vcard.ExpireTime);
		_Query("guild", newIDs, callback);
	}

	public void CacheGuildVCards(List<JGuildVCard> vcards)
	{
		_Cache(mGuildVCards, vcards, vcard => vcard._ID);
	}

	public JGuildVCard GetExistedGuildVCard(string id)
	{
		return _GetExisted(mGuildVCards, id);
	}

	public void GetExistedGuildVCards(string[] ids, List<JGuildVCard> output)
	{
		_GetExisted(mGuildVCards, ids, output);
	}
	#endregion

	#region Cache
	// Adds the cached, unexpired cards of ids to existedVCards and returns the ids to ask the server for.
	private static string[] _SplitCached<T>(Dictionary<string, T> cache, string[] ids, List<T> existedVCards, Func<T, long> expireTime) where T : class
	{
		long now = JTimeManager.GetServerTimeNow();
		List<string> listNewID = new List<string>();

		if (ids != null)
		{
			for (int i = 0; i < ids.Length; i++)
			{
				string id = ids[i];
				// Empty ids and repeats are skipped: {"a","a",""} with nothing cached gives newIDs
				// {"a"}.
				if (string.IsNullOrEmpty(id) || listNewID.Contains(id))
				{
					continue;
				}

				T vcard;
				// Compared with server time. An expired card stays cached until a new one replaces
				// it, and is asked for again meanwhile.
				if (cache.TryGetValue(id, out vcard) && expireTime(vcard) > now)
				{
					// existedVCards is appended to, not cleared, and never gets the same card
					// twice.
					if (existedVCards != null && !existedVCards.Contains(vcard))
					{
						existedVCards.Add(vcard);
					}
				}
				else
				{
					listNewID.Add(id);
				}
			}
		}

		return listNewID.ToArray();
	}

	private static void _Cache<T>(Dictionary<string, T> cache, List<T> vcards, Func<T, string> id) where T : class
	{
		if (vcards == null)
		{
			return;
		}

		for (int i = 0; i < vcards.Count; i++)
		{
			// Null cards are skipped.
			if (vcards[i] != null)
			{
				cache[id(vcards[i])] = vcards[i];
			}
		}
	}

	private static T _GetExisted<T>(Dictionary<string, T> cache, string id) where T : class
	{
		T vcard = null;
		// TryGetValue throws on a null key, so null ids give null.
		if (id != null)
		{
			cache.TryGetValue(id, out vcard);
		}
		return vcard;
	}

	private static void _GetExisted<T>(Dictionary<string, T> cache, string[] ids, List<T> output) where T : class
	{
		// Ids with no cached card are left out, so output can be shorter than ids and its indices
		// need not match.
		output.Clear();
		if (ids == null)
		{
			return;
		}

		for (int i = 0; i < ids.Length; i++)
		{
			T vcard = _GetExisted(cache, ids[i]);
			if (vcard != null)
			{
				output.Add(vcard);
			}
		}
	}
	#endregion

	#region Server
	// Asks for the cards even when every one is cached (ids empty): the callers treat a successful
	// answer as "the cache is complete" and a null one as a failure to retry.
	private void _Query(string method, string[] ids, Action<JResponse> callback)
	{
		// A payload each: the request keeps it until it is sent
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jvcard";
		payload["method"]	= method;
		payload["ids"]		= JTextHelper.JoinString(ids, ',');

		bool isSent = JServerConnector.GetInstance().Request("/vcard", payload, delegate(JServerRequestTypeEnum type, int status, string data)
		{
			_OnQueryComplete(status, data, callback);
		});

		if (!isSent)
		{
			JLog.Log(0, "[JVCardManager] Not connected: " + method + " cards not queried");
			// Unsent requests complete at once as 408, so the callback gets null before this
			// method returns.
			_OnQueryComplete(408, string.Empty, callback);
		}
	}

	private static void _OnQueryComplete(int status, string data, Action<JResponse> callback)
	{
		if (callback == null)
		{
			return;
		}

		// Any status but 200 gives null. A 200 is parsed even when the server reports a failure.
		if (status != 200)
		{
			callback(null);
			return;
		}

		callback(JResponse.Parse(data));
	}
	#endregion
}
