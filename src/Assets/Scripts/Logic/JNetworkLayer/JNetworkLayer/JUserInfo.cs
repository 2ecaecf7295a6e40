/*
 * Holds one player's connection, ID and a key/value table of player data for syncing. Each
 * SetUserData write marks its key as changed. SerializeToJsonObject returns either the whole table
 * or only the changed keys plus "_id" and "cre", and clears the marks. DesierializeJsonObject
 * merges received values and refreshes m_Ping, and the typed getters read flags and progression
 * from the table.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;
using System.Globalization;
using MOBA;

namespace JNetworkLayer
{
	[Serializable]
	public class JUserInfo
	{
		public string						m_ID;

		/// <summary>
		/// Left out of binary serialization.
		/// </summary>
		[NonSerialized]
		public NetConnection				m_Connection;
		private Dictionary< string, object > m_PlayerInfo;
		private List<string>				m_ChangedKeys;
		private Dictionary< string, object >				m_TemporaryList;
		public Dictionary< string, object >				m_ExternalPlayerInfo;

		public int							m_Ping = 0;
		
		public JUserInfo( NetConnection connection, string id, string name )
		{
			m_Connection = connection;
			m_PlayerInfo = new Dictionary<string, object>();
			m_ExternalPlayerInfo = new Dictionary<string, object>();
			m_ChangedKeys = new List<string>();
			m_TemporaryList = new Dictionary<string, object>();
			
			// Seeding through SetUserData marks every starting key as changed, so the first
			// partial send includes all of them.
			SetUserData( "name", name );
			SetUserData( "ready", false );
			SetUserData( "_id", id );
			SetUserData( "kill", 0);
			SetUserData( "death", 0);
            
          
			m_ID = id;
		}
		
		
		private string m_creData = string.Empty;
		public string m_Cre
		{
			get { return m_creData; }
			set
			{
				m_creData = value;
				// Mirrors the credential into the table under "cre"; a null value throws at
				// ToString after the field is already set.
				SetUserData( "cre", value.ToString() ); 
			}
		}
        

		public string GetPlayerName()
		{
			return m_PlayerInfo[ "name" ].ToString();
		}
		
		public object GetUserData( string key ) 
		{
			if ( !m_PlayerInfo.ContainsKey( key ) )
				return null;

			return m_PlayerInfo[ key ];
		}
		
		public void SetUserData( string key, object value ) 
		{
			m_PlayerInfo[ key ] = value;
			m_ChangedKeys.Add( key );
		}

		public void RestoreData( JUserInfo data )
		{
			// Shares the other user's table rather than copying it, so later writes through either
			// object are seen by both; changed keys are left as they were.
			this.m_PlayerInfo	= data.m_PlayerInfo;
		}

		public bool IsWaitingRoomReady()
		{
			var ready = GetUserData( "ready" );
			if ( ready == null )
				return false;

			// The stored value must be a boxed bool; any other type throws on the cast.
			bool isReady = (bool) ready;
			return isReady;
		}

		public bool IsLoadingComplete()
		{
			var loadingComplete = GetUserData( "loadingComplete" );
			if( loadingComplete == null )
				return false;

			bool isLoadingComplete = (bool) loadingComplete;
			return isLoadingComplete;
		}

		public EPVPGameProgression GetGameProgression()
		{
			var value = GetUserData( ENetworkUserDataKey.GAME_PROGRESSION );
			// Parses the value's text as an int, so a stored int, long or numeric string all work;
			// a missing key gives null and throws.
			return (EPVPGameProgression) (int.Parse(value.ToString()) );
		}

		public object SerializeToJsonObject()
		{
			m_TemporaryList.Clear();
			// "_id", and "cre" when present, go out with every partial update even if unchanged.
			m_TemporaryList[ "_id" ] = m_PlayerInfo[ "_id" ];
			if ( m_PlayerInfo.ContainsKey( "cre" ) )
				m_TemporaryList[ "cre" ] = m_PlayerInfo[ "cre" ];
			
			foreach(  var key in m_ChangedKeys )
			{
				m_TemporaryList[ key ]  = m_PlayerInfo[ key ];
			}
			m_ChangedKeys.Clear();
			return m_TemporaryList;
		}
		
		public object SerializeToJsonObject( bool fullSync )
		{
			if ( fullSync )
			{
				m_ChangedKeys.Clear();
				// Returns the live table itself.
				return m_PlayerInfo;
			}
			else
				return SerializeToJsonObject();
		}

		public void DesierializeJsonObject( Dictionary< string, object > data )
		{
			foreach( var key in data.Keys ) 
			{
				m_PlayerInfo[ key ] = data[ key ];
			}
			
			// Ping may arrive as any number; it is parsed with the invariant culture and
			// truncated, so "42.7" gives 42.
			if ( m_PlayerInfo.ContainsKey( "ping" ) )
				m_Ping = (int) double.Parse( m_PlayerInfo[ "ping" ].ToString(), CultureInfo.InvariantCulture );
		}
		

	}
}
