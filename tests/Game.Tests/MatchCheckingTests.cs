/*
 * Starts a CMatchChecking HTTP server on a free loopback port and checks the answer text it gives
 * to ticket requests, to reminders for known, unknown and non-numeric tickets, and to malformed or
 * unknown paths. Each request goes through Get, which runs engine frames while it waits, and the
 * server's GameObject is destroyed by name afterwards.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MatchCheckingTests
	{
		private static string Get(HttpClient client, string url)
		{
			Task<string> answer = client.GetStringAsync(url);
			// Waits at most 500 rounds of one 0.02 s frame plus 5 ms; if the request has still not
			// finished, reading Result then blocks until it does.
			for (int frame = 0; frame < 500 && !answer.IsCompleted; frame++)
			{
				PlayerLoop.RunFrame(0.02f);
				Task.Delay(5).Wait();
			}
			return answer.Result;
		}

		[Fact]
		public void CheckingServerHandsOutTicketsAndRejectsMalformedRequests()
		{
			// Binding to port 0 lets the OS pick a free port; the listener is stopped at once so
			// the server can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			new CMatchChecking(port);
			string root = "http://127.0.0.1:" + port;
			HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
			try
			{
				Assert.Equal("201.0", Get(client, root + "/GameCheck_Request/?ReplayFile=" + root + "/replay.txt"));
				// Ticket 0 is the one the request above handed out, 7 was never handed out and
				// "first" is not a number, so each gets a different code.
				Assert.Equal("210.", Get(client, root + "/GameCheck_Remind/?Ticket=0"));
				Assert.Equal("202.", Get(client, root + "/GameCheck_Remind/?Ticket=7"));
				Assert.Equal("105.", Get(client, root + "/GameCheck_Remind/?Ticket=first"));
				Assert.Equal("104.", Get(client, root + "/GameCheck_Request/?Replay=x"));
				Assert.Equal("103.", Get(client, root + "/GameCheck_Request/?ReplayFile=a&More=b"));
				Assert.Equal("102.", Get(client, root + "/GameCheck_Unknown/"));
			}
			finally
			{
				client.Dispose();
				Object.DestroyImmediate(GameObject.Find("JSimpleHTTPServer:" + port));
			}
		}
	}
}
