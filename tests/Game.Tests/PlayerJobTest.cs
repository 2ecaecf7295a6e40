using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// A job played as a player plays it: the Player's own commands against a game server stand-in of the test's own,
	// with the game's log read as the player's terminal shows it.
	public abstract class PlayerJobTest : IDisposable
	{
		private const string ENV_SERVER_ADDRESS = "GAME_SERVER_ADDRESS";

		protected const string HUD = "CanvasOnTop/HUD/";
		protected const string POPUP = "CanvasOnTop/Popup/";

		private readonly string m_SavedAddress;
		private readonly List<string> m_Problems = new List<string>();
		private readonly List<string> m_Log = new List<string>();
		protected readonly GameServerHost Server;
		protected readonly PlayerHost Player;

		protected PlayerJobTest() : this(GameServerHost.PAST_TUTORIAL_PROFILE)
		{
		}

		// A new player starts with the profile of that data file of the server (GameServerHost.NEW_ACCOUNT_PROFILE: in the tutorial)
		protected PlayerJobTest(string newProfile)
		{
			// The old value is restored in Dispose.
			m_SavedAddress = Environment.GetEnvironmentVariable(ENV_SERVER_ADDRESS);
			Server = new GameServerHost(0, newProfile);
			Server.Start();
			// The game reads the server address from this variable, so it must be set before the
			// Player is created.
			Environment.SetEnvironmentVariable(ENV_SERVER_ADDRESS, "127.0.0.1:" + Server.Port);
			// The handler is attached before the Player starts, so messages from its start are
			// captured.
			Application.logMessageReceived += OnLog;
			Player = new PlayerHost();
		}

		public virtual void Dispose()
		{
			Player.Stop();
			ForgetSingletons();
			Application.logMessageReceived -= OnLog;
			Server.Dispose();
			Environment.SetEnvironmentVariable(ENV_SERVER_ADDRESS, m_SavedAddress);
		}

		// The game's own singletons (a static field of a class that holds an instance of that class) die with its process;
		// the next test's game starts without them, as a new process would, not with handlers of panels destroyed here.
		private static void ForgetSingletons()
		{
			foreach (Type type in typeof(CUGUIManager).Assembly.GetTypes())
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Readonly and const fields are skipped because they cannot be set, and open
					// generic types are skipped because their fields cannot be set either.
					if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral && !type.ContainsGenericParameters)
					{
						field.SetValue(null, null);
					}
				}
			}
		}

		// An exception, or a resource the game looked for and did not find
		private void OnLog(string condition, string stackTrace, LogType type)
		{
			// Both lists are locked because Logged and AssertClean read them.
			lock (m_Log)
			{
				m_Log.Add(condition);
			}
			if (type == LogType.Exception || condition.Contains("is not found"))
			{
				lock (m_Problems)
				{
					m_Problems.Add(condition);
				}
			}
		}

		protected string Run(string command)
		{
			return Player.Execute(command);
		}

		protected string Screen()
		{
			return Player.Execute("screen");
		}

		// A number the server keeps, whichever integer type its JSON holds
		protected static long Number(System.Text.Json.Nodes.JsonNode node)
		{
			// The number is parsed from its text, so int and long JSON values both work; a
			// fraction would throw.
			return long.Parse(node.ToString());
		}

		protected static string TextLine(string path, string text)
		{
			return path + "  text \"" + text + "\"";
		}

		// The text the screen shows at path
		protected static string TextAt(string screen, string path)
		{
			string start = path + "  text \"";
			foreach (string line in screen.Split('\n'))
			{
				if (line.StartsWith(start, StringComparison.Ordinal))
				{
					int end = line.IndexOf('"', start.Length);
					return line.Substring(start.Length, end - start.Length);
				}
			}
			// Null when nothing at path shows text.
			return null;
		}

		protected void Click(string path)
		{
			string output = Run("click " + path);
			Assert.StartsWith("clicked ", output);
		}

		protected void Type(string path, string text)
		{
			string output = Run("type " + path + " " + text);
			Assert.StartsWith("typed ", output);
		}

		// From the start to the main menu, as the user name with a password
		protected string LoginAs(string userName)
		{
			Player.Start();
			// as a player waits for the login panel after the download check
			for (int i = 0; i < 20 && !Screen().Contains("Login_01/Username"); i++)
			{
				Run("frames 10");
			}
			Type("Login_01/Username", userName);
			Type("Login_01/Password", "secret");
			Click("Login_01/Login");
			return CloseDaily();
		}

		// The main menu after a login: the daily reward, shown by itself at the day's first login, closed
		protected string CloseDaily()
		{
			string screen = Screen();
			for (int i = 0; i < 20 && !screen.StartsWith("scene MainMenuScene", StringComparison.Ordinal); i++)
			{
				Run("frames 10");
				screen = Screen();
			}
			Assert.StartsWith("scene MainMenuScene", screen);
			// The daily popup appears only on the day's first login, so it is closed only when
			// shown.
			if (screen.Contains(POPUP + "PopupDaily/"))
			{
				Click("PopupDaily/Board/Exit");
				screen = Screen();
			}
			return screen;
		}

		// What the server keeps of a player's profile
		protected JsonObject Kept(string userName)
		{
			// Profiles are kept under the login type and user name, matching the "anonymous" type
			// of /auth.
			return Server.Services.Profile("anonymous:" + userName);
		}

		// A player's login through the stand-in's own request (it ends the login before): the token
		protected string TokenOf(string userName)
		{
			string answer = Server.Services.Answer("/auth", new Dictionary<string, string> { { "type", "anonymous" }, { "userName", userName }, { "pass", "secret" } });
			return JsonNode.Parse(answer)["d"].ToString();
		}

		// Another player's request after its login, as that player's game sends it (the form's method): the answer's data
		protected JsonNode Ask(string userName, string path, Dictionary<string, string> form)
		{
			// A fresh token is fetched for every request.
			form["token"] = TokenOf(userName);
			JsonNode answer = JsonNode.Parse(Server.Services.Answer(path, form));
			Assert.Equal(0, Number(answer["e"]));
			return answer["d"];
		}

		// Another player's action after its login, as the game sends it: the answer's profile fields, or null when refused
		protected JsonNode Act(string userName, string action, string args)
		{
			JsonArray data = new JsonArray(new JsonObject { { "name", action }, { "args", JsonNode.Parse(args) } });
			Dictionary<string, string> form = new Dictionary<string, string> { { "method", "action" }, { "token", TokenOf(userName) }, { "data", data.ToJsonString() } };
			JsonNode answer = JsonNode.Parse(Server.Services.Answer("/profile", form));
			// An "e" of 0 means the action was accepted.
			return Number(answer["e"]) == 0 ? answer["d"]["profile"]["m_Data"] : null;
		}

		// Whether the game has logged a line that holds text
		protected bool Logged(string text)
		{
			lock (m_Log)
			{
				return m_Log.Exists(line => line.Contains(text));
			}
		}

		protected void AssertClean()
		{
			lock (m_Problems)
			{
				Assert.Empty(m_Problems);
			}
		}
	}
}
