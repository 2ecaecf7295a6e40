using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using JClientV2;
using JCore;

/// <summary>
/// Replays of the assault (arena) matches, kept by the server. A replay is the file CReplayManager
/// records (the keyframes' JSON in a zlib stream, JFileHelper's compressed text), sent and received in
/// Base64 on /replay (service jreplay): method upload (name, data) answers the replay's key,
/// download (key) answers the file, history (version) answers the list of the player's assault
/// histories (JAssaultHistoryInfo's JSON, each with its replay key). A downloaded replay is written
/// to the temporary cache and played by the replay viewer (CReplayViewerMode), which CMatchManager
/// runs when CDataManager holds a CReplayViewerInfo.
/// </summary>
public class JArenaReplayManager
{
	private const string REPLAY_FOLDER = "Replays";

	public JArenaReplayManager()
	{
	}

	#region Public funcs
	/// <summary>
	/// Loads the assault histories of the player; callback gets the answer once it succeeded
	/// (its Data is the list of histories).
	/// </summary>
	public void QueryReplayData(Action<JResponse> callback, string version)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jreplay";
		payload["method"]	= "history";
		// A null version is sent as empty.
		payload["version"]	= version ?? string.Empty;

		_Request(payload, delegate(JResponse response)
		{
			// Failures are only logged: unlike UploadReplay, callback is never called with null
			// here.
			if (response == null || !response.IsSuccess())
			{
				JLog.Log(-1, "[JArenaReplayManager] History not loaded" + (response != null ? ": " + response.ErrorMessage : string.Empty));
				return;
			}

			if (callback != null)
			{
				callback(response);
			}
		});
	}

	/// <summary>
	/// Uploads a recorded replay (the file's bytes in Base64) under name; callback gets the answer
	/// (its Data is the replay's key), or null when the request failed.
	/// </summary>
	public void UploadReplay(string name, string data, Action<JResponse> callback)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jreplay";
		payload["method"]	= "upload";
		payload["name"]		= name ?? string.Empty;
		payload["data"]		= data ?? string.Empty;

		_Request(payload, callback);
	}

	/// <summary>
	/// Downloads the replay replayKey and plays it: callback gets false when it could not be downloaded or read.
	/// </summary>
	public void DownloadAndPlay(string replayKey, Action<bool> callback)
	{
		// An empty key fails at once, without a request.
		if (string.IsNullOrEmpty(replayKey))
		{
			_RaiseResult(callback, false);
			return;
		}

		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["service"]	= "jreplay";
		payload["method"]	= "download";
		payload["key"]		= replayKey;

		_Request(payload, delegate(JResponse response)
		{
			_OnDownloadComplete(replayKey, response, callback);
		});
	}

	/// <summary>
	/// Makes the replay file at localFilePath the next match: the play scene that loads next runs
	/// the replay viewer. False when the file cannot be read.
	/// </summary>
	public bool LaunchReplay(string localFilePath)
	{
		bool isLoaded = CDataManager.Instance.LoadReplayViewerInfo(localFilePath);
		if (!isLoaded)
		{
			JLog.Log(-1, "[JArenaReplayManager] Replay " + localFilePath + " cannot be read");
		}
		return isLoaded;
	}
	#endregion

	#region Private funcs
	private void _OnDownloadComplete(string replayKey, JResponse response, Action<bool> callback)
	{
		if (response == null || !response.IsSuccess() || response.Data == null)
		{
			JLog.Log(-1, "[JArenaReplayManager] Replay " + replayKey + " not downloaded");
			_RaiseResult(callback, false);
			return;
		}

		// The file is named by the key's MD5, so any key gives a valid file name, and downloading
		// the same key again overwrites the same file.
		string localFilePath = Path.Combine(Path.Combine(Application.temporaryCachePath, REPLAY_FOLDER), JCrypto.CalculateMD5(replayKey) + ".txt");
		try
		{
			// This block also catches Data that is not valid Base64, which reports false.
			Directory.CreateDirectory(Path.GetDirectoryName(localFilePath));
			File.WriteAllBytes(localFilePath, Convert.FromBase64String(response.Data.ToString()));
		}
		catch (Exception ex)
		{
			JLog.Log(-1, "[JArenaReplayManager] Replay " + replayKey + " not saved: " + ex.Message);
			_RaiseResult(callback, false);
			return;
		}

		if (!LaunchReplay(localFilePath))
		{
			_RaiseResult(callback, false);
			return;
		}

		// The scene switch follows a successful load, since the scene ID comes from the loaded
		// viewer info.
		CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.ReplayViewerInfo.SceneID, string.Empty);
		_RaiseResult(callback, true);
	}

	private static void _RaiseResult(Action<bool> callback, bool isSuccess)
	{
		if (callback != null)
		{
			callback(isSuccess);
		}
	}

	// callback gets the parsed answer, or null when the request failed
	private static void _Request(Dictionary<string, string> payload, Action<JResponse> callback)
	{
		bool isSent = JServerConnector.GetInstance().Request("/replay", payload, delegate(JServerRequestTypeEnum type, int status, string data)
		{
			if (callback != null)
			{
				// Any status but 200 gives null.
				callback(status == 200 ? JResponse.Parse(data) : null);
			}
		});

		// When nothing was sent, callback gets null before this method returns.
		if (!isSent)
		{
			JLog.Log(0, "[JArenaReplayManager] Not connected: " + payload["method"] + " not sent");
			if (callback != null)
			{
				callback(null);
			}
		}
	}
	#endregion
}
