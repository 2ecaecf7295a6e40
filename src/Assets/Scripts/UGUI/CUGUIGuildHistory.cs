/*
 * Drives one row of the guild history list. A row is either a date header or a single event line.
 * Init must run first to cache the text, star and parent objects. SetTime and SetEvent then switch
 * which parent is active and fill the text. SetEvent turns a history record into a localized
 * sentence according to its Message type, using only user vcards that are already cached, and it
 * returns false when the row cannot be filled. Names of members with a role other than junior get
 * the role appended through _GetName.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CUGUIGuildHistory : MonoBehaviour
{
    Text mTime = null;
    Text mEvent = null;
    GameObject mStar = null;


    public bool IsTimeRow {
        // This reports which of the two layouts SetTime or SetEvent last activated.
        get { return mTime.transform.parent.gameObject.activeSelf; }
    }

    /// <summary>
    /// Each lookup runs only while its field is still null, so calling Init again is cheap. mEvent
    /// must be found before mStar, because the star is searched under the event text.
    /// </summary>
    public void Init() {
        if (mTime == null) {
            mTime = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(gameObject, "Time"), "Text").GetComponent<Text>();
        }

        if (mEvent == null) {
            mEvent = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(gameObject, "Event"), "Text").GetComponent<Text>();
        }

        if (mStar == null) {
            mStar = CGameUtility.FindObjectChild(mEvent.gameObject, "Star");
        }
    }

    public void SetTime(DateTime time) {
        mTime.transform.parent.gameObject.SetActive(true);
        mEvent.transform.parent.gameObject.SetActive(false);

        // The date is shown in local time as day-month-year with no clock part. Event rows carry
        // the hour and minute instead.
        mTime.text = time.ToLocalTime().ToString("dd-MM-yyyy");
    }

    public bool SetEvent(JHistory history) {
        mTime.transform.parent.gameObject.SetActive(false);
        mEvent.transform.parent.gameObject.SetActive(true);
        // The star is reset on every call because only GW_END turns it back on.
        mStar.SetActive(false);

        // Every event line starts with the local hour:minute and a space.
        string timeStr = history.Time.ToLocalTime().ToString("HH:mm") + " ";
       
        // A Message value not listed here skips every case and ends in return false.
        switch (history.Message) {
            case "JOIN":
                {
                    // Only vcards already held by the manager are used. If the user is not cached,
                    // the case breaks and the method returns false. JOIN uses the plain vcard name
                    // without the role suffix.
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryJoin"), vcard.Name);
                        return true;
                    }
                }
                break;

            case "LEAVE":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryLeave"), _GetName(vcard));
                        return true;
                    }
                }
                break;

            case "KICK":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    // A kick needs both the acting member (ID) and the removed member (TargetID)
                    // to be cached.
                    var vcard2 = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.TargetID);
                    if (vcard != null && vcard2 != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryKick"), _GetName(vcard), _GetName(vcard2));
                        return true;
                    }
                }
                break;

            case "NAME":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryChangeName"), _GetName(vcard));
                        return true;
                    }
                }
                break;

            case "NOTICE":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryChangeNotice"), _GetName(vcard));
                        return true;
                    }
                }
                break;

            case "SETTING":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryChangeCondition"), _GetName(vcard));
                        return true;
                    }
                }
                break;

            case "ROLE":
                {
                    // Role changes name only the target member, not whoever made the change.
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.TargetID);
                    if (vcard != null) {
                        // The wording is "up" for a new role of junior, or for senior when the old
                        // role was admin. Every other pair, such as junior to senior, uses the
                        // "down" text.
                        if (history.NewRole == "junior" || (history.NewRole == "senior" && history.OldRole == "admin")) {
                            mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryChangeRoleUp"), _GetName(vcard), history.GetNewRoleName());
                        }
                        else {
                            mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryChangeRoleDown"), _GetName(vcard), history.GetNewRoleName());
                        }
                        return true;
                    }
                }
                break;

            case "WISH":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    var vcard2 = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.TargetID);
                    if (vcard != null && vcard2 != null) {
                        // The wish name comes from the guild wish table for the record's Level,
                        // and is then localized.
                        string name = CLanguageManager.LoadKey(CDataManager.Instance.GuildInfo.GetWishInfo(history.Level).Name);
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryWish"), _GetName(vcard), _GetName(vcard2), name);
                        return true;
                    } 
                }
                break;

            case "REPLY":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        string name = CLanguageManager.LoadKey(CDataManager.Instance.GuildInfo.GetReplyInfo(history.Level).Name);
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtHistoryReply"), _GetName(vcard), name);
                        return true;
                    }
                }
                break;

            // GW_START and GW_RETREAT return true whether or not the vcard is cached. The text is
            // only written when it is.
            case "GW_START":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtGWStart"), _GetName(vcard));
                    }
                    return true;
                }

            case "GW_END":
                {
                    // No vcard is needed here. Star 7 and TotalStar 9 render as "7/9" next to the
                    // star icon.
                    mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtGWEnd"), history.Star + "/" + history.TotalStar);
                    mStar.SetActive(true);
                    return true;
                }

            case "GW_RETREAT":
                {
                    var vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(history.ID);
                    if (vcard != null) {
                        mEvent.text = timeStr + string.Format(CLanguageManager.LoadKey("_g_txtGWRetreat"), _GetName(vcard));
                    }
                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// The user is looked up in the current player's own guild, and the vcard's guild role is
    /// updated to match as a side effect. A member with a role other than junior gets a suffix, so
    /// the text reads name, space, then the role name in brackets. Non-members, or juniors, get the
    /// bare name.
    /// </summary>
    string _GetName(JUserVCard vcard) {
        var mem = JUserProfile.Instance.Guild.GetMember(vcard._ID);
        if (mem != null) {
            vcard.ManualUpdateGuildRole(mem.Role);
            if (mem.Role != "junior") {
                return vcard.Name + " (" + mem.GetRoleName() + ")";
            }
        }

        return vcard.Name;
    }
}
