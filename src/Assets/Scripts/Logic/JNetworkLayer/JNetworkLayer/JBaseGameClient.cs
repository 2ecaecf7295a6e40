using System;
using System.Collections.Generic;
using UnityEngine;
using Lidgren.Network;
using JCore;
using JCore.MiniJSON;

namespace JNetworkLayer
{
	/// <summary>
	/// Client side of JBaseGameServer: wraps a Lidgren NetClient.
	/// Connect sends the hail message (the credential and the PVP version) that the server's approval reads;
	/// data messages are compressed and decompressed with the same INetCompression as the server's;
	/// Update reads the incoming messages and raises OnConnectStatusChange and OnMessageReceive
	/// (the header byte of a data message is left for the listener to read).
	/// </summary>
	public class JBaseGameClient
	{
		public event Action< string, NetConnectionStatus >		OnConnectStatusChange;
		public event Action< NetIncomingMessage >				OnMessageReceive;

		public INetCompression CompressionMethod
		{
			get;set;
		}

		/// <summary>
		/// Reason sent by the server (or the library) with the last disconnection.
		/// </summary>
		public string DisconnectReason
		{
			get;private set;
		}

		protected NetPeerConfiguration			m_ClientConfig;
		protected NetClient						m_Client;
		List<NetIncomingMessage>				m_IncommingBuffer;

		protected int LogLevel;

		int										m_Ping;					// round trip time in ms, from the latency updates

		public JBaseGameClient( NetPeerConfiguration config )
		{
			m_ClientConfig = config;
			m_ClientConfig.EnableMessageType( NetIncomingMessageType.ConnectionLatencyUpdated );
			// same as the server's, see JBaseGameServer
			m_ClientConfig.MaximumTransmissionUnit = 1408;
			m_ClientConfig.AutoExpandMTU = false;

			m_IncommingBuffer = new List<NetIncomingMessage>();
			CompressionMethod = new NoCompression();
			DisconnectReason = string.Empty;
			LogLevel = 2;
			m_Ping = 0;
		}

		public virtual void Start()
		{
			if ( m_Client != null )
				return;

			m_Client = new NetClient( m_ClientConfig );
			m_Client.Start();
		}

		public virtual void Stop()
		{
			if ( m_Client == null )
				return;
			// goodbye
			m_Client.Shutdown( "bye" );
			m_Client = null;
		}

		/// <summary>
		/// Connects to the server; the hail message is read by the server's approval.
		/// Should be called after Start. The result comes later as a status change.
		/// </summary>
		/// <returns>false when the connection could not be started.</returns>
		public bool Connect( string ip, int port, NetOutgoingMessage hailMessage )
		{
			if ( m_Client == null )
				return false;

			try
			{
				DisconnectReason = string.Empty;
				return m_Client.Connect( ip, port, hailMessage ) != null;
			}
			catch ( Exception e )
			{
				JLog.Log( 0, "[JBaseGameClient] Connect {0}:{1} failed {2}", ip, port, e.Message );
				return false;
			}
		}

		public bool IsConnected()
		{
			if ( m_Client == null )
				return false;

			return m_Client.ConnectionStatus == NetConnectionStatus.Connected;
		}

		/// <summary>
		/// Round trip time to the server in ms, as the library last measured it.
		/// </summary>
		public int GetPing()
		{
			return m_Ping;
		}

		public NetPeerStatistics GetStatistics()
		{
			if ( m_Client == null )
				return null;

			return m_Client.Statistics;
		}

		/// <summary>
		/// The ID the server knows this client by (JBaseGameServer._GetConnectionID).
		/// </summary>
		public string GetConnectionID()
		{
			if ( m_Client == null )
				return string.Empty;

			return NetUtility.ToHexString( m_Client.UniqueIdentifier );
		}

		#region message
		public NetOutgoingMessage CreateMessage()
		{
			if ( m_Client == null )
				return null;

			return m_Client.CreateMessage();
		}

		/// <summary>
		/// Sends the message to the server.
		/// </summary>
		/// <param name="deliveryMode">Delivery mode.</param>
		/// <param name="message">Message: header byte first.</param>
		/// <param name="sequenceChannel">Sequence channel, max 32.</param>
		public void SendMessageToServer( NetDeliveryMethod deliveryMode, NetOutgoingMessage message, int sequenceChannel )
		{
			if ( m_Client == null || message == null )
				return;

			message.Compress( CompressionMethod );
			m_Client.SendMessage( message, deliveryMode, sequenceChannel );
		}

		/// <summary>
		/// Sends the user's data (team, heroes, ...) to the game room, which merges it into the user's info
		/// and syncs it to every client.
		/// </summary>
		public void UpdateUserInfo( Dictionary< string, object > data )
		{
			if ( data == null || !IsConnected() )
				return;

			NetOutgoingMessage msg = CreateMessage();
			msg.Write( (byte)CommonMessageHeader.Playerinfo );
			msg.Write( Json.Serialize( data ) );
			SendMessageToServer( NetDeliveryMethod.ReliableUnordered, msg, 0 );
		}
		#endregion message

		#region update
		/// <summary>
		/// Reads every message received since the last call and hands it on.
		/// </summary>
		public virtual void Update( float dt )
		{
			if ( m_Client == null )
				return;

			int numMessages = m_Client.ReadMessages( m_IncommingBuffer );
			if ( numMessages <= 0 )
				return;

			foreach( var msg in m_IncommingBuffer )
			{
				try
				{
					if ( msg.MessageType == NetIncomingMessageType.Data )
						msg.DeCompress( CompressionMethod );
					MessageProcessing( msg );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
				}

				// a listener may stop the client (disconnected)
				if ( m_Client == null )
					break;
			}
			m_IncommingBuffer.Clear();
		}

		protected virtual void MessageProcessing( NetIncomingMessage msg )
		{
			switch ( msg.MessageType )
			{
				case NetIncomingMessageType.StatusChanged:
					HandleConnectionStatusChange( msg );
					break;
				case NetIncomingMessageType.Data:
					HandleApplicationDataMessage( msg );
					break;
				case NetIncomingMessageType.ConnectionLatencyUpdated:
					HandleLatencyUpdate( msg );
					break;
				case NetIncomingMessageType.Error:
				case NetIncomingMessageType.VerboseDebugMessage:
				case NetIncomingMessageType.DebugMessage:
				case NetIncomingMessageType.WarningMessage:
				case NetIncomingMessageType.ErrorMessage:
					JLog.Log( LogLevel, "[JBaseGameClient][{0}]{1}", msg.MessageType.ToString(), msg.ReadString() );
					break;
			}
		}

		protected virtual void HandleConnectionStatusChange( NetIncomingMessage msg )
		{
			var status = (NetConnectionStatus)msg.ReadByte();
			string reason = string.Empty;
			if ( msg.Position < msg.LengthBits )
				reason = msg.ReadString();

			if ( status == NetConnectionStatus.Disconnected )
				DisconnectReason = reason;

			string connectionID = GetConnectionID();
			JLog.Log( LogLevel, "[JBaseGameClient][ConnectionStatusChange] {0} -> {1} {2}", connectionID, status, reason );
			if ( OnConnectStatusChange != null )
				OnConnectStatusChange( connectionID, status );
		}

		protected virtual void HandleApplicationDataMessage( NetIncomingMessage msg )
		{
			if ( OnMessageReceive != null )
				OnMessageReceive( msg );
		}

		protected virtual void HandleLatencyUpdate( NetIncomingMessage msg )
		{
			m_Ping = (int)( msg.ReadFloat() * 1000.0f );
		}
		#endregion update
	}
}
