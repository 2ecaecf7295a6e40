// Stands in for the Lidgren.Network library, written from the game's calls: NetIncomingMessage, what NetPeer.ReadMessage hands to the game.
using System.Net;

namespace Lidgren.Network
{
	/// <summary>
	/// A received message or a report of the peer. What it carries, by MessageType:
	/// - Data, UnconnectedData: the sender's bits, as written.
	/// - StatusChanged: the new NetConnectionStatus as a byte, then the reason as a string.
	/// - ConnectionApproval: the hail message of the connecting client; call SenderConnection.Approve() or Deny(reason).
	/// - ConnectionLatencyUpdated: the connection's average roundtrip time in seconds, as a float.
	/// - DebugMessage, VerboseDebugMessage, WarningMessage, ErrorMessage: a string.
	/// </summary>
	public class NetIncomingMessage : NetBuffer
	{
		public NetConnection m_senderConnection;

		internal NetIncomingMessageType m_messageType;
		internal IPEndPoint m_senderEndPoint;
		internal NetDeliveryMethod m_deliveryMethod;
		internal int m_sequenceChannel;
		internal double m_receiveTime;

		internal NetIncomingMessage(NetIncomingMessageType type)
		{
			m_messageType = type;
		}

		public NetIncomingMessageType MessageType
		{
			get { return m_messageType; }
		}

		public NetConnection SenderConnection
		{
			get { return m_senderConnection; }
		}

		public IPEndPoint SenderEndPoint
		{
			get { return m_senderEndPoint; }
		}

		public NetDeliveryMethod DeliveryMethod
		{
			get { return m_deliveryMethod; }
		}

		public int SequenceChannel
		{
			get { return m_sequenceChannel; }
		}

		/// <summary>
		/// When the message arrived, in seconds of NetTime.
		/// </summary>
		public double ReceiveTime
		{
			get { return m_receiveTime; }
		}

		/// <summary>
		/// Makes the message look as if it came from the connection (a replayed message).
		/// </summary>
		public void UpdateSenderInfo(NetConnection connection)
		{
			m_senderConnection = connection;
			m_senderEndPoint = connection != null ? connection.RemoteEndPoint : null;
		}

		/// <summary>
		/// Undoes NetOutgoingMessage.Compress; false when it failed.
		/// </summary>
		public bool DeCompress(INetCompression compression)
		{
			if (compression == null)
			{
				return true;
			}
			return compression.Decompress(this);
		}

		internal void _Reset(NetIncomingMessageType type)
		{
			_Reset();
			m_messageType = type;
			m_senderConnection = null;
			m_senderEndPoint = null;
			m_deliveryMethod = NetDeliveryMethod.Unknown;
			m_sequenceChannel = 0;
			m_receiveTime = 0;
		}

		public override string ToString()
		{
			return "[NetIncomingMessage " + m_messageType + " " + LengthBytes + " bytes]";
		}
	}
}
