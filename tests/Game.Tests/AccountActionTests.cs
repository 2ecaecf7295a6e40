/*
 * Tests that a queued online action reaches the game server as a batch, and that the answer
 * updates the loaded profile. The game server is replaced by a local HTTP server that speaks the
 * ticket protocol. Each test starts that server and logs in through StartLoggedIn. It then sends
 * one action at a time with Flush, and RunUntil drives the player loop until the callback fires.
 * The server's Answer decides what each ticket will hold, FailingChecks makes check calls fail,
 * and Requests and Checks record what the client sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using JClientV2;
using JCore.MiniJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountActionTests
	{
		// The game server's ticket protocol on 127.0.0.1: a service request gets a ticket {"id","rt"};
		// POST /check_response with "ids" answers [{"t","s","r"}], s = 200 once the answer r is ready.
		private sealed class TicketServer : IDisposable
		{
			private readonly HttpListener m_Listener = new HttpListener();
			private readonly Dictionary<string, string> m_Answers = new Dictionary<string, string>();
			/// <summary>
			/// Counts issued tickets, so ticket n ("t1", "t2", …) belongs to the nth entry of
			/// Requests.
			/// </summary>
			private int m_NextTicket;

			public readonly List<Dictionary<string, string>> Requests = new List<Dictionary<string, string>>();
			public readonly Dictionary<string, int> Checks = new Dictionary<string, int>();
			public Func<Dictionary<string, string>, string> Answer;	// the answer r of a request, null: never ready
			public int FailingChecks;									// the next /check_response calls answered 500
			public readonly string Address;

			public TicketServer()
			{
				// Binding to port 0 lets the system pick a free loopback port. The probe is
				// stopped so that the HttpListener can take that port.
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				m_Listener.Prefixes.Add("http://" + Address + "/");
				m_Listener.Start();
				Task.Run(Serve);
			}

			private async Task Serve()
			{
				while (m_Listener.IsListening)
				{
					HttpListenerContext context;
					// When Dispose closes the listener, GetContextAsync throws, and that ends the
					// loop.
					try
					{
						context = await m_Listener.GetContextAsync();
					}
					catch (Exception)
					{
						return;
					}
					// Holds the request path under the key "path", together with the URL-unescaped
					// key=value pairs of the '&'-joined body.
					Dictionary<string, string> form = new Dictionary<string, string>();
					form["path"] = context.Request.Url.AbsolutePath;
					foreach (string pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
					{
						string[] kv = pair.Split('=');
						form[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
					}
					string body;
					lock (this)
					{
						body = Handle(form, context.Response);
					}
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}

			private string Handle(Dictionary<string, string> form, HttpListenerResponse response)
			{
				if (form["path"] != "/check_response")
				{
					Requests.Add(form);
					string ticket = "t" + (++m_NextTicket);
					// Answer is called once, when the ticket is issued, so changing Answer later
					// leaves earlier tickets as they were.
					m_Answers[ticket] = Answer(form);
					return "{\"id\":\"" + ticket + "\",\"rt\":10}";
				}
				// A failing check is answered 500 before any ticket is counted, so it adds nothing
				// to Checks.
				if (FailingChecks > 0)
				{
					FailingChecks--;
					response.StatusCode = 500;
					return string.Empty;
				}
				List<object> results = new List<object>();
				foreach (string ticket in form["ids"].Split(','))
				{
					Checks[ticket] = Checks.GetValueOrDefault(ticket) + 1;
					string r = m_Answers[ticket];
					// An answer that is null is reported as s 202 with an empty r on every check.
					results.Add(new Dictionary<string, object> { { "t", ticket }, { "s", r != null ? 200 : 202 }, { "r", r ?? string.Empty } });
				}
				return Json.Serialize(results);
			}

			public void Dispose()
			{
				m_Listener.Close();
				JServerConnector.GetInstance().Logout();	// the next login starts afresh
			}
		}

		private static string Ok(object data)
		{
			return Json.Serialize(new Dictionary<string, object> { { "e", 0 }, { "d", data }, { "st", 1700000000000L } });
		}

		private static string Profile(string mData)
		{
			return "{\"e\":0,\"d\":{\"profile\":{\"m_Data\":" + mData + "}}}";
		}

		/// <summary>
		/// Each of up to 1000 frames advances the player loop by 0.02 s and waits 5 ms of real
		/// time, so the HTTP answers, which arrive on other threads, can come in. The condition
		/// must hold at the end, or the test fails.
		/// </summary>
		private static void RunUntil(Func<bool> isDone)
		{
			for (int frame = 0; frame < 1000 && !isDone(); frame++)
			{
				PlayerLoop.RunFrame(0.02f);
				Task.Delay(5).Wait();
			}
			Assert.True(isDone());
		}

		// The login panel's path: Login, then SetAccount loads the profile (/data method=load)
		private static TicketServer StartLoggedIn()
		{
			TicketServer server = new TicketServer();
			// /auth answers with this token. The later check expects AccountID to be "acc42", its
			// third '|'-separated field.
			string token = Convert.ToBase64String(Encoding.UTF8.GetBytes("1|anonymous:ann|acc42|0"));
			server.Answer = form => form["path"] == "/auth" ? Ok(token) : Profile("{\"_Ver\":9,\"Name\":\"ann\",\"Gold\":100,\"Diamond\":7}");
			JServerManager.Instance.JServerStarting("http", server.Address, string.Empty);
			// Clears the connector and account singletons that an earlier test may have left, so
			// the login starts afresh.
			JServerConnector.GetInstance().Logout();
			JAccount.DestroyInstance();

			int status = 0;
			// The status stays 0 until the callback fires, so RunUntil waits for it, and it must
			// then be 200.
			Assert.True(JServerConnector.GetInstance().Login(SNSType.Anonymous, "ann", "pw", JServerManager.GAMENAME, JServerManager.CP, JServerManager.OS, (type, code, data) => status = code));
			RunUntil(() => status != 0);
			Assert.Equal(200, status);
			bool? isLoaded = null;
			JAccount.Instance.SetAccount(JAccountManager.GetInstance().GetCurrentUserSnS(), JAccountManager.GetInstance().GetCurrentCredential(), JServerConnector.GetInstance().AccessToken, result => isLoaded = result);
			RunUntil(() => isLoaded != null);
			Assert.True(isLoaded);
			Assert.Equal("acc42", JAccount.Instance.AccountID);
			return server;
		}

		/// <summary>
		/// Queues one action with a single data entry, then flushes it. Returns the flush
		/// callback's result.
		/// </summary>
		private static bool? Flush(EOnlineAction action, string key, object value)
		{
			JOnlineAction act = new JOnlineAction();
			act.Action = action;
			act.Data[key] = value;
			JAccount.Instance.AddOnlineAction(act);
			bool? result = null;
			JAccount.Instance.FlushAction(isDone => result = isDone);
			RunUntil(() => result != null);
			return result;
		}

		[Fact]
		public void ActionBatchSurvivesAFailedCheckAndUpdatesTheProfile()
		{
			using (TicketServer server = StartLoggedIn())
			{
				Assert.Equal("ann", JUserProfile.Instance.Name);
				server.Answer = form => Profile("{\"Name\":\"Bob\",\"Gold\":90,\"ListRewardInfo\":[{\"Gold\":5}],\"dailyLogin\":true}");
				// The first /check_response is answered 500. The flush must still succeed, and
				// FailingChecks back at 0 shows that the failed check was made.
				server.FailingChecks = 1;

				Assert.True(Flush(EOnlineAction.SetName, "name", "Bob"));
				Assert.Equal(0, server.FailingChecks);
				Dictionary<string, string> sent = server.Requests[server.Requests.Count - 1];
				Assert.Equal("/profile", sent["path"]);
				Assert.Equal("action", sent["method"]);
				Assert.Equal("[{\"name\":\"set_name\",\"args\":{\"name\":\"Bob\"}}]", sent["data"]);
				Assert.Equal(JServerConnector.GetInstance().AccessToken, sent["token"]);
				Assert.Equal("Bob", JUserProfile.Instance.Name);
				Assert.Equal(90, JUserProfile.Instance.Gold);
				// The action's answer holds no Diamond, so the test expects the loaded value 7 to
				// remain.
				Assert.Equal(7, JUserProfile.Instance.Diamond);
				// MiniJSON reads whole numbers as long, hence 5L.
				Assert.Equal(5L, JUserProfile.Instance.ListRewardJson[0]["Gold"]);
				Assert.True(JAccount.Instance.Notification.DoDailyLogin);
			}
		}

		[Fact]
		public void ActionBatchFailsOnTimeOutServerErrorOrLogout()
		{
			using (TicketServer server = StartLoggedIn())
			{
				// A ticket never ready: checked once and retried three times with back-off, then 408
				server.Answer = form => null;
				Assert.False(Flush(EOnlineAction.TaskComplete, "id", "t1"));
				// Each request gets the next ticket number, so "t" + Requests.Count names the
				// ticket of the flush just made.
				Assert.Equal(4, server.Checks["t" + server.Requests.Count]);

				server.Answer = form => "{\"e\":12,\"m\":\"name taken\"}";
				Assert.False(Flush(EOnlineAction.SetName, "name", "Bob"));
				// The server's error code e shows up in LastFlushActionResponse. The name stays
				// "ann" because the rejected rename changed nothing.
				Assert.Equal(12, JAccount.Instance.LastFlushActionResponse.Error);
				Assert.Equal("ann", JUserProfile.Instance.Name);

				int requests = server.Requests.Count;
				Assert.True(JServerConnector.GetInstance().Logout());
				Assert.False(Flush(EOnlineAction.SetName, "name", "Bob"));
				// After logout the flush fails without sending anything, so the request count is
				// unchanged.
				Assert.Equal(requests, server.Requests.Count);
			}
		}
	}
}
