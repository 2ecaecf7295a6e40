// Stands in for the socket.io Unity plugin: JSocketIO, a socket.io client over a WebSocket speaking Engine.IO v3 text frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace SocketIO
{
	/// <summary>
	/// A socket.io client. Connect opens a WebSocket to the URL it was made with (http and https are taken as ws and wss)
	/// and keeps it open until Close, trying again reconnectDelay seconds after each drop. Events come in on a network
	/// thread and wait in a queue; Update hands them to the handlers given to On, on the thread that calls it. Besides the
	/// peer's own events it raises "open" (handshake done, sid known), "error" (data: the message) and "disconnect".
	/// Emit sends an event; what is emitted while no connection is open waits for the next one.
	/// </summary>
	public class JSocketIO
	{
		private const int DEFAULT_PING_INTERVAL = 25000; // ms, when the handshake gives none

		public bool autoConnect;

		public int reconnectDelay = 5; // seconds

		private readonly string m_Url;

		private Dictionary<string, List<Action<SocketIOEvent>>> m_Handlers;

		private Queue<SocketIOEvent> m_Received;

		private Channel<string> m_Outgoing;

		private CancellationTokenSource m_Running;

		public JSocketIO(string url)
		{
			m_Url = url;
		}

		/// <summary>The session id that the peer gave at the handshake.</summary>
		public string sid { get; private set; }

		public void Init()
		{
			m_Handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
			m_Received = new Queue<SocketIOEvent>();
			m_Outgoing = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
			sid = null;

			if (autoConnect)
			{
				Connect();
			}
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> handlers;
			if (!m_Handlers.TryGetValue(ev, out handlers))
			{
				handlers = new List<Action<SocketIOEvent>>();
				m_Handlers[ev] = handlers;
			}
			handlers.Add(callback);
		}

		public void Connect()
		{
			if (m_Running != null)
			{
				return;
			}

			Uri uri;
			try
			{
				UriBuilder builder = new UriBuilder(m_Url);
				if (builder.Scheme == "http")
				{
					builder.Scheme = "ws";
				}
				else if (builder.Scheme == "https")
				{
					builder.Scheme = "wss";
				}
				uri = builder.Uri;
			}
			catch (UriFormatException e)
			{
				Raise("error", JSONObject.CreateString(e.Message));
				return;
			}

			m_Running = new CancellationTokenSource();
			CancellationToken running = m_Running.Token;
			Task.Run(() => RunAsync(uri, running));
		}

		public void Close()
		{
			if (m_Running == null)
			{
				return;
			}

			m_Running.Cancel();
			m_Running = null;
		}

		public void Emit(string ev, string str)
		{
			Send("42[" + JSONObject.CreateString(ev) + "," + JSONObject.CreateString(str) + "]");
		}

		public void Emit(string ev, JSONObject data)
		{
			Send("42[" + JSONObject.CreateString(ev) + "," + data + "]");
		}

		/// <summary>Hands the events received since the last call to their handlers.</summary>
		public void Update()
		{
			if (m_Received == null)
			{
				return;
			}

			SocketIOEvent[] events;
			lock (m_Received)
			{
				events = m_Received.ToArray();
				m_Received.Clear();
			}

			for (int i = 0; i < events.Length; i++)
			{
				List<Action<SocketIOEvent>> handlers;
				if (!m_Handlers.TryGetValue(events[i].name, out handlers))
				{
					continue;
				}
				foreach (Action<SocketIOEvent> handler in handlers.ToArray())
				{
					handler(events[i]);
				}
			}
		}

		private void Send(string packet)
		{
			m_Outgoing.Writer.TryWrite(packet);
		}

		private void Raise(string name, JSONObject data)
		{
			lock (m_Received)
			{
				m_Received.Enqueue(new SocketIOEvent(name, data));
			}
		}

		private async Task RunAsync(Uri uri, CancellationToken running)
		{
			while (!running.IsCancellationRequested)
			{
				bool opened = false;
				using (ClientWebSocket socket = new ClientWebSocket())
				using (CancellationTokenSource connection = CancellationTokenSource.CreateLinkedTokenSource(running))
				{
					try
					{
						await socket.ConnectAsync(uri, running);
						opened = await ReceiveAsync(socket, connection);
					}
					catch (Exception e)
					{
						if (!running.IsCancellationRequested)
						{
							Raise("error", JSONObject.CreateString(e.Message));
						}
					}
				}

				if (running.IsCancellationRequested)
				{
					return;
				}
				if (opened)
				{
					Raise("disconnect", null);
				}

				try
				{
					await Task.Delay(Math.Max(1, reconnectDelay) * 1000, running);
				}
				catch (OperationCanceledException)
				{
					return;
				}
			}
		}

		// Reads packets until the connection ends; tells whether the handshake was done.
		private async Task<bool> ReceiveAsync(ClientWebSocket socket, CancellationTokenSource connection)
		{
			Task sending = null;
			try
			{
				byte[] buffer = new byte[8192];
				MemoryStream message = new MemoryStream();
				while (socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), connection.Token);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
					{
						continue;
					}

					string packet = Encoding.UTF8.GetString(message.ToArray());
					message.SetLength(0);
					if (result.MessageType != WebSocketMessageType.Text || packet.Length == 0)
					{
						continue;
					}

					try
					{
						switch (packet[0])
						{
							case '0': // open: {"sid", "pingInterval", ...}
								if (sending == null)
								{
									JSONObject handshake = JSONObject.Parse(packet.Substring(1));
									JSONObject id = handshake["sid"];
									JSONObject interval = handshake["pingInterval"];
									sid = id != null ? id.str : null;
									int pingInterval = interval != null && interval.n > 0 ? (int)interval.n : DEFAULT_PING_INTERVAL;
									sending = SendAsync(socket, pingInterval, connection.Token);
									Raise("open", null);
								}
								break;
							case '1': // close
								return sending != null;
							case '2': // ping from the peer
								Send("3" + packet.Substring(1));
								break;
							case '4': // message: a socket.io packet
								if (!OnSocketPacket(packet.Substring(1)))
								{
									return sending != null;
								}
								break;
						}
					}
					catch (JsonException e)
					{
						Raise("error", JSONObject.CreateString("Unreadable packet: " + e.Message));
					}
				}
			}
			catch (Exception e)
			{
				if (!connection.IsCancellationRequested)
				{
					Raise("error", JSONObject.CreateString(e.Message));
				}
			}
			finally
			{
				connection.Cancel();
				if (sending != null)
				{
					await sending;
				}
			}
			return sending != null;
		}

		// Handles one socket.io packet; false when the peer ends the session.
		private bool OnSocketPacket(string packet)
		{
			if (packet.Length == 0)
			{
				return true;
			}

			char type = packet[0];
			string body = packet.Substring(1);
			if (body.StartsWith("/"))
			{
				int comma = body.IndexOf(',');
				body = comma < 0 ? string.Empty : body.Substring(comma + 1);
			}

			switch (type)
			{
				case '1': // disconnect
					return false;
				case '2': // event: [ackId]["name", data...]
					{
						int start = 0;
						while (start < body.Length && char.IsDigit(body[start]))
						{
							start++;
						}
						List<JSONObject> args = JSONObject.Parse(body.Substring(start)).list;
						if (args != null && args.Count > 0 && args[0].str != null)
						{
							Raise(args[0].str, args.Count > 1 ? args[1] : null);
						}
					}
					break;
				case '4': // error
					{
						JSONObject data;
						try
						{
							data = JSONObject.Parse(body);
						}
						catch (JsonException)
						{
							data = JSONObject.CreateString(body);
						}
						Raise("error", data);
					}
					break;
			}
			return true;
		}

		// Sends what is emitted, and a ping whenever nothing was sent for pingInterval ms.
		private async Task SendAsync(ClientWebSocket socket, int pingInterval, CancellationToken connection)
		{
			ChannelReader<string> outgoing = m_Outgoing.Reader;
			try
			{
				while (!connection.IsCancellationRequested)
				{
					string packet;
					using (CancellationTokenSource wait = CancellationTokenSource.CreateLinkedTokenSource(connection))
					{
						wait.CancelAfter(pingInterval);
						try
						{
							packet = await outgoing.ReadAsync(wait.Token);
						}
						catch (OperationCanceledException)
						{
							if (connection.IsCancellationRequested)
							{
								return;
							}
							packet = "2";
						}
					}

					byte[] bytes = Encoding.UTF8.GetBytes(packet);
					await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, connection);
				}
			}
			catch (Exception e)
			{
				if (!connection.IsCancellationRequested)
				{
					Raise("error", JSONObject.CreateString(e.Message));
				}
			}
		}
	}
}
