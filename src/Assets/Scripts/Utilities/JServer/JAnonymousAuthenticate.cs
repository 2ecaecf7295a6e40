/*
 * Completes anonymous login and registration locally, without contacting a server. DoLogin or
 * DoRegister only stores the credentials and callback. The next Update call reports success with
 * them, passing the password in the token position. While a callback is pending, IsReady returns
 * false, so JSnsAuthenticate refuses a second request.
 */
using System.Collections.Generic;
namespace JClientV2
{
    public class JAnonymousAuthenticate : JSNSAuthenticateInterface
    {
        string m_UserName;
        string m_Pass;
        JSNSAuthenticateCallback.ResultCallback m_Callback;
        public JAnonymousAuthenticate()
        {
        }     
        public void Update(float dt, float timeOut)
        {
            if (m_Callback != null)
            {
                m_Callback(true, m_UserName, m_Pass);
                m_Callback = null;
                // Clearing the callback makes IsReady true again and ensures the result is
                // reported exactly once.
                m_UserName = m_Pass = string.Empty;
            }
        }

        public void DoLogin(string username, string pass, Dictionary<string, string> ExtraData, JSNSAuthenticateCallback.ResultCallback Callback)
        {
            m_Callback = Callback;
            m_UserName = username;
            m_Pass = pass;
        }

        public void DoRegister(string username, string pass, Dictionary<string, string> ExtraData, JSNSAuthenticateCallback.ResultCallback Callback)
        {
            m_Callback = Callback;
            m_UserName = username;
            m_Pass = pass;
        }

        public bool IsReady()
        {
            return (m_Callback == null);
        }
    }
}
