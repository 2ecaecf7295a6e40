// Stands in for the Lidgren.Network library, written from the game's calls: NetConnection, one link between two peers.
using System;
using System.Collections.Generic;
using System.Net;

namespace Lidgren.Network
{
	/// <summary>
	/// A link to a remote peer: made by NetPeer.Connect on the client, and by an incoming connect request on the server
	/// (see NetConnectionStatus for the steps). Its state is changed by the peer's network thread and by the calls
	/// below, all under the peer's lock.
	/// </summary>
	public class NetConnection
	{
		internal const int c_numSequenceChannels = 32;

		readonly NetPeer m_peer;
		readonly IPEndPoint m_remoteEndPoint;
		internal volatile NetConnectionStatus m_status;
		internal long m_remoteUniqueIdentifier;
		internal NetIncomingMessage m_remoteHailMessage;
		float m_averageRoundtripTime;
		bool m_roundtripMeasured;

		// handshake: the connect request (client) or response (server) and when it was last sent
		internal byte[] m_handshakePacket;
		internal double m_lastHandshakeSent;
		internal int m_handshakeAttempts;

		// liveness
		internal double m_lastHeardFrom;
		internal double m_nextPing;
		internal byte m_lastPingNumber;
		internal double m_lastPingSent;

		readonly Dictionary<int, NetSenderChannel> m_senderChannels = new Dictionary<int, NetSenderChannel>();
		readonly Dictionary<int, NetReceiverChannel> m_receiverChannels = new Dictionary<int, NetReceiverChannel>();

		/// <summary>
		/// A connection of peer to remoteEndPoint, with no handshake (the network thread makes the real ones).
		/// </summary>
		public NetConnection(NetPeer peer, IPEndPoint remoteEndPoint)
		{
			if (peer == null)
			{
				throw new ArgumentNullException("peer");
			}
			m_peer = peer;
			m_remoteEndPoint = remoteEndPoint;
			m_status = NetConnectionStatus.None;
		}

		#region Properties
		public NetPeer Peer
		{
			get { return m_peer; }
		}

		public IPEndPoint RemoteEndPoint
		{
			get { return m_remoteEndPoint; }
		}

		public NetConnectionStatus Status
		{
			get { return m_status; }
		}

		/// <summary>
		/// The UniqueIdentifier of the remote peer, learned in the handshake.
		/// </summary>
		public long RemoteUniqueIdentifier
		{
			get { return m_remoteUniqueIdentifier; }
		}

		/// <summary>
		/// The hail message the remote client sent with its connect request (null on the client's side).
		/// </summary>
		public NetIncomingMessage RemoteHailMessage
		{
			get { return m_remoteHailMessage; }
		}

		/// <summary>
		/// Seconds from a ping to its pong, averaged over the pings so far (0 before the first pong).
		/// </summary>
		public float AverageRoundtripTime
		{
			get { return m_averageRoundtripTime; }
		}

		/// <summary>
		/// Free for the application.
		/// </summary>
		public object Tag { get; set; }
		#endregion

		#region Calls of the game
		/// <summary>
		/// Accepts a connection that waits for approval (RespondedAwaitingApproval); the handshake goes on.
		/// </summary>
		public void Approve()
		{
			lock (m_peer.m_lock)
			{
				if (m_status != NetConnectionStatus.RespondedAwaitingApproval)
				{
					m_peer._LogWarning("Approve() on a connection that is " + m_status + ": " + this);
					return;
				}
				m_peer._AcceptHandshake(this, NetTime.Now);
			}
		}

		/// <summary>
		/// Turns away a connection that waits for approval; the client gets Disconnected with the reason.
		/// </summary>
		public void Deny(string reason)
		{
			lock (m_peer.m_lock)
			{
				if (m_status != NetConnectionStatus.RespondedAwaitingApproval)
				{
					m_peer._LogWarning("Deny() on a connection that is " + m_status + ": " + this);
					return;
				}
				m_peer._CloseConnection(this, reason ?? string.Empty, true);
			}
		}

		/// <summary>
		/// Ends the connection: the remote peer is told the reason, both sides report Disconnected.
		/// </summary>
		public void Disconnect(string byeMessage)
		{
			lock (m_peer.m_lock)
			{
				if (m_status == NetConnectionStatus.None || m_status == NetConnectionStatus.Disconnected)
				{
					return;
				}
				m_peer._CloseConnection(this, byeMessage ?? string.Empty, true);
			}
		}

		public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
		{
			if (msg == null)
			{
				throw new ArgumentNullException("msg");
			}
			if (method == NetDeliveryMethod.Unknown)
			{
				throw new ArgumentException("a delivery method is needed", "method");
			}
			if (sequenceChannel < 0 || sequenceChannel >= c_numSequenceChannels)
			{
				throw new ArgumentOutOfRangeException("sequenceChannel", sequenceChannel, "must be between 0 and " + (c_numSequenceChannels - 1));
			}
			lock (m_peer.m_lock)
			{
				if (m_status != NetConnectionStatus.Connected || m_peer.Status != NetPeerStatus.Running)
				{
					return NetSendResult.FailedNotConnected;
				}
				return m_peer._SendMessage(this, msg, method, sequenceChannel);
			}
		}

		/// <summary>
		/// Sets RemoteUniqueIdentifier (a connection made up to replay a recorded one).
		/// </summary>
		public void UpdateConnectionUDID(long remoteUniqueIdentifier)
		{
			m_remoteUniqueIdentifier = remoteUniqueIdentifier;
		}
		#endregion

		#region Internal
		internal static bool IsReliable(NetDeliveryMethod method)
		{
			return method == NetDeliveryMethod.ReliableUnordered
				|| method == NetDeliveryMethod.ReliableSequenced
				|| method == NetDeliveryMethod.ReliableOrdered;
		}

		internal NetSenderChannel _GetSenderChannel(NetDeliveryMethod method, int channel)
		{
			int key = ((int)method << 8) | channel;
			NetSenderChannel result;
			if (!m_senderChannels.TryGetValue(key, out result))
			{
				result = new NetSenderChannel(method);
				m_senderChannels[key] = result;
			}
			return result;
		}

		internal NetReceiverChannel _GetReceiverChannel(NetDeliveryMethod method, int channel)
		{
			int key = ((int)method << 8) | channel;
			NetReceiverChannel result;
			if (!m_receiverChannels.TryGetValue(key, out result))
			{
				result = new NetReceiverChannel(method);
				m_receiverChannels[key] = result;
			}
			return result;
		}

		internal IEnumerable<NetSenderChannel> _SenderChannels
		{
			get { return m_senderChannels.Values; }
		}

		/// <summary>
		/// Seconds to wait for an ack before sending a reliable message again.
		/// </summary>
		internal double _ResendDelay
		{
			get { return m_roundtripMeasured ? 0.05 + m_averageRoundtripTime * 2.0 : 0.25; }
		}

		internal void _UpdateRoundtrip(float roundtrip)
		{
			if (!m_roundtripMeasured)
			{
				m_averageRoundtripTime = roundtrip;
				m_roundtripMeasured = true;
			}
			else
			{
				m_averageRoundtripTime = m_averageRoundtripTime * 0.7f + roundtrip * 0.3f;
			}
		}

		internal void _ClearChannels()
		{
			foreach (NetSenderChannel sender in m_senderChannels.Values)
			{
				sender.Clear();
			}
			m_receiverChannels.Clear();
		}
		#endregion

		public override string ToString()
		{
			return "[NetConnection to " + m_remoteEndPoint + " " + NetUtility.ToHexString(m_remoteUniqueIdentifier) + " " + m_status + "]";
		}
	}
}
