// Stands in for the Lidgren.Network library, written from the game's calls: NetOutgoingMessage, a message the game writes and sends.
namespace Lidgren.Network
{
	/// <summary>
	/// A message to send, made by NetPeer.CreateMessage. Sending copies its bits, so one message may go to several
	/// connections (NetPeer.SendMessage with a list) and stays readable afterwards (Position, ReadByte, ...).
	/// </summary>
	public class NetOutgoingMessage : NetBuffer
	{
		internal NetOutgoingMessage()
		{
		}

		/// <summary>
		/// Runs the compression over the message; false when it failed (the message is then as before).
		/// </summary>
		public bool Compress(INetCompression compression)
		{
			if (compression == null)
			{
				return true;
			}
			return compression.Compress(this);
		}

		public override string ToString()
		{
			return "[NetOutgoingMessage " + LengthBytes + " bytes]";
		}
	}
}
