/*
 * Tests that a JObjectState sent through Lidgren messages is rebuilt exactly on a receiving state.
 * State builds a state with one typed property for each value. A message the sender writes goes
 * through Bytes and Receive into an incoming message on the shared Peer, so no real connection is
 * opened. Delta sends carry only changed properties as a count, then an index and value for each
 * one. A change stays pending for a fixed number of sends, and reading an index the receiver does
 * not have throws.
 */
using System;
using System.Linq;
using JNetworkLayer;
using Lidgren.Network;
using Xunit;

namespace Game.Tests
{
	public class ObjectStateSyncTests
	{
		private static readonly NetPeer Peer = new NetPeer(new NetPeerConfiguration("COAV2"));

		// a state with one property a value, named p0, p1, ...
		private static JObjectState State(params object[] values)
		{
			JObjectState state = new JObjectState();
			for (int i = 0; i < values.Length; i++)
			{
				// The property type comes from the runtime type of each value, so (byte)200 gives
				// JObjectProperties<byte>; a null value would throw here at GetType.
				Type type = typeof(JObjectProperties<>).MakeGenericType(values[i].GetType());
				state.Register((JSerializeProperties)Activator.CreateInstance(type, "p" + i, values[i]));
			}
			return state;
		}

		private static byte[] Bytes(NetOutgoingMessage msg)
		{
			// Data is the message's whole buffer, which can be longer than what was written, so it
			// is cut to LengthBytes.
			return msg.Data.Take(msg.LengthBytes).ToArray();
		}

		// the other side gets the bytes as an incoming message, as JFPSServer.AddReplayData feeds recorded data
		private static NetIncomingMessage Receive(NetOutgoingMessage msg)
		{
			return Peer.CreateIncomingMessage(NetIncomingMessageType.Data, Bytes(msg));
		}

		private static byte[] FullSync(JObjectState state)
		{
			NetOutgoingMessage msg = Peer.CreateMessage();
			state.SerializeFullSync(msg);
			return Bytes(msg);
		}

		[Fact]
		public void FullSyncThenDeltaRebuildTheSendersStateBitForBit()
		{
			JObjectState sender = State((byte)200, true, (sbyte)-5, (short)-300, (ushort)60000, -70000, 4000000000u, -5000000000L, 9000000000UL, "héros", 1.25f);
			// The receiver holds the same types in the same order, because Deserialize matches
			// properties by index.
			JObjectState receiver = State((byte)0, false, (sbyte)0, (short)0, (ushort)0, 0, 0u, 0L, 0UL, "", 0f);

			NetOutgoingMessage full = Peer.CreateMessage();
			sender.SerializeFullSync(full);
			receiver.Deserialize(Receive(full), true);
			Assert.Equal(sender.m_Data.Select(p => p.GetObjectValue()), receiver.m_Data.Select(p => p.GetObjectValue()));
			// Re-serializing the receiver gives the very bytes the sender wrote, which shows the
			// values were copied bit for bit.
			Assert.Equal(Bytes(full), FullSync(receiver));

			// the first delta sends (and clears) what was set since creation
			sender.Serialize(Peer.CreateMessage());
			((JObjectProperties<int>)sender.FindProperty("p5")).SetValue(12);
			((JObjectProperties<string>)sender.FindProperty("p9")).SetValue("zéro");
			NetOutgoingMessage delta = Peer.CreateMessage();
			sender.Serialize(delta);

			// only the changed properties: their count, then index and value of each
			NetOutgoingMessage expected = Peer.CreateMessage();
			// Lidgren writes a byte as 8 bits and an int as 32 bits, and writes a string as its
			// UTF-8 byte count followed by the bytes, so "zéro" takes five bytes after the count.
			expected.Write((byte)2);
			expected.Write((byte)5);
			expected.Write(12);
			expected.Write((byte)9);
			expected.Write("zéro");
			Assert.Equal(Bytes(expected), Bytes(delta));

			receiver.Deserialize(Receive(delta), true);
			Assert.Equal(FullSync(sender), FullSync(receiver));
		}

		[Fact]
		public void AChangeIsSentForItsConfirmTurnsThenNoMore()
		{
			JObjectState state = State(1);
			((JObjectProperties<int>)state.FindProperty("p0")).SetValue(2);
			int sent = 0;
			// The cap of 10 ends the loop if IsStateChange never turns false; otherwise the loop
			// counts the sends until the change stops being pending.
			while (state.IsStateChange() && sent < 10)
			{
				state.Serialize(Peer.CreateMessage());
				sent++;
			}
			Assert.Equal(state.MaxConfirmTurn - 1, sent);
		}

		[Fact]
		public void ReadingAPropertyTheReaderLacksIsRejected()
		{
			NetOutgoingMessage msg = Peer.CreateMessage();
			State(7, "more").SerializeFullSync(msg);
			// The message carries properties 0 and 1, but State(0) has only p0, so reading index 1
			// throws.
			Exception missing = Assert.Throws<Exception>(() => State(0).Deserialize(Receive(msg), true));
			Assert.Contains("invalid property index", missing.Message);
		}
	}
}
