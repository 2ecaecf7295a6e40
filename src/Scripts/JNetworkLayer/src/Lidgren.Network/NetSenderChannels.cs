/*
 * Outcome of a send, with explicit values where failure from not being connected is 0.
 */
namespace Lidgren.Network
{
	public enum NetSendResult
	{
		FailedNotConnected = 0,
		Sent = 1,
		Queued = 2,
		Dropped = 3,
	}
}
