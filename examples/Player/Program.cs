using System;

namespace Player
{
	/// <summary>
	/// Starts the game and plays the commands read from standard input, one a line (click, type, frames, screen,
	/// quit: see PlayerHost); prints the screen once the first scene has settled and each command's output. The
	/// game's own log goes to standard error.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			PlayerHost host = new PlayerHost();
			host.Start();
			Console.WriteLine(host.Screen());

			string line;
			while (!host.IsQuit && (line = Console.ReadLine()) != null)
			{
				string output = host.Execute(line);
				if (output.Length > 0)
				{
					Console.WriteLine(output);
				}
			}

			host.Stop();
			return 0;
		}
	}
}
