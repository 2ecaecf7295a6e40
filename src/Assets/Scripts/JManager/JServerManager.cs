using UnityEngine;
using System;
using System.Collections.Generic;

using JClientV2;
using JCore;

/// <summary>
/// The singleton through which the game reaches its services: the game server's connector
/// (JServerConnector), the online configs, the DLC directory, the chat and the managers of each
/// service. It lives on the object "JServerManager" under JCore's root node (kept across scene loads),
/// made on first use, and ticks the HTTP service, the DLC check, the asynchronous resource loads,
/// the Facebook SDK and the chat once a frame. The server is named by the DLC directory
/// (JDLCManager) and handed to the connector by JServerStarting.
/// </summary>
public class JServerManager : MonoBehaviour
{
	#region Constants
	public const string GAMENAME			= "moba";
	public const string CP					= "default";
	public const int	PVP_VERSION			= 1;
	public const string GAME_CONFIG_KEY		= "GAME_CONFIG";
	public const string BUILD_DLC_ENTRY		= "directory";

	/// <summary>
	/// Static readonly: read once, when the type is first used.
	/// </summary>
	public static readonly string CLIENT_VERSION_MAJOR	= _BuildConfig.CLIENT_VERSION_MAJOR.ToString();
	public static readonly string CLIENT_VERSION_MINOR	= _BuildConfig.CLIENT_VERSION_MINOR.ToString();
	public static readonly string OS					= _GetOS();
	#endregion

	#region Singleton
	private static object			s_SingletonLock		= new object();
	private static JServerManager	s_Instance			= null;

