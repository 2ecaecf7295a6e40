// Stands in for the Lidgren.Network library, written from the game's calls: NetReceiverChannel, the receiving side of one delivery method and sequence channel.
using System.Collections.Generic;

namespace Lidgren.Network
{
	/// <summary>
	/// Decides which received messages of one (delivery method, sequence channel) are handed over, and when:
	/// duplicates and late sequenced messages are dropped, ordered ones wait for the gaps before them. Used under the peer's lock.
	/// </summary>
	internal class NetReceiverChannel
	{
		readonly NetDeliveryMethod m_method;
		uint m_expected;											// every sequence number below it was handed over (or skipped, when sequenced)
		readonly HashSet<uint> m_receivedAhead = new HashSet<uint>();						// ReliableUnordered: handed over above m_expected
		readonly Dictionary<uint, NetIncomingMessage> m_withheld = new Dictionary<uint, NetIncomingMessage>();	// ReliableOrdered: waiting for a gap

		public NetReceiverChannel(NetDeliveryMethod method)
		{
			m_method = method;
		}

		/// <summary>
		/// Adds to released the messages that are handed over now; false when the message is dropped.
		/// </summary>
		public bool Receive(uint sequence, NetIncomingMessage msg, List<NetIncomingMessage> released)
		{
			switch (m_method)
			{
				case NetDeliveryMethod.Unreliable:
					released.Add(msg);
					return true;

				case NetDeliveryMethod.UnreliableSequenced:
				case NetDeliveryMethod.ReliableSequenced:
					if (sequence < m_expected)
					{
						return false;
					}
					m_expected = sequence + 1;
					released.Add(msg);
					return true;

				case NetDeliveryMethod.ReliableUnordered:
					if (sequence < m_expected || m_receivedAhead.Contains(sequence))
					{
						return false;
					}
					if (sequence == m_expected)
					{
						m_expected++;
						while (m_receivedAhead.Remove(m_expected))
						{
							m_expected++;
						}
					}
					else
					{
						m_receivedAhead.Add(sequence);
					}
					released.Add(msg);
					return true;

				case NetDeliveryMethod.ReliableOrdered:
					if (sequence < m_expected || m_withheld.ContainsKey(sequence))
					{
						return false;
					}
					if (sequence != m_expected)
					{
						m_withheld[sequence] = msg;
						return true;
					}
					released.Add(msg);
					m_expected++;
					NetIncomingMessage next;
					while (m_withheld.TryGetValue(m_expected, out next))
					{
						m_withheld.Remove(m_expected);
						released.Add(next);
						m_expected++;
					}
					return true;
			}
			return false;
		}
	}
}
