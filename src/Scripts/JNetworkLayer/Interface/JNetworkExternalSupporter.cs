/*
 * Support hooks for extra network value types, covering a support check, byte tag mapping, and
 * writing and reading by tag.
 */
using System;
using Lidgren.Network;

namespace JNetworkLayer
{
	public interface JExternalFunction
	{
		bool IsExternalTypeSupport (Type type);
		void WriteExternalType (NetOutgoingMessage msg, Type type, System.Object value);
		System.Object ReadExternalType (NetIncomingMessage ms, byte type, System.Object CurrentValue);
		byte MappingExternalType (Type type);
	}
}
