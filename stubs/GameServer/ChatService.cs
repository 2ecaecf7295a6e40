// The plain stand-in of the game's push server: the socket.io chat that JChatManager talks to (Engine.IO v3 text frames over a WebSocket).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// Serves the chat's WebSocket on PATH (?token=&amp;displayName=, as JChatManager.BeginConnect builds it). The token is
	/// the one the player's last login gave; any other is refused (401). It opens with "0{sid, pingInterval...}" and "40",
	/// answers each ping "2" with "3" and takes the events "chat message" {n, c} (the global room), "chat group" {r, c: {n, c}},
	/// "chat single" {t: account id, c: {n, c}}, "joinroom" and "leaveroom" (a room name). A line goes out as the event
	/// "public" (to every connection in the room) or "private" (to the account's connections), whose data is the JSON text
	/// {"r": room (private: the sender's account id), "f": sender's account id, "t": time in ms, "c": {"n": name, "c": text}}.
	/// The game's own changes come as the event "notice" (Notice). When an account connects with a newer login, its older
	/// connection gets the error "409" and is ended.
	/// </summary>
	public class ChatService : IDisposable
	{
		public const string PATH = "/socket.io/";

		private const string GLOBAL_ROOM = "moba";			// JServerManager.GAMENAME: the room of "chat message"
		private const int PING_INTERVAL = 25000;			// ms the client may stay silent before it pings
		private const int PING_TIMEOUT = 60000;				// ms more before a silent connection is ended
		private const int MAX_WAITING_PACKETS = 100;		// packets waiting to go out on one connection
		private const int MAX_PACKET_LENGTH = 64 * 1024;	// bytes of one packet from a client
		private const int CLOSE_TIME = 2000;				// ms the client is given to close after the server ends

		private class Connection
		{
			public string Sid;
			public string Token;
			public string AccountID;
			public string Name;
			public WebSocket Socket;
			public Channel<string> Outgoing;
			public CancellationTokenSource Closing;
			public HashSet<string> Rooms = new HashSet<string>();
		}

		private readonly GameServices m_Services;
		private readonly List<Connection> m_Connections = new List<Connection>();
		private readonly List<Task> m_Running = new List<Task>();
		private readonly CancellationTokenSource m_Stopping = new CancellationTokenSource();

		public ChatService(GameServices services)
		{
			m_Services = services;
		}

		/// <summary>
		/// Takes the WebSocket request of one client and serves it in the background until it ends.
		/// </summary>
		public void Accept(HttpListenerContext context)
		{
			Dictionary<string, string> query = _ParseQuery(context.Request.RawUrl);
			string token = _Get(query, "token");
			string accountID = m_Services.FindAccountID(token);
			if (accountID == null || m_Stopping.IsCancellationRequested)
			{
				context.Response.StatusCode = 401;
				context.Response.Close();
				return;
			}

			Connection connection = new Connection();
			connection.Sid = Guid.NewGuid().ToString("N");
			connection.Token = token;
			connection.AccountID = accountID;
			connection.Name = _Get(query, "displayName");
			connection.Outgoing = Channel.CreateBounded<string>(new BoundedChannelOptions(MAX_WAITING_PACKETS) { SingleReader = true });
			connection.Closing = CancellationTokenSource.CreateLinkedTokenSource(m_Stopping.Token);

			lock (m_Running)
			{
				m_Running.RemoveAll(task => task.IsCompleted);
				m_Running.Add(_ServeAsync(context, connection));
			}
		}

		/// <summary>
		/// Ends every connection and refuses new ones.
		/// </summary>
		public void Dispose()
		{
			if (m_Stopping.IsCancellationRequested)
			{
				return;
			}

			m_Stopping.Cancel();
			Task[] running;
			lock (m_Running)
			{
				running = m_Running.ToArray();
			}
			Task.WaitAll(running, CLOSE_TIME);
		}

		#region Connection
		private async Task _ServeAsync(HttpListenerContext context, Connection connection)
		{
			try
			{
				HttpListenerWebSocketContext webSocket = await context.AcceptWebSocketAsync(null);
				connection.Socket = webSocket.WebSocket;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[GameServer] " + context.Request.Url + ": " + e.Message);
				context.Response.Abort();
				connection.Closing.Dispose();
				return;
			}

			JsonObject handshake = new JsonObject();
			handshake["sid"] = connection.Sid;
			handshake["upgrades"] = new JsonArray();
			handshake["pingInterval"] = PING_INTERVAL;
			handshake["pingTimeout"] = PING_TIMEOUT;
			_Send(connection, "0" + handshake.ToJsonString(GameServices.JsonOptions));
			_Send(connection, "40");

			// A newer login of the account ends its older connections; the same login's older one (a reconnect) just ends
			List<Connection> older = new List<Connection>();
			lock (m_Connections)
			{
				older.AddRange(m_Connections.FindAll(other => other.AccountID == connection.AccountID));
				m_Connections.RemoveAll(other => other.AccountID == connection.AccountID);
				m_Connections.Add(connection);
			}
			foreach (Connection other in older)
			{
				if (other.Token != connection.Token)
				{
					_Send(other, "44" + JsonValue.Create("409 The account logged in elsewhere").ToJsonString());
				}
				_End(other);
			}

			Task sending = _SendAsync(connection);
			try
			{
				await _ReceiveAsync(connection);
			}
			catch (Exception)
			{
				// dropped, silent too long or stopped
			}
			finally
			{
				lock (m_Connections)
				{
					m_Connections.Remove(connection);
				}
				connection.Outgoing.Writer.TryComplete();
				connection.Closing.Cancel();
				await sending;
				connection.Socket.Abort();
				connection.Socket.Dispose();
				connection.Closing.Dispose();
			}
		}

		private async Task _ReceiveAsync(Connection connection)
		{
			WebSocket socket = connection.Socket;
			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			using (CancellationTokenSource silence = CancellationTokenSource.CreateLinkedTokenSource(connection.Closing.Token))
			{
				while (socket.State == WebSocketState.Open)
				{
					silence.CancelAfter(PING_INTERVAL + PING_TIMEOUT);
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), silence.Token);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						return;
					}
					message.Write(buffer, 0, result.Count);
					if (message.Length > MAX_PACKET_LENGTH)
					{
						return;
					}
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

					switch (packet[0])
					{
						case '1':	// close
							return;
						case '2':	// ping
							_Send(connection, "3" + packet.Substring(1));
							break;
						case '4':	// message: a socket.io packet
							if (packet.StartsWith("41"))
							{
								return;
							}
							if (packet.StartsWith("42"))
							{
								_OnEvent(connection, packet.Substring(2));
							}
							break;
					}
				}
			}
		}

		// Sends what waits for the connection until it ends; once its writer is complete, closes it
		private async Task _SendAsync(Connection connection)
		{
			ChannelReader<string> outgoing = connection.Outgoing.Reader;
			CancellationToken closing = connection.Closing.Token;
			try
			{
				while (await outgoing.WaitToReadAsync(closing))
				{
					string packet;
					while (outgoing.TryRead(out packet))
					{
						byte[] bytes = Encoding.UTF8.GetBytes(packet);
						await connection.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, closing);
					}
				}

				await connection.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, closing);
				connection.Closing.CancelAfter(CLOSE_TIME);
			}
			catch (Exception)
			{
				connection.Closing.Cancel();
			}
		}

		private void _Send(Connection connection, string packet)
		{
			// A client that does not read what it is sent is ended (once ending, a connection takes no more)
			if (!connection.Outgoing.Writer.TryWrite(packet) && connection.Outgoing.Reader.Count >= MAX_WAITING_PACKETS)
			{
				try
				{
					connection.Closing.Cancel();
				}
				catch (ObjectDisposedException)
				{
					// it has ended meanwhile
				}
			}
		}

		// Ends the connection once what waits for it is sent ("41": the server disconnects it)
		private void _End(Connection connection)
		{
			_Send(connection, "41");
			connection.Outgoing.Writer.TryComplete();
		}
		#endregion

		#region Events
		// text: the event's ["name", data]
		private void _OnEvent(Connection connection, string text)
		{
			JsonArray args;
			try
			{
				args = JsonNode.Parse(text) as JsonArray;
			}
			catch (JsonException)
			{
				return;
			}
			if (args == null || args.Count < 2 || !(args[0] is JsonValue))
			{
				return;
			}

			string name = args[0].ToString();
			JsonObject data = args[1] as JsonObject;
			switch (name)
			{
				case "chat message":	// {n, c}
					_Relay("public", GLOBAL_ROOM, connection, data, other => true);
					break;
				case "chat group":		// {r: room, c: {n, c}}
					{
						string room = data?["r"]?.ToString() ?? string.Empty;
						_Relay("public", room, connection, data?["c"] as JsonObject, other => other.Rooms.Contains(room));
					}
					break;
				case "chat single":		// {t: account id, c: {n, c}}
					{
						string target = data?["t"]?.ToString() ?? string.Empty;
						_Relay("private", connection.AccountID, connection, data?["c"] as JsonObject, other => other.AccountID == target);
					}
					break;
				case "joinroom":
					lock (m_Connections)
					{
						connection.Rooms.Add(args[1].ToString());
					}
					break;
				case "leaveroom":
					lock (m_Connections)
					{
						connection.Rooms.Remove(args[1].ToString());
					}
					break;
			}
		}

		// Sends the line of content {n, c} to each connection that isTo picks
		private void _Relay(string ev, string room, Connection from, JsonObject content, Predicate<Connection> isTo)
		{
			if (content == null || room == string.Empty)
			{
				return;
			}

			JsonObject c = new JsonObject();
			c["n"] = content["n"]?.ToString() ?? from.Name;
			c["c"] = content["c"]?.ToString() ?? string.Empty;
			JsonObject line = new JsonObject();
			line["r"] = room;
			line["f"] = from.AccountID;
			line["t"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			line["c"] = c;
			_Push(ev, line, isTo);
		}

		/// <summary>
		/// Pushes the event "notice" {"r": room, "t": time in ms, "c": content} that JChatManager reads (a text: "newMessage",
		/// "ug", "ug_" and account ids, "gw_start", "gw_end"; or a typed {"t": "summonrarechar", "gwmatchbegin", "gwmatchend", ...})
		/// to the connections of the account ids, or (none) to those in the room (its name as JChatManager.JoinRoom takes it, e.g.
		/// "guild_" and the guild's id; null: the global room, every connection).
		/// </summary>
		public void Notice(string room, List<string> accountIDs, JsonNode content)
		{
			string name = (room == null) ? GLOBAL_ROOM : GLOBAL_ROOM + "." + room;
			JsonObject line = new JsonObject();
			line["r"] = name;
			line["t"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			line["c"] = content.DeepClone();
			_Push("notice", line, other => (accountIDs != null) ? accountIDs.Contains(other.AccountID) : (room == null || other.Rooms.Contains(name)));
		}

		// Sends the event whose data is the text of line to each connection that isTo picks
		private void _Push(string ev, JsonObject line, Predicate<Connection> isTo)
		{
			JsonArray packet = new JsonArray();
			packet.Add(ev);
			packet.Add(line.ToJsonString(GameServices.JsonOptions));
			string text = "42" + packet.ToJsonString(GameServices.JsonOptions);

			List<Connection> to;
			lock (m_Connections)
			{
				to = m_Connections.FindAll(isTo);
			}
			foreach (Connection connection in to)
			{
				_Send(connection, text);
			}
		}
		#endregion

		#region Helpers
		// The query of the URL; its values are unescaped but a '+' is kept (the client does not escape the token)
		private static Dictionary<string, string> _ParseQuery(string rawUrl)
		{
			Dictionary<string, string> query = new Dictionary<string, string>();
			int start = rawUrl.IndexOf('?');
			if (start < 0)
			{
				return query;
			}

			foreach (string pair in rawUrl.Substring(start + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int equal = pair.IndexOf('=');
				string key = (equal < 0) ? pair : pair.Substring(0, equal);
				string value = (equal < 0) ? string.Empty : pair.Substring(equal + 1);
				query[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
			}
			return query;
		}

		private static string _Get(Dictionary<string, string> query, string key)
		{
			return query.TryGetValue(key, out string value) ? value : string.Empty;
		}
		#endregion
	}
}
