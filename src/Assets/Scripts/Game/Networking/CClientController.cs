/*
 * A persistent singleton wraps a Lidgren-based game client for connecting to a PVP server and
 * exchanging messages with it. StartClient builds the client, subscribes to its status and message
 * callbacks, and connects with a hail carrying the credential and version. Update pumps the client
 * each frame. Incoming messages are routed by their first byte: headers 1 to 11 are handled here,
 * and any other header is forwarded through OnLogicMessageRecieve. SyncInfo payloads keep the
 * local user list in step with the server, and a disconnect calls Reset, which tears the singleton
 * down so the next Instance access builds a fresh one.
 */
using UnityEngine;
using Lidgren.Network;
using System;
using JNetworkLayer;
using JCore;
using System.Collections.Generic;
using System.Linq;
using MOBA;
using JCore.MiniJSON;

public class CClientController : MonoBehaviour
{
    public static CClientController s_Instance;
    static GameObject s_SingletonGameObject;

	/// <summary>
	/// Created lazily by StartClient and set back to null by Reset, so calls that use it directly
	/// need a started client.
	/// </summary>
	private JBaseGameClient		m_pClient;
	public  ClientStatus		m_ClientStatus;
    public List<JUserInfo>      m_UserInfo;
    /// <summary>
    /// Empty until ConnectionAccept arrives; GetCurrentUser looks the local player up by this id.
    /// </summary>
    private string              m_UDID                  = string.Empty;


	public event Action<JFPSMessageHeader, NetIncomingMessage> 			OnLogicMessageRecieve;
	public event Action<List<JUserInfo>>									OnUserListChange;
	public event Action<ChatComponent.EChatChannel, string> 				OnChatMessage;
	public event Action 													OnGameRoomStart;
	public event Action 													OnActionPharseStart;
    public event Action                                                  OnPVPProgressionChange;
	public event Action<ClientStatus>									OnStatusChange;

    private CClientController()
    {
        m_UserInfo = new List<JUserInfo>();
    }

    private static object s_SingletonLock = new object();
    /// <summary>
    /// Double-checked lock around creation. AddComponent runs Awake, which marks the object
    /// DontDestroyOnLoad so it survives scene loads.
    /// </summary>
    public static void Init()
    {
        if (s_Instance != null)
            return;

        lock (s_SingletonLock)
        {
            if (s_Instance != null)
                return;

            s_SingletonGameObject = new GameObject();
            s_Instance = s_SingletonGameObject.AddComponent<CClientController>();
            s_SingletonGameObject.name = "CClientController";
        }
    }

    //	property

    public static CClientController Instance
    {
        get
        {
            if (s_Instance == null)
                Init();
            return s_Instance;
        }
    }

    /// <summary>
    /// Taken from the ConnectionAccept byte, moved to the action phase on GameStart, and put back
    /// to GameRoomLoading by Reset.
    /// </summary>
    public GameRoomCompoment.InternalState InternalRoomState                        { get; protected set; }
    
    //	Local copy of User DATA
    public string ServerIP { get; private set; }
    public int    ServerPort { get; private set; }
    public byte   GameMode { get; private set; }
    public byte   ConnectionIndex { get; private set; }
    public EPVPGameProgression      PVPGameProgression { get; private set; }
    /// <summary>
    /// Static, so the reason stays readable after Reset destroys the instance that stored it.
    /// </summary>
    public static string DisconnectReason { get; private set; }

