using System;
using System.Collections.Generic;
using JCore.MiniJSON;
using JNetworkLayer;
using MOBA;

namespace MatchServer
{
	/// <summary>
	/// The room's match, in the users' data that the multiplayer clients read (CTestMP, CClientController, CMultiMode):
	/// each user's progression ("_p") once connected; once all are ready, before the loading starts, each user's team
	/// ("_t": "0" for the first to connect, "1" for the next) and the match ("_m": its id, seed, the turns ahead of
	/// CMultiMode and each team's heroes, "ListHero", from the heroes its user picked, "_h").
	/// The loading starts a frame later, once the room's info with these data has gone to the clients.
	/// </summary>
	public class MultiMatch
	{
		// the node of a multiplayer match (CTestMP.Instance_OnGameRoomStart)
		public const int		NODE_ID		= 10001;

		private GameRoomCompoment	m_GameRoom;
		private string				m_MatchID;
		private List<JUserInfo>		m_Users		= new List<JUserInfo>();
		private Action				m_StartLoading;
		private Action				m_NextStartLoading;

		public MultiMatch( GameRoomCompoment gameRoom, string matchID )
		{
			m_GameRoom = gameRoom;
			m_MatchID = matchID;

			m_GameRoom.OnUserListChange += OnUserListChange;
			m_GameRoom.DelegationGoToLoadingCheck = OnGoToLoading;
		}

		public void Update( float dt )
		{
			// the room's update of this frame has sent the users' match data: the loading can start
			if ( m_StartLoading != null )
			{
				Action startLoading = m_StartLoading;
				m_StartLoading = null;
				startLoading();
			}
			m_StartLoading = m_NextStartLoading;
			m_NextStartLoading = null;
		}

		private void OnUserListChange( List<JUserInfo> users )
		{
			m_Users = users;
			for ( int i = 0; i < users.Count; i++ )
			{
				if ( users[ i ].GetUserData( ENetworkUserDataKey.GAME_PROGRESSION ) == null )
				{
					users[ i ].SetUserData( ENetworkUserDataKey.GAME_PROGRESSION, (int)EPVPGameProgression.Connected );
				}
			}
		}

		private void OnGoToLoading( Action startLoading )
		{
			Dictionary<string, object> match = new Dictionary<string, object>();
			match[ ENetworkUserDataKey.MATCH_ID ] = m_MatchID;
			match[ ENetworkUserDataKey.SEED ] = new Random().Next();
			match[ ENetworkUserDataKey.CLIENT_TURN_AHEAD ] = CMultiMode.MAX_TURN_BUFFER;
			match[ ENetworkUserDataKey.CLIENT_TURN_AHEAD_CONFIRM ] = CMultiMode.MIN_TURN_CONFIRM;

			List<JUserInfo> users = m_Users;
			for ( int team = 0; team < users.Count; team++ )
			{
				List<object> heroes = new List<object>();
				object picked = users[ team ].GetUserData( ENetworkUserDataKey.CLIENT_HERO_CHOICE );
				if ( picked != null )
				{
					foreach ( string heroID in picked.ToString().Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
					{
						Dictionary<string, object> hero = new Dictionary<string, object>();
						hero[ "_ID" ] = heroID;
						hero[ "Level" ] = 1;
						heroes.Add( hero );
					}
				}
				Dictionary<string, object> teamData = new Dictionary<string, object>();
				teamData[ "ListHero" ] = heroes;
				match[ team.ToString() ] = teamData;
			}

			string matchData = Json.Serialize( match );
			for ( int team = 0; team < users.Count; team++ )
			{
				users[ team ].SetUserData( ENetworkUserDataKey.TEAM, team.ToString() );
				users[ team ].SetUserData( ENetworkUserDataKey.GAME_PROGRESSION, (int)EPVPGameProgression.Ready );
				users[ team ].SetUserData( ENetworkUserDataKey.MATCHDATA, matchData );
			}
			m_GameRoom.SendUserInfo( true );
			m_NextStartLoading = startLoading;
		}
	}
}
