using UnityEngine;

using System.Net.Sockets;
using ClassLibrary;


public class CClientConfiguration 
{
	public CClientConfiguration()
	{}
}
