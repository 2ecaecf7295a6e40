/*
 * Declares the server-side sync layer type, which has no members.
 */
using System.Net.Sockets;

public class CSyncLayerServer
{
}
