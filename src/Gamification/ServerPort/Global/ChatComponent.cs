/*
 * Relays one chat message from a room member to the recipients its channel picks, in one outgoing
 * message. HandleApplicationDataMessage finds the sender through the "GameRoom" component and
 * fills m_CachedConnections by channel. _SendChat then writes the header, channel and text, and
 * sends them reliably and in order on the chat network channel. The list is cleared before each
 * message, so _SendChat only sees the recipients chosen for the current one.
 */
using System.Collections.Generic;
using JCore;
using Lidgren.Network;

namespace JNetworkLayer
{
    /// <summary>
    /// Relays chat between the clients of a game room.
    /// Client -> Server : ChatInComing | channel (byte) | message (string)
    /// Server -> Clients: ChatOutgoing | channel (byte) | "sender: message" (string)
    /// A message on the All channel goes to every active connection, one on the Team channel
    /// to the sender's team (the "team" user data of the game room); the sender gets it too.
    /// </summary>
    public class ChatComponent : BaseCompoment
    {
        public enum EChatChannel : byte
        {
            All = 0,
            Team = 1,
        }

        private const int MAX_MESSAGE_LENGTH = 256;

        private JBaseGameServer m_GameServer;
        private List<NetConnection> m_CachedConnections;

        public ChatComponent(JBaseGameServer server)
        {
            this.m_GameServer = server;
            this.m_CachedConnections = new List<NetConnection>();
        }

        public bool IsMessageHeaderValid(byte headerCode)
        {
            return headerCode == (byte)CommonMessageHeader.ChatInComing;
        }

        public override void HandleApplicationDataMessage(CommonMessageHeader header, NetIncomingMessage msg, string connectionID)
        {
            if (header != CommonMessageHeader.ChatInComing)
            {
                return;
            }

            // The byte is cast without a check; any value other than 0 or 1 reaches the default
            // case and the message is dropped.
            EChatChannel channel = (EChatChannel)msg.ReadByte();
            string message = msg.ReadString();
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            GameRoomCompoment gameRoom = this.m_GameServer.GetComponent("GameRoom") as GameRoomCompoment;
            // The sender is found by connection ID; a connection with no user in the room gets
            // nothing relayed.
            JUserInfo sender = (gameRoom != null) ? gameRoom.GetUserWithConnectionID(connectionID) : null;
            if (sender == null)
            {
                JLog.Log(0, "[ChatComponent] Message from a connection out of the room " + connectionID);
                return;
            }

            this.m_CachedConnections.Clear();
            switch (channel)
            {
                case EChatChannel.All:
                    this.m_GameServer.GetListActiveConnection(this.m_CachedConnections);
                    break;

                case EChatChannel.Team:
                    // gameRoom is not null here, because sender is only non-null when gameRoom was
                    // found.
                    JTeamInfo team = gameRoom.GetTeam(sender);
                    if (team != null)
                    {
                        team.GetTeamConnectionList(this.m_CachedConnections);
                    }
                    else
                    {
                        // A sender without a team gets the message back alone.
                        this.m_CachedConnections.Add(sender.m_Connection);
                    }
                    break;

                default:
                    JLog.Log(0, "[ChatComponent] Unknown channel {0} from {1}", (byte)channel, connectionID);
                    return;
            }

            // The length limit applies to the message only; the "name: " prefix is added
            // afterwards and does not count toward it.
            this._SendChat(channel, sender.GetPlayerName() + ": " + JTextHelper.FormatMaxLength(message, MAX_MESSAGE_LENGTH));

            // The base handler runs only after a relay; every early return above skips it.
            base.HandleApplicationDataMessage(header, msg, connectionID);
        }

        private void _SendChat(EChatChannel channel, string text)
        {
            // When no connection was collected, nothing is created or sent.
            if (this.m_CachedConnections.Count == 0)
            {
                return;
            }

            NetOutgoingMessage msg = this.m_GameServer.CreateMessage();
            msg.Write((byte)CommonMessageHeader.ChatOutgoing);
            msg.Write((byte)channel);
            msg.Write(text);
            this.m_GameServer.SendMessageToListConnection(this.m_CachedConnections, NetDeliveryMethod.ReliableOrdered, msg, (int)NetChannel.Chat);
        }
    }
}
