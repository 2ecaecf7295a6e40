/*
 * Mobile Facebook API that adds a settable share dialog mode and an app invite call, which reports
 * through a typed callback.
 */
namespace Facebook.Unity.Mobile
{
    using Facebook.Unity.Mobile.Android;
    using UnityEngine;

    internal interface IMobileFacebook : IFacebook
    {
        ShareDialogMode ShareDialogMode { get; set; }

        void AppInvite(
            System.Uri appLinkUrl,
            System.Uri previewImageUrl,
            FacebookDelegate<IAppInviteResult> callback);
    }
}
