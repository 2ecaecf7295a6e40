// Stands in for the Lidgren.Network library, written from the game's calls: NetDeliveryMethod, how a message travels.
namespace Lidgren.Network
{
	/// <summary>
	/// - Unreliable: a plain datagram; may be lost, doubled or come out of order.
	/// - UnreliableSequenced: may be lost; one older than the last received on its channel is dropped.
	/// - ReliableUnordered: resent until acknowledged, handed over once, as it comes.
	/// - ReliableSequenced: resent until acknowledged; one older than the last handed over on its channel is dropped.
	/// - ReliableOrdered: resent until acknowledged, handed over once, in the order sent on its channel.
	/// Each method has its own sequence channels (0 to 31).
	/// </summary>
	public enum NetDeliveryMethod : byte
	{
		Unknown = 0,
		Unreliable = 1,
		UnreliableSequenced = 2,
		ReliableUnordered = 3,
		ReliableSequenced = 4,
		ReliableOrdered = 5,
	}
}
