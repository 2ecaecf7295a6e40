/*
 * Runs a real JLockStepServer or JFPSServer on a local port against JBaseGameClient peers, all
 * updated from the test thread. Pump repeats a frame of Update calls until a condition holds or a
 * limit runs out. Each client logs every received message as a string, so the tests assert by
 * matching log entries. The first test goes through connect, ready, loading, turn confirmation and
 * action relay. The second covers a denied duplicate credential and the idle quit. Both tests stop
 * clients and server in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JNetworkLayer;
using Lidgren.Network;
using Xunit;

namespace Game.Tests
{
	public class LockStepTests
	{
		// LockStepManager starts a turn once the summed dt passes GetGameLogicInterval() (66): one turn a server frame
		private const float TURN_DT = 67f;

		// runs frame until done, for at most the given frames and 3 seconds
		private static bool Pump(Func<bool> done, Action frame, int frames = 500)
		{
			Stopwatch clock = Stopwatch.StartNew();
			// Stops at whichever comes first: the condition, the frame count or 3000 ms of wall
			// time. The 2 ms sleep gives the network threads time to deliver messages between
			// frames.
			for (int i = 0; i < frames && clock.ElapsedMilliseconds < 3000 && !done(); i++)
			{
				frame();
				Thread.Sleep(2);
			}
			// Checks once more, so a condition met by the last frame still counts.
			return done();
		}

		// a started client of the game; logs what it receives: "<header>", "actions <turn>: <type> <args>" or "execute <turn>"
		private static JBaseGameClient Client(List<string> log)
		{
			// The app identifier must equal the server's "COAV2", because Lidgren refuses peers
			// whose identifier differs.
			JBaseGameClient client = new JBaseGameClient(new NetPeerConfiguration("COAV2"));
			client.OnMessageReceive += msg =>
			{
				// Every message starts with its header byte. For ActionConfirm, only the first
				// action of the turn is logged.
				byte header = msg.ReadByte();
				if (header == (byte)JLockStepMessageHeader.ActionConfirm)
				{
					int turn = msg.ReadInt32();
					TurnInfo actions = new TurnInfo();
					actions.Deserialize(msg);
					log.Add("actions " + turn + ": " + actions.GetItemAt(0).Type + " " + string.Join(" ", actions.GetItemAt(0).Args));
				}
				else
				{
					// Other headers are logged as their number alone; TurnExcute also appends its
					// turn.
					log.Add(header == (byte)JLockStepMessageHeader.TurnExcute ? "execute " + msg.ReadInt32() : header.ToString());
				}
			};
			client.Start();
			return client;
		}

		private static void Send(JBaseGameClient client, object header, Action<NetOutgoingMessage> body = null)
		{
			NetOutgoingMessage msg = client.CreateMessage();
			// Takes object so that any of the header enums can be passed; Convert.ToByte turns the
			// enum into its byte.
			msg.Write(Convert.ToByte(header));
			body?.Invoke(msg);
			client.SendMessageToServer(NetDeliveryMethod.ReliableOrdered, msg, 0);
		}

		// the hail of CClientController.StartClient: the credential, then the PVP version
		private static bool Connect(JBaseGameClient client, int port, string credential)
		{
			NetOutgoingMessage hail = client.CreateMessage();
			hail.Write(credential);
			hail.Write(1);
			return client.Connect("127.0.0.1", port, hail);
		}

		[Fact]
		public void ServerSendsATurnsActionsAndExecutesItOnceBothClientsConfirmed()
		{
			JLockStepServer server = new JLockStepServer("COAV2", 0, new GameRoomCompoment(), 25f);
			List<string> logA = new List<string>();
			List<string> logB = new List<string>();
			JBaseGameClient a = null;
			JBaseGameClient b = null;
			// Each frame passes TURN_DT, so the server starts one turn per frame.
			Action frame = () =>
			{
				server.Update(TURN_DT);
				a.Update(TURN_DT);
				b.Update(TURN_DT);
			};
			// Compares by ToString, so byte headers and "execute n" strings both match log
			// entries.
			Func<object, bool> both = entry => logA.Contains(entry.ToString()) && logB.Contains(entry.ToString());
			try
			{
				server.Start();
				a = Client(logA);
				b = Client(logB);
				// A null hail sends no credential.
				Assert.True(a.Connect("127.0.0.1", server.GetServerPort(), null));
				Assert.True(b.Connect("127.0.0.1", server.GetServerPort(), null));
				Assert.True(Pump(() => both((byte)CommonMessageHeader.ConnectionAccept), frame));
				Send(a, CommonMessageHeader.Ready);
				Send(b, CommonMessageHeader.Ready);
				Assert.True(Pump(() => both((byte)CommonMessageHeader.StartLoading), frame));
				Send(a, CommonMessageHeader.LoadingComplete);
				Send(b, CommonMessageHeader.LoadingComplete);
				// turns 0 and 1 run unconfirmed; turn 2 waits for both clients
				Assert.True(Pump(() => both("execute 1"), frame));

				// Only a confirms turn 2. The action for turn 3 follows as the turn, a count byte
				// of 1 and the serialized action, and both clients should log it back as "actions
				// 3: 7 42 north".
				Send(a, JLockStepMessageHeader.TurnConfim, msg => msg.Write(2));
				JAction move = new JAction(7);
				move.AddArgument(42);
				move.AddArgument("north");
				Send(a, JLockStepMessageHeader.Action, msg =>
				{
					msg.Write(3);
					msg.Write((byte)1);
					move.Serialize(msg);
				});
				Assert.True(Pump(() => both("actions 3: 7 42 north"), frame));
				// Without b's confirmation, 50 frames must pass with turn 2 executed on neither
				// client.
				Assert.False(Pump(() => logA.Contains("execute 2") || logB.Contains("execute 2"), frame, 50));

				Send(b, JLockStepMessageHeader.TurnConfim, msg => msg.Write(2));
				Assert.True(Pump(() => both("execute 2"), frame));
				string[] executed = { "execute 0", "execute 1", "execute 2" };
				// Equal over the filtered sequence also proves the turns ran in order and none ran
				// twice.
				Assert.Equal(executed, logA.Where(entry => entry.StartsWith("execute")));
				Assert.Equal(executed, logB.Where(entry => entry.StartsWith("execute")));
			}
			finally
			{
				a?.Stop();
				b?.Stop();
				server.Stop();
			}
		}

		[Fact]
		public void FpsServerDeniesASecondConnectionWithTheSameCredentialAndQuitsOnceIdle()
		{
			// as examples/MatchServer starts it, with an idle time of 1 s
			JFPSServer server = new JFPSServer("COAV2", 0, new GameRoomCompoment(), 25f, true, false);
			JServerComunicateCompoment communicate = new JServerComunicateCompoment(server, 10, 1);
			Assert.True(communicate.ParseCommandline(string.Empty));
			List<string> log = new List<string>();
			JBaseGameClient first = null;
			JBaseGameClient second = null;
			bool secondDenied = false;
			Action frame = () =>
			{
				server.Update(0.25f);
				communicate.Update(log.Count > 0 ? 0.25f : 0f);	// idle time counts from the first client's acceptance on
				first.Update(0.25f);
				second.Update(0.25f);
			};
			try
			{
				server.Start();
				first = Client(log);
				second = Client(new List<string>());
				// Latched with |= so that a later status change cannot clear the denial.
				second.OnConnectStatusChange += (id, status) => secondDenied |= status == NetConnectionStatus.Disconnected;
				Assert.True(Connect(first, server.GetServerPort(), "alice"));
				Assert.True(Pump(() => log.Contains(((byte)CommonMessageHeader.ConnectionAccept).ToString()), frame));
				Assert.True(Connect(second, server.GetServerPort(), "alice"));
				Assert.True(Pump(() => secondDenied, frame));
				// Only the first connection remains after the duplicate is refused.
				Assert.Equal(1, server.GetConnectionCount());

				// 2 s of frames with a client: not idle
				Assert.False(Pump(() => communicate.NeedQuit, frame, 8));
				first.Stop();
				// With its only client gone, the server counts as idle, and NeedQuit must turn
				// true within Pump's limits.
				Assert.True(Pump(() => communicate.NeedQuit, frame));
			}
			finally
			{
				first?.Stop();
				second?.Stop();
				server.Stop();
			}
		}
	}
}
