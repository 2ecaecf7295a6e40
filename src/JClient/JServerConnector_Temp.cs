/*
 * Sends authenticated HTTP POST requests to a game server and tracks the login state. Login posts
 * credentials. The shared HTTP callback then reads the access token from the reply and moves the
 * state to Connected. Request attaches that token to every later call. Replies are queued, and
 * FixedUpdate hands them to callers one per fixed step. Repeated timeouts while connected end the
 * session.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JCore.Net.HTTP;

namespace JClientV2
{
	public class JServerConnector : MonoBehaviour
	{
		public enum JServerConnectorState
		{
			None = 0,
			Discovery, // Query from Portal
			Initialled, // SDK Initialled
			Connected, // Connected and logged-in
			Disconnected, // Error on last request or response
		};

		// Response queue, this reponses must be handle in main thread.
		private class JServerResponse
		{
			public int responseCode;
			public string response;
			public Action<JServerRequestTypeEnum, int, string> responseCallback;
			public JServerRequestTypeEnum requestType;

			public JServerResponse(int _responseCode, string _response, Action<JServerRequestTypeEnum, int, string> _responseCallback, JServerRequestTypeEnum _requestType)
			{
				responseCode = _responseCode;
				response = _response;
				responseCallback = _responseCallback;
				requestType = _requestType;
			}
		}
		/// <summary>
		/// Filled by _JServerRequestCallback and drained by FixedUpdate, so caller callbacks run
		/// from the component's update loop.
		/// </summary>
		private Queue<JServerResponse> m_ResponseQueue = new Queue<JServerResponse>();

		protected Dictionary<JServerRequestTypeEnum, string> m_RoutePath = new Dictionary<JServerRequestTypeEnum, string>();

		protected JServerConnectorState m_CurrentState = JServerConnectorState.None;
		public event System.Action<JServerConnectorState> OnStateChange;

		public string ServerProtocol
		{
			get;
			set;
		}

		public string ServerAddress
		{
			get;
			set;
		}

		public string AccessToken
		{
			get;
			protected set;
		}

		public string UserCredential
		{
			get;
			protected set;
		}

		public SNSType UserCredentialType
		{
			get;
			protected set;
		}

		protected string m_lastCredential;
		protected SNSType m_lastCredentialType;
		/// <summary>
		/// Number of 408 replies in a row received while Connected; any other reply resets it.
		/// </summary>
		protected byte m_DisconnectCount;

		public byte MaxContinuousRequestFailed
		{
			get;
			set;
		}

		// Singleton
		private static object				s_SingletonLock = new object();
		private static GameObject			s_SingletonGameObject = null;
		private static JServerConnector		s_Instance = null;

		/// <summary>
		/// _InitRoutePath calls the virtual _StartDiscovery from here, so an override runs before
		/// the subclass constructor body. No OnStateChange handler can be attached yet, so these
		/// state changes reach no one.
		/// </summary>
		public JServerConnector()
		{
			MaxContinuousRequestFailed = 5;

			_SetState(JServerConnectorState.None);
			_InitRoutePath();
		}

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
				// The singleton is a JServerConnectorV2 component, so its overrides of the virtual
				// members are what callers get.
				s_Instance = s_SingletonGameObject.AddComponent<JServerConnectorV2>();
				s_SingletonGameObject.name = "JServerConnector";
				s_SingletonGameObject.transform.parent = Common.GetRootNode().transform;
			}
		}

		public static JServerConnector GetInstance()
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

		public virtual void FixedUpdate()
		{
			// At most one reply is delivered per fixed step; others wait in order.
			if (m_ResponseQueue.Count > 0)
			{
				JServerResponse resp = m_ResponseQueue.Dequeue();
				if (resp.responseCallback != null)
				{
					resp.responseCallback(resp.requestType, resp.responseCode, resp.response);
				}
			}
		}

		public virtual bool Login(SNSType snsType, string username, string pass, string gameName, string cp, string os, Action<JServerRequestTypeEnum, int, string> Callback)
		{
			// Only allowed before a login or after a disconnect, so a session in progress cannot
			// be replaced.
			if (m_CurrentState != JServerConnectorState.Initialled && m_CurrentState != JServerConnectorState.Disconnected)
			{
				return false;
			}

			Dictionary<string, string> postData = new Dictionary<string, string>();
			postData["type"] = _GetCredentialType(snsType);
			postData["username"] = username;
			postData["pass"] = pass;
			postData["gamename"] = gameName;

			// Device unique ID
			postData["mac"] = JCore.JSystem.GetDeviceUniqueID();
			
			// Note: CP and OS are temporary in the implementation period
			postData["cp"] = cp;
			postData["os"] = os;

			string requestPath = _GetRequestPath(JServerRequestTypeEnum.JServiceAuthenticate);

			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JServerConnector] Login Request :" + requestPath);
			JHttpService.HTTPRequestData request = new JHttpService.HTTPRequestData(requestPath, JHttpService.HTTPRequestMethod.POST, postData, _JServerRequestCallback);
			// The JServerRequest travels as CustomData so _JServerRequestCallback can recover the
			// type and the caller's callback.
			request.CustomData = new JServerRequest(JServerRequestTypeEnum.JServiceAuthenticate, postData, Callback);

			JHttpService.GetInstance().AddRequest(request);

			// Held as pending and only copied to UserCredential once the auth reply succeeds.
			m_lastCredential = _BuildCredentialString(snsType, username);
			m_lastCredentialType = snsType;

			return true;
		}

		public virtual bool Logout()
		{
			if (m_CurrentState != JServerConnectorState.Connected)
			{
				return false;
			}

			// Reset the state then
			AccessToken = string.Empty;
			UserCredential = string.Empty;
			// Only local state is cleared; no request is sent to the server.
			UserCredentialType = SNSType.Anonymous; 

			_SetState(JServerConnectorState.Initialled);

			// Return
			return true;
		}

		// Request and Response for generic purpose
		public virtual bool Request(JServerRequestTypeEnum requestType, Dictionary<string, string> payload, Action<JServerRequestTypeEnum, int, string> Callback)
		{
			if (m_CurrentState != JServerConnectorState.Connected)
			{
				return false;
			}

			if (payload == null)
			{
				payload = new Dictionary<string, string>();
			}

			// Adds the token to the caller's dictionary itself when one is passed.
			payload["token"] = AccessToken;

			string requestPath = _GetRequestPath(requestType);

			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JServerConnector] Request :" + requestPath);
			JHttpService.HTTPRequestData request = new JHttpService.HTTPRequestData(requestPath, JHttpService.HTTPRequestMethod.POST, payload, _JServerRequestCallback);
			request.CustomData = new JServerRequest(requestType, payload, Callback);

			JHttpService.GetInstance().AddRequest(request);

			return true;
		}

		// Request and Response for generic purpose
		public virtual bool Request(string endPoint, Dictionary<string, string> payload, Action<JServerRequestTypeEnum, int, string> Callback)
		{
			if (m_CurrentState != JServerConnectorState.Connected)
			{
				return false;
			}

			if (payload == null)
			{
				payload = new Dictionary<string, string>();
			}

			payload["token"] = AccessToken;

			string requestPath = _GetRequestPath(endPoint);

			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JServerConnector] Request :" + requestPath);
			JHttpService.HTTPRequestData request = new JHttpService.HTTPRequestData(requestPath, JHttpService.HTTPRequestMethod.POST, payload, _JServerRequestCallback);
			request.CustomData = new JServerRequest(JServerRequestTypeEnum.JServiceCustomEndPoint, payload, Callback);

			JHttpService.GetInstance().AddRequest(request);

			return true;
		}

		// Misc function
		public JServerConnectorState GetState()
		{
			return m_CurrentState;
		}

		// Internal helper method
		protected string _BuildCredentialString(SNSType snsType, string username)
		{
			// Gives e.g. "email:name"; an unmapped type gives ":name".
			return _GetCredentialType(snsType) + ":" + username;
		}

		protected string _GetCredentialType(SNSType snsType)
		{
			switch (snsType)
			{
				case SNSType.Anonymous:
					return "anonymous";
				case SNSType.Email:
					return "email";
				case SNSType.Facebook:
					return "facebook";
				default:
					return string.Empty;
			}
		}

		// Internal call back function
		private class JServerRequest
		{
			public JServerRequestTypeEnum RequestType;
			public Dictionary<string, string> Data;
			public Action<JServerRequestTypeEnum, int, string> Callback;

			public JServerRequest(JServerRequestTypeEnum type, Dictionary<string, string> data, Action<JServerRequestTypeEnum, int, string> callback)
			{
				RequestType = type;
				Data = data;
				Callback = callback;
			}
		}

		private void _JServerRequestCallback(int responeCode, string data, object customData)
		{
			JServerRequest request = customData as JServerRequest;
			// Auth replies carry the access token, so their body is kept out of the log.
			bool isAuthResponse = request != null &&
				(request.RequestType == JServerRequestTypeEnum.JServiceAuthenticate ||
				 request.RequestType == JServerRequestTypeEnum.JServiceAutologin);
			JCore.JLog.Log(JCore.JLog.Channel.Info, "[JServerConnector] Response - " + (isAuthResponse ? "<hidden>" : data));
			if (request != null)
			{
				m_ResponseQueue.Enqueue(new JServerResponse(responeCode, data, request.Callback, request.RequestType));

				// _GatherResult runs before the queued callback is delivered, so a Login callback
				// already sees the new state and token.
				_GatherResult(request, responeCode, data);
			}
		}

		private void _GatherResult(JServerRequest request, int responeCode, string data)
		{
			if (request.RequestType == JServerRequestTypeEnum.JServiceAuthenticate ||
				request.RequestType == JServerRequestTypeEnum.JServiceAutologin)
			{
				// A body starting with '0' is success, and the token is everything after the first
				// two characters; any other body, including an empty one, disconnects.
				if (data.Length > 0 && data[0] == '0')
				{
					AccessToken = data.Substring(2, data.Length - 2);
					UserCredentialType = m_lastCredentialType;
					UserCredential = m_lastCredential;

					m_lastCredential = string.Empty;
					m_lastCredentialType = SNSType.Anonymous;

					JCore.JLog.Log(JCore.JLog.Channel.Info, "[JServerConnector] AccessToken received");

					_SetState(JServerConnectorState.Connected);
				}
				else
				{
					_SetState(JServerConnectorState.Disconnected);
				}
			}

			// With the default limit of 5, 408 replies one to five raise the count to 5, and the
			// sixth ends the session: token cleared, Logout sets Initialled, then the state
			// becomes Disconnected.
			if (responeCode == 408 &&
				m_CurrentState == JServerConnectorState.Connected &&
				m_DisconnectCount >= MaxContinuousRequestFailed)
			{
				AccessToken = string.Empty;
				Logout();
				_SetState(JServerConnectorState.Disconnected);
			}
			else if (responeCode == 408 &&
					m_CurrentState == JServerConnectorState.Connected)
			{
				m_DisconnectCount++;
			}
			else
			{
				m_DisconnectCount = 0;
			}
		}

		// Route and Path 
		protected virtual string _GetRequestPath(JServerRequestTypeEnum requestType)
		{
			if (m_RoutePath.ContainsKey(requestType) == true)
			{
				return ServerProtocol + "://" + ServerAddress + m_RoutePath[requestType];
			}
			else
			{
				// In this class the route table only holds the authenticate entry, so other
				// request types give an empty path here.
				return string.Empty;
			}
		}

		protected virtual string _GetRequestPath(string endPoint)
		{
			return ServerProtocol + "://" + ServerAddress + endPoint;
		}

		protected void _InitRoutePath()
		{
			m_RoutePath.Clear();

			m_RoutePath[JServerRequestTypeEnum.JServiceAuthenticate] = "/auth";

			// Discovery is set before _StartDiscovery, which in this class moves straight on to
			// Initialled.
			_SetState(JServerConnectorState.Discovery);

			_StartDiscovery();
		}

		protected virtual void _StartDiscovery()
		{
			// Fixed server address; ServerProtocol must still be set by callers before paths are
			// built.
			ServerAddress = "beta-portal.example:1099";
			_SetState(JServerConnectorState.Initialled);
		}

		protected void _SetState(JServerConnectorState state)
		{
			m_CurrentState = state;
			_RaiseOnStateChange();
		}

		protected void _RaiseOnStateChange()
		{
			if (OnStateChange != null)
			{
				OnStateChange(m_CurrentState);
			}
		}

		public void OnServerModeStart()
		{
			// Sets the field directly instead of through _SetState, so OnStateChange is not
			// raised.
			m_CurrentState = JServerConnectorState.Connected;
		}	
	}
}
