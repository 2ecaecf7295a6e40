/*
 * Runs a game room on the server: it admits network connections as users, moves the room from
 * waiting room to loading to action phase, and keeps every client's copy of the user and team
 * lists up to date. Connection events and incoming messages change the room's user lists, and each
 * change raises sync flags. Each Update tick then does the sending: it broadcasts at most one
 * room-info and one team-info message, and raises OnUserConnect or OnUserReconnect once a user
 * finishes loading. The optional delegation hooks can hold each phase change until the host
 * invokes the callback they are given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JCore;
using JCore.MiniJSON;
using JNetworkLayer;
using Lidgren.Network;

namespace JNetworkLayer
{
    public class GameRoomCompoment : BaseCompoment
    {
        /// <summary>
        /// Sizes the byte buffer created in both constructors.
        /// </summary>
        private const int MAX_BUFFER_SIZE = 1048576;
        /// <summary>
        /// Advances only forward, through UpdateStateLogic, and is written into each
        /// ConnectionAccept message, so a client joining late learns the current phase.
        /// </summary>
        private InternalState m_InternalState;
        private JBaseGameServer m_GameServer;
        private List<JUserInfo> m_UserLists;
        /// <summary>
        /// Users whose connection dropped. They are kept so that a later connection with the same
        /// credential can take over their data when AllowReconnect is on.
        /// </summary>
        private List<JUserInfo> m_InActiveUserLists;
        /// <summary>
        /// Users admitted as new players whose loading has not completed yet. Update raises
        /// OnUserConnect for each one when its loadingComplete data turns true, then drops it from
        /// this list.
        /// </summary>
        private List<JUserInfo> m_WaitingLoading;

        /// <summary>
        /// Set by the sync methods and cleared by Update after it sends room info. Many changes
        /// within one tick therefore produce a single broadcast.
        /// </summary>
        private bool m_NeedSendSyncInfo;
        /// <summary>
        /// Passed to JUserInfo.SerializeToJsonObject to choose between full and partial user
        /// serialization for the next room-info broadcast.
        /// </summary>
        private bool m_NeedFullSync;

        private bool m_NeedSyncTeamInfo;
        private bool m_NeedFullSyncTeamInfo;
        /// <summary>
        /// Holds teams by name. Teams are created on demand and never removed, so a team keeps
        /// appearing in team info after its last member leaves, just with no users.
        /// </summary>
        private Dictionary<string, JTeamInfo> m_TeamData = new Dictionary<string, JTeamInfo>();

        private byte m_GameMode;
        private StringBuilder m_ScoreBoard = new StringBuilder();

        public event Action<List<JUserInfo>> OnUserListChange;

        public event Action<JUserInfo> NotifyUserConnect;
        public event Action<JUserInfo> OnUserConnect;
        public event Action<JUserInfo> OnUserDisconnect;
        public event Action<JUserInfo, string> OnUserReconnect;

        public event Action OnConnectionCountChange;
        public event Action<JUserInfo> OnPlayerInfoChange;

        private MemoryStream m_MemoryStream;
        private byte[] m_Buffer;

        public bool AllowQuickJoin { get; set; }
        public bool AllowReconnect { get; set; }
        public int MaxLoadingTimeAllowedMS { get; set; }

        /// <summary>
        /// Optional hook called with the continuation that starts loading. The room stays in the
        /// waiting room until the host invokes that continuation.
        /// </summary>
        public Action<Action> DelegationGoToLoadingCheck;
        /// <summary>
        /// Optional hook called with the continuation that sends GameStart and enters the action
        /// phase.
        /// </summary>
        public Action<Action> DelegationGoToAPCheck;

        /// <summary>
        /// While true, UpdateStateLogic does not hand out another transition callback, so a pending
        /// delegation is not triggered a second time.
        /// </summary>
        private bool m_bWaitingDelegationProcess;

        #region STRUCT AND DEFINITION

        /// <summary>
        /// Pairs a restored user with the connection ID of the session it replaced. OnUserReconnect
        /// reports that ID.
        /// </summary>
        public struct JUserReconnectInfo
        {
            public JUserInfo UserInfo;
            public string lastSessionID;
        }

        public enum InternalState
        {
            GameRoomWaitingRoom,
            GameRoomLoading,
            GameRoomActionPharse,
        }

        #endregion

        private List<JUserReconnectInfo> m_WaitingLoadingReconnect;
        /// <summary>
        /// The loading timeout defaults to 60000 ms. Reconnect and quick join start off disabled.
        /// </summary>
        public GameRoomCompoment(int maxLoadingTimeAllowedMs = 60000)
        {
            this.m_UserLists = new List<JUserInfo>();
            this.m_InActiveUserLists = new List<JUserInfo>();
            this.m_WaitingLoading = new List<JUserInfo>();
            this.m_WaitingLoadingReconnect = new List<JUserReconnectInfo>();
            this.m_NeedSendSyncInfo = false;
            this.m_NeedFullSync = false;
            this.m_NeedSyncTeamInfo = false;
            this.m_NeedFullSyncTeamInfo = false;
            this.m_bWaitingDelegationProcess = false;

            this.m_MemoryStream = new MemoryStream();
            this.m_Buffer = new byte[MAX_BUFFER_SIZE];

            this.m_CredentialMapping = new Dictionary<string, string>();

            this.m_InternalState = InternalState.GameRoomWaitingRoom;
            this.AllowQuickJoin = false;
            this.AllowReconnect = false;
            this.MaxLoadingTimeAllowedMS = maxLoadingTimeAllowedMs;
        }

        public GameRoomCompoment(bool allowQuickJoin, int maxLoadingTimeAllowedMs = 60000)
        {
            this.m_UserLists = new List<JUserInfo>();
            this.m_InActiveUserLists = new List<JUserInfo>();
            this.m_WaitingLoading = new List<JUserInfo>();
            this.m_WaitingLoadingReconnect = new List<JUserReconnectInfo>();
            this.m_NeedSendSyncInfo = false;
            this.m_NeedFullSync = false;
            this.m_bWaitingDelegationProcess = false;

            this.m_MemoryStream = new MemoryStream();
            this.m_Buffer = new byte[MAX_BUFFER_SIZE];

            this.m_CredentialMapping = new Dictionary<string, string>();

            this.m_InternalState = InternalState.GameRoomWaitingRoom;
            this.AllowQuickJoin = allowQuickJoin;
            this.AllowReconnect = false;
            this.MaxLoadingTimeAllowedMS = maxLoadingTimeAllowedMs;
        }

        public void SetGameServer(JBaseGameServer server)
        {
            this.m_GameServer = server;
        }

        /// <summary>
        /// Searches linear over active users only. Disconnected users in the inactive list are
        /// never returned, and null means no match.
        /// </summary>
        public JUserInfo GetUserWithConnectionID(string udid)
        {
            for (int i = 0; i < this.m_UserLists.Count; i++)
            {
                JUserInfo user = this.m_UserLists[i];
                if (user.m_ID == udid)
                {
                    return user;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the credential string among active users. AddConnectionWithCredential uses
        /// this to refuse a second live connection with the same credential.
        /// </summary>
        public JUserInfo GetUserWithCredential(string cre)
        {
            for (int i = 0; i < this.m_UserLists.Count; i++)
            {
                JUserInfo user = this.m_UserLists[i];
                if (user.m_Cre == cre)
                {
                    return user;
                }
            }

            return null;
        }

        public void SetGameMode(byte gameMode)
        {
            this.m_GameMode = gameMode;
        }

        /// <summary>
        /// Rebuilds the text on every call, reusing one StringBuilder. Each active user adds one
        /// line with its _id, kill and death data, so an empty room returns an empty string.
        /// </summary>
        public string GetScoreBoard()
        {
            if (m_ScoreBoard.Length > 0)
            {
                m_ScoreBoard.Remove(0, m_ScoreBoard.Length);
            }

            for (int i = 0; i < m_UserLists.Count; i++)
            {
                JUserInfo usrInfo = m_UserLists[i];
                this.m_ScoreBoard.AppendFormat(" {0} -[KILL]: {1} -[DEATH]: {2} \n", usrInfo.GetUserData("_id"), usrInfo.GetUserData("kill"), usrInfo.GetUserData("death"));
            }

            return this.m_ScoreBoard.ToString();
        }

        /// <summary>
        /// Admits a connection only if its ID was registered earlier through
        /// AddPlayerCredentialMap, and only if no active user already holds that credential. The
        /// connection first tries to resume an inactive session. Failing that, it joins as a new
        /// user and its mapping entry is consumed.
        /// </summary>
        public void AddConnectionWithCredential(JUserInfo usrInfo)
        {
            if (!this.m_CredentialMapping.ContainsKey(usrInfo.m_ID))
            {
                return;
            }

            // The credential is copied onto the user before _CheckRestoreSession, because that
            // method matches inactive users by m_Cre.
            if (this.GetUserWithCredential(this.m_CredentialMapping[usrInfo.m_ID]) == null)
            {
                usrInfo.m_Cre = this.m_CredentialMapping[usrInfo.m_ID];
                if (!this._CheckRestoreSession(usrInfo))
                {
                    this.m_CredentialMapping.Remove(usrInfo.m_ID);
                    JLog.Log(1, "AddConnection Cre " + usrInfo.m_Cre);

                    this.m_UserLists.Add(usrInfo);

                    this._SendConnectionAccept(usrInfo);

                    this._TurnOnSyncInfoFlag(true);

                    this.m_WaitingLoading.Add(usrInfo);
                    if (this.NotifyUserConnect != null)
                    {
                        this.NotifyUserConnect(usrInfo);
                    }

                    if (this.OnConnectionCountChange != null)
                    {
                        this.OnConnectionCountChange();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when reconnect is allowed and an inactive user has the same
        /// credential. That old user's data and external info then move to the new connection
        /// object, the old entry leaves the inactive list, and the user is queued in
        /// m_WaitingLoadingReconnect rather than m_WaitingLoading. Update will therefore raise
        /// OnUserReconnect, not OnUserConnect.
        /// </summary>
        bool _CheckRestoreSession(JUserInfo usrInfo)
        {
            if(!AllowReconnect)
            {
                return false;
            }

            JUserInfo sessionSave = this.m_InActiveUserLists.Find(p => { return p.m_Cre == usrInfo.m_Cre; });

            if(sessionSave != null)
            {
                usrInfo.RestoreData(sessionSave);
                usrInfo.m_ExternalPlayerInfo = sessionSave.m_ExternalPlayerInfo;

                this.m_UserLists.Add(usrInfo);
                this.m_InActiveUserLists.Remove(sessionSave);

                this._SendConnectionAccept(usrInfo);

                this._TurnOnSyncInfoFlag(true);

                JUserReconnectInfo userReconnectInfo = new JUserReconnectInfo();
                userReconnectInfo.UserInfo = usrInfo;
                userReconnectInfo.lastSessionID = sessionSave.m_ID;
                this.m_WaitingLoadingReconnect.Add(userReconnectInfo);

                if (this.NotifyUserConnect != null)
                {
                    this.NotifyUserConnect(usrInfo);
                }

                if(this.OnConnectionCountChange != null)
				{
                    this.OnConnectionCountChange();
				}

                return true;
            }

            return false;
        }

        /// <summary>
        /// With credential checking off, the connection ID doubles as the credential, and a
        /// duplicate ID is ignored. Unlike the credential path, this path does not raise
        /// NotifyUserConnect.
        /// </summary>
        public void AddConnection(JUserInfo usrInfo)
        {
            if(this.IsCheckCredential)
            {
                AddConnectionWithCredential(usrInfo);
                return;
            }
            if (this.GetUserWithConnectionID(usrInfo.m_ID) == null)
            {
                usrInfo.m_Cre = usrInfo.m_ID;
                this.m_UserLists.Add(usrInfo);
                this._SendConnectionAccept(usrInfo);
                this._TurnOnSyncInfoFlag(true);
                
                this.m_WaitingLoading.Add(usrInfo);

                if (this.OnConnectionCountChange != null)
                {
                    this.OnConnectionCountChange();
                }
            }
        }

        /// <summary>
        /// Raises OnUserDisconnect before the user leaves the active list, so handlers still see it
        /// there. The user then moves to the inactive list, where a later connection with the same
        /// credential can restore it.
        /// </summary>
        public void RemoveConnection(string udid)
        {
            JUserInfo usrInfo = this.GetUserWithConnectionID(udid);
            if (usrInfo != null)
            {
                if (this.OnUserDisconnect != null)
                {
                    this.OnUserDisconnect(usrInfo);
                }
                this.m_UserLists.Remove(usrInfo);
                this.m_InActiveUserLists.Add(usrInfo);
                this._TurnOnSyncInfoFlag(true);
                if (this.OnConnectionCountChange != null)
                {
                    this.OnConnectionCountChange();
                }
            }
        }

        /// <summary>
        /// Reads a JSON object from the message and merges each key into the user's data,
        /// overwriting existing keys. Invalid JSON is logged, and valid JSON that is not an object
        /// is dropped without a log entry.
        /// </summary>
        public void HandlePlayerInfoMessage(string udid, NetIncomingMessage msg)
        {
            JUserInfo usrInfo = this.GetUserWithConnectionID(udid);
            if (usrInfo == null)
            {
                return;
            }

            string jsonStr = msg.ReadString();

            object deserialized = Json.Deserialize(jsonStr);
            if (deserialized == null)
            {
                JLog.Log(2, "[LockStepManager] HandlePlayerInfoMessage Wrong Json Format {0}", jsonStr);
                return;
            }

            Dictionary<string, object> dataDic = deserialized as Dictionary<string, object>;
            if (dataDic == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> p in dataDic)
            {
                usrInfo.SetUserData(p.Key, p.Value);
            }

            this._TurnOnSyncInfoFlag(true);
            if (this.OnPlayerInfoChange != null)
            {
                this.OnPlayerInfoChange(usrInfo);
            }
        }

        public void HandleReadyMessage(string udid, NetIncomingMessage msg)
        {
            JUserInfo usrInfo = this.GetUserWithConnectionID(udid);
            if (usrInfo == null)
            {
                return;
            }

            usrInfo.SetUserData("ready", true);
            this._TurnOnSyncInfoFlag(true);
        }

        public void HandleLoadingCompleteMessage(string udid, NetIncomingMessage msg)
        {
            JUserInfo usrInfo = this.GetUserWithConnectionID(udid);
            if (usrInfo == null)
            {
                return;
            }

            usrInfo.SetUserData("loadingComplete", true);
            this._TurnOnSyncInfoFlag(true);
        }

        /// <summary>
        /// False for an empty room; otherwise every active user must report IsWaitingRoomReady.
        /// </summary>
        public bool CanServerStartLoading()
        {
            if (this.m_UserLists.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < this.m_UserLists.Count; i++)
            {
                JUserInfo usrInfo = this.m_UserLists[i];

                if (!usrInfo.IsWaitingRoomReady())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears each user's loadingComplete and stamps _beginLoadingTime with the current Unix
        /// time in ms before broadcasting StartLoading. The timeout in CanServerGoToActionPharse
        /// measures from that stamp.
        /// </summary>
        public void StartLoading()
        {
            long nowMS = JSystem.GetUnixLocalTime();
            for (int i = 0; i < this.m_UserLists.Count; i++)
            {
                JUserInfo usrInfo = this.m_UserLists[i];
                usrInfo.SetUserData("loadingComplete", false);
                usrInfo.m_ExternalPlayerInfo["_beginLoadingTime"] = nowMS;
            }

            this._SendStartLoading();
        }

        /// <summary>
        /// Returns at the first user that has not finished loading, so each call checks the timeout
        /// for that one user only. Users without a stamp, such as late joiners, are stamped now.
        /// Example: stamp 1000, now 62000, limit 60000 gives an elapsed 61000, which is over the
        /// limit, so that connection is disconnected. The user leaves the list later, when the
        /// Disconnected status arrives.
        /// </summary>
        public bool CanServerGoToActionPharse()
        {
            if (this.m_UserLists.Count == 0)
            {
                return false;
            }
            long nowMS = JSystem.GetUnixLocalTime();

            for (int i = 0; i < this.m_UserLists.Count; i++)
            {
                JUserInfo usrInfo = this.m_UserLists[i];

                if (!usrInfo.IsLoadingComplete())
                {

                    if (!usrInfo.m_ExternalPlayerInfo.ContainsKey("_beginLoadingTime"))
                    {
                        usrInfo.m_ExternalPlayerInfo["_beginLoadingTime"] = nowMS;
                    }
                    // The unboxing cast needs the stored value to be a boxed long, as both writers
                    // here store one.
                    long beginLoadingTime = (long)usrInfo.m_ExternalPlayerInfo["_beginLoadingTime"];
                    if (nowMS - beginLoadingTime > this.MaxLoadingTimeAllowedMS)
                    {
                        JCore.JLog.Log(-1, "[GameRoomCompoment] Max Loading Time Exceted " + usrInfo.m_ID);
                        usrInfo.m_Connection.Disconnect("LoadingTimeOut");
                    }

                    return false;
                }
            }

            return true;
        }

        public void StartActionPharse()
        {
            this._SendGameStart();
        }

        public InternalState GetGameRoomState()
        {
            return this.m_InternalState;
        }

        /// <summary>
        /// Accepts header codes 0 through 11.
        /// </summary>
        public bool IsMessageHeaderValid(byte headerCode)
        {
            return headerCode >= 0 && headerCode < 12;
        }

        public string GetUserInfoJsonData()
        {
            List<object> usrInfoList = new List<object>();
            foreach (JUserInfo usr in m_UserLists)
            {
                usrInfoList.Add(usr.SerializeToJsonObject(m_NeedFullSync));
            }

            string jsonText = Json.Serialize(usrInfoList);

            return jsonText;
        }

        #region MESSAGE DISPATCHER
        /// <summary>
        /// Message layout: header byte, user ID string, room state byte, game mode byte, connection
        /// index byte. The index is truncated to a byte. The method also sets the user's "name"
        /// data to the second part of the credential split, cut to 12 characters.
        /// </summary>
        private void _SendConnectionAccept(JUserInfo usr)
        {
            int connectionIndex = this.m_GameServer.GetConnectionIndex(usr);

            NetOutgoingMessage msg = this.m_GameServer.CreateMessage();
            msg.Write((byte)CommonMessageHeader.ConnectionAccept);
            msg.Write(usr.m_ID);
            msg.Write((byte)this.m_InternalState);
            msg.Write(this.m_GameMode);

            JLog.Log(2, "AcceptConnectionIndex " + connectionIndex);
            msg.Write((byte)connectionIndex);

            string cre;
            string part2;
            JTextHelper.SplitCredential(usr.m_Cre, out cre, out part2);
            usr.SetUserData("name", JTextHelper.FormatMaxLength(part2, 12));

            this.m_GameServer.SendMessageToConnection(usr.m_Connection, NetDeliveryMethod.ReliableUnordered, msg, 0);
        }

        /// <summary>
        /// Sends every active user to all connections, in full or partial form depending on
        /// m_NeedFullSync.
        /// </summary>
        private void _SendRoomInfo()
        {
            string jsonText = this.GetUserInfoJsonData();
            JLog.Log(2, jsonText);

            NetOutgoingMessage msg = this.m_GameServer.CreateMessage();
            msg.Write((byte)CommonMessageHeader.RoomInfo);
            msg.Write(jsonText);
            this.m_GameServer.SendMessageToAll(NetDeliveryMethod.ReliableUnordered, msg, 0);
        }

        private void _SendTeamInfo()
        {
            string jsonText = this.GeTeamInfoJsonData();

            NetOutgoingMessage msg = this.m_GameServer.CreateMessage();
            msg.Write((byte)CommonMessageHeader.TeamInfo);
            msg.Write(jsonText);
            this.m_GameServer.SendMessageToAll(NetDeliveryMethod.ReliableUnordered, msg, 0);
        }

        private void _SendStartLoading()
        {
            NetOutgoingMessage msg = this.m_GameServer.CreateMessage();
            msg.Write((byte)CommonMessageHeader.StartLoading);
            this.m_GameServer.SendMessageToAll(NetDeliveryMethod.ReliableUnordered, msg, 0);
        }

        private void _SendGameStart()
        {
            NetOutgoingMessage msg = this.m_GameServer.CreateMessage();
            msg.Write((byte)CommonMessageHeader.GameStart);
            this.m_GameServer.SendMessageToAll(NetDeliveryMethod.ReliableUnordered, msg, 0);
        }
        #endregion

        /// <summary>
        /// Overwrites the full-sync flag instead of combining it, so a later call with false would
        /// turn a pending full sync into a partial one. Listeners get a copy of the user list. A
        /// full sync also rebuilds team membership, which schedules a team-info broadcast too.
        /// </summary>
        private void _TurnOnSyncInfoFlag(bool isFullSync)
        {
            m_NeedSendSyncInfo = true;
            m_NeedFullSync = isFullSync;

            if (this.OnUserListChange != null)
            {
                OnUserListChange(m_UserLists.ToList());
            }

            if (m_NeedFullSync)
            {
                this._UpdateTeamList();
            }
        }

        /// <summary>
        /// Ready is accepted only in the waiting room and LoadingComplete only in loading or the
        /// action phase. Playerinfo and SyncTeamInfo pass in every state, and all other headers are
        /// rejected.
        /// </summary>
        private bool _IsMessageValidAtState(CommonMessageHeader msg)
        {
            switch (m_InternalState)
            {
                case InternalState.GameRoomWaitingRoom:
                    return msg == CommonMessageHeader.Playerinfo
                        || msg == CommonMessageHeader.Ready
                        || msg == CommonMessageHeader.SyncTeamInfo;

                case InternalState.GameRoomLoading:
                    return msg == CommonMessageHeader.LoadingComplete
                        || msg == CommonMessageHeader.Playerinfo
                        || msg == CommonMessageHeader.SyncTeamInfo;

                case InternalState.GameRoomActionPharse:
                    return msg == CommonMessageHeader.Playerinfo
                        || msg == CommonMessageHeader.LoadingComplete
                        || msg == CommonMessageHeader.SyncTeamInfo;
            }

            return false;
        }

        private void _ChangeState(InternalState newState)
        {
            this.m_InternalState = newState;
        }

        /// <summary>
        /// Only schedules the broadcast for the next Update, without firing OnUserListChange or
        /// rebuilding teams.
        /// </summary>
        public void SendUserInfo(bool isFullSync = false)
        {
            this.m_NeedSendSyncInfo = true;
            this.m_NeedFullSync = isFullSync;
        }

        public void SendTeamInfo()
        {
            this._TurnOnSyncTeamInfo(false);
        }

        public override void Update(float dt)
        {
            // Removing an entry with RemoveAt and then decrementing i keeps the next entry, which
            // has shifted into slot i, from being skipped.
            if(this.m_WaitingLoading.Count > 0)
			{
                for(int i = 0; i < this.m_WaitingLoading.Count; i++)
				{
                    if(m_WaitingLoading[i].IsLoadingComplete())
					{
                        if (this.OnUserConnect != null)
                        {
                            this.OnUserConnect(m_WaitingLoading[i]);
                        }
                        this.m_WaitingLoading.RemoveAt(i);
                        i--;
                    }
				}
			}

            if(this.m_WaitingLoadingReconnect.Count > 0)
			{
                for(int i = 0; i < this.m_WaitingLoadingReconnect.Count; i++)
				{
                    if (this.m_WaitingLoadingReconnect[i].UserInfo.IsLoadingComplete())
                    {
                        if (this.OnUserReconnect != null)
                        {
                            this.OnUserReconnect(this.m_WaitingLoadingReconnect[i].UserInfo, this.m_WaitingLoadingReconnect[i].lastSessionID);
                        }
                        this.m_WaitingLoadingReconnect.RemoveAt(i);
                        i--;
                    }
				}
			}

            // Pending broadcasts go out before UpdateStateLogic, so clients get the latest ready
            // and loading flags before any StartLoading or GameStart this tick.
            if (m_NeedSendSyncInfo)
            {
                this._SendRoomInfo();
                this.m_NeedSendSyncInfo = false;
                this.m_NeedFullSync = false;
            }

            if (m_NeedSyncTeamInfo)
            {
                this._SendTeamInfo();
                this.m_NeedSyncTeamInfo = false;
                this.m_NeedFullSyncTeamInfo = false;
            }

            this.UpdateStateLogic(dt);
            base.Update(dt);
        }

        private void UpdateStateLogic(float dt)
        {
            switch (this.m_InternalState)
            {
                case InternalState.GameRoomWaitingRoom:
                    // CanServerStartLoading runs before the delegation flag is tested, so
                    // readiness is evaluated every tick even while a delegation is pending.
                    if (this.CanServerStartLoading() && !m_bWaitingDelegationProcess)
                    {
                        // The continuation clears the delegation flag after StartLoading, which
                        // lets the loading-phase check hand out its own callback later.
                        Action callback = () =>
                        {
                            this.StartLoading();
                            this.m_bWaitingDelegationProcess = false;
                            this._ChangeState(InternalState.GameRoomLoading);
                        };
                        if(DelegationGoToLoadingCheck != null)
                        {
                            m_bWaitingDelegationProcess = true;
                            DelegationGoToLoadingCheck(callback);
                        }
                        else
                        {
                            callback();
                        }

                    }

                    break;
                case InternalState.GameRoomLoading:
                    // CanServerGoToActionPharse runs first here too, so its loading timeout keeps
                    // disconnecting stalled users while a delegation is pending.
                    if (this.CanServerGoToActionPharse() && !m_bWaitingDelegationProcess)
                    {
                        Action callback = () =>
                        {
                            this.StartActionPharse();
                            this._ChangeState(InternalState.GameRoomActionPharse);
                        };

                        if(DelegationGoToAPCheck != null)
                        {
                            m_bWaitingDelegationProcess = true;
                            DelegationGoToAPCheck(callback);
                        }
                        else
                        {
                            callback();
                        }
                    }

                    break;
                case InternalState.GameRoomActionPharse:
                    break;
            }
        }

        /// <summary>
        /// Messages rejected for the current state are dropped before the base handler sees them.
        /// SyncTeamInfo passes validation but is handled only by the base class.
        /// </summary>
        public override void HandleApplicationDataMessage(CommonMessageHeader header, NetIncomingMessage msg, string connectionID)
        {
            if (!this._IsMessageValidAtState(header))
            {
                return;
            }

            switch (header)
            {
                case CommonMessageHeader.Playerinfo:
                    this.HandlePlayerInfoMessage(connectionID, msg);
                    break;

                case CommonMessageHeader.Ready:
                    this.HandleReadyMessage(connectionID, msg);
                    break;

                case CommonMessageHeader.LoadingComplete:
                    this.HandleLoadingCompleteMessage(connectionID, msg);
                    break;
            }

            base.HandleApplicationDataMessage(header, msg, connectionID);
        }

        /// <summary>
        /// The status byte is read first because Lidgren status messages start with it. A new
        /// connection becomes a user only during the waiting room or with quick join. Its
        /// connection ID is cached either way.
        /// </summary>
        public override void HandleConnectionStatusChange(NetIncomingMessage msg)
        {
            NetConnectionStatus newStatus = (NetConnectionStatus)msg.ReadByte();
            string connectionID = this.m_GameServer._GetConnectionID(msg.m_senderConnection);

            switch (newStatus)
            {
                case NetConnectionStatus.Connected:
                    {
                        if (this.AllowQuickJoin || this.m_InternalState == InternalState.GameRoomWaitingRoom)
                        {
                            this.AddConnection(new JUserInfo(msg.SenderConnection, connectionID, "Unknow"));
                        }
                        this.m_GameServer.CacheConnectionID(msg, connectionID);
                    }
                    break;

                case NetConnectionStatus.Disconnected:
                    {
                        this.RemoveConnection(connectionID);
                    }
                    break;
            }

            base.HandleConnectionStatusChange(msg);
        }

        /// <summary>
        /// Stores the reported latency in ms, truncated: 0.0456 becomes 45.
        /// </summary>
        public override void HandleConnectionLatencyUpdated(NetIncomingMessage msg)
        {
            float latency = msg.ReadFloat();

            string connectionID = this.m_GameServer._GetConnectionID(msg.m_senderConnection);

            JUserInfo usrInfo = this.GetUserWithConnectionID(connectionID);

            if (usrInfo != null)
            {
                usrInfo.m_Ping = (int)(latency * 1000.0f);
            }

            base.HandleConnectionLatencyUpdated(msg);
        }

        private void _ClearTeamData()
        {
            foreach (KeyValuePair<string, JTeamInfo> p in m_TeamData)
            {
                p.Value.Clear();
            }
        }

        /// <summary>
        /// Empties every team and reassigns each active user by the string form of its "team" data.
        /// Users without team data belong to no team. It always ends by scheduling a full team-info
        /// sync.
        /// </summary>
        private void _UpdateTeamList()
        {
            _ClearTeamData();

            for (int i = 0; i < m_UserLists.Count; i++)
            {
                JUserInfo usr = m_UserLists[i];
                object teamObj = usr.GetUserData("team");

                if (teamObj == null)
                {
                    continue;
                }

                JTeamInfo team = GetTeamByName(teamObj.ToString());
                team.AddUser(usr);

                JLog.Log(1, "[User <-> Team] " + usr.m_ID + " - " + teamObj);
            }

            this._TurnOnSyncTeamInfo(true);
        }

        private void _TurnOnSyncTeamInfo(bool fullSync = false)
        {
            this.m_NeedSyncTeamInfo = true;
            this.m_NeedFullSyncTeamInfo = fullSync;
        }

        /// <summary>
        /// Creates and stores an empty team the first time a name is requested.
        /// </summary>
        public JTeamInfo GetTeamByName(string name)
        {
            if (!m_TeamData.ContainsKey(name))
            {
                m_TeamData[name] = new JTeamInfo(name);
            }

            return m_TeamData[name];
        }

        /// <summary>
        /// Returns null only when the user has no team data. Otherwise it may create an empty team
        /// but does not add the user to it.
        /// </summary>
        public JTeamInfo GetTeam(JUserInfo usr)
        {
            object teamObj = usr.GetUserData("team");
            if (teamObj != null)
            {
                return GetTeamByName(teamObj.ToString());
            }

            return null;
        }

        /// <summary>
        /// Serializes every known team, including empty ones, in full or partial form depending on
        /// m_NeedFullSyncTeamInfo.
        /// </summary>
        public string GeTeamInfoJsonData()
        {
            List<object> teamList = new List<object>();
            foreach (KeyValuePair<string, JTeamInfo> p in m_TeamData)
            {
                teamList.Add(p.Value.SerializeToJsonObject(m_NeedFullSyncTeamInfo));
            }

            string jsonText = Json.Serialize(teamList);

            return jsonText;
        }

        private Dictionary<string, string> m_CredentialMapping;
        /// <summary>
        /// Registering the same connection ID again replaces its credential. The entry must exist
        /// before that connection arrives for AddConnectionWithCredential to admit it.
        /// </summary>
        public void AddPlayerCredentialMap(string connectionID, string Cre)
        {
            m_CredentialMapping[connectionID] = Cre;
        }

        /// <summary>
        /// When true, AddConnection admits only connections registered in the credential map.
        /// </summary>
        public bool IsCheckCredential { get; set; }
    }
}
