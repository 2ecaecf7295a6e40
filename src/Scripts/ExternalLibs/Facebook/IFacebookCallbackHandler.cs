namespace Facebook.Unity.Mobile
{
    using Facebook.Unity;
    using Facebook.Unity.Mobile.Android;
    using UnityEngine;

    /// <summary>
    /// Adds the app-invite completion callback to the base handler.
    /// </summary>
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        /// <summary>
        /// Called when an app invite dialog completes.
        /// </summary>
        /// <param name="message">Message.</param>
        void OnAppInviteComplete(string message);
    }
}
