// Stands in for the Lidgren.Network library, written from the game's calls: NoCompression, the compression that leaves data as it is.
namespace Lidgren.Network
{
	public class NoCompression : INetCompression
	{
		public bool Compress(NetOutgoingMessage msg)
		{
			return true;
		}

		public bool Decompress(NetIncomingMessage msg)
		{
			return true;
		}
	}
}
