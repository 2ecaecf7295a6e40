using System;
using System.Collections.Generic;
using JCore.MiniJSON;
using JNetworkLayer;
using Lidgren.Network;
using MOBA;
using UnityEngine;

namespace MatchServer
{
	/// <summary>
	/// The room's match, in the users' data that the multiplayer clients read (CTestMP, CClientController, CMultiMode):
	/// each user's progression ("_p") once connected; once all are ready, before the loading starts, each user's team
	/// ("_t": "0" for the first to connect, "1" for the next) and the match ("_m": its id, seed, the turns ahead of
	/// CMultiMode and each team's heroes, "ListHero", from the heroes its user picked, "_h").
	/// The loading starts a frame later, once the room's info with these data has gone to the clients.
	/// The server plays the match (CMultiMode of a match info that IsServer, on the stand-in's frame loop) and sends what
	/// its replay recorder records to the clients, a turn a frame (ObjectInfo: turn, commands); it runs no more turns ahead
	/// of a client than the match's turns ahead ("_ta"). The action phase starts the match's playing; at its end the
	/// last turn holds EndMatch, and each user's result ("_mr": the winning team, no retry) is sent.
	/// </summary>
	public class MultiMatch
	{
		// the node of a multiplayer match (CTestMP.Instance_OnGameRoomStart)
		public const int		NODE_ID		= 10001;

		private GameRoomCompoment	m_GameRoom;
		private JFPSServer			m_Server;
		private CMatchManager		m_Match;
		private uint				m_Turn;
		private int					m_SentCommands;
		private bool				m_IsEnded;
		private string				m_MatchID;
		private List<JUserInfo>		m_Users		= new List<JUserInfo>();
		private Action				m_StartLoading;
		private Action				m_NextStartLoading;

		public MultiMatch( GameRoomCompoment gameRoom, JFPSServer server, string matchID )
		{
			m_GameRoom = gameRoom;
			m_Server = server;
			m_MatchID = matchID;

			m_GameRoom.OnUserListChange += OnUserListChange;
			m_GameRoom.DelegationGoToLoadingCheck = OnGoToLoading;
			m_GameRoom.DelegationGoToAPCheck = OnGoToActionPharse;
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

			if ( m_Match == null || m_IsEnded || !IsTurnConfirmed() )
			{
				return;
			}
			PlayerLoop.RunFrame( dt );
			if ( m_Match.IsEnding() )
			{
				EndMatch();
			}
			SendTurn();
		}

		// every client has confirmed the turns but the last ones it may run ahead
		private bool IsTurnConfirmed()
		{
			for ( int i = 0; i < m_Users.Count; i++ )
			{
				uint confirmed;
				if ( m_Turn > CMultiMode.MAX_TURN_BUFFER && ( m_Server.ClientConfirmTurn == null || !m_Server.ClientConfirmTurn.TryGetValue( m_Users[ i ].m_ID, out confirmed ) || confirmed + CMultiMode.MAX_TURN_BUFFER < m_Turn ) )
				{
					return false;
				}
			}
			return true;
		}

		// the match as a play scene holds it: the profile that the heroes' data read, the canvas whose Pooler holds their
		// bars, the play panel's view with the UI manager of the play scene (the match's input looks its buttons up), and
		// the match manager, which loads the camera and starts CMultiMode
		private void StartMatch( Dictionary<string, object> match )
		{
			new JUserProfile().CreateInstance();
			GameObject canvas = new GameObject( "Canvas", typeof( RectTransform ) );
			new GameObject( "Pooler", typeof( RectTransform ) ).transform.SetParent( canvas.transform, false );
			GameObject play = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/UGUI/Panels/Play" ) );
			play.name = "Play";
			play.transform.SetParent( canvas.transform, false );
			CUGUIManager.Init( CDataManager.Instance.GetNodeInfo( NODE_ID ).SceneID );

			JMultiMatchInfo matchInfo = new JMultiMatchInfo( match );
			matchInfo.IsServer = true;
			matchInfo.MyTeam = ETeam.None;
			CDataManager.Instance.LoadMultiMatchInfo( m_MatchID, (int)match[ ENetworkUserDataKey.SEED ], NODE_ID, matchInfo );
			m_Match = new GameObject( "GameManager" ).AddComponent<CMatchManager>();
		}

		private void OnGoToActionPharse( Action startActionPharse )
		{
			startActionPharse();
			m_Match.MultiplayerGoToPlaying();
		}

		// the team that has characters left wins
		private void EndMatch()
		{
			m_IsEnded = true;
			ETeam winner = CEntityManager.Instance.CountActiveCharacterByTeam( ETeam.TeamA ) > 0 ? ETeam.TeamA : ETeam.TeamB;
			CReplayManager.RCommand end = new CReplayManager.RCommand( CReplayManager.EReplayCommandHeader.EndMatch );
			end.Args.Add( Time.time );
			end.Args.Add( (byte)( winner == ETeam.TeamA ? 1 : 0 ) );
			CReplayManager.Instance.GetReplayData().Add( end );

			Dictionary<string, object> result = new Dictionary<string, object>();
			result[ "win" ] = (int)winner;
			result[ "canRetry" ] = false;
			string resultData = Json.Serialize( result );
			for ( int i = 0; i < m_Users.Count; i++ )
			{
				m_Users[ i ].SetUserData( ENetworkUserDataKey.MATCHRESULT, resultData );
			}
			m_GameRoom.SendUserInfo( true );
			Console.WriteLine( "MatchServer: the match has ended, {0} wins", winner );
		}

		// the commands recorded since the last turn
		private void SendTurn()
		{
			List<CReplayManager.RCommand> record = CReplayManager.Instance.GetReplayData();
			if ( record == null || record.Count == m_SentCommands )
			{
				return;
			}
			NetOutgoingMessage msg = m_Server.CreateMessage();
			msg.Write( (byte)JFPSMessageHeader.ObjectInfo );
			msg.Write( m_Turn );
			msg.Write( (ushort)( record.Count - m_SentCommands ) );
			for ( int i = m_SentCommands; i < record.Count; i++ )
			{
				record[ i ].WriteToMessage( msg );
			}
			m_SentCommands = record.Count;
			m_Turn++;
			m_Server.SendMessageToAll( NetDeliveryMethod.ReliableOrdered, msg, 0 );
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
			match[ ENetworkUserDataKey.SEED ] = new System.Random().Next();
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
			StartMatch( match );
		}
	}
}
