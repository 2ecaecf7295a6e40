/*
 * Holds the actions queued for one lockstep turn and owns them. Clearing, replacing or
 * deserializing returns the old actions to JActionPool.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace JNetworkLayer
{
    public class TurnInfo
    {
        private List<JAction> m_TurnAction;
        public TurnInfo()
        {
            m_TurnAction = new List<JAction>();
        }

        public void Clear()
        {
            for (int i = 0; i < m_TurnAction.Count; i++)
            {
                JActionPool.Destroy(m_TurnAction[i]);
            }
            m_TurnAction.Clear();
        }

        public void AddTurnAction(JAction action)
        {
            m_TurnAction.Add(action);
        }

        public Int32 Count()
        {
            return m_TurnAction.Count;
        }

        public JAction GetItemAt(Int32 index)
        {
            return m_TurnAction[index];
        }

        /// <summary>
        /// Releases Action and adds new one in the index
        /// </summary>
        public void ReplaceTurnAction(Int32 index, JAction action)
        {
            JActionPool.Destroy(m_TurnAction[index]);
            m_TurnAction[index] = action;
        }

        public void Serialize(NetOutgoingMessage ms)
        {
            // The count goes out as one byte, so more than 255 actions wrap; for example, 260 is
            // sent as 4.
            ms.Write((byte)m_TurnAction.Count);
            foreach (var item in m_TurnAction)
            {
                item.Serialize(ms);
            }
        }

        public void Deserialize(NetIncomingMessage ms)
        {
            Int32 cnt = ms.ReadByte();
            // Runs after the count is read and before new actions come from the pool, so earlier
            // actions go back to the pool and are never mixed with the new ones.
            Clear();
            for (int i = 0; i < cnt; i++)
            {
                JAction ac = JActionPool.Create();
                ac.DeSerialize(ms);
                m_TurnAction.Add(ac);
            }
        }
    }
}
