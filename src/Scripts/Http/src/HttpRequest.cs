/*
 * Content-change callback type and request states, from Waiting through Reading to Done.
 */
namespace HTTP
{
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    public delegate void ContentsChangedDelegate();

    public enum RequestState
    {
        Waiting,
        Reading,
        Done
    }
}
