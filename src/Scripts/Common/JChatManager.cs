/*
 * Runs a Socket.IO chat connection and hands its events to the game. BeginConnect builds a URL
 * with the access token and display name, registers a handler for each socket event name, and
 * connects. Each socket callback only enqueues a CMessage tagged with an event kind. Update pumps
 * the socket, then takes one queued message and dispatches it to OnChatReceived, OnChatConnected,
 * the log or other game managers. The send, join and leave methods do nothing while there is no
 * socket, and OnInit must run before BeginConnect because it creates the queue that BeginConnect
 * clears and the callbacks fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JClientV2;

using JCore;

using SocketIO;

using JCore.MiniJSON;
using System;

class JChatManager
{
    /// <summary>
    /// Receives the parsed payload (null for connect and disconnect), the event type and the room.
    /// Public chat is reported with room Unidentify, because the payload is not inspected for a
    /// room.
    /// </summary>
    public System.Action<Dictionary<string, object>, JChatInfo.EType, JChatInfo.ERoom> OnChatReceived;

    public event System.Action /* On Chat Connected */OnChatConnected;

    /// <summary>
    /// Reused for every send to build the outer JSON object. SendChatRoom and SendChatTo clear it
    /// first, then put the nested chat body from SubContent under "c".
    /// </summary>
    private Dictionary<string, string> Content = new Dictionary<string, string>();
    private Dictionary<string, string> SubContent = new Dictionary<string, string>();

    private JSocketIO mSocketIO;

    /// <summary>
    /// One kind per socket event name registered in BeginConnect, so Update's switch can handle
    /// each kind.
    /// </summary>
    private enum EEventType
    {
        Error,
        Connected,
        ChatPublic,
        ChatPrivate,
        Notice,
        System,
        Disconnect
    }

    /// <summary>
    /// Pairs the event kind with the raw socket event, so the work is done later in Update rather
    /// than inside the socket callback.
    /// </summary>
    private struct CMessage
    {
        public EEventType EventType;
        public SocketIOEvent SocketIOData;

        public CMessage(EEventType type, SocketIOEvent data)
        {
            EventType = type;
            SocketIOData = data;
        }
    }

    public string URL { get; set; }
    public int ReconnectTimeInSec { get; set; }
    public bool AutoConnect { get; set; }
    /// <summary>
    /// Set to true when an error string starts with "409", and reset to false at the start of every
    /// BeginConnect.
    /// </summary>
    public bool IsSameAccountLogin { get; private set; }
        
    private Queue<CMessage> mEventQueue;
    
    /// <summary>
    /// The defaults here are AutoConnect off and a 5 second reconnect delay. They are copied onto a
    /// socket only when BeginConnect next creates one.
    /// </summary>
    public void OnInit(string url)
    {
        mEventQueue = new Queue<CMessage>();
         
        URL = url;
        AutoConnect = false;
        ReconnectTimeInSec = 5;
    }

    /// <summary>
    /// The socket must be closed first, because BeginConnect returns early while a socket exists
    /// and would keep using the URL built with the previous token.
    /// </summary>
    public void OnLoginComplete()
    {
        EndConnect();
        BeginConnect();
    }

    public void EndConnect()
    {
        if (mSocketIO != null)
        {
            mSocketIO.Close();
            mSocketIO = null;
        }
    }

    /// <summary>
    /// Returns without connecting if a socket already exists or if the access token is null or
    /// empty.
    /// </summary>
    public void BeginConnect()
    {
        if (mSocketIO != null)
            return;

        String acctoken = JServerConnector.GetInstance().AccessToken;
        if (acctoken == null || acctoken == String.Empty)
            return;

        IsSameAccountLogin = false;
        
        string name = JUserProfile.Instance.Name;
        // The parameters are appended with "&", so URL must already contain a query string. For
        // example, ".../chat?x=1" becomes ".../chat?x=1&token=T&displayName=N".
        string url = this.URL + "&token=" + acctoken + "&displayName=" + name;

        mSocketIO = new JSocketIO(url);
        mSocketIO.autoConnect = this.AutoConnect;
        mSocketIO.reconnectDelay = this.ReconnectTimeInSec;

        mSocketIO.Init();

        mSocketIO.On("open", OnSocketOpen);
        mSocketIO.On("error", OnSocketError);
        mSocketIO.On("disconnect", OnSocketDisconnect);
        mSocketIO.On("public", OnSocketChatPublicMessage);
        mSocketIO.On("private", OnSocketChatPrivateMessage);
        mSocketIO.On("notice", OnSocketNoticeMessage);
        mSocketIO.On("system", OnSocketSystemMessage);

        // Drops events still queued from a previous socket, so Update never dispatches them once
        // the new connection exists.
        mEventQueue.Clear();

        mSocketIO.Connect();

        Log("Begin Connect: " + this.URL);
    }

    public void SendChat(string message)
    {
        if (mSocketIO == null)
            return;
                
        Content["n"] = JUserProfile.Instance.Name;
        Content["c"] = message;

        mSocketIO.Emit("chat message", new JSONObject(Content));
    }

    public void SendChatRoom(string room, string content)
    {
        if (mSocketIO == null)
            return;

        // The body goes into SubContent as {"n": name, "c": text} and is nested under "c" of an
        // outer object whose "r" is the prefixed room name.
        SubContent.Clear();
        SubContent["n"] = JUserProfile.Instance.Name;
        SubContent["c"] = content;

        Content.Clear();
        // The room name is prefixed with JServerManager.GAMENAME and a dot, so room "guild_7"
        // becomes GAMENAME + ".guild_7". JoinRoom and LeaveRoom use the same prefix, so the names
        // match.
        Content["r"] = JServerManager.GAMENAME + "." + room;

        JSONObject json = new JSONObject(Content);
        json["c"] = new JSONObject(SubContent);

        mSocketIO.Emit("chat group", json);
    }

    public void SendChatTo(string jid, string content)
    {
        if (mSocketIO == null)
            return;

        SubContent.Clear();
        SubContent["n"] = JUserProfile.Instance.Name;
        SubContent["c"] = content;

        Content.Clear();
        // "t" carries the recipient id. The chat body is nested under "c" in the same way as in
        // SendChatRoom.
        Content["t"] = jid;

        JSONObject json = new JSONObject(Content);
        json["c"] = new JSONObject(SubContent);
        
        mSocketIO.Emit("chat single", json);
    }

    public void JoinRoom(string room)
    {
        if (mSocketIO == null)
            return;

        mSocketIO.Emit("joinroom", JServerManager.GAMENAME + "." + room);
    }

    public void LeaveRoom(string room)
    {
        if (mSocketIO == null)
            return;

        mSocketIO.Emit("leaveroom", JServerManager.GAMENAME + "." + room);
    }

    //================================================================

    public void OnApplicationPause()
    {
        // Pausing closes the socket. On resume, BeginConnect builds a new one, but only if an
        // access token is still present.
        EndConnect();
    }

    public void OnApplicationResume()
    {
        BeginConnect();
    }

    //================================================================

    void OnSocketDisconnect(SocketIOEvent obj)
    {
        // Each socket callback only records the event. All handling happens in Update.
        mEventQueue.Enqueue(new CMessage(EEventType.Disconnect, obj));
    }

    void OnSocketChatPublicMessage(SocketIOEvent obj)
    {
        mEventQueue.Enqueue(new CMessage(EEventType.ChatPublic, obj));
    }

    void OnSocketChatPrivateMessage(SocketIOEvent obj)
    {
        mEventQueue.Enqueue(new CMessage(EEventType.ChatPrivate, obj));
    }

    void OnSocketNoticeMessage(SocketIOEvent obj)
    {
        mEventQueue.Enqueue(new CMessage(EEventType.Notice, obj));
    }

    void OnSocketSystemMessage(SocketIOEvent obj)
    {
        mEventQueue.Enqueue(new CMessage(EEventType.System, obj));
    }

    void OnSocketError(SocketIOEvent obj)
    {
        mEventQueue.Enqueue(new CMessage(EEventType.Error, obj));
    }

    void OnSocketOpen(SocketIOEvent obj)
    {
        mEventQueue.Enqueue(new CMessage(EEventType.Connected, obj));
    }

    //================================================================
    
    public void Update(float dt)
    {
        // Only one queued message is handled per call, so a burst of three events takes three
        // Update calls to dispatch.
        if (mSocketIO != null)
        {
            mSocketIO.Update();
        }
        
        if (mEventQueue == null || mEventQueue.Count <= 0)
            return;

        CMessage msg = mEventQueue.Dequeue();
        
        switch (msg.EventType)
        {
            //================================================================
            case EEventType.Error:
                if (msg.SocketIOData.data != null)
                {
                    string error = msg.SocketIOData.data.str;
                    
                    LogError(error);

                    // An error text that starts with "409" is treated as the same account logging
                    // in elsewhere, and the flag stays set until the next BeginConnect.
                    if (error.StartsWith("409"))
                    {
                        IsSameAccountLogin = true;
                    }
                }
                break;
            //================================================================
            case EEventType.Connected:
                Log("Connected SID: " + mSocketIO.sid);

                CChatEvent.Clear();
           
                if (OnChatConnected != null)
                {
                    OnChatConnected();
                }

                if (OnChatReceived != null)
                {
                    OnChatReceived(null, JChatInfo.EType.Connected, JChatInfo.ERoom.Global);
                }

                // Once connected, the player joins the guild room "guild_" + guild id when that id
                // is not empty. The call goes through the ChatManager instance held by
                // JServerManager.
                if (JUserProfile.Instance.Guild._ID != string.Empty)
                {
                    JServerManager.Instance.ChatManager.JoinRoom("guild_" + JUserProfile.Instance.Guild._ID);
                }
                break;
            //================================================================
            case EEventType.ChatPublic:
                if (OnChatReceived != null)
                {
                    // GetContentAsString unescapes the raw string. It is then parsed as JSON, and
                    // t is null if the text is not a JSON object.
                    string content = GetContentAsString(msg.SocketIOData);
                    Dictionary<string, object> t = Json.Deserialize(content) as Dictionary<string, object>;

                    OnChatReceived(t, JChatInfo.EType.Chat, JChatInfo.ERoom.Unidentify);

                    Log("ChatPublic: " + content);
                }
                break;
            //================================================================
            case EEventType.ChatPrivate:
                if (OnChatReceived != null)
                {
                    string content = GetContentAsString(msg.SocketIOData);
                    Dictionary<string, object> t = Json.Deserialize(content) as Dictionary<string, object>;

                    OnChatReceived(t, JChatInfo.EType.Chat, JChatInfo.ERoom.Private);

                    Log("ChatPrivate: " + content);
                }
                break;
            //================================================================
            case EEventType.Notice:
                {
                    string content = GetContentAsString(msg.SocketIOData);

                    var fullMessage = Json.Deserialize(content) as Dictionary<string, object>;
                    if (fullMessage != null)
                    {
                        if (fullMessage.ContainsKey("c"))
                        {
                            // A notice's "c" is either a nested object, handled as a typed notice
                            // by ProcessNoticeType2, or a plain string command handled by
                            // ProcessNoticeType1. A message without "c" is only logged.
                            if (fullMessage["c"].GetType() == typeof(Dictionary<string, object>))
                                ProcessNoticeType2(fullMessage, fullMessage["c"] as Dictionary<string, object>);
                            else ProcessNoticeType1(fullMessage["c"].ToString());
                        }
                    }

                    Log("Notice: " + content);
                }
                break;
            //================================================================
            case EEventType.System:
                Log("System: " + msg.SocketIOData.data.ToString());
                break;
            //================================================================
            case EEventType.Disconnect:
                if (OnChatReceived != null)
                {
                    OnChatReceived(null, JChatInfo.EType.Disconnected, JChatInfo.ERoom.Global);
                }

                LogError("Disconnect");
                break;
        }
    }

    /// <summary>
    /// Maps the "t" field of the nested object to a chat event type and passes along the whole
    /// message, not just the nested object. Unknown "t" values are ignored.
    /// </summary>
    private void ProcessNoticeType2(Dictionary<string, object> full, Dictionary<string, object> c)
    {
        if (c.ContainsKey("t"))
        {
            if (OnChatReceived != null)
            {
                string type = c["t"].ToString();

                if (type == "summonrarechar")
                {
                    OnChatReceived(full, JChatInfo.EType.SummonRareChar, JChatInfo.ERoom.Global);
                }
                else if (type == "gwmatchbegin")
                {
                    OnChatReceived(full, JChatInfo.EType.GWMatchBegin, JChatInfo.ERoom.Guild);
                }
                else if (type == "gwmatchend")
                {
                    OnChatReceived(full, JChatInfo.EType.GWMatchEnd, JChatInfo.ERoom.Guild);
                }
            }
        }
    }

    /// <summary>
    /// Matches the command by exact text or by prefix, in order. Any text that matches no branch is
    /// shown to the player as a popup.
    /// </summary>
    private void ProcessNoticeType1(string msgContent)
    {
        if (msgContent == "newMessage")
        {
            JServerManager.Instance.EmailManager.MarkedNewMail();

            JAccount.Instance.Notification.ShowPopup(CLanguageManager.LoadKey("_noti_txtNewMessage"));
        }
        else if (msgContent.StartsWith("ug"))
        {
            // Splitting "ug_A1_B2" gives ["ug","A1","B2"], and a forced guild update happens only
            // if the account id equals one of the parts. A bare "ug" gives one part and only a
            // reminder.
            var splits = msgContent.Split(new char[] { '_' });
            if (splits.Length == 1)
            {
                JGuildManager.RemindUpdate();
            }
            else
            {
                for (int i = 0; i < splits.Length; ++i)
                {
                    if (splits[i] == JAccount.Instance.AccountID)
                    {
                        JGuildManager.ForceUpdate();
                        break;
                    }
                }
            }
        }
        else if (msgContent.StartsWith("fg"))
        {
            JGuildManager.ForceUpdate();
        }
        else if (msgContent.StartsWith("gw_start"))
        {
            var gwPanel = (CGuildWarPanel)CUGUIManager.Instance.GetPanel("GuildWarPanel");
            if (gwPanel != null && gwPanel.WarReportPanel != null && gwPanel.WarReportPanel.IsActive())
            {
                // The war report is told about the start only while that panel is active, and the
                // one-button dialog is hidden first. The guild war reminder runs in every case.
                CUGUIManager.Instance.HidePopup("Dialog1ButtonPopup");
                gwPanel.WarReportPanel.GuildWarStarted();
            }

            JGuildManager.RemindUpdateGuildWar();
        }
        else if (msgContent.StartsWith("gw_end"))
        {
            JGuildManager.JustUpdatedGuildWar();

            JUserProfile.Instance.Guild.War.ManualUpdate(JUserProfile.Instance.Guild.War._ID, 0);
        }
        else
        {
            JAccount.Instance.Notification.ShowPopup(msgContent);
        }
    }

    void LogError(string error)
    {
        // Errors are logged at level -1 and info at level 2, both prefixed with the class tag.
        JLog.Log(-1, "[JChatManager] " + error);
    }

    void Log(string info)
    {
        JLog.Log(2, "[JChatManager] " + info);
    }

    string GetContentAsString(SocketIOEvent SocketIOData)
    {
        string content = SocketIOData.data.str;
        // Wrapping the text in quotes and parsing it as a JSON string literal turns escape
        // sequences into characters. For example, {\"c\":1} becomes {"c":1}.
        content = Json.Deserialize("\"" + content + "\"") as string;

        return content;
    }
    
    Dictionary<string, object> PostSystemNoticeToChat(string msg)
    {
        // Builds a chat-shaped message with "h" set to 2, sender "system" and room GAMENAME. Its
        // "c" holds the localized system name and the given text, matching the shape of incoming
        // chat.
        Dictionary<string, object> fullMsg = new Dictionary<string, object>();

        fullMsg["h"] = 2;
        fullMsg["f"] = "system";
        fullMsg["r"] = JServerManager.GAMENAME;

        Dictionary<string, object> c = new Dictionary<string, object>();
        fullMsg["c"] = c;

        c["n"] = CLanguageManager.LoadKey("_txt_[system]");
        c["c"] = msg;

        return fullMsg;
    }
}
