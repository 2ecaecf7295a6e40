/*
 * Runs the server side of a lockstep session. Data messages go to the game-room component and,
 * when the header is in the lockstep range, to a handler that buffers clients' actions in a
 * LockStepManager and records each user's confirmed turn. Each Update ticks the room, then ticks
 * the manager only while the room is in its action phase, and runs the base loop last. The manager
 * paces turns and broadcasts them.
 */
using JCore;
using Lidgren.Network;
using System;

namespace JNetworkLayer
{
    public class JLockStepServer : JBaseGameServer
    {
        #region Variable

        /// <summary>
        /// LockStepManager reads this field to subscribe to OnUserListChange.
        /// </summary>
        internal GameRoomCompoment m_GameRoomController;
        private LockStepManager m_LockStepManager;

        #endregion

        #region Constructor
        public JLockStepServer(string ApplicationName, int port, GameRoomCompoment gameRoomCompoment, float connectionTimeout)
            : base(ApplicationName, port, false, connectionTimeout)
        {
            m_GameRoomController = gameRoomCompoment;
            m_GameRoomController.SetGameServer(this);

            // Created after the room controller is assigned, because the manager's constructor
            // subscribes to that controller's user-list event.
            m_LockStepManager = new LockStepManager(this);
        }

        #endregion

        protected override void HandleApplicationDataMessage(NetIncomingMessage msg, bool fromTrustedConnect)
        {
            byte header = msg.ReadByte();
            string connectionID = _GetConnectionID(msg.m_senderConnection);
            if (m_GameRoomController.IsMessageHeaderValid(header))
            {
                m_GameRoomController.HandleApplicationDataMessage((CommonMessageHeader)header, msg, connectionID);
            }
            if (_IsLockStepMessageValid(header))
            {
                _ProcessLockStepMessage(header, msg);
            }
        }

        protected override void HandleConnectionStatusChange(NetIncomingMessage msg)
        {
            m_GameRoomController.HandleConnectionStatusChange(msg);
        }

        #region Running loop

        public override void Update(float dt)
        {
            m_GameRoomController.Update(dt);

            _StateUpdate(dt);

            base.Update(dt);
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
                    m_LockStepManager.Update(dt);
                    break;
            }
        }

        #endregion

        #region Lockstep Message handler

        private bool _IsLockStepMessageValid(byte header)
        {
            // Treats CommonMessageHeader.Count itself as the first lockstep header, along with
            // every header below JLockStepMessageHeader.Count.
            return (header >= (byte)CommonMessageHeader.Count && header < (byte)JLockStepMessageHeader.Count);
        }

        private void _ProcessLockStepMessage(byte header, NetIncomingMessage msg)
        {
            JLockStepMessageHeader Header = (JLockStepMessageHeader)header;
            string connectionID = _GetConnectionID(msg.m_senderConnection);
            switch (Header)
            {
                case JLockStepMessageHeader.Action:
                    // Action layout: Int32 turn, byte action count, then each JAction in its own
                    // format. Actions come from the pool, and the manager's turn slot owns them
                    // from then on.
                    int turn = msg.ReadInt32();
                    int headCountAction = (int)msg.ReadByte();
                    for (int i = 0; i < headCountAction; i++)
                    {
                        JAction ac = JActionPool.Create();
                        ac.DeSerialize(msg);
                        m_LockStepManager.AddTurnAction(turn, ac);
                    }
                    break;
                case JLockStepMessageHeader.TurnConfim:
                    // Connections without a lockstep user are skipped without reading the turn.
                    // The reported turn overwrites the stored head, so a lower value moves it
                    // back.
                    LockStepManager.LockStepUser user = m_LockStepManager.GetUserWithConnectionID(connectionID);
                    if (user != null)
                    {
                        int turnTmp = msg.ReadInt32();
                        user.SetCurrentTurn(turnTmp);
                    }
                    break;
            }
        }

        #endregion
    }
}