	public static JServerManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				lock (s_SingletonLock)
				{
					if (s_Instance == null)
					{
						// AddComponent runs Awake at once on this new active object, and Awake
						// sets s_Instance, so the return below sees it.
						GameObject go = new GameObject("JServerManager");
						go.transform.parent = JCore.Utilities.Common.GetRootNode().transform;
						go.AddComponent<JServerManager>();
					}
				}
			}

			return s_Instance;
		}
	}
	#endregion

	#region Managers
	public JDLCManager			DLCManager			{ get; private set; }
	public JGuildManager		GuildManager		{ get; private set; }
	public JEventManager		EventManager		{ get; private set; }
	public JEmailManager		EmailManager		{ get; private set; }
	internal JChatManager		ChatManager			{ get; private set; }
	public JGameManager			GameManager			{ get; private set; }
	internal JCustomerServices	CustomerServices	{ get; private set; }
	public JVCardManager		VcardManager		{ get; private set; }
	public JLeaderboardManager	LeaderboardManager	{ get; private set; }
	public JArenaV2Manager		ArenaV2Manager		{ get; private set; }
	public JArenaReplayManager	ArenaReplayManager	{ get; private set; }
	public JFacebookSdk			FacebookSdk			{ get; private set; }
	public JIAPManager			IAPManager			{ get; private set; }
	#endregion

	#region MonoBehaviour functions
	void Awake()
	{
		// Set here rather than in the getter, so a JServerManager placed in a scene also becomes
		// Instance, the latest Awake winning.
		s_Instance = this;

		DLCManager			= new JDLCManager();
		GuildManager		= new JGuildManager();
		EventManager		= new JEventManager();
		EmailManager		= new JEmailManager();
		ChatManager			= new JChatManager();
		GameManager			= new JGameManager();
		CustomerServices	= new JCustomerServices();
		VcardManager		= new JVCardManager();
		LeaderboardManager	= new JLeaderboardManager();
		ArenaV2Manager		= new JArenaV2Manager();
		ArenaReplayManager	= new JArenaReplayManager();
		FacebookSdk			= new JFacebookSdk();
		IAPManager			= new JIAPManager();

		// Runs after every manager exists. Init does nothing when the SDK is already initialized.
		FacebookSdk.Init();
	}

	void Update()
	{
		// Network and loading work follows real time, not the game's time scale
		float dt = Time.unscaledDeltaTime;

		// The HTTP service ticks before the managers each frame.
		JCore.Net.HTTP.JHttpService.GetInstance().Update();

		DLCManager.Update();
		CDlcUtility.Update(dt);
		FacebookSdk.Update();
		ChatManager.Update(dt);
	}

	void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			ChatManager.OnApplicationPause();
		}
		else
		{
			ChatManager.OnApplicationResume();
		}
	}

	void OnDestroy()
	{
		// Only the registered instance ends the chat and clears the singleton, so destroying
		// another copy leaves the live one in place.
		if (s_Instance == this)
		{
			ChatManager.EndConnect();
			s_Instance = null;
		}
	}
	#endregion

	#region Server
	/// <summary>
	/// Points the client at the game server (protocol "http", address "host:port") and the chat at
	/// its push server (the socket.io URL).
	/// </summary>
	public void JServerStarting(string protocol, string address, string push)
	{
		JServerConnector connector	= JServerConnector.GetInstance();
		connector.ServerProtocol	= protocol;
		connector.ServerAddress		= address;

		ChatManager.OnInit(push);

		JLog.Log(1, "[JServerManager] Server " + protocol + "://" + address + ", push " + push);
	}

	/// <summary>
	/// Reads the online config key (/config, service jconfig, method get): callback gets the answer,
	/// whose data is { "d": the config's JSON text }. The game config (GAME_CONFIG_KEY) also carries
	/// the news and global gifts of the mailbox and the customer service's mail settings.
	/// </summary>
	public void GetOnlineConfig(string key, Action<JResponse> callback)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jconfig";
		payload["method"]	= "get";
		payload["key"]		= key;

		bool isSent = JServerConnector.GetInstance().Request("/config", payload, delegate(JServerRequestTypeEnum type, int status, string data)
		{
			// Runs on any status with the raw data. Whether it succeeded is left to the parsed
			// response.
			_OnOnlineConfigComplete(key, data, callback);
		});

		if (!isSent)
		{
			JLog.Log(0, "[JServerManager] Not connected: config " + key + " not loaded");
			// Unsent requests take the same path at once with empty data, so the callback still
			// runs exactly once.
			_OnOnlineConfigComplete(key, string.Empty, callback);
		}
	}

	/// <summary>
	/// After a logout asked by the player: the next start asks how to log in again, and nothing of
	/// the account stays (Facebook session, mailbox).
	/// </summary>
	public void OnManualLogout()
	{
		FacebookSdk.Logout();

		CUserCache.SetCustomData("RememberLoginType", "-1");

		// A fresh mailbox. Anything still holding the old JEmailManager keeps the old mail.
		EmailManager = new JEmailManager();
	}
	#endregion

	#region Profile
	/// <summary>
	/// Adds the energy regenerated since it was last counted (one each RegenSecond, up to the
	/// account level's MaxEnergy).
	/// </summary>
	public void UpdateEnergy()
	{
		JUserProfile profile = JUserProfile.Instance;
		JUserProfileLevelInfo levelInfo = CDataManager.Instance.GetUserProfileLevelInfo(profile.Level);
		JEnergy energy = profile.Energy;
		// Without level or energy info nothing changes, BeginTime included.
		if (levelInfo == null || energy.Info == null)
		{
			return;
		}

		long beginTime;
		int gain = _Regenerate(energy.Quantity, levelInfo.MaxEnergy, energy.Info.RegenSecond, energy.BeginTime, out beginTime);
		// Written even with no gain, since a full quantity moves BeginTime to now.
		energy.BeginTime = beginTime;
		if (gain > 0)
		{
			profile.AddEnergy(gain);
		}
	}

	/// <summary>
	/// Adds the skill points regenerated since they were last counted (up to the VIP's MaxSkillPoint).
	/// </summary>
	public void UpdateSkillPoint()
	{
		JUserProfile profile = JUserProfile.Instance;
		JSkillPoint skillPoint = profile.SkillPoint;
		if (profile.VIP == null || profile.VIP.Info == null || skillPoint.Info == null)
		{
			return;
		}

		long beginTime;
		int gain = _Regenerate(skillPoint.Quantity, profile.VIP.Info.MaxSkillPoint, skillPoint.Info.RegenSecond, skillPoint.BeginTime, out beginTime);
		skillPoint.BeginTime = beginTime;
		if (gain > 0)
		{
			profile.AddSkillPoint(gain);
		}
	}

	/// <summary>
	/// Brings every currency that regenerates with time up to date.
	/// </summary>
	public void UpdateAllCurrency()
	{
		UpdateEnergy();
		UpdateSkillPoint();
	}

	/// <summary>
	/// Recomputes what each hero and pet derives from its data (power, sort order, equipment slots).
	/// </summary>
	public void UpdateAllCharacter()
	{
		JUserProfile profile = JUserProfile.Instance;

		List<JCharacter> heroes = profile.GetListHero();
		for (int i = 0; i < heroes.Count; i++)
		{
			heroes[i].UpdatePower(true);
			heroes[i].UpdateSortValue();
		}

		List<JCharacter> pets = profile.GetListPet();
		for (int i = 0; i < pets.Count; i++)
		{
			pets[i].UpdatePower(true);
			pets[i].UpdateSortValue();
		}

		// Runs after every hero and pet has been updated.
		profile.UpdateHeroNotificationCheck();
	}
	#endregion

	#region Private funcs
	private void _OnOnlineConfigComplete(string key, string data, Action<JResponse> callback)
	{
		JResponse response = JResponse.Parse(data);

		// Only the game config, and only when it succeeded and its data is a JSON object, feeds
		// the mailbox and customer service.
		if (key == GAME_CONFIG_KEY && response.IsSuccess())
		{
			Dictionary<string, object> config = response.DecodeDataAsDic();
			if (config != null)
			{
				EmailManager.UpdateNewsEmail(config);
				CustomerServices.LoadData(config);
			}
		}

		if (callback != null)
		{
			callback(response);
		}
	}

	// Units regenerated from beginTime until now, one each regenSecond, without passing max;
	// nextBeginTime is when the unit in progress began (now when the quantity is full).
	private static int _Regenerate(int quantity, int max, int regenSecond, long beginTime, out long nextBeginTime)
	{
		// Times are in milliseconds. E.g. regenSecond 300, beginTime 0, now 1,000,000: count 3.
		// With quantity 5 of 10 the gain is 3 and the next begin is 900,000, keeping 100,000 ms of
		// progress. With quantity 8 the gain is 2 and the next begin is now.
		long now = JTimeManager.GetServerTimeNow();
		nextBeginTime = beginTime;

		// While full, the clock restarts from now, so time spent full never turns into units
		// later.
		if (quantity >= max)
		{
			nextBeginTime = now;
			return 0;
		}

		// A regenSecond of int.MaxValue means it never regenerates. A clock behind beginTime gives
		// nothing and keeps beginTime.
		if (regenSecond <= 0 || regenSecond == int.MaxValue || now <= beginTime)
		{
			return 0;
		}

		// The long factor keeps a large regenSecond from overflowing int.
		long regenTime = regenSecond * 1000L;
		long count = (now - beginTime) / regenTime;
		if (count <= 0)
		{
			return 0;
		}

		if (quantity + count >= max)
		{
			nextBeginTime = now;
			return max - quantity;
		}

		nextBeginTime = beginTime + count * regenTime;
		// The cast holds because count is below max - quantity here.
		return (int)count;
	}

	private static string _GetOS()
	{
		// Every other platform, the editor included, reports "pc".
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				return "ios";
			case RuntimePlatform.Android:
				return "android";
			default:
				return "pc";
		}
	}
	#endregion
}
