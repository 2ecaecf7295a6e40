// Stands in for the Facebook SDK for Unity: IFacebook, the SDK's platform implementation (IMobileFacebook extends it).
namespace Facebook.Unity
{
	/// <summary>
	/// Empty in this stub; the SDK's IFacebook declares the platform's login, API and dialog calls.
	/// </summary>
	internal interface IFacebook
	{
	}
}
