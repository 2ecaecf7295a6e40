// Stands in for the Lidgren.Network library, written from the game's calls: NetBitWriter, the bit-level reads and writes on a byte array.
using System;

namespace Lidgren.Network
{
	/// <summary>
	/// Reads and writes values of 1 to 64 bits at any bit offset of a byte array.
	/// The array is a bit stream: bit n of the stream is bit (n % 8) of byte (n / 8), least significant first,
	/// and a value's least significant bit comes first. Bits around the written ones are left as they are.
	/// </summary>
	public static class NetBitWriter
	{
		public static byte ReadByte(byte[] fromBuffer, int numberOfBits, int readBitOffset)
		{
			_CheckBits(numberOfBits, 8);
			return (byte)ReadUInt64(fromBuffer, numberOfBits, readBitOffset);
		}

		public static ushort ReadUInt16(byte[] fromBuffer, int numberOfBits, int readBitOffset)
		{
			_CheckBits(numberOfBits, 16);
			return (ushort)ReadUInt64(fromBuffer, numberOfBits, readBitOffset);
		}

		public static uint ReadUInt32(byte[] fromBuffer, int numberOfBits, int readBitOffset)
		{
			_CheckBits(numberOfBits, 32);
			return (uint)ReadUInt64(fromBuffer, numberOfBits, readBitOffset);
		}

		public static ulong ReadUInt64(byte[] fromBuffer, int numberOfBits, int readBitOffset)
		{
			_CheckBits(numberOfBits, 64);
			_CheckRange(fromBuffer, numberOfBits, readBitOffset);

			ulong value = 0;
			int done = 0;
			int offset = readBitOffset;
			while (done < numberOfBits)
			{
				int bitInByte = offset & 7;
				int take = Math.Min(8 - bitInByte, numberOfBits - done);
				int part = (fromBuffer[offset >> 3] >> bitInByte) & ((1 << take) - 1);
				value |= (ulong)part << done;
				done += take;
				offset += take;
			}
			return value;
		}

		public static void WriteByte(byte source, int numberOfBits, byte[] destination, int destBitOffset)
		{
			_CheckBits(numberOfBits, 8);
			WriteUInt64(source, numberOfBits, destination, destBitOffset);
		}

		public static void WriteUInt16(ushort source, int numberOfBits, byte[] destination, int destBitOffset)
		{
			_CheckBits(numberOfBits, 16);
			WriteUInt64(source, numberOfBits, destination, destBitOffset);
		}

		public static void WriteUInt32(uint source, int numberOfBits, byte[] destination, int destBitOffset)
		{
			_CheckBits(numberOfBits, 32);
			WriteUInt64(source, numberOfBits, destination, destBitOffset);
		}

		public static void WriteUInt64(ulong source, int numberOfBits, byte[] destination, int destBitOffset)
		{
			_CheckBits(numberOfBits, 64);
			_CheckRange(destination, numberOfBits, destBitOffset);

			int done = 0;
			int offset = destBitOffset;
			while (done < numberOfBits)
			{
				int bitInByte = offset & 7;
				int take = Math.Min(8 - bitInByte, numberOfBits - done);
				int mask = ((1 << take) - 1) << bitInByte;
				int part = (int)((source >> done) << bitInByte) & mask;
				int index = offset >> 3;
				destination[index] = (byte)((destination[index] & ~mask) | part);
				done += take;
				offset += take;
			}
		}

		static void _CheckBits(int numberOfBits, int max)
		{
			if (numberOfBits < 0 || numberOfBits > max)
			{
				throw new ArgumentOutOfRangeException("numberOfBits", numberOfBits, "must be between 0 and " + max);
			}
		}

		static void _CheckRange(byte[] buffer, int numberOfBits, int bitOffset)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if (bitOffset < 0 || (long)bitOffset + numberOfBits > (long)buffer.Length * 8)
			{
				throw new ArgumentOutOfRangeException("bitOffset", bitOffset, "bits " + bitOffset + ".." + (bitOffset + numberOfBits) + " are outside a buffer of " + buffer.Length + " bytes");
			}
		}
	}
}
