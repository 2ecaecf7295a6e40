/*
 * Holds one team's members and a key/value table that is sent either in full or as only the keys
 * changed since the last send. AddUser, RemoveUser and Clear keep the member list and the "_usrs"
 * entry, a list of user IDs, in step. Every write through SetTeamInfo records its key for the next
 * partial send.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JNetworkLayer
{
	public class JTeamInfo
	{
		public string Name { get; private set;}

		List<JUserInfo>						m_Data = new List<JUserInfo>();
		
		Dictionary< string, object >		m_TeamInfo = new Dictionary<string, object>();
		/// <summary>
		/// Reused for every partial send, so the object returned by SerializeToJsonObject changes
		/// on the next call.
		/// </summary>
		Dictionary< string, object >		m_TemporaryList = new Dictionary<string, object>();

		/// <summary>
		/// Can hold the same key more than once; writing into the dictionary collapses the repeats.
		/// </summary>
		List<string> 						m_ChangedKeys = new List<string>();
		
		public JTeamInfo( string name )
		{
			Name = name;
			
			SetTeamInfo( "_id", name );
			SetTeamInfo( "_usrs", new List<string>() );
		}
		
		public void AddUser( JUserInfo usr ) 
		{
			// A user already on the team is ignored, so IDs are not listed twice.
			if ( m_Data.Contains( usr ) )
				return;
			
			m_Data.Add( usr );
			List< string > userIDs = GetTeamInfo( "_usrs" ) as List<string>;
			userIDs.Add( usr.m_ID );
			m_ChangedKeys.Add( "_usrs" );
		}


		public void RemoveUser( JUserInfo usr )
		{
			if ( !m_Data.Contains( usr ) )
				return;

			m_Data.Remove( usr );
			List< string > userIDs = GetTeamInfo( "_usrs" ) as List<string>;
			userIDs.Remove( usr.m_ID );
			m_ChangedKeys.Add( "_usrs" );
		}

		public void Clear()
		{
			m_Data.Clear();
			List< string > userIDs = GetTeamInfo( "_usrs" ) as List<string>;
			userIDs.Clear();
			m_ChangedKeys.Add( "_usrs" );
		}

		public object GetTeamInfo( string key ) 
		{
			if ( m_TeamInfo.ContainsKey( key ) )
				return m_TeamInfo[ key ];
			
			return null;
		}

		public void SetTeamInfo( string key, object value ) 
		{
			m_TeamInfo[ key ] = value;
			m_ChangedKeys.Add( key );
		}

		public object SerializeToJsonObject()
		{
			m_TemporaryList.Clear();
			// The team name is included even when no key has changed.
			m_TemporaryList[ "_id" ] = Name;
			
			foreach(  var key in m_ChangedKeys )
			{
				m_TemporaryList[ key ]  = m_TeamInfo[ key ];
			}
			m_ChangedKeys.Clear();
			return m_TemporaryList;
		}
		
		public object SerializeToJsonObject( bool fullSync )
		{
			if ( fullSync )
			{
				m_ChangedKeys.Clear();
				// A full send returns the live table, not a copy, and also clears all pending
				// changes.
				return m_TeamInfo;
			}
			else
				return SerializeToJsonObject();
		}
		
		public void DesierializeJsonObject( Dictionary< string, object > data )
		{
			foreach( var key in data.Keys ) 
			{
				// Received keys overwrite or add entries without being marked changed, so they are
				// not sent back.
				m_TeamInfo[ key ] = data[ key ];
			}
			
		}

		public void GetTeamConnectionList( List<Lidgren.Network.NetConnection>  connectionList, JUserInfo excluded = null )
		{
			foreach( var usr in m_Data) 
			{
				// Appends to the caller's list without clearing it and skips the excluded user.
				if ( usr != excluded )
					connectionList.Add( usr.m_Connection );
			}
		}
	}
}
