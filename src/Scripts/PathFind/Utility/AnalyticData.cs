namespace MOBA
{
    /// <summary>
    /// Contains analytic type
    /// </summary>
    public enum EAnalyticType : byte
    {
        /// <summary>
        /// Explicit byte values. GoogleAnalytics is 0, the default.
        /// </summary>
        GoogleAnalytics = 0,
        UnityAnalytics = 1,
        GameAnalytics = 2,
        FlurryAnalytics = 3
    }    
}
