/*
 * An empty class with only a parameterless constructor and no state.
 */
using UnityEngine;

using System.Net.Sockets;


public class CClientConfiguration 
{
	public CClientConfiguration()
	{}
}
