/*
 * Renders one chat entry. Init caches the Chat and Time text children once. SetData parses the
 * info, fills in the localized message from CChatEvent.GetContent and the sender's local short
 * time, and hides the line when the entry is invalid.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using JCore;

public class CUGUIChatLine : MonoBehaviour
{
    private Text mChat;
    private Text mTime;

    public void Init()
    {
        if (mChat == null)
        {
            mChat = CGameUtility.FindObjectChild(gameObject, "Chat").GetComponent<Text>();
        }

        if (mTime == null)
        {
            mTime = CGameUtility.FindObjectChild(gameObject, "Time").GetComponent<Text>();
        }
    }
    public void SetData(JChatInfo info)
    {
        info.ParseJSON();

        if (info.IsValid)
        {
            mChat.text = CChatEvent.GetContent(info);
            mTime.text = JSystem.FromMillisecondsSinceUnixEpoch(info.Time).ToLocalTime().ToShortTimeString();
        }

        gameObject.SetActive(info.IsValid);
    }
}