	//	method
    public void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// The client object is built once and reused. If it is already connected the call does
    /// nothing. The hail carries Credential and then PVP_VERSION, in that order. Status is set to
    /// None here and later changes arrive through the status callback.
    /// </summary>
    public void StartClient( string IP, int Port , string Credential )
    {
        if( m_pClient == null )
        {
            NetPeerConfiguration config = new NetPeerConfiguration("COAV2");			// this must equal to server's config

            m_pClient = new JBaseGameClient( config );
            m_pClient.OnConnectStatusChange += m_pClient_OnConnectStatusChange;
            m_pClient.OnMessageReceive += m_pClient_OnMessageReceive;
        }

        if (m_pClient.IsConnected())
            return;

        m_pClient.Start();

        NetOutgoingMessage outgoingMessage = m_pClient.CreateMessage();
        outgoingMessage.Write(Credential);                                          //  Authentication
        outgoingMessage.Write(JServerManager.PVP_VERSION);                          //  Versioning
        // The result is only logged; failure is not reported to the caller.
        bool canconnect = m_pClient.Connect(IP, Port, outgoingMessage);     //  To Server
        JLog.Log(2, "[ClientController] connecting" + IP + " port " + Port + " canconnect " + canconnect);
		m_ClientStatus = ClientStatus.None;

        ServerIP = IP;
        ServerPort = Port;
    }
    

    /// <summary>
    /// Stops and drops the client, clears the user list, and destroys the singleton GameObject,
    /// which destroys this component too. Callers holding the old reference should fetch Instance
    /// again.
    /// </summary>
    public void Reset()
    {
        if (m_pClient != null)
        {
            m_pClient.Stop();
        }
        m_pClient = null;

        InternalRoomState = GameRoomCompoment.InternalState.GameRoomLoading;

        if (m_UserInfo != null)
        {
            m_UserInfo.Clear();
        }
        else
        {
            m_UserInfo = null;
        }

        if (s_SingletonGameObject != null)
            Destroy(s_SingletonGameObject);
        s_SingletonGameObject = null;
        s_Instance = null;
    }

    void OnApplicationQuit()
    {
        if (m_pClient != null)
        {
            m_pClient.Stop();
        }
    }

	public void Update()									// mainloop
	{
        if (m_pClient != null)
        {
            // Passes the fixed timestep, not the frame's real duration, so the client sees the
            // same elapsed time every frame.
            m_pClient.Update( Time.fixedDeltaTime );           //  processing incoming, receiving all data and update connection status
        }
	}

    public string   GetMyUDID()                     { return m_UDID;  }
    public ClientStatus GetStatus()                 { return m_ClientStatus; }
    public string   GetStatistic()                  { return m_pClient.GetStatistics().ToString(); }
    /// <summary>
    /// Linear search that returns the first user whose m_ID matches, or null.
    /// </summary>
    public JUserInfo GetUserInfo( string udid )
    {
        foreach( JUserInfo userInfo in m_UserInfo )
        {
            if (userInfo.m_ID == udid)
                return userInfo;
        }
        return null;
    }
    public List<JUserInfo> GetUserInfoList()
    {
        // Returns a copy, so callers cannot change the internal list.
        return m_UserInfo.ToList();
    }
    public JUserInfo GetCurrentUser()
    {
        return GetUserInfo(m_UDID);
    }
    public string GetCurrentTeam()
    {
        // Requires the local user to be in the list; otherwise currentUser is null.
        JUserInfo currentUser = GetCurrentUser();
        return currentUser.GetUserData(ENetworkUserDataKey.TEAM).ToString();
    }
    public JUserInfo GetUserWithTeam(string teamID)
    {
        foreach (JUserInfo user in m_UserInfo)
        {
            if (user.GetUserData(ENetworkUserDataKey.TEAM).ToString() == teamID)
                return user;
        }
        return null;
    }


	//	method

    public void Ready()
    {
        if (m_ClientStatus == ClientStatus.Connected)
        {
            NetOutgoingMessage om = m_pClient.CreateMessage();
            om.Write((byte)CommonMessageHeader.EndDownload);                     //  send to server
            m_pClient.SendMessageToServer(NetDeliveryMethod.ReliableUnordered, om, 0);
        }
    }

    public void LoadingComplete()
    {
        if (m_ClientStatus == ClientStatus.Connected)
        {
            NetOutgoingMessage om = m_pClient.CreateMessage();
            om.Write((byte)CommonMessageHeader.FinishedLoading);                     //  send to server
            m_pClient.SendMessageToServer(NetDeliveryMethod.ReliableUnordered, om, 0);
        }
    }

