/// <summary>
/// Settings of this build of the client.
/// </summary>
public static class _BuildConfig
{
	public const int CLIENT_VERSION_MAJOR = 1;
	public const int CLIENT_VERSION_MINOR = 0;

	// Google Analytics property of the build: none for this build
	public const string ANALYTIC_TRACKING_ID = "";
}
