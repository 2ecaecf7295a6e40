/*
 * Paces a lockstep game on the server. Actions for upcoming turns sit in a five-slot ring of
 * TurnInfo, indexed by turn modulo five. On each timed tick the manager sends pending future turns
 * to users who have not reached them, then tries to execute the current turn. A turn is executed
 * only once every tracked user reports a head turn at or beyond it; turns 0 and 1 never wait.
 * Executing broadcasts TurnExcute, clears the turn's slot and advances the counter. The user
 * roster follows the game room's user list through its change event.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace JNetworkLayer
{
    class LockStepManager
    {
        /// <summary>
        /// Tracks one connection's progress. m_HeadTurn is the latest turn reported for it, or the
        /// manager's current turn when the user was first added.
        /// </summary>
        public class LockStepUser
        {
            public LockStepUser()
            {
            }

            public Int32 m_HeadTurn { get; private set; }
            public String m_ConnectionID { get; private set; }

            public bool m_IsActive;
            public void SetConnectionID(String conID)
            {
                m_ConnectionID = conID;
            }

            public void SetCurrentTurn(Int32 TurnID)
            {
                m_HeadTurn = TurnID;
            }

            public bool IsReadyForTurn(Int32 turn)
            {
                if (m_HeadTurn >= turn) return true;
                return false;
            }
        }

        #region Variable

        private List<TurnInfo> m_ListTurn;
        private List<LockStepUser> m_LockstepUser;
        private float m_Timer;
        /// <summary>
        /// Sets the tick interval through GetGameLogicInterval: 1000 / 15 is 66 with integer
        /// division.
        /// </summary>
        private Int32 TARGET_FPS = 15;
        private Int32 TURN_AHEAD = 2;
        /// <summary>
        /// Number of ring slots; each turn maps to the slot turn % MAX_CACHE_TURN.
        /// </summary>
        private Int32 MAX_CACHE_TURN = 5;
        private Int32 m_CurrentTurn;

        private JLockStepServer m_Server;
        /// <summary>
        /// Set when a tick fires and cleared only after the turn executes, so a blocked turn is
        /// retried on every later Update.
        /// </summary>
        private bool m_ExcuteTurn;

        #endregion

        public LockStepManager(JLockStepServer server)
        {
            m_Server = server;

            m_ListTurn = new List<TurnInfo>(MAX_CACHE_TURN);
            for (int i = 0; i < MAX_CACHE_TURN; i++)
            {   
                m_ListTurn.Add(new TurnInfo());
            }

            m_LockstepUser = new List<LockStepUser>();
            m_Timer = 0.0f;
            m_ExcuteTurn = false;

            server.m_GameRoomController.OnUserListChange += m_GameRoomController_OnUserListChange;
        }

        /// <summary>
        /// Rebuilds the roster in three steps. First every user is marked inactive. Then each
        /// listed user is re-marked or created; new users start at the current turn, so they
        /// satisfy CanExcute for it at once. Finally only active users are kept, so users who left
        /// stop holding turns back.
        /// </summary>
        private void m_GameRoomController_OnUserListChange(List<JUserInfo> usrList)
        {
            foreach (var user in m_LockstepUser)
            {
                user.m_IsActive = false;
            }
            foreach (var user in usrList)
            {
                LockStepUser id = GetUserWithConnectionID(user.m_ID);
                if (id != null)
                {
                    id.m_IsActive = true;
                    continue;
                }
                else
                {
                    LockStepUser creator = new LockStepUser();
                    creator.m_IsActive = true;
                    creator.SetCurrentTurn(m_CurrentTurn);
                    creator.SetConnectionID(user.m_ID);
                    m_LockstepUser.Add(creator);
                }
            }
            m_LockstepUser = m_LockstepUser.FindAll(p => { var b = true; return p.m_IsActive == b; });
        }

        public LockStepUser GetUserWithConnectionID(String id)
        {
            foreach (var user in m_LockstepUser)
            {
                if (user.m_ConnectionID == id)
                {
                    return user;
                }
            }
            return null;
        }

        public Int32 GetCurrentTurn()
        {
            return m_CurrentTurn;
        }

        public Int32 GetGameLogicInterval()
        {
            return 1000 / TARGET_FPS;
        }

        #region Add Action

        /// <summary>
        /// Uses the same slot mapping as AddTurnAction. If the slot already holds an action of the
        /// given type, the first such action goes back to the pool and is replaced; otherwise the
        /// new action is appended.
        /// </summary>
        public void ReplaceTurnAction(Int32 turn, JAction action, short type)
        {
            Int32 delta = turn - m_CurrentTurn;
            if (delta < 0)
            {
                delta = 0;
            }
            if (delta > MAX_CACHE_TURN)
            {
                delta = MAX_CACHE_TURN;
            }
            Int32 head = m_CurrentTurn % MAX_CACHE_TURN;
            Int32 index = head + delta;
            index %= MAX_CACHE_TURN;
            for (int i = 0, cnt = m_ListTurn[index].Count(); i < cnt; i++)
            {
                JAction at = m_ListTurn[index].GetItemAt(i);
                if (at.Type == type)
                {
                    m_ListTurn[index].ReplaceTurnAction(i, action);
                    return;
                }
            }

            m_ListTurn[index].AddTurnAction(action);
        }

        /// <summary>
        /// The turn becomes an offset from the current turn, clamped to 0..MAX_CACHE_TURN, and then
        /// a ring slot. Example: with current turn 12, turn 14 gives delta 2, head 2, slot 4. A
        /// past turn such as 10 lands in the current turn's slot 2, and turn 20 clamps to delta 5,
        /// which also wraps to slot 2.
        /// </summary>
        public void AddTurnAction(Int32 turn, JAction action)
        {
            Int32 delta = turn - m_CurrentTurn;
            if (delta < 0)
            {
                delta = 0;
            }
            if (delta > MAX_CACHE_TURN)
            {
                delta = MAX_CACHE_TURN;
            }
            Int32 head = m_CurrentTurn % MAX_CACHE_TURN;
            Int32 index = head + delta;
            index %= MAX_CACHE_TURN;
            m_ListTurn[index].AddTurnAction(action);
        }

        public void AddTurnAction(Int32 turn, List<JAction> actions)
        {
            Int32 delta = turn - m_CurrentTurn;
            if (delta < 0)
            {
                delta = 0;
            }
            if (delta > MAX_CACHE_TURN)
            {
                delta = MAX_CACHE_TURN;
            }
            Int32 head = m_CurrentTurn % MAX_CACHE_TURN;
            Int32 index = head + delta;
            index %= MAX_CACHE_TURN;
            for (int i = 0, cnt = actions.Count; i < cnt; i++)
            {
                m_ListTurn[index].AddTurnAction(actions[i]);
            }
        }

        #endregion

        /// <summary>
        /// Turns below TURN_AHEAD, that is 0 and 1, run at once. Later turns need every tracked
        /// user's head turn to be at least turnID, and with no tracked users the result is true.
        /// </summary>
        public bool CanExcute(Int32 turnID)
        {
            if (turnID < TURN_AHEAD) return true;
            foreach (var user in m_LockstepUser)
            {
                if (!user.IsReadyForTurn(turnID)) return false;
            }
            return true;
        }

        #region Running Loop

        public void Update(float dt)
        {
            m_Timer += dt;
            // The comparison is strict, so the tick fires only once the accumulated timer is above
            // 66, not at exactly 66. Future turns are sent before the current turn is checked.
            if (m_Timer > GetGameLogicInterval())
            {
                m_Timer = 0.0f;
                m_ExcuteTurn = true;                
                _SendTurnAction(m_CurrentTurn);
            }
            if (m_ExcuteTurn)
            {
                if (CanExcute(m_CurrentTurn))
                {
                    _SendTurnExcute(m_CurrentTurn);
                    Int32 index = m_CurrentTurn % MAX_CACHE_TURN;
                    // Clearing returns the executed turn's actions to the pool and frees the slot
                    // for turn m_CurrentTurn + MAX_CACHE_TURN.
                    m_ListTurn[index].Clear();
                    m_CurrentTurn++;
                    m_ExcuteTurn = false;
                }
            }
        }

        private void _SendTurnExcute(int turn)
        {
            // Writes the header byte, then the Int32 turn, and sends the message to all
            // connections.
            NetOutgoingMessage msg = m_Server.CreateMessage();
            msg.Write((byte)JLockStepMessageHeader.TurnExcute);
            msg.Write(turn);
            m_Server.SendMessageToAll(NetDeliveryMethod.ReliableUnordered, msg, 0);
        }

        /// <summary>
        /// Walks turns current+1 through current+4. For each turn that has actions, it sends an
        /// ActionConfirm carrying the turn number and the serialized TurnInfo to users whose head
        /// turn is below that turn. For example, at current turn 12, a user at head 13 receives
        /// turns 14 to 16 only.
        /// </summary>
        private void _SendTurnAction(Int32 turn)
        {
            List<NetConnection> cached = new List<NetConnection>();
            int endTurnIterate = m_CurrentTurn + MAX_CACHE_TURN;
            for (int i = m_CurrentTurn + 1; i < endTurnIterate; i++)
            {
                if (_CountTurnAction(i) <= 0) continue;
                var msg = m_Server.CreateMessage();
                msg.Write((byte)JLockStepMessageHeader.ActionConfirm);
                msg.Write(i);
                _SerializeTurnData(i, msg);
                cached.Clear();
                foreach (var user in m_LockstepUser)
                {
                    if (user.m_HeadTurn < i)
                    {
                        cached.Add(m_Server.GetConnectionByID(user.m_ConnectionID));
                    }
                }
                if (cached.Count > 0)
                {
                    m_Server.SendMessageToListConnection(cached, NetDeliveryMethod.ReliableUnordered, msg, 0);
                }
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Does a slot lookup only, so turnID must be non-negative and within the ring's window
        /// from the current turn. Otherwise it reads whichever turn shares the slot; the same holds
        /// for _CountTurnAction.
        /// </summary>
        public void _SerializeTurnData(Int32 turnID, NetOutgoingMessage msg)
        {
            Int32 index = turnID % MAX_CACHE_TURN;
            m_ListTurn[index].Serialize(msg);
        }

        public Int32 _CountTurnAction(Int32 turnID)
        {
            Int32 index = turnID % MAX_CACHE_TURN;
            return m_ListTurn[index].Count();
        }
        #endregion
    }
}
