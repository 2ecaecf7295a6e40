using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Threading;
using JCore.Net.HTTP;
using JNetworkLayer;

namespace MatchServer
{
	/// <summary>
	/// The start of the match server, which the game's code lacks: the host of JFPSServer / JLockStepServer.
	/// The server binds where the Lidgren stand-in binds by default: 127.0.0.1.
	/// Command line, as JServerComunicateCompoment.ParseCommandline reads it:
	///   -gamename NAME -roomid ID -loglevel N -keepallivelink URL -startuplink URL -externalip IP
	/// and the host's own, which ParseCommandline skips:
	///   -port N        UDP port; 0 (the default) takes any free port
	///   -lockstep      runs a JLockStepServer instead of the JFPSServer
	///   -record        the JFPSServer records the match to persistentDataPath/ROOMID.replay
	///   -maxidle S     seconds without any connection before the server quits (60)
	/// It stops by itself: JServerComunicateCompoment sets NeedQuit once no client has been connected for -maxidle seconds.
	/// </summary>
	public static class Program
	{
		// Lidgren's application identifier: the same as the client's (CClientController.StartClient)
		private const string	APPLICATION_NAME			= "COAV2";
		private const float		CONNECTION_TIMEOUT			= 25.0f;
		private const int		KEEP_ALLIVE_INTERVAL		= 10;
		private const int		DEFAULT_MAXIMUM_IDLE_TIME	= 60;
		private const int		FRAME_MS					= 16;

		public static int Main( string[] args )
		{
			// the game's assemblies, loaded as the engine loads them, so that a view finds the components of each (the camera's AmplifyColorEffect)
			foreach ( AssemblyName name in typeof( CMatchManager ).Assembly.GetReferencedAssemblies() )
			{
				Assembly.Load( name );
			}

			string commandline		= string.Join( " ", args );
			int port				= _ReadInt( args, "-port", 0 );
			int maximumIdleTime		= _ReadInt( args, "-maxidle", DEFAULT_MAXIMUM_IDLE_TIME );
			bool isLockStep			= Array.IndexOf( args, "-lockstep" ) >= 0;
			bool isRecordReplay		= Array.IndexOf( args, "-record" ) >= 0;

			GameRoomCompoment gameRoom = new GameRoomCompoment();
			JBaseGameServer server;
			if ( isLockStep )
			{
				server = new JLockStepServer( APPLICATION_NAME, port, gameRoom, CONNECTION_TIMEOUT );
			}
			else
			{
				server = new JFPSServer( APPLICATION_NAME, port, gameRoom, CONNECTION_TIMEOUT, true, isRecordReplay );
			}

			JServerComunicateCompoment communicate = new JServerComunicateCompoment( server, KEEP_ALLIVE_INTERVAL, maximumIdleTime );
			if ( !communicate.ParseCommandline( commandline ) )
			{
				Console.Error.WriteLine( "MatchServer: cannot read the command line: " + commandline );
				return 1;
			}
			MultiMatch match = isLockStep ? null : new MultiMatch( gameRoom, (JFPSServer)server, communicate.RoomID );

			if ( isRecordReplay && !isLockStep && communicate.RoomID != string.Empty )
			{
				( (JFPSServer)server ).SetReplayName( communicate.RoomID + ".replay" );
			}

			server.Start();

			// tell the master server where the room is
			string externalIP = string.IsNullOrEmpty( communicate.ExternalIP ) ? IPAddress.Loopback.ToString() : communicate.ExternalIP;
			communicate.SetRoomInfo( "gamename", communicate.GameName );
			communicate.SetRoomInfo( "ip", externalIP );
			communicate.SetRoomInfo( "port", server.GetServerPort() );
			communicate.SendStartupInfo();

			Console.WriteLine( "MatchServer listening on 127.0.0.1:{0} ({1} server, room '{2}')", server.GetServerPort(), isLockStep ? "lockstep" : "fps", communicate.RoomID );

			Stopwatch clock = Stopwatch.StartNew();
			double lastTime = 0.0;
			while ( !communicate.NeedQuit )
			{
				Thread.Sleep( FRAME_MS );

				double now = clock.Elapsed.TotalSeconds;
				float dt = (float)( now - lastTime );
				lastTime = now;

				server.Update( dt );
				if ( match != null )
				{
					match.Update( dt );
				}
				communicate.Update( dt );
				JHttpService.GetInstance().Update();
			}

			Console.WriteLine( "MatchServer stopping: no connection for {0} s", communicate.MaximumIdleTime );
			server.Stop();
			return 0;
		}

		private static int _ReadInt( string[] args, string name, int defaultValue )
		{
			int index = Array.IndexOf( args, name );
			int value;
			if ( index >= 0 && index + 1 < args.Length && int.TryParse( args[ index + 1 ], NumberStyles.Integer, CultureInfo.InvariantCulture, out value ) )
			{
				return value;
			}
			return defaultValue;
		}
	}
}
