using Lidgren.Network;

namespace JNetworkLayer
{
	/// <summary>
	/// Base of the game server's components (game room, chat, recorder, replay, profiler, master link).
	/// The server owns them, updates them every frame and hands them the messages it receives:
	/// connection approval, status changes, application data (after the header byte is read),
	/// latency updates, unconnected data, and the messages it sends (for the profiler).
	/// A component overrides only what it handles; the base accepts a connection and ignores the rest.
	/// </summary>
	public class BaseCompoment
	{
		public BaseCompoment()
		{
		}

		#region update
		/// <summary>
		/// Called once a frame by the owning server.
		/// </summary>
		public virtual void Update( float dt )
		{
		}
		#endregion update

		#region message
		/// <summary>
		/// A new connection asks to join. The hail message is not read yet.
		/// </summary>
		/// <returns>false to deny the connection.</returns>
		public virtual bool HandleApproveConnection( NetIncomingMessage msg )
		{
			return true;
		}

		/// <summary>
		/// Status of a connection has changed. The status byte is not read yet.
		/// </summary>
		public virtual void HandleConnectionStatusChange( NetIncomingMessage msg )
		{
		}

		/// <summary>
		/// Application data from a client. The header byte is already read.
		/// </summary>
		public virtual void HandleApplicationDataMessage( CommonMessageHeader header, NetIncomingMessage msg, string connectionID )
		{
		}

		/// <summary>
		/// Round trip time of a connection has been measured again. The latency is not read yet.
		/// </summary>
		public virtual void HandleConnectionLatencyUpdated( NetIncomingMessage msg )
		{
		}

		/// <summary>
		/// Data from an address that has no connection.
		/// </summary>
		public virtual void HandleApplicationUnconnectedDataMessage( NetIncomingMessage msg )
		{
		}

		/// <summary>
		/// A message the server is about to send. Its read position must be left as it was.
		/// </summary>
		public virtual void HandleSendMessage( NetOutgoingMessage msg )
		{
		}
		#endregion message
	}
}
