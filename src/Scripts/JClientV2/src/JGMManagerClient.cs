using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;

namespace JClientV2
{
	/// <summary>
	/// Game-master requests: the profile load, save and action batches (/data, /profile) and the
	/// match begin and end checks (/match). Each request goes to the server through
	/// JServerConnector.Request (ticket protocol, token added there); its GMRequest comes back in
	/// a GMResponse with the server's text (Response, for JResponse.Parse) and how it ended
	/// (ErrorCode: success, or the failed HTTP status such as 408 for a time-out).
	/// A request that cannot leave (not logged in) ends with 401 on the next frame.
	/// </summary>
	public class JGMManagerClient : MonoBehaviour
	{
		#region Error codes
		public enum EErrorCode
		{
			Success = 0,
		}

		public enum EGMError
		{
			NONE = 0,
		}
		#endregion

		#region Request and response
		public class GMRequest
		{
			public string RequestPath;
			public Dictionary<string, string> Payload = new Dictionary<string, string>();
			public Action<GMResponse> Callback;
			public object CustomData;
		}

		public class GMResponse
		{
			public enum EGMResponse
			{
				Success = 0,
			}

			public GMRequest Request
			{
				get;
				private set;
			}

			public JOnlineErrorCode ErrorCode
			{
				get;
				private set;
			}

			public string Response
			{
				get;
				private set;
			}

			public GMResponse(GMRequest request, JOnlineErrorCode errorCode, string response)
			{
				Request = request;
				ErrorCode = errorCode;
				Response = response;
			}
		}
		#endregion

		private const int STATUS_OK = 200;
		private const int STATUS_UNAUTHORIZED = 401;

		// Singleton
		private static object				s_SingletonLock = new object();
		private static GameObject			s_SingletonGameObject = null;
		private static JGMManagerClient		s_Instance = null;

		// Requests that could not be sent, answered on the next frame
		private Queue<GMResponse> m_RefusedResponses = new Queue<GMResponse>();

		public static JGMManagerClient GetInstance()
		{
			if (s_Instance == null)
			{
				lock (s_SingletonLock)
				{
					if (s_Instance == null)
					{
						s_SingletonGameObject = new GameObject();
						s_Instance = s_SingletonGameObject.AddComponent<JGMManagerClient>();
						s_SingletonGameObject.name = "JGMManagerClient";
						s_SingletonGameObject.transform.parent = Common.GetRootNode().transform;
					}
				}
			}

			return s_Instance;
		}

		public void Awake()
		{
			GameObject.DontDestroyOnLoad(this);
		}

		public void Update()
		{
			int count = m_RefusedResponses.Count;
			for (int i = 0; i < count; ++i)
			{
				_RaiseResponse(m_RefusedResponses.Dequeue());
			}
		}

		public void AddRequest(GMRequest request)
		{
			JLog.Log(JLog.DebugChannel, "[JGMManagerClient] Request " + request.RequestPath);

			bool isSent = JServerConnector.GetInstance().Request(request.RequestPath, request.Payload,
				delegate (JServerRequestTypeEnum requestType, int responseCode, string data)
				{
					_OnServerResponse(request, responseCode, data);
				});

			if (isSent == false)
			{
				JLog.Log(0, "[JGMManagerClient] Not connected, request refused: " + request.RequestPath);
				m_RefusedResponses.Enqueue(new GMResponse(request, new JOnlineErrorCode(STATUS_UNAUTHORIZED), string.Empty));
			}
		}

		#region Internal
		private void _OnServerResponse(GMRequest request, int responseCode, string data)
		{
			JOnlineErrorCode errorCode = (responseCode == STATUS_OK) ? JOnlineErrorCode.None : new JOnlineErrorCode(responseCode);
			_RaiseResponse(new GMResponse(request, errorCode, data != null ? data : string.Empty));
		}

		private void _RaiseResponse(GMResponse response)
		{
			if (response.Request.Callback != null)
			{
				response.Request.Callback(response);
			}
		}
		#endregion
	}
}
