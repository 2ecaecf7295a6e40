/*
 * Keeps the recent global and guild chat messages in two static ring buffers and forwards each new
 * message to the chat popup and HUD panel when they are registered. OnChatReceived writes into the
 * slot at the room's write index, notifies listeners, then advances the index. Readers that walk
 * Length slots from GlobalFirstIndex or GuildFirstIndex therefore get the messages oldest to
 * newest. GetContent turns a stored entry into localized display text by message type.
 */
using UnityEngine;
using System.Collections.Generic;


using JCore;

public class CChatEvent
{
    private static JChatInfo[] mGlobalInfos = new JChatInfo[25];
    /// <summary>
    /// Next slot to write in mGlobalInfos, kept in 0..mLength-1; once the buffer has wrapped it is
    /// also the slot of the oldest entry.
    /// </summary>
    private static int mGlobalIndex = 0;
    private static JChatInfo[] mGuildInfos = new JChatInfo[25];
    private static int mGuildIndex = 0;
    /// <summary>
    /// Scratch instance used only to read the room out of raw data when the caller passes none.
    /// </summary>
    private static JChatInfo mTempInfo = new JChatInfo();

    private static CHUDPanel mHUDPanel;
    private static CChatPopup mChatPopup;

    private static int mLength = 25;
    public static CHUDPanel HUDPanel
    {
        set { mHUDPanel = value; }
    }

    public static CChatPopup ChatPopup
    {
        set { mChatPopup = value; }
    }

    public static int Length
    { get { return mLength; } }

    /// <summary>
    /// Adding mLength before the modulo keeps the result in range. Because mGlobalIndex is already
    /// in 0..24, it equals the write index: after 27 messages it is 2, the oldest surviving slot.
    /// </summary>
    public static int GlobalFirstIndex
    { get { return (mGlobalIndex + mLength) % mLength; } }
    /// <summary>
    /// Reads or replaces the slot at the write index, which is the next one to be overwritten, not
    /// the most recent message.
    /// </summary>
    public static JChatInfo GlobalLastInfo
    {
        get { return mGlobalInfos[mGlobalIndex]; }
        set { mGlobalInfos[mGlobalIndex] = value; }
    }

    /// <summary>
    /// Wraps any non-negative index into the buffer, so callers can pass the first index plus an
    /// offset: 20 + 7 reads slot 2.
    /// </summary>
    public static JChatInfo GetGlobalInfo(int index)
    {
        index %= mLength;
        return mGlobalInfos[index];
    }

    public static int GuildFirstIndex
    { get { return (mGuildIndex + mLength) % mLength; } }
    public static JChatInfo GuildLastInfo
    {
        get { return mGuildInfos[mGuildIndex]; }
        set { mGuildInfos[mGuildIndex] = value; }
    }

    public static JChatInfo GetGuildInfo(int index)
    {
        index %= mLength;
        return mGuildInfos[index];
    }

    /// <summary>
    /// A roomType of 0 means the room is read from the data itself. Messages for rooms other than
    /// Global and Guild are neither stored nor forwarded.
    /// </summary>
    public static void OnChatReceived(Dictionary<string, object> data, JChatInfo.EType type, JChatInfo.ERoom roomType = 0)
    {
        JChatInfo.ERoom room = roomType;

        if (room == 0)
        {
            room = mTempInfo.GetRoom(data);
        }


        if (room == JChatInfo.ERoom.Global)
        {
            // Slot objects are created on first use and then reused, so SetData overwrites the
            // message written 25 messages earlier.
            if (mGlobalInfos[mGlobalIndex] == null)
            {
                mGlobalInfos[mGlobalIndex] = new JChatInfo();
            }
            mGlobalInfos[mGlobalIndex].SetData(data, room, type);

            if (mChatPopup != null)
            {
                mChatPopup.AddChatLine(mGlobalInfos[mGlobalIndex]);
            }

            if (mHUDPanel != null)
            {
                mHUDPanel.AddChatLine(mGlobalInfos[mGlobalIndex]);
            }
        }
        else if (room == JChatInfo.ERoom.Guild)
        {
            if (mGuildInfos[mGuildIndex] == null)
            {
                mGuildInfos[mGuildIndex] = new JChatInfo();
            }
            mGuildInfos[mGuildIndex].SetData(data, room, type);

            if (mChatPopup != null)
            {
                mChatPopup.AddChatLine(mGuildInfos[mGuildIndex]);
            }

            if (mHUDPanel != null)
            {
                mHUDPanel.AddChatLine(mGuildInfos[mGuildIndex]);
            }
        }



        // The index advances only after listeners have received the written slot; advancing first
        // would hand them a different slot.
        if (room == JChatInfo.ERoom.Global)
        {
            mGlobalIndex = (mGlobalIndex + 1) % mLength;
        }
        else if (room == JChatInfo.ERoom.Guild)
        {
            mGuildIndex = (mGuildIndex + 1) % mLength;
        }

    }

    /// <summary>
    /// Resets only the guild buffer and its index; global history is kept. The popup is fetched
    /// from the UI manager rather than from mChatPopup, so its lines are cleared even when it is
    /// not registered.
    /// </summary>
    public static void Clear()
    {
        mGuildInfos = new JChatInfo[mLength];
        mGuildIndex = 0;

        CChatPopup chatPopup = (CChatPopup)CUGUIManager.Instance.GetPopup("ChatPopup");
        if (chatPopup != null)
        {
            chatPopup.Clear();
        }
    }

    /// <summary>
    /// Picks a localized format by message type. Your own chat lines use a separate key, detected
    /// by matching the sender to the current account; unknown types yield empty text.
    /// </summary>
    public static string GetContent(JChatInfo info)
    {
        switch (info.Type)
        {
            case JChatInfo.EType.Chat:
                return string.Format(CLanguageManager.LoadKey(info.FromID == JAccount.Instance.AccountID ? "_c_txtMyChat" : "_c_txtUserChat"), info.Name, info.StringContent);
            case JChatInfo.EType.SummonRareChar:
                JCharacterInfo charaterInfo = CDataManager.Instance.GetCharacterInfo(info.StringContent);
                // If the character lookup fails, the summon message is still shown, with empty
                // name and star values.
                if (charaterInfo != null)
                {
                    return string.Format(CLanguageManager.LoadKey("_c_txtCharacterSummon"), info.Name, CLanguageManager.LoadKey(charaterInfo.Name), charaterInfo.DefaultStar);
                }
                else
                {
                    return string.Format(CLanguageManager.LoadKey("_c_txtCharacterSummon"), info.Name, string.Empty, string.Empty);
                }
            case JChatInfo.EType.GWMatchBegin:
                return string.Format(CLanguageManager.LoadKey("_c_txtGWMatchBegin"), info.Name, info.TargetName);
            case JChatInfo.EType.GWMatchEnd:
                // A positive IntContent selects the win text and is passed into it; zero or a
                // negative value selects the loss text.
                if (info.IntContent > 0)
                {
                    return string.Format(CLanguageManager.LoadKey("_c_txtGWMatchEndWin"), info.Name, info.TargetName, info.IntContent);
                }
                return string.Format(CLanguageManager.LoadKey("_c_txtGWMatchEndLose"), info.Name, info.TargetName);

            case JChatInfo.EType.Connected:
                return CLanguageManager.LoadKey("_c_txtConnected");
            case JChatInfo.EType.Disconnected:
                return CLanguageManager.LoadKey("_c_txtDisconnected");

            default:
                return string.Empty;
        }
    }
}
