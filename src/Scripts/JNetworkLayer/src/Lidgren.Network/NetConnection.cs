#if UNITY_WP8
#endif

namespace Lidgren.Network
{
    public interface INetCompression
    {
        bool Compress(NetOutgoingMessage msg);
        bool Decompress(NetIncomingMessage msg);
    }

    public interface INetEncryption
    {
        bool Encrypt(NetOutgoingMessage msg);
        bool Decrypt(NetIncomingMessage msg);
    }
}
