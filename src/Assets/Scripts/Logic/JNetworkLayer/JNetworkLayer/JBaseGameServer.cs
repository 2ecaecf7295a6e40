/*
 * Wraps a Lidgren NetServer for a game server. The constructor builds the peer configuration and
 * Start creates and starts the server. Update, called every frame, drains incoming messages,
 * decompresses data messages and routes each through MessageProcessing to virtual handlers and the
 * two events. Outgoing messages come from CreateMessage and are compressed with CompressionMethod
 * before sending, so both ends must use a matching method. Connections that are still loading are
 * kept in a separate list so broadcasts can leave them out, and connected peers are tagged with a
 * hex ID for lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using Lidgren.Network;

namespace JNetworkLayer
{
	public class JBaseGameServer
	{
		/// <summary>
		/// Raised from HandleConnectionStatusChange with the hex connection ID and the new status,
		/// before the ID is cached in the connection's Tag.
		/// </summary>
		public event Action< string, NetConnectionStatus >		OnConnectStatusChange;
		/// <summary>
		/// Raised by HandleApplicationDataMessage for each Data message, after Update has
		/// decompressed it.
		/// </summary>
		public event Action< NetIncomingMessage >				OnMessageReceive;

		/// <summary>
		/// Applied to outgoing messages in the Send methods and reversed on incoming Data messages
		/// in Update; the constructor sets it to NoCompression.
		/// </summary>
		public INetCompression CompressionMethod
		{
			get;set;
		}

		protected NetPeerConfiguration			m_ServerConfig;
		protected NetServer						m_Server;
		/// <summary>
		/// Connections added here are left out of GetListActiveConnection until
		/// RemoveWaitingLoadingConnection or ClearWaitingLoadingConnection drops them.
		/// </summary>
		protected List< NetConnection >			m_LoadingConnections = new List< NetConnection >();
		/// <summary>
		/// Reused by Update: ReadMessages fills it and it is cleared after the whole batch is
		/// handled.
		/// </summary>
		List<NetIncomingMessage>				m_IncommingBuffer;

		protected int LogLevel;
	
		/// <summary>
		/// Sent to the peer by MessageProcessing when HandleApproveConnection returns false, so a
		/// subclass sets it before refusing.
		/// </summary>
		protected string ConnectionDenyReason = string.Empty;

		public bool IsReplayMode											/// Allow record/replay if active
		{
			get;set;
		}

		public JBaseGameServer(string ApplicationName, int port,bool needApproveNewConnection, float connectionTimeout )
		{
			m_ServerConfig = new NetPeerConfiguration( ApplicationName );
			// Approval requests reach HandleApproveConnection only when needApproveNewConnection
			// is true; otherwise Lidgren accepts connections by itself.
			m_ServerConfig.SetMessageTypeEnabled( NetIncomingMessageType.ConnectionApproval, needApproveNewConnection );
			// Needed so that ConnectionLatencyUpdated messages reach HandleLatencyUpdate.
			m_ServerConfig.EnableMessageType( NetIncomingMessageType.ConnectionLatencyUpdated );
			m_ServerConfig.ConnectionTimeout = connectionTimeout ;
			m_ServerConfig.Port = port;

			// The MTU is fixed at 1408 bytes and automatic expansion is turned off.
			m_ServerConfig.MaximumTransmissionUnit = 1408;
			m_ServerConfig.AutoExpandMTU = false;
			m_ServerConfig.ExpandMTUFrequency = 2.0f * 60.0f /*s*/ ;
			m_IncommingBuffer = new List<NetIncomingMessage>();
			IsReplayMode = false;
			CompressionMethod = new NoCompression();
		}

		public virtual void Start()
		{
			// A second Start while running does nothing; after Stop the field is null and a new
			// NetServer is built from the same configuration.
			if ( m_Server != null )
				return;
			
			m_Server = new NetServer( m_ServerConfig );
			m_Server.Start( );
		}

		public virtual void StartReplay(string replayName)
		{
			// The base only sets the flag that lets the replay hooks further down run.
			IsReplayMode = true;
		}

		public virtual void Stop() 
		{
			if ( m_Server == null )
				return;
			// goodbye
			m_Server.Shutdown( "bye" );
			// Cleared so Start can create a fresh server and the getters fall back to their empty
			// values.
			m_Server = null;
		}

		/// <summary>
		/// should be called after the server is started
		/// </summary>
		/// <returns>The server port.</returns>
		public int GetServerPort()
		{
			// Returns 0 before Start or after Stop.
			if ( m_Server != null )
				return m_Server.Port;
			
			return 0;
		}

		public string GetServerIP()
		{
			if ( m_Server != null && m_Server.Socket != null)
			{
				// The address of the bound local socket endpoint; an empty string when there is no
				// server or socket.
				return ((IPEndPoint)m_Server.Socket.LocalEndPoint).Address.ToString();
			}
			return string.Empty;
		}

		public int GetConnectionCount()
		{
			// Requires a started server, since m_Server is read without a null check.
			return m_Server.ConnectionsCount;
		}

		public NetConnection GetConnectionByID( string udid )
		{
			// Matches on the Tag set by CacheConnectionID, so only connections that reached
			// Connected can be found; returns null when none matches.
			foreach( var con in m_Server.m_connections )
			{
				if ( con.Tag != null && con.Tag.ToString() == udid )
					return con;
			}
			return null;
		}

		public int GetConnectionIndex( JUserInfo usr )
		{
			// Position of the user's connection in the server's connection list, or -1 if it is
			// not there.
			return m_Server.m_connections.IndexOf( usr.m_Connection );
		}


		public virtual BaseCompoment GetComponent( string name )
		{
			return null;
		}

		#region message
		/// <summary>
		/// Create message which will send to specific Client only
		/// </summary>
		/// <returns>The message.</returns>
		public NetOutgoingMessage CreateMessage()
		{
			if ( m_Server == null )
				return null;
			
			return m_Server.CreateMessage();
		}
		
		/// <summary>
		/// Sends the message to connection.
		/// </summary>
		/// <param name="connection">Connection.</param>
		/// <param name="deliveryMode">Delivery mode.</param>
		/// <param name="message">Message.</param>
		/// <param name="sequenceChannel">Sequence channel.</param> 
		/// NetDeliveryMethod.ReliableUnordered The message might arrive out of order with other reliable messages. Duplicates are ignored. Must be sent in a separate stream from other delivery methods.
		/// NetDeliveryMethod.ReliableOrdered The message will arrive in the order sent. Duplicates are ignored. Must be sent in a separate stream from other delivery methods.
		/// channel: max 32 
		public void SendMessageToConnection( NetConnection connection, NetDeliveryMethod deliveryMode, NetOutgoingMessage message, int sequenceChannel )
		{
			if ( connection == null )
				return;

			// Compression happens here, so every message sent to one connection goes through
			// CompressionMethod; a null connection returns before the message is touched.
			message.Compress( CompressionMethod );
			connection.SendMessage( message, deliveryMode, sequenceChannel );
		}
		
		
		/// <summary>
		/// Sends the message to list connection.
		/// </summary>
		/// <param name="connections">Connections.</param>
		/// <param name="deliveryMode">Delivery mode.</param>
		/// <param name="message">Message.</param>
		/// <param name="sequenceChannel">Sequence channel.</param>
		public void SendMessageToListConnection( List< NetConnection > connections, NetDeliveryMethod deliveryMode, NetOutgoingMessage message, int sequenceChannel )
		{
			// An empty list returns without compressing or sending.
			if ( connections.Count <= 0 )
				return;

			message.Compress( CompressionMethod );
			m_Server.SendMessage( message, connections, deliveryMode, sequenceChannel );
		}
		
		/// <summary>
		/// Sends the message to all.
		/// </summary>
		/// <param name="deliveryMode">Delivery mode.</param>
		/// <param name="message">Message.</param>
		/// <param name="sequenceChannel">Sequence channel.</param>
		public void SendMessageToAll( NetDeliveryMethod deliveryMode, NetOutgoingMessage message, int sequenceChannel )
		{
			// With no connections the message is neither compressed nor sent.
			if ( m_Server.ConnectionsCount > 0 )
			{
				message.Compress( CompressionMethod );
				m_Server.SendMessage( message, m_Server.Connections, deliveryMode, sequenceChannel );
			}
		}
		#endregion message
		
		#region loading connection
		/// <summary>
		/// Gets the list active connection. 
		/// This will exclude any connection that is still waiting to finish loading path.
		/// once connection has finished loading, remember to call RemoveWaitingLoadingConnection
		/// </summary>
		/// <param name="m_Connection">M_ connection.</param>
		public void GetListActiveConnection( List< NetConnection > m_Connection )
		{
			// The caller's list is reused, cleared first and then filled. For example, with three
			// server connections of which one is in m_LoadingConnections, two are added.
			m_Connection.Clear();
			// Fast path that skips the Contains search when nobody is loading.
			if ( m_LoadingConnections.Count == 0 )
			{
				for( int i=0; i<m_Server.Connections.Count; i++)
				{
					m_Connection.Add( m_Server.Connections[i] );
				}
			} 
			else
			{ 
				for( int i=0; i<m_Server.Connections.Count; i++)
				{
					if ( !m_LoadingConnections.Contains( m_Server.Connections[i] ) )
						m_Connection.Add( m_Server.Connections[i] );
				}
			}
		}

		public void AddWaitingLoadingConnection( NetConnection con )
		{
			m_LoadingConnections.Add( con );
		}

		public void RemoveWaitingLoadingConnection( NetConnection con )
		{
			m_LoadingConnections.Remove( con );
		}

		public void ClearWaitingLoadingConnection()
		{
			m_LoadingConnections.Clear();
		}
		#endregion loading connection
		#region update
		/// <summary>
		/// [JGameServer] Server Auto PROCESS 
		/// </summary>
		public virtual void Update(float dt)
		{
			if ( m_Server == null )
				return;
			
			// Moves every message Lidgren has queued since the last call into the reused buffer.
			int numMessages = m_Server.ReadMessages( m_IncommingBuffer );
			if ( numMessages <= 0 )
				return;

			foreach( var msg in m_IncommingBuffer )
			{
				try
				{
					// Only Data messages are decompressed; status, approval, unconnected and log
					// messages are handled as they arrived.
					if( msg.MessageType == NetIncomingMessageType.Data )
						msg.DeCompress( CompressionMethod );
					MessageProcessing( msg );
				}
				catch ( Exception e )
				{
					// Each message has its own try, so an exception from one handler is logged and
					// the rest of the batch is still processed.
					Debug.LogException( e );
				}
			}
			// Cleared so the next Update does not handle the same messages again.
			m_IncommingBuffer.Clear(); 
		}

		protected virtual void MessageProcessing(NetIncomingMessage msg)
		{
			switch (msg.MessageType)
			{
				case NetIncomingMessageType.StatusChanged:
					HandleConnectionStatusChange( msg );
					break;
				case NetIncomingMessageType.ConnectionApproval:
					// Each approval request is answered at once from the virtual
					// HandleApproveConnection, which accepts every request in this class.
					if ( HandleApproveConnection( msg ) )
						msg.m_senderConnection.Approve();
					else
						msg.m_senderConnection.Deny( ConnectionDenyReason );
					break;
				case NetIncomingMessageType.UnconnectedData:
					HandleApplicationUnconnectedDataMessage( msg );
					break;
				case NetIncomingMessageType.Data:
					// Always passes true as the second argument.
					HandleApplicationDataMessage( msg, true );
					break;
				case NetIncomingMessageType.ConnectionLatencyUpdated:
					HandleLatencyUpdate( msg );
					break;
				case NetIncomingMessageType.Error:
				case NetIncomingMessageType.VerboseDebugMessage:
				case NetIncomingMessageType.DebugMessage:
				case NetIncomingMessageType.WarningMessage:
				case NetIncomingMessageType.ErrorMessage:
					// Library log and error messages carry their text as a string, which is read
					// and logged at LogLevel.
					JCore.JLog.Log( LogLevel, "[JBaseGameServer][{0}]{1}", msg.MessageType.ToString(), msg.ReadString() );
					break;
			}
		}

		protected virtual void HandleLatencyUpdate( NetIncomingMessage msg )
		{
		}

		protected virtual bool HandleApproveConnection( NetIncomingMessage msg )
		{
			return true;
		}

		protected virtual void HandleConnectionStatusChange( NetIncomingMessage msg )
		{
			// The first byte of a StatusChanged message is the new NetConnectionStatus.
			var status = (NetConnectionStatus)msg.ReadByte();
			string connectionID = _GetConnectionID( msg.m_senderConnection );
			JCore.JLog.Log( LogLevel, "[JBaseGameServer][ConnectionStatusChange] {0} -> {1}", connectionID, status );
			if ( OnConnectStatusChange != null )
				OnConnectStatusChange( connectionID, status );

			// The ID is stored in the connection's Tag only on Connected, after listeners have
			// been told.
			if ( status == NetConnectionStatus.Connected )
				CacheConnectionID( msg, connectionID );
		}

		protected virtual void HandleApplicationDataMessage( NetIncomingMessage msg, bool fromTrustedConnect )
		{
			if( OnMessageReceive != null)
			{
				OnMessageReceive(msg);
			}
		}

		protected virtual void HandleApplicationUnconnectedDataMessage( NetIncomingMessage msg )
		{
			// Any read error, such as a packet shorter than two Int32 values, is swallowed, so a
			// malformed packet gets no reply.
			try
			{
				// Unconnected packets must start with the Int32 90388 followed by an Int32 ticket;
				// all others are dropped.
				int packetType = msg.ReadInt32();
				if ( packetType != 90388 )
				{
					return;
				}

				int pingTicket = msg.ReadInt32();

				NetOutgoingMessage NPMsg = CreateMessage();
                // The reply carries 220389 and then the same ticket, and it goes to the sender's
                // endpoint without a connection.
                NPMsg.Write( 220389 );
				NPMsg.Write( pingTicket );

                Debug.LogError("Recieve Ping Ticket: " + pingTicket);

				m_Server.SendUnconnectedMessage( NPMsg, msg.SenderEndPoint ); 
			}
			catch ( Exception e )
			{
				
			}
		}

		public void CacheConnectionID( NetIncomingMessage msg, string connectionID )
		{
			// Lets GetConnectionByID find this connection by the same ID later.
			msg.m_senderConnection.Tag = connectionID;
		}

		public virtual void AddReplayData( byte[] Data, string ConnectionID )
		{
			// The four replay hooks are virtual and in this class do nothing beyond the
			// IsReplayMode check.
			if ( !IsReplayMode )
				return;
		}

		public virtual void UserConnectReplay( string connectionID, string credential )
		{
			if ( !IsReplayMode )
				return;
		}

		public virtual void UserReconnectReplay( string connectionID, string credential )
		{
			if ( !IsReplayMode )
				return;
		}

		public virtual void UserDisconnectReplay( string connectionID, string credential )
		{
			if ( !IsReplayMode )
				return;
		}
		#endregion update 

		#region backend

		protected NetPeerStatistics Statistics
		{
			get
			{
				// Requires a started server.
				return m_Server.Statistics;
			}
		}
		
		public string _GetConnectionID( NetConnection connection )
		{
			// A null connection gets the fixed ID "dummy" instead of throwing.
			if ( connection == null )
				return "dummy";
			
			// The remote peer's 64-bit unique identifier, formatted as a hex string.
			return NetUtility.ToHexString( connection.RemoteUniqueIdentifier ); // temporary 
		}
		#endregion backend 
	}
}
