/*
 * Records server traffic and user connect, reconnect and disconnect events in memory, each stamped
 * with the current simulation time, and writes the whole record to a zlib-compressed file. The On
 * methods and HandleApplicationDataMessage add packets, while Update counts down a 60-second timer
 * and flushes when it runs out. Every flush rewrites the file from the start with all packets
 * recorded since the last Reset, in the packet format that NetworkReplayCompoment reads back.
 * Nothing is recorded or flushed while Enable is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Ionic.Zlib;
using Lidgren.Network;
using JCore;
using UnityEngine;

namespace JNetworkLayer
{
	public class NetworkRecorderCompoment : BaseCompoment
	{
		/// <summary>
		/// Seconds between flushes; Update restarts the countdown after each one.
		/// </summary>
		private static float REPLAY_SAVE_TIMER = 60.0f;
		/// <summary>
		/// Stored as one byte in the file, so reordering the members changes the meaning of
		/// existing replays.
		/// </summary>
		public enum RecordDataType : byte
		{
			None = 0,
			UserConnect,
			UserDisconnect,
			UserReconnect,
			Data
		};
		/// <summary>
		/// One recorded event; the binary layout in Serialize and Deserialize must stay in step
		/// with the replay reader.
		/// </summary>
		public struct DataPacket
		{
			public RecordDataType	Type;
			public string			ConnectionID;
			public byte[]			Data;
			public float			SimulateTime;

			public DataPacket( RecordDataType type, string connectionID, byte[] data, float time )
			{
				Type			= type;
				// ToArray copies the bytes, so the packet holds its own array.
				Data			= data.ToArray();
				SimulateTime	= time;
				ConnectionID	= connectionID;
			}

			//--------------------------------------------------------------------//
			#region function
			//--------------------------------------------------------------------//
			public void Serialize( BinaryWriter writer )
			{
				// Layout: a one-byte type, a length-prefixed string, a 4-byte float, a 4-byte
				// length and then the raw bytes.
				writer.Write( (byte)Type );
				writer.Write( ConnectionID );
				writer.Write( SimulateTime );
				writer.Write( Data.Length );
				writer.Write( Data );
			}

			public bool Deserialize( BinaryReader reader ) 
			{
				Type = (RecordDataType)reader.ReadByte();
				ConnectionID = reader.ReadString();
				SimulateTime = reader.ReadSingle();
				// Reads the fields back in the order Serialize wrote them; it always returns true.
				int len = reader.ReadInt32();
				Data = new byte[ len ];
				reader.Read( Data, 0, len );
				return true;
			}
			#endregion function
		}

		private JBaseGameServer					m_GameServer;
		private List< DataPacket >				m_RecordData;
		/// <summary>
		/// File name under Application.persistentDataPath; Reset replaces it.
		/// </summary>
		private string							ReplayName = "defaultFile.replay";
		/// <summary>
		/// Set by each recorded event and cleared by a flush, so a flush with nothing new is
		/// skipped.
		/// </summary>
		private bool							m_hasNewData = false;

		private JTimer                          m_SaveTimer = new JTimer();

		public NetworkRecorderCompoment( bool enable )
		{
			Enable			= enable;
			m_RecordData	= new List< DataPacket >();
			// Starts the save countdown; the file name stays defaultFile.replay until Reset is
			// called with another name.
			Reset( "defaultFile.replay" );
		}

		//--------------------------------------------------------------------//
		#region state
		//--------------------------------------------------------------------//

		public bool Enable
		{
			get;
			set;
		}

		public void Reset( string replayName )
		{
			// Drops everything recorded so far, so the next flush overwrites the named file with
			// only newer packets.
			this.m_RecordData.Clear();
			m_SaveTimer.SetCountDown( REPLAY_SAVE_TIMER );
			ReplayName = replayName;
		}
		#endregion state

		//--------------------------------------------------------------------//
		#region function
		//--------------------------------------------------------------------//
		public void SetGameServer( JBaseGameServer server )
		{
			m_GameServer = server;
		}

		public override void HandleApplicationDataMessage( CommonMessageHeader header, NetIncomingMessage msg, string connectionID )
		{
			if ( !Enable )
				return;

			// Stores the message's data buffer under the sender's ID with the time from
			// SimulateTimeDelegate.
			m_RecordData.Add( new DataPacket( RecordDataType.Data, connectionID, msg.Data, JSerializeProperties.SimulateTimeDelegate() ) );
			m_hasNewData = true;
		}

		public virtual void OnUserConnect( JUserInfo usr )
		{
			if ( !Enable )
				return;

			var packet	= new DataPacket();
			packet.Type	= RecordDataType.UserConnect;
			packet.ConnectionID = usr.m_ID;
			// The user's credential is stored as bytes in the system's default encoding.
			packet.Data		= Encoding.Default.GetBytes( usr.m_Cre );
			packet.SimulateTime = JSerializeProperties.SimulateTimeDelegate();
			m_RecordData.Add( packet );

			m_hasNewData = true;
		}


		public virtual void OnUserReconnect( JUserInfo usr, string oldID )
		{
			if ( !Enable )
				return;

			var packet	= new DataPacket();
			packet.Type	= RecordDataType.UserReconnect;
			packet.ConnectionID = usr.m_ID;
			packet.Data		= Encoding.Default.GetBytes( usr.m_Cre ); ;
			packet.SimulateTime = JSerializeProperties.SimulateTimeDelegate();
			m_RecordData.Add( packet );

			m_hasNewData = true;
		}

		public virtual void OnUserDisconnect( JUserInfo usr )
		{
			if ( !Enable )
				return;

			var packet	= new DataPacket();
			packet.Type	= RecordDataType.UserDisconnect;
			packet.ConnectionID = usr.m_ID;
			packet.Data = Encoding.Default.GetBytes( usr.m_Cre );
			packet.SimulateTime = JSerializeProperties.SimulateTimeDelegate();
			m_RecordData.Add( packet );

			m_hasNewData = true;
		}

		public override void Update( float dt )
		{
			if ( !Enable )
				return;

			m_SaveTimer.Update(dt);
			// When the countdown finishes it is restarted before flushing, so saves recur every 60
			// seconds.
			if (m_SaveTimer.IsJustDone())
			{
				m_SaveTimer.SetCountDown(REPLAY_SAVE_TIMER);
				_FlushToFile();
			}
			base.Update( dt );
		}

		#endregion function

		//--------------------------------------------------------------------//
		#region backend
		//--------------------------------------------------------------------//
		void _FlushToFile()
		{
			if ( !Enable )
				return;
			if ( m_RecordData.Count <= 0 )
				return;
			if ( !m_hasNewData )
				return;

			// Create truncates an existing file; each flush writes the complete list, not just the
			// new packets.
			FileMode fileMode =  FileMode.Create;

			JLog.Log( 1, "[NetworkRecorderCompoment] Flush To File " + Application.persistentDataPath + "/" + this.ReplayName );
			using( FileStream zout = new FileStream( Application.persistentDataPath + "/" + this.ReplayName , fileMode ) )
			{
				ZlibStream zStream = new ZlibStream( zout, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.Default );
				BinaryWriter writer = new BinaryWriter( zStream );
				for ( int i=0; i<m_RecordData.Count; i++ )
				{
					m_RecordData[i].Serialize( writer );
				}
				// Closing the writer also closes the zlib stream, which finishes the compressed
				// data before the using block disposes the file.
				writer.Close();
				zStream.Close();
			}

			m_hasNewData = false;
		}
		#endregion backend
	}
}
