using UnityEngine;
using System;
using System.Collections.Generic;

using JCore;
using JCore.MiniJSON;

/// <summary>
/// The downloadable content of the build and the server the client talks to.
/// LoadDirectoryFile reads the directory of the build: the server's protocol, address and push
/// (chat) address, from the config text asset Configs/ServerConfig (read through Resources), which
/// the environment variables GAME_SERVER_ADDRESS ("host:port" or "protocol://host:port") and
/// GAME_SERVER_PUSH override. There is no DLC server: the directory lists no package, so nothing
/// needs downloading and no package is loaded; LoadResource finds nothing and CDlcUtility falls
/// back to Resources.
/// </summary>
public class JDLCManager
{
	/// <summary>
	/// Loaded through Resources, so the text asset has to sit under a Resources folder as
	/// ServerConfig.
	/// </summary>
	private const string SERVER_CONFIG_PATH		= "Configs/ServerConfig";
	private const string ENV_SERVER_ADDRESS		= "GAME_SERVER_ADDRESS";
	private const string ENV_SERVER_PUSH		= "GAME_SERVER_PUSH";

	#region Events
	public event Action					OnDLCCheckComplete;
	public event Action<string>			OnDLCDownloadError;
	public event Action<string, float>	OnDLCProgression;
	#endregion

	#region Member
	private string	m_ServerProtocol	= string.Empty;
	private string	m_ServerAddress		= string.Empty;
	private string	m_ServerPush		= string.Empty;
	private bool	m_IsConfigLoaded	= false;

	// Entry whose directory is checked on the next update (the check answers like a download would: later)
	private string	m_CheckingEntry		= null;
	#endregion

	public JDLCManager()
	{
	}

	#region Server
	public string JServerProtocol
	{
		get
		{
			_CheckServerConfig();
			return m_ServerProtocol;
		}
	}

	public string JServerAddress
	{
		get
		{
			_CheckServerConfig();
			return m_ServerAddress;
		}
	}

	public string JserverPush
	{
		get
		{
			_CheckServerConfig();
			return m_ServerPush;
		}
	}
	#endregion

	#region Directory
	/// <summary>
	/// Checks the directory of the build named entry; OnDLCProgression, then OnDLCCheckComplete
	/// (or OnDLCDownloadError when the directory cannot be read) are raised on the next update.
	/// </summary>
	public void LoadDirectoryFile(string entry)
	{
		// Only stores the entry. A second call before the next Update replaces the first, so only
		// the last entry is answered.
		m_CheckingEntry = entry;
	}

	public void Update()
	{
		if (m_CheckingEntry == null)
		{
			return;
		}

		// The entry is cleared before any event is raised, so a handler that calls
		// LoadDirectoryFile again queues a new check for the next update.
		string entry = m_CheckingEntry;
		m_CheckingEntry = null;

		// The config and environment are read again on every check. A failure raises
		// OnDLCDownloadError and skips both other events.
		if (_LoadServerConfig() == false)
		{
			if (OnDLCDownloadError != null)
			{
				OnDLCDownloadError(entry);
			}
			return;
		}

		// The directory lists no package: the entry is complete with nothing downloaded
		if (OnDLCProgression != null)
		{
			OnDLCProgression(entry, 1f);
		}

		if (OnDLCCheckComplete != null)
		{
			OnDLCCheckComplete();
		}
	}
	#endregion

	#region Resources
	// No package is downloaded, so no asset comes from one: the callers (CDlcUtility) load it from Resources.
	public UnityEngine.Object LoadResource(string name, string ext)
	{
		return null;
	}

	public T LoadResource<T>(string name, string ext) where T : UnityEngine.Object
	{
		return null;
	}

	public AssetBundleRequest LoadResourceAcsync(string name, string ext)
	{
		return null;
	}
	#endregion

	#region Private funcs
	/// <summary>
	/// A failed load leaves m_IsConfigLoaded false, so every read of a server property retries,
	/// logs again and returns the last values (empty before any success).
	/// </summary>
	private void _CheckServerConfig()
	{
		if (m_IsConfigLoaded == false)
		{
			_LoadServerConfig();
		}
	}

	private bool _LoadServerConfig()
	{
		TextAsset asset = Resources.Load(SERVER_CONFIG_PATH) as TextAsset;
		Dictionary<string, object> config = null;
		if (asset != null)
		{
			config = Json.Deserialize(asset.text) as Dictionary<string, object>;
		}

		if (config == null)
		{
			JLog.Log(-1, "[JDLCManager] " + SERVER_CONFIG_PATH + " is missing or is not a JSON object");
			return false;
		}

		// A missing Protocol defaults to "http". Values of any JSON type are taken through
		// ToString.
		string protocol	= config.ContainsKey("Protocol") ? config["Protocol"].ToString() : "http";
		string address	= config.ContainsKey("Address") ? config["Address"].ToString() : string.Empty;
		string push		= config.ContainsKey("Push") ? config["Push"].ToString() : string.Empty;

		string envAddress = Environment.GetEnvironmentVariable(ENV_SERVER_ADDRESS);
		if (string.IsNullOrEmpty(envAddress) == false)
		{
			int protocolEnd = envAddress.IndexOf("://");
			if (protocolEnd > 0)
			{
				protocol	= envAddress.Substring(0, protocolEnd);
				envAddress	= envAddress.Substring(protocolEnd + 3);
			}
			envAddress = envAddress.TrimEnd('/');

			// The push server stands beside the game server: it follows the address unless told apart
			if (address != string.Empty && push.Contains(address))
			{
				push = push.Replace(address, envAddress);
			}
			address = envAddress;
		}

		string envPush = Environment.GetEnvironmentVariable(ENV_SERVER_PUSH);
		// GAME_SERVER_PUSH wins over both the config's Push and one rewritten above.
		if (string.IsNullOrEmpty(envPush) == false)
		{
			push = envPush;
		}

		// Checked after the overrides, so GAME_SERVER_ADDRESS alone can stand in for a config with
		// no Address.
		if (address == string.Empty)
		{
			JLog.Log(-1, "[JDLCManager] " + SERVER_CONFIG_PATH + " names no server Address");
			return false;
		}

		// Assigned only on success, so a failed reload keeps the previous server.
		m_ServerProtocol	= protocol;
		m_ServerAddress		= address;
		m_ServerPush		= push;
		m_IsConfigLoaded	= true;

		JLog.Log(1, "[JDLCManager] Server " + m_ServerProtocol + "://" + m_ServerAddress + " push " + m_ServerPush);
		return true;
	}
	#endregion
}
