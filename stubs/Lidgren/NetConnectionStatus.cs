// Stands in for the Lidgren.Network library, written from the game's calls: NetConnectionStatus, the steps of a connection.
namespace Lidgren.Network
{
	/// <summary>
	/// Client: InitiatedConnect -> Connected -> Disconnected.
	/// Server: RespondedAwaitingApproval (when approval is enabled) -> RespondedConnect -> Connected -> Disconnected.
	/// </summary>
	public enum NetConnectionStatus : byte
	{
		None,
		InitiatedConnect,
		RespondedAwaitingApproval,
		RespondedConnect,
		Connected,
		Disconnecting,
		Disconnected,
	}
}
