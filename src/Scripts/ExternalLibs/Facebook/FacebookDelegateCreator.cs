/*
 * Result contracts for Facebook SDK calls. Every result exposes an error, raw and parsed data, a
 * cancellation flag and a texture, and each subinterface adds the field its own call returns.
 * Callbacks receive these results through FacebookDelegate, whose constraint limits T to IResult
 * types.
 */
namespace Facebook.Unity
{
    using Facebook.Unity.Mobile;

    public interface IResult
    {
        string Error { get; }

        global::System.Collections.Generic.IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }

        global::UnityEngine.Texture Texture { get; }
    }

    public interface IGetDeepLinkResult : IResult
    {
        string DeepLink { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        global::System.Collections.Generic.IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        global::System.Collections.Generic.IList<object> ResultList { get; }
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void HideUnityDelegate(bool isUnityShown);
    
    public delegate void InitDelegate();

    /// <summary>
    /// An unset ShareDialogMode is AUTOMATIC, because that is the zero value.
    /// </summary>
    public enum ShareDialogMode
    {
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    /// <summary>
    /// Internal-only result that adds a CallbackId to the common result fields.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
