/*
 * Plays back a file written by NetworkRecorderCompoment. Load decompresses the whole file into
 * memory and parses it into packets. Update, called per frame, hands the game server every packet
 * whose recorded time is earlier than the current simulation time. SetGameServer must be called
 * before playback, because packets go to the server's replay hooks. m_DataIndex marks the next
 * packet to play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ionic.Zlib;
using Lidgren.Network;
using UnityEngine;

namespace JNetworkLayer
{
	public class NetworkReplayCompoment : BaseCompoment
	{
		private List< NetworkRecorderCompoment.DataPacket > m_Data;
		private JBaseGameServer m_GameServer;
		private int m_DataIndex;

		public NetworkReplayCompoment( bool enable )
		{
			Enable = enable;
			m_Data = new List< NetworkRecorderCompoment.DataPacket >();
		}

		//--------------------------------------------------------------------//
		#region state
		//--------------------------------------------------------------------//
		
		public bool Enable
		{
			get;
			set;
		}
		
		#endregion state
		
		//--------------------------------------------------------------------//
		#region function
		//--------------------------------------------------------------------//
		public bool Load( string ReplayName )
		{
			JCore.JLog.Log( 1,"[NetworkReplayCompoment] ReadFile " + Application.persistentDataPath + ReplayName );
			// A missing file makes FileStream throw; the method returns true once parsing
			// finishes.
			using ( FileStream fileStream = new FileStream( Application.persistentDataPath + "/" + ReplayName, FileMode.Open ) )
			{
				MemoryStream memStr = new MemoryStream();
				ZlibStream zStream = new ZlibStream( fileStream, Ionic.Zlib.CompressionMode.Decompress );
				// The file is fully decompressed first so the reader can use the memory stream's
				// Length to know when to stop.
				CopyStream( zStream, memStr );

				BinaryReader reader = new BinaryReader( memStr );

				// Rewinds, because the copy left the position at the end.
				memStr.Seek( 0, SeekOrigin.Begin );
				// Packets are read until the data runs out and are appended after any already in
				// m_Data.
				while ( reader.BaseStream.Position < reader.BaseStream.Length )
				{
					var recData = new NetworkRecorderCompoment.DataPacket();
					recData.Deserialize( reader );
					m_Data.Add( recData );
				}
				// Playback starts again from the first packet.
				m_DataIndex = 0;

				memStr.Close();
				reader.Close();
				zStream.Close();
			}
			JCore.JLog.Log( 1, "[NetworkReplayCompoment] LoadReplayFile " + m_Data.Count );

			return true;
		}

		public void SetGameServer( JBaseGameServer server )
		{
			m_GameServer = server;
		}

		public override void Update( float dt )
		{
			if ( !Enable )
				return;
			
			if ( m_Data.Count <= 0 )
				return;

			var curSimulateTime = JSerializeProperties.SimulateTimeDelegate();
			if ( IsReplayEnd() )
				return;

			// Plays every packet stamped strictly before the current time, in file order. For
			// example, with packets at 1.0, 2.0 and 3.5 and a current time of 2.5, the first two
			// play and the index stops at 2; a packet at exactly 2.5 waits for a later frame.
			while ( !IsReplayEnd() && m_Data[ m_DataIndex ].SimulateTime < curSimulateTime )
			{
				_ProcessReplay( m_Data[ m_DataIndex++ ] );
				JCore.JLog.Log( 2, "[NetworkReplayCompoment] Msg At" + m_DataIndex );
			}

			base.Update( dt );
		}

		public bool IsReplayEnd()
		{
			return m_DataIndex >= m_Data.Count;
		}
		#endregion function
		//--------------------------------------------------------------------//
		#region backend
		//--------------------------------------------------------------------//
		void _ProcessReplay( NetworkRecorderCompoment.DataPacket packet )
		{
			// Packets of type None are skipped.
			switch ( packet.Type )
			{
				case NetworkRecorderCompoment.RecordDataType.Data:
					m_GameServer.AddReplayData( packet.Data, packet.ConnectionID );
					break;
				case NetworkRecorderCompoment.RecordDataType.UserConnect:
					// Connect-type events pass an empty credential; the bytes stored in the packet
					// are not used.
					m_GameServer.UserConnectReplay( packet.ConnectionID, string.Empty );
					break;
				case NetworkRecorderCompoment.RecordDataType.UserReconnect:
					m_GameServer.UserReconnectReplay( packet.ConnectionID, string.Empty );
					break;
				case NetworkRecorderCompoment.RecordDataType.UserDisconnect:
					m_GameServer.UserDisconnectReplay( packet.ConnectionID, string.Empty );
					break;
			}
		}

		private void CopyStream( Stream src, Stream dest )
		{
			// Copies in 1024-byte chunks until Read returns 0.
			byte[] buffer = new byte[ 1024 ];
			int len = src.Read( buffer, 0, buffer.Length );
			while ( len > 0 )
			{
				dest.Write( buffer, 0, len );
				len = src.Read( buffer, 0, buffer.Length );
			}
			dest.Flush();
		}

		#endregion backend
	}
}
