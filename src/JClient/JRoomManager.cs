/*
 * Keeps a local list of game rooms and runs a polled quick-match flow, both through the shared
 * server connector. A room refresh posts a query, and its callback parses the JSON reply and
 * merges it into m_Database by room ID. Quick match moves through RoomManagerState. QuickMatch
 * sends the request, and the callback stores a ticket. FixedUpdate then polls for the result at
 * random 3–10 second intervals until it succeeds or runs out of checks. Connector callbacks only
 * set the state and data. FixedUpdate raises OnQuickMatchResult, and the single m_ProcessingState
 * field keeps quick-match and refresh work from overlapping.
 */
using JCore.MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace JClientV2
{
	public class JRoomManager : MonoBehaviour
	{
		/// <summary>
		/// Lazily created singleton: Init builds the hosting GameObject once under s_SingletonLock,
		/// and GetInstance calls Init on first use.
		/// </summary>
		private static JRoomManager s_Instance = null;
		private static GameObject s_SingletonGameObject = null;
		private static object s_SingletonLock = new object();

		// Event callback.
		public event Action OnRoomListChange;
		/// <summary>
		/// The bool is success; the string is the matched result on success, or a "-1-" prefixed
		/// reason on failure.
		/// </summary>
		public event Action<bool, string> OnQuickMatchResult;


		// Simple Queue manager.
		public enum RoomManagerState
		{
			None = 0,
			Processing,

			QuickMatchRequest,
			QuickMatchRequestDone,
			QuickMatchCheckResponse,
			QuickMatchWaitingResponse,
			QuickMatchDone,
		};

		/// <summary>
		/// Bounds for the random wait before each result poll, drawn again after every poll.
		/// </summary>
		private static float			QUICK_MATCH_CHECK_RESPONSE_INTERVAL_MIN = 3.0f; // seconds
		private static float			QUICK_MATCH_CHECK_RESPONSE_INTERVAL_MAX = 10.0f; // seconds

		/// <summary>
		/// Only QuickMatchRequestDone, QuickMatchCheckResponse and QuickMatchDone make FixedUpdate
		/// act. The request and waiting states just block a new QuickMatch until a callback moves
		/// them on.
		/// </summary>
		private RoomManagerState		m_ProcessingState = RoomManagerState.None;
		List<GameRoom>					m_Database = new List<GameRoom>();

		/// <summary>
		/// Reused payload for quick-match requests; it is cleared before each use so keys from the
		/// previous request do not carry over.
		/// </summary>
		Dictionary<string, string>		m_TmpRequestData = new Dictionary<string, string>();

		// Quick Match processing
		private string					m_QuickMatchRequestTicket = null;

		/// <summary>
		/// The sixth timer expiry ends the match as failed, so at most five result polls are sent
		/// per quick match.
		/// </summary>
		private static int				QUICK_MATCH_MAX_CHECK_RESULT = 6;
		private int						m_QuickMatchResultCheckCount = 0;
		private JCore.JTimer			m_QuickMatchCheckResponseTimer = new JCore.JTimer();
		private string					m_QuickMatchResult = null;


		/// <summary>
		/// One room entry as sent by the server; all fields are set together by UpdateData.
		/// </summary>
		public class GameRoom
		{
			public string ID
			{
				get;
				private set;
			}
			public string GameVer
			{
				get;
				private set;
			}
			public string GameName
			{
				get;
				private set;
			}
			public Dictionary<string, object> CustomInfo
			{
				get;
				private set;
			}

			/// <summary>
			/// Leaves the room untouched and returns false if any of the four keys is missing.
			/// CustomInfo becomes null when the value is not a dictionary.
			/// </summary>
			public bool UpdateData(Dictionary<string, object> data)
			{
				if (data.ContainsKey("m_GameName") == false)
				{
					return false;
				}

				if (data.ContainsKey("m_CustomInfo") == false)
				{
					return false;
				}

				if (data.ContainsKey("m_GameVer") == false)
				{
					return false;
				}

				if (data.ContainsKey("m_ID") == false)
				{
					return false;
				}

				ID = data["m_ID"].ToString();
				GameName = data["m_GameName"].ToString();
				GameVer = data["m_GameVer"].ToString();
				CustomInfo = data["m_CustomInfo"] as Dictionary<string, object>;

				return true;
			}
		}

		/// <summary>
		/// The null check is repeated inside the lock so two callers racing past the first check do
		/// not create two instances.
		/// </summary>
		public static void Init()
		{
			if (s_Instance != null)
			{
				return;
			}

			lock (s_SingletonLock)
			{
				if (s_Instance != null)
				{
					return;
				}

				s_SingletonGameObject = new GameObject();
				s_Instance = s_SingletonGameObject.AddComponent<JRoomManager>();
				s_SingletonGameObject.name = "JRoomManager";
				s_SingletonGameObject.transform.parent = Common.GetRootNode().transform;
			}
		}

		public static JRoomManager GetInstance()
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
		}

		/// <summary>
		/// Turns states set by connector callbacks into timer setup, polling and the result event,
		/// one step per fixed update.
		/// </summary>
		private void FixedUpdate()
		{
			switch (m_ProcessingState)
			{
				case RoomManagerState.QuickMatchRequestDone:
					{
						m_ProcessingState = RoomManagerState.QuickMatchCheckResponse;
						m_QuickMatchResultCheckCount = 0;

						float countdown = UnityEngine.Random.Range(QUICK_MATCH_CHECK_RESPONSE_INTERVAL_MIN, QUICK_MATCH_CHECK_RESPONSE_INTERVAL_MAX);
						m_QuickMatchCheckResponseTimer.SetCountDown(countdown);

						// "-1" is the ticket QuickMatchRequestCallback leaves when the request
						// failed, so the flow stops here before any poll.
						if (m_QuickMatchRequestTicket == "-1")
						{
							if (OnQuickMatchResult != null)
							{
								OnQuickMatchResult(false, "-1" + "-" + "Quick Match Request Failed");
							}
							m_ProcessingState = RoomManagerState.None;
						}
					}
					break;
				case RoomManagerState.QuickMatchCheckResponse:
					{
						UpdateQuickMatchCheckResponse();
					}
					break;
				case RoomManagerState.QuickMatchDone:
					{
						if (OnQuickMatchResult != null)
						{
							OnQuickMatchResult(true, m_QuickMatchResult);
						}
						m_ProcessingState = RoomManagerState.None;
					}
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// Counts down with the fixed step. Only on the tick the timer expires does it count a
		/// check and send one result request.
		/// </summary>
		private void UpdateQuickMatchCheckResponse()
		{
			m_QuickMatchCheckResponseTimer.Update(Time.fixedDeltaTime);
			if (m_QuickMatchCheckResponseTimer.IsJustDone() == false)
			{
				return;
			}

			m_QuickMatchResultCheckCount++;
			if (m_QuickMatchResultCheckCount >= QUICK_MATCH_MAX_CHECK_RESULT)
			{
				if (OnQuickMatchResult != null)
				{
					OnQuickMatchResult(false, "-1" + "-" + "Maximum Number Checking Result Reached" );
				}
				m_ProcessingState = RoomManagerState.None;
				return;
			}

			float countdown = UnityEngine.Random.Range(QUICK_MATCH_CHECK_RESPONSE_INTERVAL_MIN, QUICK_MATCH_CHECK_RESPONSE_INTERVAL_MAX);
			m_QuickMatchCheckResponseTimer.SetCountDown(countdown);

			m_TmpRequestData.Clear();
			m_TmpRequestData["reqid"] = m_QuickMatchRequestTicket;
			// If the connector refuses, the state stays QuickMatchCheckResponse and the timer set
			// above retries at the next expiry; on success FixedUpdate idles until
			// QuickMatchResultCallback runs.
			if (JClientV2.JServerConnector.GetInstance().Request(JClientV2.JServerRequestTypeEnum.JServiceMpMatchingResult, m_TmpRequestData, QuickMatchResultCallback))
			{
				m_ProcessingState = RoomManagerState.QuickMatchWaitingResponse;
			}
		}

		private void _ParseGameRoomData(string result)
		{
			List<object> controllerList = JCore.MiniJSON.Json.Deserialize(result) as List<object>;
			if (controllerList == null)
			{
				return;
			}

			_MergeRoomList(controllerList);

			if (OnRoomListChange != null)
			{
				OnRoomListChange();
			}
		}

		/// <summary>
		/// tempList starts as every known room, and each room found in the reply is taken out of
		/// it, so what remains is dropped. Example: database {A,B}, reply [B,C] gives B updated, C
		/// added, A removed, leaving {B,C}.
		/// </summary>
		private void _MergeRoomList(List<object> controllerList)
		{
			List<GameRoom> tempList = new List<GameRoom>(m_Database);
			foreach (object obj in controllerList)
			{
				GameRoom controller = new GameRoom();
				if (controller.UpdateData(obj as Dictionary<string, object>) == false)
				{
					continue;
				}

				GameRoom dbObj = GetRoomByID(controller.ID);

				// New Controller
				if (dbObj == null)
				{
					JCore.JLog.Log(JCore.JLog.Channel.Info, "[JGameController] Add Game Room " + controller.ID);
					m_Database.Add(controller);
				}
				else
				{
					dbObj.UpdateData(obj as Dictionary<string, object>);
					if (tempList.Exists(p => p.ID == dbObj.ID) != false)
					{
						tempList.Remove(dbObj);
					}
				}
			}

			// Clean up
			foreach (GameRoom obj in tempList)
			{
				JCore.JLog.Log(JCore.JLog.Channel.Info, "[JRoomManager] Remove Game Room " + obj.ID);
				m_Database.Remove(obj);
			}
		}

		/// <summary>
		/// "{}" is sent as the query, an empty filter.
		/// </summary>
		public bool RefreshRoomList()
		{
			return RefreshRoomList("{}");
		}

		public bool RefreshRoomList(string filter)
		{
			if (JClientV2.JServerConnector.GetInstance().GetState() == JClientV2.JServerConnector.JServerConnectorState.Connected)
			{
				Dictionary<string, string> postData = new Dictionary<string, string>();
				postData.Add("query", filter);

				if (JClientV2.JServerConnector.GetInstance().Request(JClientV2.JServerRequestTypeEnum.JServiceGetRoomlist,
					postData, RoomRefreshCallback))
				{
					// Processing is only set from None, so a refresh during a quick match leaves
					// the quick-match state alone.
					if (m_ProcessingState == RoomManagerState.None)
					{
						m_ProcessingState = RoomManagerState.Processing;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		public GameRoom GetRoomByID(string id)
		{
			foreach (GameRoom controller in m_Database)
			{
				if (controller.ID == id)
				{
					return controller;
				}
			}

			return null;
		}

		public List<GameRoom> GetAllRooms()
		{
			// Returns the live list, which later refreshes change in place.
			return m_Database;
		}

		public bool CreateRoom(string gamename, string gameVersion, List<string> args)
		{
			JGameController.GameController jGameController = JGameController.GetInstance().ChoiceGameController("GSC");
			if (jGameController == null)
			{
				return false;
			}

			// Joins args with commas, e.g. ["a","b"] gives "a,b"; null or empty args give an empty
			// string.
			string attributes = string.Empty;
			if (args != null && args.Count > 0)
			{
				foreach (string listarg in args)
				{
					attributes += listarg;
					attributes += ",";
				}

				attributes = attributes.Substring(0, attributes.Length - 1);
			}

			// Create Game Server
			string startProcessURL = string.Format("https://{0}/start_process", jGameController.Address);
			Dictionary<string, string> postData = new Dictionary<string, string>();
			postData["game_name"] = gamename;
			postData["game_ver"] = gameVersion;
			postData["keepallive_mode"] = "http";
			postData["att"] = attributes;

			// Posts straight to the controller's host via the HTTP service, not through
			// JServerConnector, so there is no Connected check and no token.
			JCore.Net.HTTP.JHttpService.GetInstance().AddRequest(new JCore.Net.HTTP.JHttpService.HTTPRequestData(startProcessURL, JCore.Net.HTTP.JHttpService.HTTPRequestMethod.POST, postData, CreateRoomCallback));

			m_ProcessingState = RoomManagerState.Processing;

			return true;
		}

		/// <summary>
		/// Refused unless no other work is tracked. The ticket and result are reset before sending
		/// so old values cannot leak into this match.
		/// </summary>
		public bool QuickMatch(int quickmatchGroupID, string gameName, string gameVersion)
		{
			if (m_ProcessingState != RoomManagerState.None)
			{
				return false;
			}

			m_TmpRequestData.Clear();
			m_TmpRequestData["group"] = quickmatchGroupID.ToString();
			m_TmpRequestData["gamever"] = gameVersion;

			m_QuickMatchRequestTicket = string.Empty;
			m_QuickMatchResult = string.Empty;
			if (JClientV2.JServerConnector.GetInstance().Request(JClientV2.JServerRequestTypeEnum.JServiceMpMatchingRequest, m_TmpRequestData, QuickMatchRequestCallback))
			{
				m_ProcessingState = RoomManagerState.QuickMatchRequest;
				return true;
			}

			return false;
		}

		private void QuickMatchResultCallback(JClientV2.JServerRequestTypeEnum arg1, int responseCode, string data)
		{
			// Any reply sends the flow back to polling. Only a 200 whose body is neither of the
			// two not-found/not-ready strings is taken as the result.
			m_ProcessingState = RoomManagerState.QuickMatchCheckResponse;

			if (responseCode == 200)
			{
				if (    data != "-1" + "-" + "Room Not Found"
					 && data != "-2" + "-" + "Room Not Ready")
				{
					m_QuickMatchResult = data;
					m_ProcessingState = RoomManagerState.QuickMatchDone;
				}
			}

			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JRoomManager]QuickMatchResultCallback " + data);
		}

		private void QuickMatchRequestCallback(JClientV2.JServerRequestTypeEnum arg1, int responseCode, string data)
		{
			// Starts as the failure sentinel and is replaced only when a 200 body begins with '0'.
			m_QuickMatchRequestTicket = "-1";
			m_ProcessingState = RoomManagerState.QuickMatchRequestDone;

			if (responseCode == 200)
			{
				if (!string.IsNullOrEmpty(data) && data[0] == '0')
				{
					// Drops the first two characters, e.g. "0-1234" gives the ticket "1234".
					m_QuickMatchRequestTicket = data.Substring(2, data.Length - 2);
				}
			}

			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JRoomManager]QuickMatchRequestCallback " + data);
		}

		private void CreateRoomCallback(int arg1, string arg2, object arg3)
		{
			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JRoomManager] CreateRoomCallback " + arg2);

			// Returns the state to None whatever the response, freeing QuickMatch and refresh
			// tracking.
			m_ProcessingState = RoomManagerState.None;
		}

		private void RoomRefreshCallback(JClientV2.JServerRequestTypeEnum arg1, int arg2, string arg3)
		{
			if (arg2 == 200)
			{
				_ParseGameRoomData(arg3);
			}

			// Only clears the Processing state that RefreshRoomList set, so quick-match states in
			// progress are kept.
			if (m_ProcessingState == RoomManagerState.Processing)
			{
				m_ProcessingState = RoomManagerState.None;
			}
		}
	}
}
