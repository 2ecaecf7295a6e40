/*
 * Keeps the shop catalog as a singleton component. The catalog is cached in a local file,
 * refreshed from the server each time the connector reaches Connected, and published through
 * OnShopDataRefresh. FixedUpdate drives a state machine: from None it loads the cache and creates
 * JShopManager so the manager is subscribed before any refresh, and from Refresh it sends the
 * cache checksum once the connector is Connected. A "0" reply republishes the cached catalog
 * instead of a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;
using JCore.MiniJSON;
using JCore.Utilities;
namespace JClientV2
{
    public class JShop : MonoBehaviour
    {
        /// <summary>
        /// Subscribes to connector state changes at construction: Connected starts a refresh, and
        /// any other state resets to None.
        /// </summary>
        public JShop()
        {
            JServerConnector.GetInstance().OnStateChange += JShop_OnStateChange;
        }
        public enum JShopState
        {
            None,
            Init,
            Refresh,
            Waiting,
            Complete,
            ErrorWhileRefreshing,
            ErrorWhileParseRefreshingData,
        }

        static string SHOPDATA_FILENAME = "bSQMS9Qa.bin";
        static JShop s_Instance;
        static object s_SingletonLock = new object();
        static GameObject s_SingletonGameObject;

        JShopState m_ProcessingState;
        /// <summary>
        /// MD5 of the cached text, sent as "checksum"; empty when no cache exists.
        /// </summary>
        string m_CheckSum = string.Empty;
        Dictionary<string, object> m_ShopData;
        public event Action<Dictionary<string, object>> OnShopDataRefresh;
        public string GameName;
        public string ProfileRawData;
        /// <summary>
        /// Creates the single instance on a new persistent GameObject under the root node; the lock
        /// with a second null check keeps concurrent callers from creating two.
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
                s_Instance = s_SingletonGameObject.AddComponent<JShop>();
                s_SingletonGameObject.name = "JShop";
                s_SingletonGameObject.transform.parent = Common.GetRootNode().transform;
            }
        }

        public static JShop GetInstance()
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
                // Runs once per reset, and Shutdown returns here, so the cache is reloaded after
                // every non-Connected state change.
                case JShopState.None:
                    LoadCacheData();
                    JShopManager.GetInstance();
                    m_ProcessingState = JShopState.Init;
                    break;
                case JShopState.Refresh:
                    if (JServerConnector.GetInstance().GetState() == JServerConnector.JServerConnectorState.Connected)
                    {
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data["checksum"] = m_CheckSum;
                        // If the request is refused, the state stays Refresh and the send is tried
                        // again on the next fixed step.
                        if (JServerConnector.GetInstance().Request(JServerRequestTypeEnum.JServiceShop, data, ShopRefreshCallback) == true)
                        {
                            m_ProcessingState = JShopState.Waiting;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Success stores the raw body and parses it; failure records the code in ProfileRawData
        /// and sets ErrorWhileRefreshing.
        /// </summary>
        void ShopRefreshCallback(JServerRequestTypeEnum requestType, int resultCode, string data)
        {
            if (resultCode == 200)
            {
                JLog.Log(JLog.DebugChannel, "[JShop]ShopRefreshCallbackCallback " + data);
                ProfileRawData = data;
                _LoadShop(data);
            }
            else
            {
                m_ProcessingState = JShopState.ErrorWhileRefreshing;
                ProfileRawData = "JShopState.ErrorWhileRefreshing " + resultCode.ToString();
            }
        }
        void _LoadShop(string data)
        {
            // A "0" body means the cache is still current: the cached catalog is republished, and
            // it is null when no cache file was loaded.
            if(data == "0")
            {
                LoadShopData(m_ShopData);
                return;
            }
            Dictionary<string, object> shopData = Json.Deserialize(data) as Dictionary<string, object>;
            if (shopData != null)
            {
                m_ShopData = shopData;
                // Caching the raw text also recomputes the checksum that the next refresh sends.
                SaveCacheData(data);
                LoadShopData(m_ShopData);
            }
            else
            {
                m_ProcessingState = JShopState.ErrorWhileParseRefreshingData;
            }
        }
        void SaveCacheData(string data)
        {
            m_CheckSum = JCrypto.CalculateMD5(data);
            JFileHelper.WriteStringToFile(SHOPDATA_FILENAME, data);
            JLog.Log(JLog.DebugChannel, "[JShop]Save CacheFile With Checksum: " + m_CheckSum);
        }
        void LoadCacheData()
        {
            string data = string.Empty;
            if (JFileHelper.ReadFileToString(SHOPDATA_FILENAME, out data) == true)
            {
                m_CheckSum = JCrypto.CalculateMD5(data);
                m_ShopData = Json.Deserialize(data) as Dictionary<string, object>;
                JLog.Log(JLog.DebugChannel, "[JShop]Load CacheFile With Checksum: " + m_CheckSum);
            }
            else
            {
                JLog.Log(1, "[JShop]Load CacheFile not Found");
            }
        }
        void LoadShopData(Dictionary<string, object> data)
        {
            if (OnShopDataRefresh != null)
            {
                OnShopDataRefresh(data);
            }
        }
        void Refresh()
        {
            m_ProcessingState = JShopState.Refresh;
        }
        void Shutdown()
        {
            m_ProcessingState = JShopState.None;
        }
        /// <summary>
        /// Returns null when no catalog is held, the key is absent, or the value is not a T.
        /// </summary>
        public T GetProfileKey<T>(string key) where T : class
        {
            if (m_ShopData == null)
                return default(T);

            if(!m_ShopData.ContainsKey(key))
            {
                return default(T);
            }
            return m_ShopData[key] as T;
        }
        public bool IsHasData()
        {
            return (m_ShopData != null);
        }
        void JShop_OnStateChange(JServerConnector.JServerConnectorState obj)
        {
            JLog.Log(JLog.DebugChannel, "[JShop]_OnStateChange " + obj);
            if (obj == JServerConnector.JServerConnectorState.Connected)
            {
                Refresh();
            }
            else
            {
                Shutdown();
            }
        }
    }
}
