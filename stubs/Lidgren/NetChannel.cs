// Stands in for the Lidgren.Network library, written from the game's calls: NetChannel, the sequence channels the game names.
namespace Lidgren.Network
{
	/// <summary>
	/// Named sequence channels, passed as (int)NetChannel.X where a sequence channel is asked for.
	/// </summary>
	public enum NetChannel
	{
		Default = 0,
		Chat = 1,
	}
}
