/*
 * Plays a two-player match from start to result screen against the build's MatchServer, run as a
 * separate dotnet process whose port is read from its standard output. Alice drives the Player's
 * UI, while bob is a Lidgren client whose Update runs on the Player's frames through a FramePump,
 * so both sides advance on the same loop. OnBobMessage answers each server stage in turn: heroes
 * and Ready after acceptance, LoadingComplete after StartLoading, and a TurnConfirm for every
 * ObjectInfo turn. It also records bob's synced user data and command headers, which the test
 * checks at the end. Dispose releases bob, then the Player and game server, then the match server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using JCore.MiniJSON;
using JNetworkLayer;
using Lidgren.Network;
using MOBA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The multiplayer job from the Player, on the game's match server (examples/MatchServer, its own
	// process: the match it plays runs on the engine's frame loop): alice plays from the Player; bob, the second player,
	// is a client of the game's JBaseGameClient in the test, pumped by the Player's frames, that picks his heroes, readies,
	// loads at once and confirms each turn as CMultiMode does.
	public class MultiplayerJobsTests : PlayerJobTest
	{
		private const string PANEL = "Canvas/TestMPPanel/";
		private const string RESULT = POPUP + "Dialog2Buttons/";

		private Process m_MatchServer;
		private JBaseGameClient m_Bob;
		private GameObject m_BobPump;
		/// <summary>
		/// Bob's entry from the latest SyncInfo, replaced on every sync, so later checks read the
		/// newest team, match and result.
		/// </summary>
		private Dictionary<string, object> m_BobData;
		/// <summary>
		/// Only the header of each command received in ObjectInfo turns, in arrival order.
		/// </summary>
		private List<CReplayManager.EReplayCommandHeader> m_BobCommands = new List<CReplayManager.EReplayCommandHeader>();
		private bool m_IsBobStarted;

		// the match server of the build, on a free port (it would quit a minute after its last client has gone)
		private int StartMatchServer()
		{
			// Walks up from the test output directory until the folder holding Games.sln is found.
			DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			DirectoryInfo root = output;
			while (!File.Exists(Path.Combine(root.FullName, "Games.sln")))
			{
				root = root.Parent;
			}
			// The last two folder names of the test output are reused, so tests run from
			// bin/Debug/net8.0 start the server from examples/MatchServer/bin/Debug/net8.0.
			string program = Path.Combine(root.FullName, "examples", "MatchServer", "bin", output.Parent.Name, output.Name, "MatchServer.dll");
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + program + "\" -roomid mp -maxidle 60");
			start.RedirectStandardOutput = true;
			start.UseShellExecute = false;
			m_MatchServer = Process.Start(start);
			string line;
			while ((line = m_MatchServer.StandardOutput.ReadLine()) != null)
			{
				Match listening = Regex.Match(line, @"^MatchServer listening on 127\.0\.0\.1:(\d+)");
				if (listening.Success)
				{
					// Once the port is known, the rest of the output is drained in the background
					// so the redirected pipe cannot fill and stall the server.
					m_MatchServer.StandardOutput.ReadToEndAsync();
					return int.Parse(listening.Groups[1].Value);
				}
			}
			// Reached when the output ends without the listening line, for example when the
			// process exits early.
			throw new InvalidOperationException("the match server did not start");
		}

		// bob connects with CClientController's hail (credential, PVP version), sends his heroes and readies
		private void ConnectBob(int port)
		{
			// Lidgren only connects peers whose application identifier matches, so this string
			// must equal the match server's.
			m_Bob = new JBaseGameClient(new NetPeerConfiguration("COAV2"));
			m_Bob.OnMessageReceive += OnBobMessage;
			m_Bob.Start();
			NetOutgoingMessage hail = m_Bob.CreateMessage();
			hail.Write("bob");
			hail.Write(JServerManager.PVP_VERSION);
			Assert.True(m_Bob.Connect("127.0.0.1", port, hail));
			m_BobPump = new GameObject("Bob");
			// DontDestroyOnLoad in FramePump keeps bob's network updates running when alice's
			// scene changes.
			m_BobPump.AddComponent<FramePump>().OnFrame = () => m_Bob.Update(Time.deltaTime);
		}

		private void SendToServer(CommonMessageHeader header)
		{
			NetOutgoingMessage msg = m_Bob.CreateMessage();
			msg.Write((byte)header);
			// A one-byte message with no payload, sent reliably but unordered on channel 0.
			m_Bob.SendMessageToServer(NetDeliveryMethod.ReliableUnordered, msg, 0);
		}

		private void OnBobMessage(NetIncomingMessage msg)
		{
			byte header = msg.ReadByte();
			// Acceptance is answered with the hero choice "h2,h3" and then Ready, the same order
			// the room expects from alice.
			if (header == (byte)CommonMessageHeader.ConnectionAccept)
			{
				Dictionary<string, object> heroes = new Dictionary<string, object>();
				heroes[ENetworkUserDataKey.CLIENT_HERO_CHOICE] = "h2,h3";
				m_Bob.UpdateUserInfo(heroes);
				SendToServer(CommonMessageHeader.Ready);
			}
			else if (header == (byte)CommonMessageHeader.SyncInfo)
			{
				// SyncInfo holds a JSON list of every user's data; only the entry whose "cre" is
				// "bob" is kept.
				foreach (object user in (List<object>)Json.Deserialize(msg.ReadString()))
				{
					Dictionary<string, object> data = (Dictionary<string, object>)user;
					if (data.ContainsKey("cre") && data["cre"].ToString() == "bob")
					{
						m_BobData = data;
					}
				}
			}
			else if (header == (byte)CommonMessageHeader.StartLoading)
			{
				// Bob loads nothing, so he reports LoadingComplete as soon as loading starts.
				m_IsBobStarted = true;
				SendToServer(CommonMessageHeader.LoadingComplete);
			}
			else if (header == (byte)JFPSMessageHeader.ObjectInfo)
			{
				// An ObjectInfo turn is a UInt32 turn number, a UInt16 count and that many
				// commands; the turn is confirmed only after all of them are read.
				uint turn = msg.ReadUInt32();
				int count = msg.ReadUInt16();
				for (int i = 0; i < count; i++)
				{
					CReplayManager.RCommand command = new CReplayManager.RCommand(CReplayManager.EReplayCommandHeader.MatchInfo);
					command.ReadFromMessage(msg);
					m_BobCommands.Add(command.Header);
				}
				NetOutgoingMessage confirm = m_Bob.CreateMessage();
				confirm.Write((byte)JFPSMessageHeader.TurnConfirm);
				confirm.Write(turn);
				// Confirmations go reliable and ordered on channel 3, apart from the unordered
				// lobby messages on channel 0.
				m_Bob.SendMessageToServer(NetDeliveryMethod.ReliableOrdered, confirm, 3);
			}
		}

		public override void Dispose()
		{
			// The pump is destroyed before bob stops, so no frame calls Update on a stopped
			// client.
			if (m_BobPump != null)
			{
				UnityEngine.Object.DestroyImmediate(m_BobPump);
			}
			m_Bob?.Stop();
			base.Dispose();
			// The server may already have exited on its own idle limit, so it is killed only while
			// it still runs.
			if (m_MatchServer != null && !m_MatchServer.HasExited)
			{
				m_MatchServer.Kill();
			}
			m_MatchServer?.Dispose();
		}

		[Fact]
		public void TwoPlayersPlayAMatchOnTheMatchServerToItsEndAndGoBackToTheMainMenu()
		{
			int port = StartMatchServer();
			LoginAs("alice");
			Click(HUD + "TopBar/Menu/MP");
			// A port that is not a number makes the panel show a one-button dialog, closed through
			// its dim background before the real port is typed.
			Type(PANEL + "Port", "85x5");
			Click(PANEL + "Connect");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "OoO"), Screen());
			Click("Dialog0Button/Dim");

			Type(PANEL + "Port", port.ToString());
			Click(PANEL + "Connect");
			ConnectBob(port);
			Click(PANEL + "Matching");
			// The first and third hero cards make alice's choice "h1,h3", checked on the next
			// line.
			Click("Grid/SampleHeroV2#1");
			Click("Grid/SampleHeroV2#3");
			Click("BG/Confirm");
			Assert.Contains(PANEL + "HeroInfo  image  input \"h1,h3\"", Screen());
			Click(PANEL + "Update");
			string waiting = TextAt(Screen(), PANEL + "Debug");
			Assert.Contains("ID: alice", waiting);
			Assert.Contains("Heros: h1,h3", waiting);
			Assert.Contains("Heros: h2,h3", waiting);

			// the room starts: both have their team and the match of both teams' heroes, alice plays it in the play scene
			Click(PANEL + "Go");
			// The room has started and sent StartLoading to bob during the Go click.
			Assert.True(m_IsBobStarted);
			Assert.StartsWith("scene PlayScene01", Screen());
			Assert.Equal("1", m_BobData[ENetworkUserDataKey.TEAM].ToString());
			Dictionary<string, object> match = (Dictionary<string, object>)Json.Deserialize(m_BobData[ENetworkUserDataKey.MATCHDATA].ToString());
			// Match data is keyed by team number: team "1" (bob's) starts with h2 and team "0"
			// with h1, the first hero each player chose.
			Assert.Equal("h2", ((Dictionary<string, object>)((List<object>)((Dictionary<string, object>)match["1"])["ListHero"])[0])["_ID"]);
			Assert.Equal("h1", ((Dictionary<string, object>)((List<object>)((Dictionary<string, object>)match["0"])["ListHero"])[0])["_ID"]);

			string screen = Screen();
			// Polls up to 60 times, 200 frames each, so the match gets at most 12000 frames to
			// reach its result dialog.
			for (int i = 0; i < 60 && !screen.Contains(RESULT + "Title"); i++)
			{
				Run("frames 200");
				screen = Screen();
			}
			Dictionary<string, object> result = (Dictionary<string, object>)Json.Deserialize(m_BobData[ENetworkUserDataKey.MATCHRESULT].ToString());
			// The expected title comes from bob's result: alice sees YOU WIN when the winning team
			// is TeamA's number, otherwise YOU LOSE.
			string title = result["win"].ToString() == ((int)ETeam.TeamA).ToString() ? "YOU WIN" : "YOU LOSE";
			Assert.Contains(TextLine(RESULT + "Title", title), screen);
			// Bob's stream starts with an entity creation, contains the match start somewhere and
			// ends with EndMatch.
			Assert.Equal(CReplayManager.EReplayCommandHeader.EntityCreate, m_BobCommands[0]);
			Assert.Contains(CReplayManager.EReplayCommandHeader.MatchStart, m_BobCommands);
			Assert.Equal(CReplayManager.EReplayCommandHeader.EndMatch, m_BobCommands[m_BobCommands.Count - 1]);

			Click(RESULT + "Button_2");
			Assert.StartsWith("scene MainMenuScene", Screen());
			AssertClean();
		}
	}

	// Calls OnFrame on each frame of the Player's loop, across its scenes
	public class FramePump : MonoBehaviour
	{
		public Action OnFrame;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		void Update()
		{
			// Runs once per Player frame for as long as the GameObject lives.
			OnFrame();
		}
	}
}
