/*
 * Peer lifecycle states, from not running through shutdown requested.
 */
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Lidgren.Network
{
	public enum NetPeerStatus
	{
		NotRunning,
		Starting,
		Running,
		ShutdownRequested,
	}
}
