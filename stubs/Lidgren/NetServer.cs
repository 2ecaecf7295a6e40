// Stands in for the Lidgren.Network library, written from the game's calls: NetServer, a peer that takes incoming connections.
using System.Collections.Generic;

namespace Lidgren.Network
{
	public class NetServer : NetPeer
	{
		/// <summary>
		/// Sets config.AcceptIncomingConnections.
		/// </summary>
		public NetServer(NetPeerConfiguration config)
			: base(config)
		{
			config.AcceptIncomingConnections = true;
		}

		public void SendToAll(NetOutgoingMessage msg, NetDeliveryMethod method)
		{
			SendToAll(msg, null, method, 0);
		}

		/// <summary>
		/// Sends the message to every connected connection but except (may be null).
		/// </summary>
		public void SendToAll(NetOutgoingMessage msg, NetConnection except, NetDeliveryMethod method, int sequenceChannel)
		{
			List<NetConnection> recipients = Connections;
			if (except != null)
			{
				recipients.Remove(except);
			}
			SendMessage(msg, recipients, method, sequenceChannel);
		}
	}
}
