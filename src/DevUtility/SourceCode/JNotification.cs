using System.Collections.Generic;

/// <summary>
/// What the server tells the player besides the profile. ParseJSON reads the "etc" of the
/// profile load and the m_Data of each later answer: "dailyLogin": true marks the first login
/// of the day (reported once by the main menu through DoDailyLogin, and the daily sign-in popup
/// shown once through ShouldShowPopup). ShowPopup shows a short notice on screen.
/// </summary>
public class JNotification
{
    private bool mIsDailyPopupPending;

    public bool DoDailyLogin
    {
        get;
        set;
    }

    public JNotification()
    {
        DoDailyLogin = false;
        mIsDailyPopupPending = false;
    }

    public void ParseJSON(Dictionary<string, object> data)
    {
        if (data == null)
        {
            return;
        }

        if (data.ContainsKey("dailyLogin") && data["dailyLogin"] is bool && (bool)data["dailyLogin"])
        {
            DoDailyLogin = true;
            mIsDailyPopupPending = true;
        }
    }

    /// <summary>
    /// True once after a daily login: the daily sign-in popup is due.
    /// </summary>
    public bool ShouldShowPopup()
    {
        if (mIsDailyPopupPending == false)
        {
            return false;
        }

        mIsDailyPopupPending = false;
        return true;
    }

    public void ShowPopup(string message)
    {
        CNotificationPopup popup = CUGUIManager.Instance.ShowPopup("NotificationPopup", string.Empty) as CNotificationPopup;
        if (popup != null)
        {
            popup.SetNotificationIcon(string.Empty);
            popup.SetNotificationContent(message);
        }
    }
}
