// The plain stand-in of the game's HTTP server: the listener on 127.0.0.1 and the ticket protocol of JServerConnectorV2.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Serves the game's client on http://127.0.0.1:Port/ from a background thread. Every request is a form POST;
	/// a service request (any path but /check_response) is answered at once and gets a ticket {"id","rt"};
	/// POST /check_response with "ids" (tickets joined by ',') gets [{"t": ticket, "s": 200, "r": answer}]
	/// (s = 404 for a ticket it does not know). Each answer r is the text of a JResponse, made by GameServices.
	/// The chat's WebSocket (ChatService.PATH) is handed to ChatService.
	/// </summary>
	public class GameServerHost : IDisposable
	{
		private const int RESPONSE_TIME = 10;		// ms the client waits before it checks a ticket
		private const int MAX_KEPT_ANSWERS = 1000;	// answers kept for a check that is asked again

		public const string NEW_ACCOUNT_PROFILE = "Profile";					// a new account, in the tutorial
		public const string PAST_TUTORIAL_PROFILE = "ProfilePastTutorial";	// a player past the tutorial

		private readonly int m_RequestedPort;
		private readonly GameServices m_Services;
		private ChatService m_Chat;
		private readonly Dictionary<string, string> m_Answers = new Dictionary<string, string>();
		private readonly Queue<string> m_AnswerOrder = new Queue<string>();
		private HttpListener m_Listener;
		private Thread m_Thread;
		private int m_NextTicket;

		public GameServerHost(int port)
			: this(port, NEW_ACCOUNT_PROFILE)
		{
		}

		public GameServerHost(int port, string newProfile)
			: this(port, Path.Combine(AppContext.BaseDirectory, "Data"), newProfile)
		{
		}

		/// <summary>
		/// dataFolder holds the data files (Profile.json, Actions.json, Messages.json and Config/KEY.json for each online config KEY);
		/// newProfile names the one whose profile a new player gets.
		/// </summary>
		public GameServerHost(int port, string dataFolder, string newProfile)
		{
			m_RequestedPort = port;
			m_Services = new GameServices(dataFolder, newProfile);
		}

		public int Port { get; private set; }

		/// <summary>The services and the players and world they keep.</summary>
		public GameServices Services
		{
			get { return m_Services; }
		}

		public void Start()
		{
			if (m_Listener != null)
			{
				return;
			}

			for (int attempt = 0; ; attempt++)
			{
				int port = (m_RequestedPort != 0) ? m_RequestedPort : _FindFreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (m_RequestedPort != 0 || attempt >= 5)
					{
						throw;
					}
					continue;	// the free port was taken meanwhile
				}

				m_Listener = listener;
				Port = port;
				break;
			}

			m_Chat = new ChatService(m_Services);
			m_Services.Notice = m_Chat.Notice;
			m_Thread = new Thread(_Serve);
			m_Thread.IsBackground = true;
			m_Thread.Name = "GameServer";
			m_Thread.Start();
		}

		public void Stop()
		{
			HttpListener listener = m_Listener;
			if (listener == null)
			{
				return;
			}

			m_Listener = null;
			listener.Close();
			if (m_Thread != null && m_Thread != Thread.CurrentThread)
			{
				m_Thread.Join(2000);
			}
			m_Thread = null;
			m_Chat.Dispose();
		}

		public void Dispose()
		{
			Stop();
		}

		#region Internal
		private static int _FindFreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void _Serve(object state)
		{
			HttpListener listener = m_Listener;
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;		// stopped
				}

				try
				{
					_Handle(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("[GameServer] " + context.Request.Url + ": " + e);
					try
					{
						context.Response.StatusCode = 500;
						context.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void _Handle(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			string body = null;
			int status = 200;

			if (path == ChatService.PATH && context.Request.IsWebSocketRequest)
			{
				m_Chat.Accept(context);
				return;
			}
			if (context.Request.HttpMethod != "POST")
			{
				// Nothing else is served but form posts
				status = 404;
				body = string.Empty;
			}
			else
			{
				string text;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					text = reader.ReadToEnd();
				}
				Dictionary<string, string> form = _ParseForm(text);

				if (path == "/check_response")
				{
					body = _CheckTickets(form.TryGetValue("ids", out string ids) ? ids : string.Empty);
				}
				else
				{
					string answer = m_Services.Answer(path, form);
					body = _AddTicket(answer);
				}
			}

			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private static Dictionary<string, string> _ParseForm(string text)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int equal = pair.IndexOf('=');
				string key = (equal < 0) ? pair : pair.Substring(0, equal);
				string value = (equal < 0) ? string.Empty : pair.Substring(equal + 1);
				form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
			return form;
		}

		private string _AddTicket(string answer)
		{
			string ticket;
			lock (m_Answers)
			{
				ticket = "t" + (++m_NextTicket);
				m_Answers[ticket] = answer;
				m_AnswerOrder.Enqueue(ticket);
				while (m_AnswerOrder.Count > MAX_KEPT_ANSWERS)
				{
					m_Answers.Remove(m_AnswerOrder.Dequeue());
				}
			}

			JsonObject json = new JsonObject();
			json["id"] = ticket;
			json["rt"] = RESPONSE_TIME;
			return json.ToJsonString(GameServices.JsonOptions);
		}

		private string _CheckTickets(string ids)
		{
			JsonArray results = new JsonArray();
			foreach (string ticket in ids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				string answer;
				lock (m_Answers)
				{
					m_Answers.TryGetValue(ticket, out answer);
				}

				JsonObject result = new JsonObject();
				result["t"] = ticket;
				result["s"] = (answer != null) ? 200 : 404;
				result["r"] = answer ?? string.Empty;
				results.Add(result);
			}
			return results.ToJsonString(GameServices.JsonOptions);
		}
		#endregion
	}
}
