// Stands in for the Lidgren.Network library, written from the game's calls: NetPeer, a UDP endpoint that holds connections (the public calls).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace Lidgren.Network
{
	/// <summary>
	/// A UDP socket with connections to other peers of the same app identifier.
	/// Start binds the socket and starts a network thread, which receives datagrams, answers handshakes, pings,
	/// acks and resends. What the game should see is queued as NetIncomingMessages and handed over only by
	/// ReadMessage / ReadMessages, on the caller's thread. Shutdown says goodbye to every connection and closes the socket.
	/// </summary>
	public partial class NetPeer
	{
		internal readonly object m_lock = new object();

		readonly NetPeerConfiguration m_configuration;
		readonly long m_uniqueIdentifier;
		readonly NetPeerStatistics m_statistics = new NetPeerStatistics();
		readonly ConcurrentQueue<NetIncomingMessage> m_releasedMessages = new ConcurrentQueue<NetIncomingMessage>();
		readonly ConcurrentBag<NetIncomingMessage> m_messagePool = new ConcurrentBag<NetIncomingMessage>();
		volatile NetPeerStatus m_status;
		Socket m_socket;
		Thread m_networkThread;

		/// <summary>
		/// The connected connections. Replaced (never changed) when one comes or goes, so it can be read from any thread.
		/// </summary>
		public List<NetConnection> m_connections = new List<NetConnection>();

		public NetPeer(NetPeerConfiguration config)
		{
			if (config == null)
			{
				throw new ArgumentNullException("config");
			}
			m_configuration = config;
			m_status = NetPeerStatus.NotRunning;

			byte[] id = new byte[8];
			RandomNumberGenerator.Fill(id);
			m_uniqueIdentifier = BitConverter.ToInt64(id, 0);
		}

		#region Properties
		public NetPeerConfiguration Configuration
		{
			get { return m_configuration; }
		}

		public NetPeerStatus Status
		{
			get { return m_status; }
		}

		/// <summary>
		/// A random number telling this peer apart; the other side sees it as RemoteUniqueIdentifier.
		/// </summary>
		public long UniqueIdentifier
		{
			get { return m_uniqueIdentifier; }
		}

		/// <summary>
		/// The port the socket is bound to (the configured one before Start).
		/// </summary>
		public int Port
		{
			get
			{
				Socket socket = m_socket;
				return socket != null ? ((IPEndPoint)socket.LocalEndPoint).Port : m_configuration.Port;
			}
		}

		/// <summary>
		/// The bound socket; null while not running.
		/// </summary>
		public Socket Socket
		{
			get { return m_socket; }
		}

		/// <summary>
		/// A copy of the connected connections.
		/// </summary>
		public List<NetConnection> Connections
		{
			get { return new List<NetConnection>(m_connections); }
		}

		public int ConnectionsCount
		{
			get { return m_connections.Count; }
		}

		public NetPeerStatistics Statistics
		{
			get { return m_statistics; }
		}
		#endregion

		#region Start and stop
		/// <summary>
		/// Binds the socket to Configuration.LocalAddress and Port and starts the network thread.
		/// </summary>
		public void Start()
		{
			lock (m_lock)
			{
				if (m_status != NetPeerStatus.NotRunning)
				{
					return;
				}
				m_status = NetPeerStatus.Starting;

				IPAddress address = m_configuration.LocalAddress ?? IPAddress.Loopback;
				Socket socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
				try
				{
					socket.Bind(new IPEndPoint(address, m_configuration.Port));
				}
				catch
				{
					socket.Close();
					m_status = NetPeerStatus.NotRunning;
					throw;
				}
				m_socket = socket;
				m_status = NetPeerStatus.Running;

				m_networkThread = new Thread(() => _NetworkLoop(socket));
				m_networkThread.Name = "Lidgren network thread " + NetUtility.ToHexString(m_uniqueIdentifier);
				m_networkThread.IsBackground = true;
				m_networkThread.Start();
			}
			_LogDebug("Peer started on " + m_socket.LocalEndPoint);
		}

		/// <summary>
		/// Disconnects every connection with the message, then closes the socket and stops the network thread.
		/// The Disconnected reports stay readable.
		/// </summary>
		public void Shutdown(string bye)
		{
			Thread thread;
			lock (m_lock)
			{
				if (m_status != NetPeerStatus.Running)
				{
					return;
				}
				m_status = NetPeerStatus.ShutdownRequested;

				List<NetConnection> all = new List<NetConnection>(m_connections);
				all.AddRange(m_handshakes.Values);
				foreach (NetConnection connection in all)
				{
					_CloseConnection(connection, bye ?? string.Empty, true);
				}

				m_socket.Close();
				m_socket = null;
				thread = m_networkThread;
				m_networkThread = null;
			}
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join(1000);
			}
			m_status = NetPeerStatus.NotRunning;
		}
		#endregion

		#region Messages
		public NetOutgoingMessage CreateMessage()
		{
			return new NetOutgoingMessage();
		}

		/// <summary>
		/// A message of the given type holding data (all of its bytes), from no sender: for feeding recorded data back.
		/// </summary>
		public NetIncomingMessage CreateIncomingMessage(NetIncomingMessageType type, byte[] data)
		{
			NetIncomingMessage msg = new NetIncomingMessage(type);
			msg._SetPayload(data ?? new byte[0], data != null ? data.Length * 8 : 0);
			msg.m_receiveTime = NetTime.Now;
			return msg;
		}

		/// <summary>
		/// The next waiting message, or null when there is none. Never blocks.
		/// </summary>
		public NetIncomingMessage ReadMessage()
		{
			NetIncomingMessage msg;
			if (m_releasedMessages.TryDequeue(out msg))
			{
				return msg;
			}
			return null;
		}

		/// <summary>
		/// Moves every waiting message to addTo; returns how many.
		/// </summary>
		public int ReadMessages(IList<NetIncomingMessage> addTo)
		{
			int count = 0;
			NetIncomingMessage msg;
			while (m_releasedMessages.TryDequeue(out msg))
			{
				addTo.Add(msg);
				count++;
			}
			return count;
		}

		/// <summary>
		/// Gives a read message back; its object and buffer are used again for a later message.
		/// </summary>
		public void Recycle(NetIncomingMessage msg)
		{
			if (msg == null)
			{
				return;
			}
			msg._Reset(NetIncomingMessageType.Error);
			m_messagePool.Add(msg);
		}

		public NetSendResult SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method, int sequenceChannel)
		{
			if (recipient == null)
			{
				throw new ArgumentNullException("recipient");
			}
			return recipient.SendMessage(msg, method, sequenceChannel);
		}

		public void SendMessage(NetOutgoingMessage msg, IList<NetConnection> recipients, NetDeliveryMethod method, int sequenceChannel)
		{
			if (recipients == null)
			{
				throw new ArgumentNullException("recipients");
			}
			for (int i = 0; i < recipients.Count; i++)
			{
				if (recipients[i] != null)
				{
					recipients[i].SendMessage(msg, method, sequenceChannel);
				}
			}
		}

		/// <summary>
		/// Sends the message as one datagram to an address with no connection; it arrives as UnconnectedData.
		/// </summary>
		public void SendUnconnectedMessage(NetOutgoingMessage msg, IPEndPoint recipient)
		{
			if (msg == null)
			{
				throw new ArgumentNullException("msg");
			}
			if (recipient == null)
			{
				throw new ArgumentNullException("recipient");
			}
			NetBuffer packet = new NetBuffer();
			packet.Write((byte)NetPacketType.Unconnected);
			_WritePayload(packet, msg);
			lock (m_lock)
			{
				if (m_status != NetPeerStatus.Running)
				{
					throw new InvalidOperationException("Call Start() before sending");
				}
				if (_SendPacket(packet, recipient))
				{
					m_statistics.MessageSent();
				}
			}
		}
		#endregion

		#region Connect
		/// <summary>
		/// Starts a handshake with the peer at host:port; hailMessage (may be null) reaches its approval step.
		/// Returns the new connection (InitiatedConnect), or null when host cannot be resolved.
		/// </summary>
		public NetConnection Connect(string host, int port, NetOutgoingMessage hailMessage)
		{
			IPEndPoint remote = NetUtility.Resolve(host, port);
			if (remote == null)
			{
				_LogError("Cannot resolve " + host);
				return null;
			}
			return Connect(remote, hailMessage);
		}

		public virtual NetConnection Connect(IPEndPoint remoteEndPoint, NetOutgoingMessage hailMessage)
		{
			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException("remoteEndPoint");
			}
			lock (m_lock)
			{
				if (m_status != NetPeerStatus.Running)
				{
					throw new InvalidOperationException("Call Start() before Connect()");
				}
				if (m_handshakes.ContainsKey(remoteEndPoint) || m_connectionLookup.ContainsKey(remoteEndPoint))
				{
					_LogWarning("Already connected or connecting to " + remoteEndPoint);
					return null;
				}
				return _InitiateConnect(remoteEndPoint, hailMessage, NetTime.Now);
			}
		}
		#endregion

		public override string ToString()
		{
			return "[" + GetType().Name + " " + NetUtility.ToHexString(m_uniqueIdentifier) + " " + m_connections.Count + " connections]";
		}
	}
}
