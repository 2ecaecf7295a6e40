// Stands in for the Lidgren.Network library, written from the game's calls: NetIncomingMessageType, what a NetIncomingMessage is.
using System;

namespace Lidgren.Network
{
	/// <summary>
	/// Kinds of incoming messages; one bit each, so NetPeerConfiguration can keep the enabled ones in a mask.
	/// </summary>
	[Flags]
	public enum NetIncomingMessageType
	{
		Error = 0,
		StatusChanged = 1 << 0,
		UnconnectedData = 1 << 1,
		ConnectionApproval = 1 << 2,
		Data = 1 << 3,
		VerboseDebugMessage = 1 << 4,
		DebugMessage = 1 << 5,
		WarningMessage = 1 << 6,
		ErrorMessage = 1 << 7,
		ConnectionLatencyUpdated = 1 << 8,
	}
}
