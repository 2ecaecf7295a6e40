// Stands in for the Facebook SDK for Unity: IAppInviteResult, the result of an app invite dialog.
namespace Facebook.Unity
{
	public interface IAppInviteResult : IResult
	{
	}
}
