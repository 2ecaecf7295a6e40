// Stands in for the Lidgren.Network library, written from the game's calls: NetClient, a peer with one connection, to a server.
using System.Collections.Generic;
using System.Net;

namespace Lidgren.Network
{
	public class NetClient : NetPeer
	{
		public NetClient(NetPeerConfiguration config)
			: base(config)
		{
		}

		/// <summary>
		/// The connection to the server once connected, else null.
		/// </summary>
		public NetConnection ServerConnection
		{
			get
			{
				List<NetConnection> connections = m_connections;
				return connections.Count > 0 ? connections[0] : null;
			}
		}

		/// <summary>
		/// The status of the connection to the server, connected or in its handshake; Disconnected when there is none.
		/// </summary>
		public NetConnectionStatus ConnectionStatus
		{
			get
			{
				NetConnection connection = ServerConnection;
				if (connection != null)
				{
					return connection.Status;
				}
				lock (m_lock)
				{
					foreach (NetConnection handshake in m_handshakes.Values)
					{
						return handshake.Status;
					}
				}
				return NetConnectionStatus.Disconnected;
			}
		}

		/// <summary>
		/// A client has one connection: null (and a WarningMessage) while it is connected or connecting.
		/// </summary>
		public override NetConnection Connect(IPEndPoint remoteEndPoint, NetOutgoingMessage hailMessage)
		{
			lock (m_lock)
			{
				if (m_connections.Count > 0 || m_handshakes.Count > 0)
				{
					_LogWarning("Connect() while already connected or connecting");
					return null;
				}
				return base.Connect(remoteEndPoint, hailMessage);
			}
		}

		public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
		{
			NetConnection connection = ServerConnection;
			// No warning is logged here; Lidgren logs one when there is no server connection.
			if (connection == null)
			{
				return NetSendResult.FailedNotConnected;
			}
			return connection.SendMessage(msg, method, sequenceChannel);
		}
	}
}
