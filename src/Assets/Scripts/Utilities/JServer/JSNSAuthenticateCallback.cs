/*
 * Declares the delegate that reports an authentication result, username and token.
 */
namespace JClientV2
{
    public class JSNSAuthenticateCallback
    {
        public JSNSAuthenticateCallback()
        {
        }
        public delegate void ResultCallback(bool result, string username, string token);
    }
}
