/*
 * Chat window that shows one room's history at a time, global or guild, and sends typed messages
 * through the server chat manager. OnEnter routes incoming chat through CChatEvent and registers
 * the popup there, so messages for the shown room reach AddChatLine; OnExit unregisters it. _Load
 * rebuilds the board from CChatEvent's ring buffer. AddChatLine then appends one line at a time,
 * capped at CChatEvent.Length, reusing pooled line objects in a cycle tracked by mLineIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using JCore;

public class CChatPopup : CUGUIBase
{
    private CUGUIScrollView mBoard;
    private GameObject mGroupLine;
    private GameObject[] mActiveEffects;
    private InputField mChatBox;
    private Text mChat;

    private CUGUIButton mDim;
    private CUGUIButton mExit;

    private CUGUIButton mSend;

    private CUGUIButton mRoomGlobal;
    private CUGUIButton mRoomGuild;

    /// <summary>
    /// Position in mListLine of the next line to fill. It wraps at CChatEvent.Length, so once the
    /// list is full, existing lines are reused in order.
    /// </summary>
    private int mLineIndex = 0;

    private List<CUGUIChatLine> mListLine = new List<CUGUIChatLine>();
    private JChatInfo.ERoom mRoom = JChatInfo.ERoom.Global;

    private bool mIsReady = false;
    public CChatPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state)
    {
    }

    // 팝업창 중에 한번만 실행될 함수.
    override public void OnInit()
    {
        base.OnInit();
        // Reuses an existing PopupChat panel and calls OnCreate only when none is found.
        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupChat");
        if (ParentPanel == null)
        {
            OnCreate("PopupChat");

            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupChat");
        }


        mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        GameObject bg = CGameUtility.FindObjectChild(ParentPanel, "BG");

        GameObject top = CGameUtility.FindObjectChild(bg, "Top");
        // Index 0 is the global tab's highlight and 1 is the guild tab's, matching the values
        // passed to _SetTabEffectActive.
        mActiveEffects = new GameObject[2];
        mRoomGlobal = CGameUtility.FindObjectChild(top, "Global").GetComponent<CUGUIButton>();
        mActiveEffects[0] = CGameUtility.FindObjectChild(mRoomGlobal.gameObject, "Active");

        mRoomGuild = CGameUtility.FindObjectChild(top, "Guild").GetComponent<CUGUIButton>();
        mActiveEffects[1] = CGameUtility.FindObjectChild(mRoomGuild.gameObject, "Active");

        mExit = CGameUtility.FindObjectChild(top, "Exit").GetComponent<CUGUIButton>();

        GameObject mid = CGameUtility.FindObjectChild(bg, "Mid");
        mBoard = CGameUtility.FindObjectChild(mid, "Scroll").GetComponent<CUGUIScrollView>();
        mGroupLine = CGameUtility.FindObject(mBoard.gameObject, "Grid");

        GameObject bot = CGameUtility.FindObjectChild(bg, "Bot");
        mSend = CGameUtility.FindObjectChild(bot, "Send").GetComponent<CUGUIButton>();
        mChatBox = CGameUtility.FindObjectChild(bot, "ChatBox").GetComponent<InputField>();
        mChat = CGameUtility.FindObjectChild(mChatBox.gameObject, "Text").GetComponent<Text>();

    }

    //다시 올라와서 보여질 때 실행될 코드. 
    override public void OnEnter()
    {
        ParentPanel.SetActive(true);

        mDim.OnButtonClick.AddListener(OnClickClose);
        mExit.OnButtonClick.AddListener(OnClickClose);
        mSend.OnButtonClick.AddListener(OnClickSend);
        mRoomGlobal.OnButtonClick.AddListener(OnClickTabGlobal);
        mRoomGuild.OnButtonClick.AddListener(OnClickTabGuild);

        // Routes every incoming chat through CChatEvent, which stores it and calls back into this
        // popup.
        JServerManager.Instance.ChatManager.OnChatReceived = CChatEvent.OnChatReceived;
        CChatEvent.ChatPopup = this;



        // The popup always opens on the global room.
        _Load(JChatInfo.ERoom.Global);
    }

    override public bool OnVisible()
    {
        // The guild tab is shown only when the player has a guild ID.
        mRoomGuild.gameObject.SetActive(JUserProfile.Instance.Guild._ID != string.Empty);
        
        return true;
    }

    // 팝업창 비활성될 때. (UI 스택에서 팝업창이 현재 Top이 아닐때)
    override public void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        mSend.OnButtonClick.RemoveAllListeners();
        mRoomGlobal.OnButtonClick.RemoveAllListeners();
        mRoomGuild.OnButtonClick.RemoveAllListeners();


        // Returns all pooled lines so they are not held while the popup is hidden.
        Clear();

        CChatEvent.ChatPopup = null;
    }

    override public void OnUpdateUGUI(float deltaTime)
    {
        // Return sends the message; Escape closes the popup, except during the tutorial.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            OnClickSend(null);
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnClickClose(null);
        }
    }

    private void OnClickClose(PointerEventData arg0)
    {
        State = CUGUIManager.UGUIState.OnExit;
    }

    private void OnClickTabGlobal(PointerEventData arg0)
    {
        if (mRoom != JChatInfo.ERoom.Global)
        {
            _Load(JChatInfo.ERoom.Global);
        }
    }

    private void OnClickTabGuild(PointerEventData arg0)
    {
        if (mRoom != JChatInfo.ERoom.Guild)
        {
            _Load(JChatInfo.ERoom.Guild);
        }
    }

    private void OnClickTabPrivate(PointerEventData arg0)
    {
        if (mRoom != JChatInfo.ERoom.Private)
        {
            _Load(JChatInfo.ERoom.Private);
        }
    }

    

    private void OnClickSend(PointerEventData arg0)
    {
        string msg = mChatBox.text;
        if (msg != string.Empty)
        {
            // Text made only of whitespace is dropped when it starts with a space, such as three
            // spaces; empty text is already skipped above.
            if (msg[0] == ' ' && msg.Trim().Length == 0)
            {
                return;
            }

            if (mRoom == JChatInfo.ERoom.Global)
            {
                JServerManager.Instance.ChatManager.SendChat(msg);
            }
            else if (mRoom == JChatInfo.ERoom.Guild)
            {
                // Guild messages go to a room named after the guild ID.
                string roomName = "guild_" + JUserProfile.Instance.Guild._ID;
                JServerManager.Instance.ChatManager.SendChatRoom(roomName, msg);
            }

            // The box is cleared after any non-blank send attempt, including in rooms that have no
            // send branch.
            mChatBox.text = string.Empty;
        }
    }



    /// <summary>
    /// Rebuilds the board for a room. It clears the current lines, then walks all Length slots from
    /// the room's first index so lines appear oldest first, skipping empty slots. mLineIndex ends
    /// at the line count modulo Length: 10 stored messages leave it at 10, a full buffer at 0.
    /// </summary>
    private void _Load(JChatInfo.ERoom room)
    {
        mIsReady = false;
        mRoom = room;

        Clear();

        if (mRoom == JChatInfo.ERoom.Global)
        {
            int limit = CChatEvent.Length;
            int firstIndex = CChatEvent.GlobalFirstIndex;
            for (int i = 0; i < limit; ++i)
            {
                JChatInfo info = CChatEvent.GetGlobalInfo(firstIndex + i);
                if (info != null)
                {
                    GameObject pooledObject = CPoolerManager.Instance.UseUGUI("ChatLine");
                    mListLine.Add(pooledObject.GetComponent<CUGUIChatLine>());
                    mListLine[mLineIndex].Init();
                    mListLine[mLineIndex].SetData(info);
                    mBoard.AddItem(mListLine[mLineIndex].gameObject);
                    mLineIndex = (mLineIndex + 1) % limit;
                }
            }

            _SetTabEffectActive(0);
        }
        else if (mRoom == JChatInfo.ERoom.Guild)
        {

            int limit = CChatEvent.Length;
            int firstIndex = CChatEvent.GuildFirstIndex;
            for (int i = 0; i < limit; ++i)
            {
                JChatInfo info = CChatEvent.GetGuildInfo(firstIndex + i);
                if (info != null)
                {
                    GameObject pooledObject = CPoolerManager.Instance.UseUGUI("ChatLine");
                    mListLine.Add(pooledObject.GetComponent<CUGUIChatLine>());
                    mListLine[mLineIndex].Init();
                    mListLine[mLineIndex].SetData(info);
                    mBoard.AddItem(mListLine[mLineIndex].gameObject);
                    mLineIndex = (mLineIndex + 1) % limit;
                }
            }

            _SetTabEffectActive(1);
        }

        // Scrolls to the end so the newest line is visible.
        mBoard.Reposition(true);
        mBoard.MoveToEndInstance();
    }

    /// <summary>
    /// Shows only the tab highlight at index and hides the other.
    /// </summary>
    private void _SetTabEffectActive(int index)
    {
        for (int i = 0; i < mActiveEffects.Length; ++i)
        {
            mActiveEffects[i].SetActive(i == index);
        }
    }

    /// <summary>
    /// Every pooled line goes back to the pooler before the list and board are emptied. Restarting
    /// mLineIndex at 0 keeps it aligned with the empty list.
    /// </summary>
    public void Clear()
    {
        int limit = mListLine.Count;
        for (int i = 0; i < limit; ++i)
        {
            CPoolerManager.Instance.ReturnUGUI(mListLine[i].gameObject);
        }

        mListLine.Clear();
        mBoard.RemoveAllItem();
        mLineIndex = 0;
    }

    public void AddChatLine(JChatInfo info)
    {
        if (info == null || info.Room != mRoom)
        {
            return;
        }

        int limit = CChatEvent.Length;

        // When the board is full, the first grid child, which is the oldest shown line, is removed
        // before the new one is added.
        if (mBoard.Count >= limit)
        {
            mBoard.RemoveItem(mGroupLine.transform.GetChild(0).gameObject);
        }

        // Below the cap, a new pooled line is appended at mLineIndex, which then equals the list's
        // last index. At the cap, the line already at mLineIndex is rewritten and added again
        // instead.
        if (mListLine.Count < limit)
        {
            GameObject pooledObject = CPoolerManager.Instance.UseUGUI("ChatLine");
            mListLine.Add(pooledObject.GetComponent<CUGUIChatLine>());
            mListLine[mLineIndex].Init();
        }

        mListLine[mLineIndex].SetData(info);
        // Forces the line visible even when SetData hid it for invalid data.
        mListLine[mLineIndex].gameObject.SetActive(true);
        mBoard.AddItem(mListLine[mLineIndex].gameObject);
        mBoard.Reposition(true);
        mBoard.MoveToEndInstance();

        mLineIndex = (mLineIndex + 1) % limit;
    }
}
