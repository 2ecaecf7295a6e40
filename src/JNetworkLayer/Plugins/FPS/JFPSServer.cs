/*
 * Runs the server side of an FPS-style session. Incoming data messages are split by their header
 * byte into game-room, chat and FPS ranges. FPS spawn, object-info and unspawn messages are
 * relayed to every other user, while the sender's own entry is passed to overridable hooks. A
 * game-room component owns the user list and room state and reports user changes through events;
 * this server forwards those events to a network recorder and adopts the new list. Each Update
 * ticks the room and the recorder, advances the simulated clock only during the action phase, then
 * runs the base loop. In replay mode live connections are refused, and recorded byte arrays are
 * fed through the normal message path using connections built locally from recorded connection
 * IDs.
 */
using JCore;
using Lidgren.Network;
using System.Collections.Generic;
using System.Globalization;
using System;

namespace JNetworkLayer
{
    public class JFPSServer : JBaseGameServer, JTimeDelegate
    {
        #region Variable

        /// <summary>
        /// Receives connect, disconnect and reconnect events from the room controller, plus every
        /// FPS-range message. Those messages are passed to it tagged with CommonMessageHeader.Count
        /// rather than their own header.
        /// </summary>
        protected NetworkRecorderCompoment m_NetworkRecordCompoment;
        protected GameRoomCompoment m_GameRoomController;
        protected ChatComponent m_ChatComponent;
        /// <summary>
        /// Holds whatever list the room controller last passed to OnUserListChange, so the list is
        /// replaced rather than edited. Until the first event it is the empty list made in the
        /// constructor, and replay users are appended to it directly.
        /// </summary>
        protected List<JUserInfo> m_UserList;
        protected List<JUserInfo> m_InActiveUserList;
        /// <summary>
        /// Milliseconds of action-phase time; only _StateUpdate advances it.
        /// </summary>
        internal float m_SimulateTime;

        #endregion

        #region Constructor

        /// <summary>
        /// All three constructors run the same steps. This one fixes credential checking and replay
        /// recording to off.
        /// </summary>
        public JFPSServer(string ApplicationName, int port, GameRoomCompoment gameRoomCompoment, float connectionTimeout)
            : base(ApplicationName, port, true, connectionTimeout)
        {
            //Game controller init
            m_GameRoomController = gameRoomCompoment;
            m_GameRoomController.SetGameServer(this);
            // This server's own flag gates HandleApproveConnection, and the controller is given
            // the same value.
            m_GameRoomController.IsCheckCredential = false;
            //This class init
            IsAutoForwardObjectInfoMessage = true;
            IsCheckCredential = false;

            m_NetworkRecordCompoment = new NetworkRecorderCompoment(false);
            m_ChatComponent = new ChatComponent(this);
            m_UserList = new List<JUserInfo>();
            m_InActiveUserList = new List<JUserInfo>();
            m_SimulateTime = 0;

            // Assigns a static slot through the type name, so each constructed server overwrites
            // whatever time delegate was stored there before.
            JSerializeProperties.m_TimeDelegate = this;
            // Connect, disconnect and reconnect events go straight to the recorder; only the
            // list-change event updates state on this server.
            m_GameRoomController.OnUserListChange += m_GameRoomController_OnUserListChange;
            m_GameRoomController.OnUserConnect += m_GameRoomController_OnUserConnect;
            m_GameRoomController.OnUserDisconnect += m_GameRoomController_OnUserDisconnect;
            m_GameRoomController.OnUserReconnect += m_GameRoomController_OnUserReconnect;
        }

