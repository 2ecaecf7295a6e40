// Stand-in for the Unity engine: Application, the facts of the running player and the legacy level loading.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Japanese = 22,
		Korean = 23,
		Russian = 30,
		Spanish = 34,
		Thai = 36,
		Vietnamese = 39,
		Unknown = 42
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>Raised by Quit: the host ends its frame loop.</summary>
		public static event Action quitting;

		private static string EnsureFolder(string name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath
		{
			get { return EnsureFolder("PersistentData"); }
		}

		public static string temporaryCachePath
		{
			get { return EnsureFolder("TemporaryCache"); }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static RuntimePlatform platform
		{
			// Always LinuxPlayer in this stub, whatever the machine, unlike Unity, which reports
			// the platform the player actually runs on.
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isMobilePlatform
		{
			get { return false; }
		}

		public static string version { get; set; } = "1.0";

		public static string productName { get; set; } = "Game";

		public static string unityVersion
		{
			get { return "5.6.0f3"; }
		}

		/// <summary>
		/// Settable and English by default in this stub; Unity reads it from the operating system
		/// and offers it read-only.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static string loadedLevelName
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		public static int loadedLevel
		{
			get { return SceneManager.GetActiveScene().buildIndex; }
		}

		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}

		public static void LoadLevel(int index)
		{
			SceneManager.LoadScene(index);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return SceneManager.LoadSceneAsync(levelName);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return SceneManager.LoadSceneAsync(index);
		}

		/// <summary>Raises quitting, then writes the PlayerPrefs, as Unity does when the application quits.</summary>
		public static void Quit()
		{
			if (quitting != null)
			{
				quitting();
			}
			PlayerPrefs.Save();
		}

		public static void OpenURL(string url)
		{
			// Only logs the address in this stub; Unity opens it with the system's default
			// handler.
			Debug.Log("OpenURL: " + url);
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null)
			{
				logMessageReceived(condition, stackTrace, type);
			}
		}
	}
}
