// Stands in for the Lidgren.Network library, written from the game's calls: NetPeer's network thread (handshakes, pings, acks, resends, timeouts).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Lidgren.Network
{
	public partial class NetPeer
	{
		/// <summary>
		/// These timings are fixed here, whereas Lidgren reads the handshake resend interval and
		/// the number of handshake attempts from NetPeerConfiguration (ResendHandshakeInterval,
		/// MaximumHandshakeAttempts).
		/// </summary>
		const double c_handshakeInterval = 1.0;					// seconds between two sends of a connect request or response
		const int c_maxHandshakeAttempts = 5;
		const double c_heartbeatInterval = 0.005;
		const int c_maxDatagramBytes = 65507;					// the most one UDP datagram over IPv4 carries
		const int c_messageHeaderBytes = 12;					// type, method, channel, sequence number, payload length (at most 5)

		// connections still in their handshake, and the connected ones, by remote address (under m_lock)
		internal readonly Dictionary<IPEndPoint, NetConnection> m_handshakes = new Dictionary<IPEndPoint, NetConnection>();
		readonly Dictionary<IPEndPoint, NetConnection> m_connectionLookup = new Dictionary<IPEndPoint, NetConnection>();

		readonly List<NetIncomingMessage> m_releaseList = new List<NetIncomingMessage>();
		readonly List<NetSenderChannel.PendingMessage> m_resendList = new List<NetSenderChannel.PendingMessage>();
		readonly List<NetConnection> m_heartbeatList = new List<NetConnection>();

		#region Network thread
		void _NetworkLoop(Socket socket)
		{
			byte[] buffer = new byte[c_maxDatagramBytes + 1];
			NetBuffer reader = new NetBuffer();
			IPEndPoint anyEndPoint = new IPEndPoint(socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
			double nextHeartbeat = 0;

			while (m_status == NetPeerStatus.Running)
			{
				try
				{
					if (socket.Poll((int)(c_heartbeatInterval * 1000000), SelectMode.SelectRead))
					{
						do
						{
							EndPoint from = anyEndPoint;
							int length = socket.ReceiveFrom(buffer, ref from);
							lock (m_lock)
							{
								if (m_status == NetPeerStatus.Running)
								{
									_HandlePacket(buffer, length, (IPEndPoint)from, reader, NetTime.Now);
								}
							}
						}
						while (socket.Available > 0);
					}

					double now = NetTime.Now;
					if (now >= nextHeartbeat)
					{
						nextHeartbeat = now + c_heartbeatInterval;
						lock (m_lock)
						{
							if (m_status == NetPeerStatus.Running)
							{
								_Heartbeat(now);
							}
						}
					}
				}
				catch (ObjectDisposedException)
				{
					break;
				}
				catch (SocketException e)
				{
					// a datagram to a closed port comes back as a reset on some systems: the connection's timeout deals with it
					if (m_status != NetPeerStatus.Running)
					{
						break;
					}
					if (e.SocketErrorCode != SocketError.ConnectionReset && e.SocketErrorCode != SocketError.ConnectionRefused)
					{
						_LogError("Socket error: " + e.SocketErrorCode + " " + e.Message);
					}
				}
				catch (Exception e)
				{
					_LogError("Network thread error: " + e);
				}
			}
		}

		void _HandlePacket(byte[] buffer, int length, IPEndPoint from, NetBuffer reader, double now)
		{
			m_statistics.PacketReceived(length);
			if (length < 1)
			{
				return;
			}
			reader._SetPayload(buffer, length * 8);

			NetConnection connection;
			if (!m_connectionLookup.TryGetValue(from, out connection))
			{
				m_handshakes.TryGetValue(from, out connection);
			}
			if (connection != null)
			{
				connection.m_lastHeardFrom = now;
			}

			NetPacketType type = (NetPacketType)reader.ReadByte();
			try
			{
				// Only these datagram kinds exist in this stub. Lidgren also has discovery, NAT
				// introduction and MTU expansion messages, which this peer does not handle. Any of
				// them would end in the default case as an unknown type.
				switch (type)
				{
					case NetPacketType.Connect:
						_HandleConnect(reader, from, connection, now);
						break;

					case NetPacketType.ConnectResponse:
						if (connection == null)
						{
							break;
						}
						if (connection.m_status == NetConnectionStatus.InitiatedConnect)
						{
							connection.m_remoteUniqueIdentifier = reader.ReadInt64();
							_SendControl(NetPacketType.ConnectionEstablished, from);
							_Establish(connection, now);
						}
						else if (connection.m_status == NetConnectionStatus.Connected)
						{
							// our ConnectionEstablished was lost
							_SendControl(NetPacketType.ConnectionEstablished, from);
						}
						break;

					case NetPacketType.ConnectionEstablished:
						if (connection != null && connection.m_status == NetConnectionStatus.RespondedConnect)
						{
							_Establish(connection, now);
						}
						break;

					case NetPacketType.Disconnect:
						if (connection != null)
						{
							_CloseConnection(connection, reader.ReadString(), false);
						}
						break;

					case NetPacketType.Ping:
						connection = _ConnectedOrEstablish(connection, now);
						if (connection != null)
						{
							NetBuffer pong = new NetBuffer();
							pong.Write((byte)NetPacketType.Pong);
							pong.Write(reader.ReadByte());
							_SendPacket(pong, from);
						}
						break;

					case NetPacketType.Pong:
						if (connection != null && connection.m_status == NetConnectionStatus.Connected)
						{
							_HandlePong(connection, reader.ReadByte(), now);
						}
						break;

					case NetPacketType.Message:
						connection = _ConnectedOrEstablish(connection, now);
						if (connection != null)
						{
							_HandleMessage(connection, reader, buffer, now);
						}
						else
						{
							_LogVerbose("Message from " + from + ", which is not connected, dropped");
						}
						break;

					case NetPacketType.Ack:
						connection = _ConnectedOrEstablish(connection, now);
						if (connection != null)
						{
							_HandleAck(connection, reader, now);
						}
						break;

					case NetPacketType.Unconnected:
						_HandleUnconnected(reader, buffer, from, connection, now);
						break;

					default:
						_LogWarning("Unknown datagram type " + (int)type + " from " + from);
						break;
				}
			}
			catch (InvalidOperationException e)
			{
				_LogWarning("Malformed " + type + " datagram from " + from + ": " + e.Message);
			}
		}

		/// <summary>
		/// The connection if it is connected. A server connection that still waits for ConnectionEstablished
		/// is connected now: the client only sends these once it is connected (the datagram was lost).
		/// </summary>
		NetConnection _ConnectedOrEstablish(NetConnection connection, double now)
		{
			if (connection == null)
			{
				return null;
			}
			if (connection.m_status == NetConnectionStatus.RespondedConnect)
			{
				_Establish(connection, now);
			}
			return connection.m_status == NetConnectionStatus.Connected ? connection : null;
		}
		#endregion

		#region Handshake
		void _HandleConnect(NetBuffer reader, IPEndPoint from, NetConnection connection, double now)
		{
			string appIdentifier = reader.ReadString();
			long remoteUniqueIdentifier = reader.ReadInt64();
			int hailBits;
			int hailOffset = _ReadPayloadHeader(reader, out hailBits);

			if (appIdentifier != m_configuration.AppIdentifier)
			{
				_LogWarning("Connect request from " + from + " for app '" + appIdentifier + "' refused (this is '" + m_configuration.AppIdentifier + "')");
				_SendDisconnect(from, "Wrong application identifier!");
				return;
			}

			if (connection != null)
			{
				if (connection.m_remoteUniqueIdentifier == remoteUniqueIdentifier)
				{
					// a resent request: answer again once approved
					if (connection.m_status == NetConnectionStatus.RespondedConnect || connection.m_status == NetConnectionStatus.Connected)
					{
						_SendControl(NetPacketType.ConnectResponse, from);
					}
					return;
				}
				_CloseConnection(connection, "Reconnected from the same address", false);
			}

			if (!m_configuration.AcceptIncomingConnections)
			{
				_SendDisconnect(from, "Connections not accepted");
				return;
			}
			if (m_connections.Count + m_handshakes.Count >= m_configuration.MaximumConnections)
			{
				_SendDisconnect(from, "Server full");
				return;
			}

			connection = new NetConnection(this, from);
			connection.m_remoteUniqueIdentifier = remoteUniqueIdentifier;
			connection.m_lastHeardFrom = now;
			connection.m_remoteHailMessage = _CreateIncoming(NetIncomingMessageType.Data, reader.Data, hailOffset, hailBits, connection, now);
			m_handshakes[from] = connection;

			if (m_configuration.IsMessageTypeEnabled(NetIncomingMessageType.ConnectionApproval))
			{
				connection.m_status = NetConnectionStatus.RespondedAwaitingApproval;
				_ReleaseStatus(connection, "Awaiting approval");
				_Release(_CreateIncoming(NetIncomingMessageType.ConnectionApproval, reader.Data, hailOffset, hailBits, connection, now));
			}
			else
			{
				_AcceptHandshake(connection, now);
			}
		}

		internal NetConnection _InitiateConnect(IPEndPoint remote, NetOutgoingMessage hailMessage, double now)
		{
			NetConnection connection = new NetConnection(this, remote);
			connection.m_status = NetConnectionStatus.InitiatedConnect;
			connection.m_lastHeardFrom = now;

			NetBuffer packet = new NetBuffer();
			packet.Write((byte)NetPacketType.Connect);
			packet.Write(m_configuration.AppIdentifier);
			packet.Write(m_uniqueIdentifier);
			_WritePayload(packet, hailMessage);
			connection.m_handshakePacket = packet._CopyPayload();
			m_handshakes[remote] = connection;

			_ReleaseStatus(connection, "Locally requested connect");
			_SendHandshake(connection, now);
			return connection;
		}

		/// <summary>
		/// Server side: the connection is approved; the response goes out until the client confirms.
		/// </summary>
		internal void _AcceptHandshake(NetConnection connection, double now)
		{
			NetBuffer packet = new NetBuffer();
			packet.Write((byte)NetPacketType.ConnectResponse);
			packet.Write(m_uniqueIdentifier);
			connection.m_handshakePacket = packet._CopyPayload();
			connection.m_handshakeAttempts = 0;
			connection.m_lastHeardFrom = now;
			connection.m_status = NetConnectionStatus.RespondedConnect;
			_ReleaseStatus(connection, "Connection approved");
			_SendHandshake(connection, now);
		}

		void _SendHandshake(NetConnection connection, double now)
		{
			connection.m_handshakeAttempts++;
			connection.m_lastHandshakeSent = now;
			_SendBytes(connection.m_handshakePacket, connection.m_handshakePacket.Length, connection.RemoteEndPoint);
		}

		void _Establish(NetConnection connection, double now)
		{
			IPEndPoint remote = connection.RemoteEndPoint;
			m_handshakes.Remove(remote);
			m_connectionLookup[remote] = connection;
			List<NetConnection> connections = new List<NetConnection>(m_connections);
			connections.Add(connection);
			m_connections = connections;

			connection.m_handshakePacket = null;
			connection.m_lastHeardFrom = now;
			connection.m_nextPing = now;
			connection.m_status = NetConnectionStatus.Connected;
			_ReleaseStatus(connection, "Connected to " + NetUtility.ToHexString(connection.m_remoteUniqueIdentifier));
		}

		/// <summary>
		/// Ends the connection (connected or in handshake) and reports it Disconnected with the reason;
		/// with sendBye the remote peer is told the reason.
		/// </summary>
		internal void _CloseConnection(NetConnection connection, string reason, bool sendBye)
		{
			IPEndPoint remote = connection.RemoteEndPoint;
			if (sendBye && remote != null)
			{
				_SendDisconnect(remote, reason);
			}
			if (remote != null)
			{
				NetConnection known;
				if (m_handshakes.TryGetValue(remote, out known) && known == connection)
				{
					m_handshakes.Remove(remote);
				}
				if (m_connectionLookup.TryGetValue(remote, out known) && known == connection)
				{
					m_connectionLookup.Remove(remote);
				}
			}
			if (m_connections.Contains(connection))
			{
				List<NetConnection> connections = new List<NetConnection>(m_connections);
				connections.Remove(connection);
				m_connections = connections;
			}
			connection._ClearChannels();
			connection.m_handshakePacket = null;
			connection.m_status = NetConnectionStatus.Disconnected;
			_ReleaseStatus(connection, reason);
		}
		#endregion

		#region Heartbeat
		void _Heartbeat(double now)
		{
			m_heartbeatList.Clear();
			m_heartbeatList.AddRange(m_handshakes.Values);
			foreach (NetConnection connection in m_heartbeatList)
			{
				switch (connection.m_status)
				{
					case NetConnectionStatus.InitiatedConnect:
					case NetConnectionStatus.RespondedConnect:
						if (now - connection.m_lastHandshakeSent < c_handshakeInterval)
						{
							break;
						}
						if (connection.m_handshakeAttempts >= c_maxHandshakeAttempts)
						{
							string reason = connection.m_status == NetConnectionStatus.InitiatedConnect
								? "Failed to establish connection - no response from remote host"
								: "Failed to complete handshake - no response from remote host";
							_CloseConnection(connection, reason, false);
						}
						else
						{
							_SendHandshake(connection, now);
						}
						break;

					case NetConnectionStatus.RespondedAwaitingApproval:
						if (now - connection.m_lastHeardFrom > m_configuration.ConnectionTimeout)
						{
							_CloseConnection(connection, "Timed out while awaiting approval", true);
						}
						break;
				}
			}

			m_heartbeatList.Clear();
			m_heartbeatList.AddRange(m_connections);
			foreach (NetConnection connection in m_heartbeatList)
			{
				if (now - connection.m_lastHeardFrom > m_configuration.ConnectionTimeout)
				{
					_CloseConnection(connection, "Connection timed out", true);
					continue;
				}

				if (now >= connection.m_nextPing)
				{
					connection.m_nextPing = now + m_configuration.PingInterval;
					connection.m_lastPingNumber++;
					connection.m_lastPingSent = now;
					NetBuffer ping = new NetBuffer();
					ping.Write((byte)NetPacketType.Ping);
					ping.Write(connection.m_lastPingNumber);
					_SendPacket(ping, connection.RemoteEndPoint);
				}

				double resendDelay = connection._ResendDelay;
				foreach (NetSenderChannel sender in connection._SenderChannels)
				{
					if (sender.UnackedCount == 0)
					{
						continue;
					}
					m_resendList.Clear();
					sender.CollectDue(now, resendDelay, m_resendList);
					foreach (NetSenderChannel.PendingMessage pending in m_resendList)
					{
						_Resend(connection, pending, MessageResendReason.Delay, now);
					}
				}
			}
		}

		void _HandlePong(NetConnection connection, byte number, double now)
		{
			if (number != connection.m_lastPingNumber || connection.m_lastPingSent <= 0)
			{
				return;
			}
			connection._UpdateRoundtrip((float)(now - connection.m_lastPingSent));
			connection.m_lastPingSent = 0;

			if (m_configuration.IsMessageTypeEnabled(NetIncomingMessageType.ConnectionLatencyUpdated))
			{
				NetIncomingMessage msg = _CreateIncoming(NetIncomingMessageType.ConnectionLatencyUpdated, 4);
				msg.Write(connection.AverageRoundtripTime);
				msg.m_senderConnection = connection;
				msg.m_senderEndPoint = connection.RemoteEndPoint;
				msg.m_receiveTime = now;
				_Release(msg);
			}
		}
		#endregion

		#region Messages
		internal NetSendResult _SendMessage(NetConnection connection, NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
		{
			// A message too big for one datagram is dropped here. Lidgren instead splits messages
			// larger than the connection's MTU into fragments and joins them on arrival. This stub
			// also sends each message in a datagram of its own, where Lidgren packs several
			// messages into one packet.
			if (msg.LengthBytes + c_messageHeaderBytes > c_maxDatagramBytes)
			{
				_LogError("A message of " + msg.LengthBytes + " bytes does not fit in one datagram; dropped");
				return NetSendResult.Dropped;
			}
			NetSenderChannel sender = connection._GetSenderChannel(method, sequenceChannel);
			uint sequence = method == NetDeliveryMethod.Unreliable ? 0 : sender.NextSequence();

			NetBuffer packet = new NetBuffer();
			// This header layout belongs to the stub. Lidgren folds the delivery method and the
			// channel into a single message-type byte and uses a shorter sequence number, so this
			// peer cannot exchange datagrams with a real Lidgren peer.
			packet.Write((byte)NetPacketType.Message);
			packet.Write((byte)method);
			packet.Write((byte)sequenceChannel);
			packet.Write(sequence);
			_WritePayload(packet, msg);

			byte[] bytes = packet._CopyPayload();
			if (sender.IsReliable)
			{
				sender.AddPending(sequence, bytes, NetTime.Now);
			}
			_SendBytes(bytes, bytes.Length, connection.RemoteEndPoint);
			m_statistics.MessageSent();
			return NetSendResult.Sent;
		}

		void _Resend(NetConnection connection, NetSenderChannel.PendingMessage pending, MessageResendReason reason, double now)
		{
			pending.m_lastSent = now;
			if (reason == MessageResendReason.Delay)
			{
				pending.m_holeResent = false;
			}
			_SendBytes(pending.m_packet, pending.m_packet.Length, connection.RemoteEndPoint);
			m_statistics.MessageResent(reason);
		}

		void _HandleMessage(NetConnection connection, NetBuffer reader, byte[] buffer, double now)
		{
			NetDeliveryMethod method = (NetDeliveryMethod)reader.ReadByte();
			int channel = reader.ReadByte();
			uint sequence = reader.ReadUInt32();
			int bits;
			int offset = _ReadPayloadHeader(reader, out bits);
			if (method < NetDeliveryMethod.Unreliable || method > NetDeliveryMethod.ReliableOrdered || channel >= NetConnection.c_numSequenceChannels)
			{
				throw new InvalidOperationException("delivery method " + (int)method + ", channel " + channel);
			}

			if (NetConnection.IsReliable(method))
			{
				// Each reliable message is acknowledged at once by a datagram of its own. Lidgren
				// instead queues acks and sends them in batches from its heartbeat.
				NetBuffer ack = new NetBuffer();
				ack.Write((byte)NetPacketType.Ack);
				ack.Write((byte)method);
				ack.Write((byte)channel);
				ack.Write(sequence);
				_SendPacket(ack, connection.RemoteEndPoint);
			}

			NetIncomingMessage msg = _CreateIncoming(NetIncomingMessageType.Data, buffer, offset, bits, connection, now);
			msg.m_deliveryMethod = method;
			msg.m_sequenceChannel = channel;

			m_releaseList.Clear();
			if (!connection._GetReceiverChannel(method, channel).Receive(sequence, msg, m_releaseList))
			{
				m_statistics.MessageDropped();
				Recycle(msg);
				return;
			}
			foreach (NetIncomingMessage released in m_releaseList)
			{
				m_statistics.MessageReceived();
				_Release(released);
			}
		}

		void _HandleAck(NetConnection connection, NetBuffer reader, double now)
		{
			NetDeliveryMethod method = (NetDeliveryMethod)reader.ReadByte();
			int channel = reader.ReadByte();
			uint sequence = reader.ReadUInt32();
			if (!NetConnection.IsReliable(method) || channel >= NetConnection.c_numSequenceChannels)
			{
				throw new InvalidOperationException("ack for delivery method " + (int)method + ", channel " + channel);
			}
			m_resendList.Clear();
			connection._GetSenderChannel(method, channel).Acknowledge(sequence, m_resendList);
			foreach (NetSenderChannel.PendingMessage pending in m_resendList)
			{
				_Resend(connection, pending, MessageResendReason.HoleInSequence, now);
			}
		}

		void _HandleUnconnected(NetBuffer reader, byte[] buffer, IPEndPoint from, NetConnection connection, double now)
		{
			int bits;
			int offset = _ReadPayloadHeader(reader, out bits);
			if (!m_configuration.IsMessageTypeEnabled(NetIncomingMessageType.UnconnectedData))
			{
				_LogVerbose("Unconnected message from " + from + " dropped (UnconnectedData is not enabled)");
				return;
			}
			NetIncomingMessage msg = _CreateIncoming(NetIncomingMessageType.UnconnectedData, buffer, offset, bits, connection, now);
			msg.m_senderEndPoint = from;
			m_statistics.MessageReceived();
			_Release(msg);
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Writes the bit length of msg (null: empty) and its bytes.
		/// </summary>
		static void _WritePayload(NetBuffer packet, NetBuffer msg)
		{
			if (msg == null)
			{
				packet.WriteVariableUInt32(0);
				return;
			}
			packet.WriteVariableUInt32((uint)msg.LengthBits);
			packet._WriteBytes(msg.Data, 0, msg.LengthBytes);
		}

		/// <summary>
		/// Reads the bit length written by _WritePayload; returns the byte offset of the payload, which must be there whole.
		/// </summary>
		static int _ReadPayloadHeader(NetBuffer reader, out int bits)
		{
			uint length = reader.ReadVariableUInt32();
			long position = reader.Position;
			if ((position & 7) != 0 || position + length > reader.LengthBits)
			{
				throw new InvalidOperationException("payload of " + length + " bits at bit " + position + " of " + reader.LengthBits);
			}
			bits = (int)length;
			return (int)(position >> 3);
		}

		NetIncomingMessage _CreateIncoming(NetIncomingMessageType type, int byteCapacity)
		{
			NetIncomingMessage msg;
			if (m_messagePool.TryTake(out msg))
			{
				msg._Reset(type);
				if (msg.Data == null || msg.Data.Length < byteCapacity)
				{
					msg.Data = new byte[Math.Max(byteCapacity, 16)];
				}
			}
			else
			{
				msg = new NetIncomingMessage(type);
				msg.Data = new byte[Math.Max(byteCapacity, 16)];
			}
			return msg;
		}

		NetIncomingMessage _CreateIncoming(NetIncomingMessageType type, byte[] source, int byteOffset, int bits, NetConnection connection, double now)
		{
			int byteCount = (bits + 7) >> 3;
			NetIncomingMessage msg = _CreateIncoming(type, byteCount);
			Buffer.BlockCopy(source, byteOffset, msg.Data, 0, byteCount);
			msg.LengthBits = bits;
			msg.m_senderConnection = connection;
			msg.m_senderEndPoint = connection != null ? connection.RemoteEndPoint : null;
			msg.m_receiveTime = now;
			return msg;
		}

		void _Release(NetIncomingMessage msg)
		{
			if (m_configuration.IsMessageTypeEnabled(msg.MessageType))
			{
				m_releasedMessages.Enqueue(msg);
			}
			else
			{
				Recycle(msg);
			}
		}

		void _ReleaseStatus(NetConnection connection, string reason)
		{
			if (!m_configuration.IsMessageTypeEnabled(NetIncomingMessageType.StatusChanged))
			{
				return;
			}
			NetIncomingMessage msg = _CreateIncoming(NetIncomingMessageType.StatusChanged, 16);
			msg.Write((byte)connection.m_status);
			msg.Write(reason ?? string.Empty);
			msg.m_senderConnection = connection;
			msg.m_senderEndPoint = connection.RemoteEndPoint;
			msg.m_receiveTime = NetTime.Now;
			m_releasedMessages.Enqueue(msg);
		}

		void _SendControl(NetPacketType type, IPEndPoint to)
		{
			NetBuffer packet = new NetBuffer();
			packet.Write((byte)type);
			if (type == NetPacketType.ConnectResponse)
			{
				packet.Write(m_uniqueIdentifier);
			}
			_SendPacket(packet, to);
		}

		void _SendDisconnect(IPEndPoint to, string reason)
		{
			NetBuffer packet = new NetBuffer();
			packet.Write((byte)NetPacketType.Disconnect);
			packet.Write(reason ?? string.Empty);
			_SendPacket(packet, to);
		}

		bool _SendPacket(NetBuffer packet, IPEndPoint to)
		{
			return _SendBytes(packet.Data, packet.LengthBytes, to);
		}

		bool _SendBytes(byte[] data, int length, IPEndPoint to)
		{
			Socket socket = m_socket;
			if (socket == null || to == null)
			{
				return false;
			}
			try
			{
				socket.SendTo(data, 0, length, SocketFlags.None, to);
				m_statistics.PacketSent(length);
				return true;
			}
			catch (SocketException e)
			{
				_LogWarning("Sending to " + to + " failed: " + e.SocketErrorCode);
				return false;
			}
			catch (ObjectDisposedException)
			{
				return false;
			}
		}

		void _Log(NetIncomingMessageType type, string text)
		{
			if (!m_configuration.IsMessageTypeEnabled(type))
			{
				return;
			}
			NetIncomingMessage msg = _CreateIncoming(type, 16);
			msg.Write(text);
			msg.m_receiveTime = NetTime.Now;
			m_releasedMessages.Enqueue(msg);
		}

		internal void _LogVerbose(string text)
		{
			_Log(NetIncomingMessageType.VerboseDebugMessage, text);
		}

		internal void _LogDebug(string text)
		{
			_Log(NetIncomingMessageType.DebugMessage, text);
		}

		internal void _LogWarning(string text)
		{
			_Log(NetIncomingMessageType.WarningMessage, text);
		}

		internal void _LogError(string text)
		{
			_Log(NetIncomingMessageType.ErrorMessage, text);
		}
		#endregion
	}
}
