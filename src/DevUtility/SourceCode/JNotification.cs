using System.Collections.Generic;

/// <summary>
/// What the server tells the player besides the profile. ParseJSON reads the "etc" of the
/// profile load and the m_Data of each later answer: "dailyLogin": true marks the first login
/// of the day (reported once by the main menu through DoDailyLogin, and the daily sign-in popup
/// shown once through ShouldShowPopup); a reward that raised the account's level (its RewardInfo's
/// AccountExp "preLevel_newLevel_exp") marks the level-up that the reward's popup shows (CUserCache's
/// UserLevelUp, cleared by the UpAccPopup). ShowPopup shows a short notice on screen.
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

        Dictionary<string, object> reward = data.ContainsKey("RewardInfo") ? data["RewardInfo"] as Dictionary<string, object> : null;
        if (reward != null && reward.ContainsKey("AccountExp"))
        {
            string[] levels = reward["AccountExp"].ToString().Split('_');
            int preLevel;
            int newLevel;
            if (levels.Length == 3 && int.TryParse(levels[0], out preLevel) && int.TryParse(levels[1], out newLevel) && newLevel > preLevel)
            {
                CUserCache.SetUserLevelUp(1);
            }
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
