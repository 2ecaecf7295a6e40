// Stands in for the Lidgren.Network library, written from the game's calls: NetPeerStatistics, the traffic counters of a peer.
using System.Text;
using System.Threading;

namespace Lidgren.Network
{
	/// <summary>
	/// Counted as it happens: a packet is a datagram, a message is what the game sent or was handed
	/// (one per recipient when sent to several).
	/// </summary>
	public class NetPeerStatistics
	{
		long m_sentPackets;
		long m_receivedPackets;
		long m_sentBytes;
		long m_receivedBytes;
		long m_sentMessages;
		long m_receivedMessages;
		long m_resentMessagesDueToDelay;
		long m_resentMessagesDueToHole;
		long m_droppedMessages;

		internal NetPeerStatistics()
		{
		}

		public long SentPackets { get { return Interlocked.Read(ref m_sentPackets); } }

		public long ReceivedPackets { get { return Interlocked.Read(ref m_receivedPackets); } }

		public long SentBytes { get { return Interlocked.Read(ref m_sentBytes); } }

		public long ReceivedBytes { get { return Interlocked.Read(ref m_receivedBytes); } }

		public long SentMessages { get { return Interlocked.Read(ref m_sentMessages); } }

		public long ReceivedMessages { get { return Interlocked.Read(ref m_receivedMessages); } }

		/// <summary>
		/// Reliable messages sent again, because no ack came in time or because a later one was acknowledged first.
		/// </summary>
		public long ResentMessages { get { return Interlocked.Read(ref m_resentMessagesDueToDelay) + Interlocked.Read(ref m_resentMessagesDueToHole); } }

		/// <summary>
		/// Received messages not handed over: duplicates and sequenced messages older than the last one.
		/// </summary>
		public long DroppedMessages { get { return Interlocked.Read(ref m_droppedMessages); } }

		internal void PacketSent(int bytes)
		{
			Interlocked.Increment(ref m_sentPackets);
			Interlocked.Add(ref m_sentBytes, bytes);
		}

		internal void PacketReceived(int bytes)
		{
			Interlocked.Increment(ref m_receivedPackets);
			Interlocked.Add(ref m_receivedBytes, bytes);
		}

		internal void MessageSent()
		{
			Interlocked.Increment(ref m_sentMessages);
		}

		internal void MessageReceived()
		{
			Interlocked.Increment(ref m_receivedMessages);
		}

		internal void MessageResent(MessageResendReason reason)
		{
			if (reason == MessageResendReason.Delay)
			{
				Interlocked.Increment(ref m_resentMessagesDueToDelay);
			}
			else
			{
				Interlocked.Increment(ref m_resentMessagesDueToHole);
			}
		}

		internal void MessageDropped()
		{
			Interlocked.Increment(ref m_droppedMessages);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Sent " + NetUtility.ToHumanReadable(SentBytes) + " in " + SentMessages + " messages in " + SentPackets + " packets");
			sb.AppendLine("Received " + NetUtility.ToHumanReadable(ReceivedBytes) + " in " + ReceivedMessages + " messages in " + ReceivedPackets + " packets");
			sb.AppendLine("Resent " + ResentMessages + " messages (" + Interlocked.Read(ref m_resentMessagesDueToDelay) + " by delay, " + Interlocked.Read(ref m_resentMessagesDueToHole) + " by hole)");
			sb.Append("Dropped " + DroppedMessages + " messages");
			return sb.ToString();
		}
	}
}
