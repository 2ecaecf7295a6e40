/*
 * Keeps one scene-persistent component that holds the backend's list of game controllers and hands
 * one out by type. Awake hooks the server connector's state changes and asks for the list. Every
 * later request goes through _RefreshControllerList, which sends at most one request at a time and
 * only while connected. ControllerListCallback builds a fresh list from the reply and swaps it in,
 * and ChoiceGameController reads the current list, asking for a new one when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JClientV2
{
	/// <summary>
	/// The game controllers (the hosts that start game server processes) that the backend lists. The list is asked
	/// for as soon as the server connector is logged in, and again whenever a choice finds none.
	/// </summary>
	public class JGameController : MonoBehaviour
	{
		private static JGameController s_Instance = null;
		private static GameObject s_SingletonGameObject = null;
		private static object s_SingletonLock = new object();

		private JServerConnector m_Connector = null;
		private List<GameController> m_Database = new List<GameController>();
		/// <summary>
		/// Set from a sent request until its callback runs, so overlapping refreshes send only one
		/// request.
		/// </summary>
		private bool m_IsRefreshing = false;

		public class GameController
		{
			public string ID
			{
				get;
				private set;
			}
			public string Type
			{
				get;
				private set;
			}
			public string Address
			{
				get;
				private set;
			}

			/// <summary>
			/// All three keys must be present; a missing one returns false before any property is
			/// set, and the caller drops that entry.
			/// </summary>
			public bool UpdateData(Dictionary<string, object> data)
			{
				if (data == null)
				{
					return false;
				}

				if (data.ContainsKey("m_ID") == false)
				{
					return false;
				}

				if (data.ContainsKey("m_Type") == false)
				{
					return false;
				}

				if (data.ContainsKey("m_Address") == false)
				{
					return false;
				}

				ID = data["m_ID"].ToString();
				Type = data["m_Type"].ToString();
				Address = data["m_Address"].ToString();

				return true;
			}
		}

		public static void Init()
		{
			if (s_Instance != null)
			{
				return;
			}

			// The second null check inside the lock stops two threads that both passed the first
			// check from creating two objects.
			lock (s_SingletonLock)
			{
				if (s_Instance != null)
				{
					return;
				}

				s_SingletonGameObject = new GameObject();
				s_Instance = s_SingletonGameObject.AddComponent<JGameController>();
				s_SingletonGameObject.name = "JGameController";
				s_SingletonGameObject.transform.parent = Common.GetRootNode().transform;
			}
		}

		public static JGameController GetInstance()
		{
			if (s_Instance == null)
			{
				Init();
			}

			return s_Instance;
		}

		public void Awake()
		{
			GameObject.DontDestroyOnLoad(this);

			m_Connector = JServerConnector.GetInstance();
			m_Connector.OnStateChange += OnServerConnectorStateChange;
			// Sends only if the connector is already connected; otherwise the Connected state
			// change triggers the request.
			_RefreshControllerList();
		}

		private void OnDestroy()
		{
			m_Connector.OnStateChange -= OnServerConnectorStateChange;
		}

		// One of the controllers of this type, picked at random to spread the load; null while none is known.
		public GameController ChoiceGameController(string type)
		{
			List<GameController> candidates = m_Database.FindAll(p => p.Type == type);
			if (candidates.Count == 0)
			{
				JCore.JLog.Log(JCore.JLog.Channel.Info, "[JGameController] No game controller of type " + type);
				_RefreshControllerList();
				return null;
			}

			// The int overload excludes its upper bound, so with 3 candidates the index is 0, 1 or
			// 2.
			return candidates[UnityEngine.Random.Range(0, candidates.Count)];
		}

		private void OnServerConnectorStateChange(JServerConnector.JServerConnectorState state)
		{
			if (state == JServerConnector.JServerConnectorState.Connected)
			{
				_RefreshControllerList();
			}
		}

		private void _RefreshControllerList()
		{
			if (m_IsRefreshing)
			{
				return;
			}

			if (m_Connector.GetState() != JServerConnector.JServerConnectorState.Connected)
			{
				return;
			}

			// Stays false when Request returns false, so the next call tries again.
			m_IsRefreshing = m_Connector.Request(JServerRequestTypeEnum.JServiceGetControllers, null, ControllerListCallback);
		}

		private void ControllerListCallback(JServerRequestTypeEnum arg1, int responseCode, string data)
		{
			// Cleared before any check, so a failed or unparsable reply still lets the next
			// refresh send.
			m_IsRefreshing = false;

			if (responseCode != 200)
			{
				JCore.JLog.Log(JCore.JLog.Channel.Info, "[JGameController] Controller list request failed: " + responseCode);
				return;
			}

			List<object> controllerList = JCore.MiniJSON.Json.Deserialize(data) as List<object>;
			if (controllerList == null)
			{
				return;
			}

			// Built separately and swapped in whole; a failed reply or one that is not a JSON
			// array keeps the previous list, while an empty array empties it.
			List<GameController> database = new List<GameController>();
			foreach (object obj in controllerList)
			{
				GameController controller = new GameController();
				if (controller.UpdateData(obj as Dictionary<string, object>))
				{
					database.Add(controller);
				}
			}

			m_Database = database;
			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JGameController] " + m_Database.Count + " game controllers");
		}
	}
}