    public int GetPing()
    {
        // Returns -1 when not connected, so callers can tell the case apart from a real ping.
        if (m_ClientStatus != ClientStatus.Connected)
            return -1;
        return m_pClient.GetPing();
    }

    /// <summary>
    /// Returns null before StartClient or after Reset; SendChat relies on this to drop messages.
    /// </summary>
    public NetOutgoingMessage CreateMessage()
    {
        if (m_pClient == null)
            return null;
        return m_pClient.CreateMessage();
    }

    public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceID)
    {
        // sequenceID is passed on as the send channel.
        m_pClient.SendMessageToServer(method, msg, sequenceID);
    }

    public void SendChat(ChatComponent.EChatChannel channel, string message)
    {
        NetOutgoingMessage msg = CreateMessage();

        if (msg == null)
            return;

        // Layout is header byte, channel byte, text. _HandleChatMessage reads incoming chat in the
        // same order.
        msg.Write((byte)CommonMessageHeader.ChatIncoming);
        msg.Write((byte)channel);
        msg.Write(message);
        m_pClient.SendMessageToServer(NetDeliveryMethod.ReliableOrdered, msg, (int)NetChannel.Chat);
    }

    public void UpdateUserInfo(Dictionary<string, object> data)
    {
        m_pClient.UpdateUserInfo(data);
    }

    //  internal method

    private void m_pClient_OnMessageReceive(NetIncomingMessage obj)
    {
        // Reading the header advances the message, so each handler reads only the fields after it.
        // Unknown common headers are dropped.
        byte header = obj.ReadByte();
        if (IsCommonMessage(header))
        {
            CommonMessageHeader h = (CommonMessageHeader)header;
            switch (h)
            {
                case CommonMessageHeader.ConnectionAccept:
                    _HandleConnectionAccept(obj);
                    break;
                case CommonMessageHeader.SyncInfo:
                    _HandleSyncInfo(obj);
                    break;
                case CommonMessageHeader.SyncTeamInfo:
                    _HandleSyncTeamInfo(obj);
                    break;
                case CommonMessageHeader.Start:
                    _HandleWaitingRoomStart(obj);
                    break;
                case CommonMessageHeader.GameStart:
                    _HandleActionPharseStart(obj);
                    break;
                case CommonMessageHeader.ChatOutgoing:
                    _HandleChatMessage(obj);
                    break;
                default:
                    break;
            }
        }
        else           //  than it would be game logic common message, forward to upper layer
        {
            if (OnLogicMessageRecieve != null)
                OnLogicMessageRecieve((JFPSMessageHeader)header, obj);
        }
    }

    private void m_pClient_OnConnectStatusChange(string arg1, NetConnectionStatus arg2)
    {
        _HandleConnectStatusChange(arg2);
    }

    private bool            IsCommonMessage(byte header)
    {
        // Inclusive range 1 to 11: header 5 is handled here, while 0 and 12 go to the logic layer.
        return (header > 0 && header < 12);
    }

    void _HandleConnectStatusChange( NetConnectionStatus status )
    {
        if (status == NetConnectionStatus.Connected)
        {
            m_ClientStatus = ClientStatus.Connected;
        }
        else if (status == NetConnectionStatus.Disconnected)
        {
            // The reason has to be read before Reset, which sets m_pClient to null. Status is set
            // after Reset, so the torn-down instance still reports Disconnect.
            DisconnectReason = m_pClient.DisconnectReason;
            Reset();
            m_ClientStatus = ClientStatus.Disconnect;
        }
        else if (status == NetConnectionStatus.InitiatedConnect)
        {
            m_ClientStatus = ClientStatus.Connecting;
        }

        // Fires for every status change, including ones that leave m_ClientStatus as it was.
        if (OnStatusChange != null)
            OnStatusChange(m_ClientStatus);
    }

    void          _HandleConnectionAccept(NetIncomingMessage msg)
    {
        // Fields are read in the order the server writes them: UDID string, room-state byte,
        // game-mode byte, connection-index byte.
        m_UDID                  = msg.ReadString();								//  read udid from server
        m_ClientStatus          = ClientStatus.Connected;
        InternalRoomState       = (GameRoomCompoment.InternalState)msg.ReadByte();
        GameMode                = msg.ReadByte();
        ConnectionIndex         = msg.ReadByte();
    }
    void            _HandleSyncInfo(NetIncomingMessage msg)
    {
        string json                  = msg.ReadString();

        object data = Json.Deserialize(json);
        if (data != null)
        {
            // The payload must be a JSON array; anything else becomes null through the cast, and
            // the merge returns without changes.
            _MergeUserInfo(data as List<object>);
        }
    }

    /// <summary>
    /// Users in the payload are updated in place or added, and earlier users missing from it are
    /// removed. Example: old list {A,B} and payload [A,C] give A updated, C added, B removed, which
    /// leaves {A,C}. Entries that are not objects or lack "_id" are skipped and count as absent.
    /// </summary>
    void            _MergeUserInfo( List<object> data)
    {
        if (data == null)
            return;

        //  clone backup of offline user, to set user online/offline status
        List<JUserInfo> offlineUserList = new List<JUserInfo>(m_UserInfo);   //  get old user info inside

        foreach (object obj in data)
        {
            Dictionary<string, object> indivisualData = obj as Dictionary<string, object>;
            if (indivisualData == null)
                continue;

            if (!indivisualData.ContainsKey("_id"))
                continue;

            string      userID = indivisualData["_id"].ToString();
            JUserInfo userInfo = GetUserInfo(userID);
            if (userInfo == null)
            {
                userInfo = new JUserInfo(null, userID, string.Empty);
                m_UserInfo.Add(userInfo);
            }

            userInfo.DesierializeJsonObject(indivisualData);

            if (offlineUserList.Exists(p => p.m_ID == userID) == true)
            {
                // Removes by reference. This works because userInfo came from m_UserInfo, which
                // the backup list copied. New users never match Exists.
                offlineUserList.Remove(userInfo);
            }
        }

        //  remove user that is not in the userId list
        foreach (JUserInfo user in offlineUserList)
        {
            m_UserInfo.Remove(user);
        }

        //  fire event
        if (OnUserListChange != null)
        {
            // Handlers receive a copy of the list.
            OnUserListChange(m_UserInfo.ToList());
        }

        if (GetCurrentUser() == null)
            return;
        //  Debug
        if (this.PVPGameProgression != GetCurrentUser().GetGameProgression())
        {
            this.PVPGameProgression = GetCurrentUser().GetGameProgression();
            if (OnPVPProgressionChange != null)
                OnPVPProgressionChange();
            UnityEngine.Debug.Log("PVP Progression: " + PVPGameProgression);
        }
    }
    void            _HandleSyncTeamInfo(NetIncomingMessage msg)
    {
        string  json     = msg.ReadString();
    }

    void            _HandleChatMessage(NetIncomingMessage obj)
    {
        // Reads the channel byte and then the text, matching the layout SendChat writes.
        ChatComponent.EChatChannel  channel     = (ChatComponent.EChatChannel)obj.ReadByte();
        string                      message     = obj.ReadString();

        if (OnChatMessage != null)
            OnChatMessage(channel, message);
    }

    void            _HandleWaitingRoomStart(NetIncomingMessage msg)
    {
        if (OnGameRoomStart != null)
            OnGameRoomStart();
    }
    void            _HandleActionPharseStart(NetIncomingMessage msg)
    {
        // Handlers run before the state is updated, so they still see the previous
        // InternalRoomState.
        if (OnActionPharseStart != null)
            OnActionPharseStart();
        InternalRoomState = GameRoomCompoment.InternalState.GameRoomActionPharse;
    }

    public enum ClientStatus
    {
        None,
        Connected,
        Disconnect,
        Connecting,
    }
}
