/*
 * Declares the client-side sync layer type, which has no members.
 */
using System.Net.Sockets;
using UnityEngine;

public class CSyncLayerClient
{
}