        public JFPSServer(string ApplicationName, int port, GameRoomCompoment gameRoomCompoment, float connectionTimeout, bool isCheckCredential)
            : base(ApplicationName, port, true, connectionTimeout)
        {
            //Game controller init
            m_GameRoomController = gameRoomCompoment;
            m_GameRoomController.SetGameServer(this);
            m_GameRoomController.IsCheckCredential = isCheckCredential;
            //This class init
            IsAutoForwardObjectInfoMessage = true;
            IsCheckCredential = isCheckCredential;
            m_NetworkRecordCompoment = new NetworkRecorderCompoment(false);
            m_ChatComponent = new ChatComponent(this);
            m_UserList = new List<JUserInfo>();
            m_InActiveUserList = new List<JUserInfo>();
            m_SimulateTime = 0;
            JSerializeProperties.m_TimeDelegate = this;

            m_GameRoomController.OnUserListChange += m_GameRoomController_OnUserListChange;
            m_GameRoomController.OnUserConnect += m_GameRoomController_OnUserConnect;
            m_GameRoomController.OnUserDisconnect += m_GameRoomController_OnUserDisconnect;
            m_GameRoomController.OnUserReconnect += m_GameRoomController_OnUserReconnect;
        }

        /// <summary>
        /// The only overload that can switch replay recording on, through the flag handed to
        /// NetworkRecorderCompoment.
        /// </summary>
        public JFPSServer(string ApplicationName, int port, GameRoomCompoment gameRoomCompoment, float connectionTimeout, bool isCheckCredential, bool isRecordReplay)
            : base(ApplicationName, port, true, connectionTimeout)
        {
            //Game controller init
            m_GameRoomController = gameRoomCompoment;
            m_GameRoomController.SetGameServer(this);
            m_GameRoomController.IsCheckCredential = isCheckCredential;
            //This class init
            IsAutoForwardObjectInfoMessage = true;
            IsCheckCredential = isCheckCredential;
            m_NetworkRecordCompoment = new NetworkRecorderCompoment(isRecordReplay);
            m_ChatComponent = new ChatComponent(this);
            m_UserList = new List<JUserInfo>();
            m_InActiveUserList = new List<JUserInfo>();
            m_SimulateTime = 0;
            JSerializeProperties.m_TimeDelegate = this;

            m_GameRoomController.OnUserListChange += m_GameRoomController_OnUserListChange;
            m_GameRoomController.OnUserConnect += m_GameRoomController_OnUserConnect;
            m_GameRoomController.OnUserDisconnect += m_GameRoomController_OnUserDisconnect;
            m_GameRoomController.OnUserReconnect += m_GameRoomController_OnUserReconnect;
        }

        public bool IsCheckCredential { get; set; }

        /// <summary>
        /// Highest turn each connection has confirmed, keyed by connection ID. It stays null until
        /// the first TurnConfirm message arrives, so readers must check for null.
        /// </summary>
        public Dictionary<string, uint> ClientConfirmTurn { get; protected set; }

        #endregion

        #region Network Event

        private void m_GameRoomController_OnUserListChange(List<JUserInfo> obj)
        {
            // Keeps the controller's own list reference, so any later in-place change the
            // controller makes to that list is visible here too.
            m_UserList = obj;
        }

        void m_GameRoomController_OnUserReconnect(JUserInfo arg1, string arg2)
        {
            m_NetworkRecordCompoment.OnUserReconnect(arg1, arg2);
        }

        void m_GameRoomController_OnUserDisconnect(JUserInfo obj)
        {
            m_NetworkRecordCompoment.OnUserDisconnect(obj);
        }

        void m_GameRoomController_OnUserConnect(JUserInfo obj)
        {
            m_NetworkRecordCompoment.OnUserConnect(obj);
        }

        #endregion

