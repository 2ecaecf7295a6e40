/*
 * Fetches the user profile as a singleton component and publishes the parsed JSON through
 * OnUserProfileRefresh. Reaching Connected clears the profile and sets Refresh. FixedUpdate then
 * sends a JServiceProfile request filtered by GameName, or calls ExternalProfileRequest when one
 * is set, and moves to Waiting once the send is accepted. Disconnected returns to None; other
 * connector states leave the current state alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore.MiniJSON;
namespace JClientV2
{
    public class JUserProfile : MonoBehaviour
    {      

        public enum JUserProfileState
        {
            None,
            Refresh,
            Waiting,
            Complete,
            ErrorWhileRefreshing,
            ErrorWhileParseRefreshingData,
            
        }

        static JUserProfile s_Instance;
        static object s_SingletonLock = new object();
        static GameObject s_SingletonGameObject;

        /// <summary>
        /// Only Refresh triggers work; the other states are just recorded.
        /// </summary>
        JUserProfileState m_ProcessingState;
        Dictionary<string, object> m_ProfileData;
        public event Action<Dictionary<string, object>> OnUserProfileRefresh;
        public string GameName;
        public string ProfileRawData;

        /// <summary>
        /// Use in case that we do not use JServerConnector to perform the requests
        /// </summary>
        public Func<Action<JServerRequestTypeEnum, int, string>, bool> ExternalProfileRequest;
        /// <summary>
        /// Subscribes to connector state changes at construction, so the component reacts to
        /// Connected and Disconnected from then on.
        /// </summary>
        public JUserProfile()
        {
            JServerConnector.GetInstance().OnStateChange += JUserProfile_OnStateChange;            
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
                s_Instance = s_SingletonGameObject.AddComponent<JUserProfile>();
                s_SingletonGameObject.name = "JUserProfile";
                s_SingletonGameObject.transform.parent = JCore.Utilities.Common.GetRootNode().transform;
            }
        }

        public static JUserProfile GetInstance()
        {
            if (s_Instance == null)
            {
                Init();
            }
            return s_Instance;
        }
        public void Awake()
        {
            DontDestroyOnLoad(this);
        }

        void FixedUpdate()
        {
            switch (m_ProcessingState)
            {
                case JUserProfileState.Refresh:
                    // Both the built-in and the external request wait for the connector to be
                    // Connected. Until then, and whenever a send is refused, the state stays
                    // Refresh and the send is retried each fixed step.
                    if (JServerConnector.GetInstance().GetState() == JServerConnector.JServerConnectorState.Connected)
                    {
                        if (ExternalProfileRequest == null)
                        {
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data["filter"] = GameName;
                            if (JServerConnector.GetInstance().Request(JServerRequestTypeEnum.JServiceProfile, data, UserProfileRefreshCallback) == true)
                            {
                                m_ProcessingState = JUserProfileState.Waiting;
                            }
                        }
                        else
                        {
                            // The external delegate receives the same callback and must return
                            // true once it has sent the request.
                            if (ExternalProfileRequest(UserProfileRefreshCallback) == true)
                            {
                                m_ProcessingState = JUserProfileState.Waiting;
                            }
                        }
                    }
                    break;                
            }
        }

        /// <summary>
        /// A non-200 code moves to ErrorWhileRefreshing and stores the code in ProfileRawData;
        /// success keeps the raw body there and parses it.
        /// </summary>
        void UserProfileRefreshCallback(JServerRequestTypeEnum requestType, int resultCode, string data)
        {
            if (resultCode == 200)
            {
                JCore.JLog.Log(JCore.JLog.DebugChannel, "[JUserProfile]UserProfileRefreshCallback " + data);
                ProfileRawData = data;
                _LoadUserProfile(data);
            }
            else
            {
                m_ProcessingState = JUserProfileState.ErrorWhileRefreshing;
                ProfileRawData = "JUserProfileState.ErrorWhileRefreshing " + resultCode.ToString();
            }
        }
        /// <summary>
        /// A body that is not a JSON object leaves the profile null and raises no event.
        /// </summary>
        void _LoadUserProfile(string data)
        {
            m_ProfileData = Json.Deserialize(data) as Dictionary<string, object>;
            if (m_ProfileData != null)
            {
                if(OnUserProfileRefresh != null)
                {
                    OnUserProfileRefresh(m_ProfileData);
                }
            }
        }
        /// <summary>
        /// Clearing the profile makes IsLoadingComplete false until the next successful parse.
        /// </summary>
        public void Refresh()
        {
            m_ProfileData = null;
            m_ProcessingState = JUserProfileState.Refresh;
        }
        public void Shutdown()
        {
            m_ProcessingState = JUserProfileState.None;
        }
        /// <summary>
        /// Returns null when no profile is loaded, the key is absent, or the value is not a T.
        /// </summary>
        public T GetProfileKey<T>(string key) where T : class
        {
            if (m_ProfileData == null)
                return default(T);
            if(!m_ProfileData.ContainsKey(key))
            {
                return default(T);
            }
            return m_ProfileData[key] as T;
        }
        /// <summary>
        /// True once a profile object has been parsed, whatever state the state machine is in.
        /// </summary>
        public bool IsLoadingComplete()
        {
            return (m_ProfileData != null);
        }
        void JUserProfile_OnStateChange(JServerConnector.JServerConnectorState obj)
        {
            JCore.JLog.Log(JCore.JLog.DebugChannel, "[JUserProfile]_OnStateChange " + obj);
            if (obj == JServerConnector.JServerConnectorState.Disconnected)
            {
                Shutdown();
            }
            else if(obj == JServerConnector.JServerConnectorState.Connected)
            {
                Refresh();
            }
        }
    }
}
