// Stands in for the Lidgren.Network library, written from the game's calls: NetSenderChannel, the sending side of one delivery method and sequence channel.
using System.Collections.Generic;

namespace Lidgren.Network
{
	/// <summary>
	/// Numbers the messages of one (delivery method, sequence channel) and, for the reliable methods,
	/// keeps each sent datagram until its ack comes, to send it again. Used under the peer's lock.
	/// </summary>
	internal class NetSenderChannel
	{
		internal class PendingMessage
		{
			public uint m_sequence;
			public byte[] m_packet;
			public double m_lastSent;
			public bool m_holeResent;
		}

		readonly NetDeliveryMethod m_method;
		uint m_nextSequence;
		readonly SortedDictionary<uint, PendingMessage> m_unacked = new SortedDictionary<uint, PendingMessage>();

		public NetSenderChannel(NetDeliveryMethod method)
		{
			m_method = method;
		}

		public bool IsReliable
		{
			get { return NetConnection.IsReliable(m_method); }
		}

		public int UnackedCount
		{
			get { return m_unacked.Count; }
		}

		public uint NextSequence()
		{
			return m_nextSequence++;
		}

		public void AddPending(uint sequence, byte[] packet, double now)
		{
			PendingMessage pending = new PendingMessage();
			pending.m_sequence = sequence;
			pending.m_packet = packet;
			pending.m_lastSent = now;
			m_unacked[sequence] = pending;
		}

		/// <summary>
		/// Drops the acknowledged message. Older ones still waiting that were last sent before it
		/// are missing at the other end: they go into holes (each once until its next ack or resend).
		/// </summary>
		public void Acknowledge(uint sequence, List<PendingMessage> holes)
		{
			PendingMessage acked;
			if (!m_unacked.TryGetValue(sequence, out acked))
			{
				return;
			}
			m_unacked.Remove(sequence);
			foreach (KeyValuePair<uint, PendingMessage> pair in m_unacked)
			{
				if (pair.Key >= sequence)
				{
					break;
				}
				PendingMessage pending = pair.Value;
				if (!pending.m_holeResent && pending.m_lastSent < acked.m_lastSent)
				{
					pending.m_holeResent = true;
					holes.Add(pending);
				}
			}
		}

		/// <summary>
		/// Messages whose ack is later than resendDelay.
		/// </summary>
		public void CollectDue(double now, double resendDelay, List<PendingMessage> due)
		{
			foreach (PendingMessage pending in m_unacked.Values)
			{
				if (now - pending.m_lastSent >= resendDelay)
				{
					due.Add(pending);
				}
			}
		}

		public void Clear()
		{
			m_unacked.Clear();
		}
	}
}
