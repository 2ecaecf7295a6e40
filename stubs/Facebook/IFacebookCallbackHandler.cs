// Stands in for the Facebook SDK for Unity: IFacebookCallbackHandler, what native dialogs report back to (IMobileFacebookCallbackHandler extends it).
namespace Facebook.Unity
{
	/// <summary>
	/// Empty in this stub; the SDK's handler declares the OnInitComplete, OnLoginComplete and other
	/// completion callbacks.
	/// </summary>
	internal interface IFacebookCallbackHandler
	{
	}
}
