// Stands in for the Lidgren.Network library, written from the game's calls: NetPacketType, the first byte of each datagram between peers.
namespace Lidgren.Network
{
	/// <summary>
	/// Datagram layouts (after the type byte; strings and integers as NetBuffer writes them):
	/// - Connect: string app identifier, long sender unique identifier, variable-length hail length in bits, hail bytes.
	/// - ConnectResponse: long sender unique identifier.
	/// - ConnectionEstablished: nothing.
	/// - Disconnect: string reason.
	/// - Ping, Pong: byte ping number (a pong echoes it).
	/// - Message: byte delivery method, byte sequence channel, uint sequence number, variable-length payload length in bits, payload bytes.
	/// - Ack: byte delivery method, byte sequence channel, uint sequence number.
	/// - Unconnected: variable-length payload length in bits, payload bytes.
	/// </summary>
	internal enum NetPacketType : byte
	{
		/// <summary>
		/// Real Lidgren uses other type codes, so the two cannot interconnect.
		/// </summary>
		Connect = 1,
		ConnectResponse = 2,
		ConnectionEstablished = 3,
		Disconnect = 4,
		Ping = 5,
		Pong = 6,
		Message = 7,
		Ack = 8,
		Unconnected = 9,
	}
}
