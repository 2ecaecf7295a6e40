// Stands in for the Lidgren.Network library, written from the game's calls: NetPeerConfiguration, the settings of a peer.
using System;
using System.Net;

namespace Lidgren.Network
{
	/// <summary>
	/// Settings of a NetPeer. Peers only talk to peers of the same AppIdentifier.
	/// The socket is bound to LocalAddress (127.0.0.1 unless set) and Port (0: any free port).
	/// Message types enabled from the start: StatusChanged, Data, Error, DebugMessage, WarningMessage, ErrorMessage;
	/// ConnectionApproval, UnconnectedData, ConnectionLatencyUpdated and VerboseDebugMessage must be enabled to be received.
	/// Times are in seconds.
	/// </summary>
	public class NetPeerConfiguration
	{
		readonly string m_appIdentifier;
		NetIncomingMessageType m_enabledTypes;

		public NetPeerConfiguration(string appIdentifier)
		{
			if (string.IsNullOrEmpty(appIdentifier))
			{
				throw new ArgumentException("an app identifier is needed", "appIdentifier");
			}
			m_appIdentifier = appIdentifier;
			m_enabledTypes = NetIncomingMessageType.StatusChanged
				| NetIncomingMessageType.Data
				| NetIncomingMessageType.DebugMessage
				| NetIncomingMessageType.WarningMessage
				| NetIncomingMessageType.ErrorMessage;

			LocalAddress = IPAddress.Loopback;
			Port = 0;
			MaximumConnections = 32;
			AcceptIncomingConnections = false;
			PingInterval = 4.0f;
			ConnectionTimeout = 25.0f;
			MaximumTransmissionUnit = 1408;
			AutoExpandMTU = false;
			ExpandMTUFrequency = 2.0f;
		}

		public string AppIdentifier
		{
			get { return m_appIdentifier; }
		}

		public IPAddress LocalAddress { get; set; }

		public int Port { get; set; }

		/// <summary>
		/// How many connections (connected or in handshake) a peer takes at most; more are turned away.
		/// </summary>
		public int MaximumConnections { get; set; }

		/// <summary>
		/// Whether connect requests from other peers are taken (NetServer sets it).
		/// </summary>
		public bool AcceptIncomingConnections { get; set; }

		/// <summary>
		/// Seconds between two pings of a connection; each pong updates AverageRoundtripTime.
		/// </summary>
		public float PingInterval { get; set; }

		/// <summary>
		/// Seconds of silence from the remote peer after which a connection is dropped.
		/// </summary>
		public float ConnectionTimeout { get; set; }

		/// <summary>
		/// Kept for the caller; datagrams here are not cut to it (a message is one datagram, up to about 64 KB).
		/// </summary>
		public int MaximumTransmissionUnit { get; set; }

		public bool AutoExpandMTU { get; set; }

		public float ExpandMTUFrequency { get; set; }

		public void EnableMessageType(NetIncomingMessageType type)
		{
			m_enabledTypes |= type;
		}

		public void DisableMessageType(NetIncomingMessageType type)
		{
			m_enabledTypes &= ~type;
		}

		public void SetMessageTypeEnabled(NetIncomingMessageType type, bool enabled)
		{
			if (enabled)
			{
				EnableMessageType(type);
			}
			else
			{
				DisableMessageType(type);
			}
		}

		/// <summary>
		/// Error is always enabled.
		/// </summary>
		public bool IsMessageTypeEnabled(NetIncomingMessageType type)
		{
			return (m_enabledTypes & type) == type;
		}
	}
}
