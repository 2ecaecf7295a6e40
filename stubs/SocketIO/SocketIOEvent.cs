// Stands in for the socket.io Unity plugin: SocketIOEvent, one event received from the socket.io peer.
namespace SocketIO
{
	public class SocketIOEvent
	{
		public SocketIOEvent(string name, JSONObject data)
		{
			this.name = name;
			this.data = data;
		}

		public string name { get; private set; }

		/// <summary>The event's first argument, or null when it came without one.</summary>
		public JSONObject data { get; private set; }
	}
}
