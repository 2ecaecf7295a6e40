// The plain stand-in of the game's HTTP server: the console program (dotnet run --project stubs/GameServer -- --port 8380 --profile ProfilePastTutorial).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		// The port of the game's Configs/ServerConfig
		private const int DEFAULT_PORT = 8380;

		public static int Main(string[] args)
		{
			int port = DEFAULT_PORT;
			string newProfile = GameServerHost.NEW_ACCOUNT_PROFILE;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out int value) && value >= 0)
				{
					port = value;
					i++;
				}
				else if (args[i] == "--profile" && i + 1 < args.Length)
				{
					newProfile = args[i + 1];
					i++;
				}
				else
				{
					Console.Error.WriteLine("Usage: GameServer [--port N] [--profile NAME]   (port " + DEFAULT_PORT + " by default, 0: a free port; "
						+ "NAME: the data file of a new player's profile, Profile (a new account) by default or " + GameServerHost.PAST_TUTORIAL_PROFILE + ")");
					return 2;
				}
			}

			using (GameServerHost host = new GameServerHost(port, newProfile))
			{
				host.Start();
				Console.WriteLine("GameServer listening on 127.0.0.1:" + host.Port);

				// Runs until Enter, the end of the input or Ctrl+C
				ManualResetEvent done = new ManualResetEvent(false);
				Console.CancelKeyPress += (sender, e) =>
				{
					e.Cancel = true;
					done.Set();
				};
				Thread input = new Thread(() =>
				{
					Console.In.ReadLine();
					done.Set();
				});
				input.IsBackground = true;
				input.Start();

				done.WaitOne();
				Console.WriteLine("GameServer stopped");
			}
			return 0;
		}
	}
}