        /// <summary>
        /// The header byte is read once up front. The three range checks are independent ifs, so a
        /// header accepted by more than one component is handled by each, in the order room, chat,
        /// FPS. Every handler reads the message from just after that byte.
        /// </summary>
        protected override void HandleApplicationDataMessage(NetIncomingMessage msg, bool fromTrustedConnect)
        {
            byte header = msg.ReadByte();
            string connectionID = _GetConnectionID(msg.m_senderConnection);
            if (m_GameRoomController.IsMessageHeaderValid(header))
            {
                m_GameRoomController.HandleApplicationDataMessage((CommonMessageHeader)header, msg, connectionID);
            }
            if (m_ChatComponent.IsMessageHeaderValid(header))
            {
                m_ChatComponent.HandleApplicationDataMessage((CommonMessageHeader)header, msg, connectionID);
            }
            if (_IsFPSMessageValid(header))
            {
                _ProcessFPSMessage(header, msg);
                // Runs after _ProcessFPSMessage on the same message object, so any bytes the FPS
                // handler or its hooks read have already been consumed.
                m_NetworkRecordCompoment.HandleApplicationDataMessage(CommonMessageHeader.Count, msg, connectionID);
            }
        }

        /// <summary>
        /// Decides in this order: refuse everything in replay mode, then accept everything when
        /// credential checks are off. Otherwise it reads a credential string and refuses it if a
        /// user already holds that credential. A refused duplicate leaves the credential map
        /// untouched; an accepted credential is mapped to this connection's ID before approval
        /// returns.
        /// </summary>
        protected override bool HandleApproveConnection(NetIncomingMessage msg)
        {
            if (IsReplayMode)
                return false;

            if (!IsCheckCredential)
                return true;

            try
            {
                string credential = msg.ReadString();
                JLog.Log(JLogType.JE_Server, "Approve Check " + credential);
                if (m_GameRoomController.GetUserWithCredential(credential) != null)
                {
                    return false;
                }
                m_GameRoomController.AddPlayerCredentialMap(_GetConnectionID(msg.SenderConnection), credential);
                return true;
            }
            catch (Exception ex)
            {
                // Any read failure, such as an approval message with no string in it, refuses the
                // connection instead of letting the exception escape.
                JLog.Log(JLogType.JE_Error, "Exception " + ex);
                return false;
            }
        }

        protected override void HandleConnectionStatusChange(NetIncomingMessage msg)
        {
            m_GameRoomController.HandleConnectionStatusChange(msg);
        }

        protected override void HandleLatencyUpdate(NetIncomingMessage msg)
        {
            // Lidgren reports round-trip time in seconds, so multiplying by 1000 stores
            // milliseconds; for example, 0.045 becomes 45. Updates from connections that have no
            // user entry are dropped.
            float latency = (msg.ReadFloat() * 1000.0f);
            string connectionID = _GetConnectionID(msg.m_senderConnection);
            JUserInfo currentPlayer = m_GameRoomController.GetUserWithConnectionID(connectionID);
            if (currentPlayer != null)
            {
                // InvariantCulture keeps the decimal separator a period whatever the server
                // locale, so 12.5 is stored as "12.5".
                currentPlayer.SetUserData("ping", latency.ToString(CultureInfo.InvariantCulture));
            }
        }

        #region Running loop

        /// <summary>
        /// Room state is advanced first, so _StateUpdate sees the state the room has just moved to.
        /// The base loop runs last.
        /// </summary>
        public override void Update(float dt)
        {
            m_GameRoomController.Update(dt);
            m_NetworkRecordCompoment.Update(dt);

            _StateUpdate(dt);

            base.Update(dt);
        }

        /// <summary>
        /// 获取当前逻辑时间已经运行的时间
        /// </summary>
        /// <returns>单位毫秒</returns>
        public float GetSimulateTime()
        {
            return m_SimulateTime;
        }

        private void _StateUpdate(float dt)
        {
            switch (m_GameRoomController.GetGameRoomState())
            {
                case GameRoomCompoment.InternalState.GameRoomWaitingRoom:
                    break;
                case GameRoomCompoment.InternalState.GameRoomLoading:
                    break;
                case GameRoomCompoment.InternalState.GameRoomActionPharse:
                    // Only the action phase advances the clock, so time spent waiting or loading
                    // never counts. For example, dt 0.016 adds 16.
                    m_SimulateTime += dt * 1000;
                    break;
            }
        }

        #endregion

        #region FPS Message handler

