/*
 * Dispatches login and registration to a per-SNSType authenticator held in a registry, and ticks
 * every registered authenticator each fixed step with the configured timeout. A call is refused
 * with false when the type has no authenticator or that authenticator still has a request pending.
 * Each authenticator therefore handles one request at a time.
 */
using System.Collections.Generic;
using UnityEngine;
namespace JClientV2
{
    public class JSnsAuthenticate : MonoBehaviour
    {
        private static JSnsAuthenticate s_Instance;
        private static object s_SingletonLock = new object();
        private static GameObject s_SingletonGameObject = null;
        private Dictionary<SNSType, JSNSAuthenticateInterface> m_AuthDatabase;

        public int RequestTimeOutSec{ get; set;}
        /// <summary>
        /// Filling the registry at construction keeps FixedUpdate from iterating a null dictionary.
        /// </summary>
        private JSnsAuthenticate()
        {
            m_AuthDatabase = null;
            InitConfig();
        }

        /// <summary>
        /// Creates the single instance on a new persistent GameObject under the root node, with a
        /// locked second check against double creation.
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
                s_Instance = s_SingletonGameObject.AddComponent<JSnsAuthenticate>();
                s_SingletonGameObject.name = "JSnsAuthenticate";
                s_SingletonGameObject.transform.parent = JCore.Utilities.Common.GetRootNode().transform;
            }
        }

        public static JSnsAuthenticate GetInstance()
        {
            if(s_Instance == null)
            {
                Init();
            }
            return s_Instance;
        }
        public void Awake()
        {
            DontDestroyOnLoad(this);
        }

        public void FixedUpdate()
        {
            foreach (KeyValuePair<SNSType, JSNSAuthenticateInterface> pair in m_AuthDatabase)
            {
                pair.Value.Update(Time.fixedDeltaTime,RequestTimeOutSec);
            }
        }
        /// <summary>
        /// Default setup with only the anonymous authenticator and a timeout of 20; calling it
        /// discards any registered authenticators.
        /// </summary>
        public void InitConfig()
        {
            m_AuthDatabase = new Dictionary<SNSType, JSNSAuthenticateInterface>();
            m_AuthDatabase[SNSType.Anonymous] = new JAnonymousAuthenticate();
            RequestTimeOutSec = 20;
        }
        /// <summary>
        /// Uses the given dictionary itself as the registry, so later changes to it take effect. It
        /// leaves RequestTimeOutSec unchanged, and null falls back to the defaults.
        /// </summary>
        public void InitConfig(Dictionary<SNSType, JSNSAuthenticateInterface> configData)
        {
            if(configData == null)
            {
                InitConfig();
                return;
            }
            m_AuthDatabase = configData;

        }
        /// <summary>
        /// Returns true once the request is handed over; the outcome arrives later through
        /// Callback, from the authenticator's Update.
        /// </summary>
        public bool PerformLogin(SNSType type,string username,string pass,Dictionary<string,string> ExtraData,JSNSAuthenticateCallback.ResultCallback Callback)
        {
            JSNSAuthenticateInterface interf = _GetAuthenthicate(type);
            if(interf == null)
            {	
                return false;
            }
            if (interf.IsReady() == false)
            {
                return false;
            }

            interf.DoLogin(username, pass, ExtraData, Callback);
            return true;
        }

        public bool PerformRegister(SNSType type, string username, string pass, Dictionary<string, string> ExtraData, JSNSAuthenticateCallback.ResultCallback Callback)
        {
            JSNSAuthenticateInterface interf = _GetAuthenthicate(type);
            if(interf == null)
            {	
                return false;
            }
            if (interf.IsReady() == false)
            {
                return false;
            }

            interf.DoRegister(username, pass, ExtraData, Callback);
            return true;         
        }
        private JSNSAuthenticateInterface _GetAuthenthicate(SNSType type)
        {
            if (m_AuthDatabase.ContainsKey(type))
            {
                return m_AuthDatabase[type];
            }
            return null;
        }
    }
}