        protected bool _IsFPSMessageValid(byte header)
        {
            // Accepts headers strictly between CommonMessageHeader.Count and
            // JFPSMessageHeader.Count. A header equal to CommonMessageHeader.Count is therefore
            // not treated as an FPS message here.
            return (header > (byte)CommonMessageHeader.Count && header < (byte)JFPSMessageHeader.Count);
        }

        /// <summary>
        /// For spawn, object-info and unspawn messages, one pass over the user list separates the
        /// sender from everyone else. The sender's entry goes to the matching virtual hook, and
        /// every other user receives a copy of the raw message. If the sender is not in the list,
        /// no hook runs, but the message is still relayed to every listed user.
        /// </summary>
        private void _ProcessFPSMessage(byte header, NetIncomingMessage msg)
        {
            JFPSMessageHeader Header = (JFPSMessageHeader)header;
            string connectionID = _GetConnectionID(msg.SenderConnection);

            List<NetConnection> m_CachedConnection = new List<NetConnection>();
            m_CachedConnection.Clear();

            switch (Header)
            {
                case JFPSMessageHeader.SpawnObject:
                    for (int i = 0; i < m_UserList.Count; i++)
                    {
                        if (m_UserList[i].m_ID != connectionID)
                        {
                            m_CachedConnection.Add(m_UserList[i].m_Connection);
                            JLog.Log(JLogType.JE_Client, "Send Spawn " + connectionID);
                        }
                        else
                        {
                            AddNewObject(m_UserList[i], msg);
                        }
                    }
                    if (m_CachedConnection.Count > 0)
                    {
                        // ReliableUnordered guarantees delivery without holding spawns back for
                        // ordering.
                        ForwardMessageTolist(m_CachedConnection, NetDeliveryMethod.ReliableUnordered, Header, msg, 0);
                    }
                    break;
                case JFPSMessageHeader.ObjectInfo:
                    for (int i = 0; i < m_UserList.Count; i++)
                    {
                        if (m_UserList[i].m_ID != connectionID)
                        {
                            m_CachedConnection.Add(m_UserList[i].m_Connection);
                        }
                        else
                        {
                            UpdateObjectInfo(m_UserList[i], msg);
                        }
                    }
                    // Setting IsAutoForwardObjectInfoMessage to false stops object-info relaying,
                    // while UpdateObjectInfo is still called for the sender.
                    if (m_CachedConnection.Count > 0 && IsAutoForwardObjectInfoMessage)
                    {
                        // ReliableSequenced lets Lidgren discard an older object-info update that
                        // arrives after a newer one.
                        ForwardMessageTolist(m_CachedConnection, NetDeliveryMethod.ReliableSequenced, Header, msg, 0);
                    }
                    break;
                case JFPSMessageHeader.UnSpawnObject:
                    for (int i = 0; i < m_UserList.Count; i++)
                    {
                        if (m_UserList[i].m_ID != connectionID)
                        {
                            m_CachedConnection.Add(m_UserList[i].m_Connection);
                        }
                        else
                        {
                            RemoveObject(m_UserList[i], msg);
                        }
                    }
                    if (m_CachedConnection.Count > 0)
                    {
                        ForwardMessageTolist(m_CachedConnection, NetDeliveryMethod.ReliableUnordered, Header, msg, 0);
                    }
                    break;
                case JFPSMessageHeader.TurnConfirm:
                    uint value;
                    if (ClientConfirmTurn == null)
                    {
                        ClientConfirmTurn = new Dictionary<string, uint>();
                    }

                    // Keeps the highest turn seen for each connection: with 7 stored, a report of
                    // 5 is read and ignored, while 9 replaces it. The uint is read in both
                    // branches, so the message is consumed either way.
                    if (ClientConfirmTurn.ContainsKey(connectionID))
                    {
                        var oldValue = ClientConfirmTurn[connectionID];
                        value = msg.ReadUInt32();
                        if (value >= oldValue)
                        {
                            ClientConfirmTurn[connectionID] = value;
                        }
                    }
                    else
                    {
                        ClientConfirmTurn[connectionID] = msg.ReadUInt32();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies msg.Data, the raw buffer starting with the header byte, however much of msg has
        /// already been read. The copy is then sent to each listed connection on the given channel.
        /// </summary>
        protected void ForwardMessageTolist(List<NetConnection> m_CachedConnection, NetDeliveryMethod deliveryMode, JFPSMessageHeader header, NetIncomingMessage msg, int channel)
        {
            NetOutgoingMessage m_CachedMsg = m_Server.CreateMessage();
            m_CachedMsg.Write(msg.Data);
            SendMessageToListConnection(m_CachedConnection, deliveryMode, m_CachedMsg, channel);
        }

        /// <summary>
        /// Receives the sender's own user entry and the message positioned just after the header
        /// byte. The base does nothing, so subclasses override it to act on the spawn; the same
        /// holds for the two hooks below.
        /// </summary>
        protected virtual void AddNewObject(JUserInfo user, NetIncomingMessage msg)
        {

        }

        protected virtual void UpdateObjectInfo(JUserInfo user, NetIncomingMessage msg)
        {

        }

        protected virtual void RemoveObject(JUserInfo user, NetIncomingMessage msg)
        {

        }
        #endregion

        #region Replay

        /// <summary>
        /// Registers a recorded user. The connection ID is decoded from hex, and its first eight
        /// bytes become the connection's 64-bit identifier, so the ID must decode to at least eight
        /// bytes or BitConverter throws.
        /// </summary>
        public override void UserConnectReplay(string connectionID, string credential)
        {
            if (!IsReplayMode)
                return;

            JLog.Log(JLogType.JE_Server, "UserConnectReplay " + connectionID);

            //Create fake User
            NetConnection fakeConnection = new NetConnection(new NetPeer(m_Server.Configuration), null);
            fakeConnection.UpdateConnectionUDID(BitConverter.ToInt64(NetUtility.HexStringToByteArray(connectionID), 0));

            JUserInfo replayUser = new JUserInfo(fakeConnection, connectionID, string.Empty);
            // Appended directly to m_UserList, so a later OnUserListChange from the controller
            // replaces the list and drops these entries.
            m_UserList.Add(replayUser);
        }

        public override void UserDisconnectReplay(string connectionID, string credential)
        {
            if (!IsReplayMode)
                return;
        }

        /// <summary>
        /// Rebuilds a data message from recorded bytes and runs it through MessageProcessing, the
        /// same entry point live traffic uses. The sender is looked up by ID in m_UserList, so
        /// UserConnectReplay must have registered that ID first; otherwise user is null and the
        /// next line throws.
        /// </summary>
        public override void AddReplayData(byte[] Data, string ConnectionID)
        {
            if (!IsReplayMode)
                return;
            NetIncomingMessage msg = m_Server.CreateIncomingMessage(NetIncomingMessageType.Data, Data);

            JUserInfo user = m_UserList.Find(p => p.m_ID == ConnectionID);
            msg.UpdateSenderInfo(user.m_Connection);

            // Sets the bit length explicitly from the byte count, so 12 bytes give 96 bits and
            // reads stop at the end of the recorded data.
            msg.LengthBits = Data.Length * 8;
            MessageProcessing(msg);
        }

        public void SetReplayName(string name)
        {
            m_NetworkRecordCompoment.Reset(name);
        }

        #endregion

        public bool IsAutoForwardObjectInfoMessage { get; set; }

        /// <summary>
        /// Only "GameRoom" and "Profiler" return a component; "Chat" and every other name return
        /// null.
        /// </summary>
        public override BaseCompoment GetComponent(string name)
        {
            if (name == "GameRoom")
            {
                return m_GameRoomController;
            }
            else if (name == "Profiler")
            {
                return m_NetworkRecordCompoment;
            }
            else if (name == "Chat")
            {
                return null;
            }
            return null;
        }
    }
}
