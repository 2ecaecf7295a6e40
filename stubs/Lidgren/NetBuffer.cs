// Stands in for the Lidgren.Network library, written from the game's calls: NetBuffer, the bit stream that messages are written to and read from.
using System;
using System.Text;

namespace Lidgren.Network
{
	/// <summary>
	/// A growing bit stream. Writes append at LengthBits; reads go from Position (a bit index) on.
	/// Bits are packed least significant first (see NetBitWriter), so byte-aligned integers come out little-endian.
	/// - bool: 1 bit; byte/sbyte: 8; short/ushort: 16; int/uint and float (its IEEE bits): 32; long/ulong: 64.
	/// - string: its UTF-8 byte count as a variable-length integer, then the bytes (null is written as "").
	/// - variable-length integers: 7 bits a byte, low groups first, the high bit of each byte set while more follow.
	/// - byte[]: the bytes as they are, with no length.
	/// Reading past LengthBits throws.
	/// </summary>
	public class NetBuffer
	{
		const int c_overAllocateBytes = 4;

		protected byte[] m_data;
		protected int m_bitLength;
		protected int m_readPosition;

		public NetBuffer()
		{
			m_data = new byte[16];
		}

		#region Properties
		/// <summary>
		/// The bytes of the stream; it may be longer than LengthBytes.
		/// </summary>
		public byte[] Data
		{
			get { return m_data; }
			set { m_data = value ?? new byte[0]; }
		}

		public int LengthBits
		{
			get { return m_bitLength; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				_EnsureBufferSize(value);
				m_bitLength = value;
				if (m_readPosition > m_bitLength)
				{
					m_readPosition = m_bitLength;
				}
			}
		}

		public int LengthBytes
		{
			get { return (m_bitLength + 7) >> 3; }
		}

		/// <summary>
		/// The read position, in bits.
		/// </summary>
		public long Position
		{
			get { return m_readPosition; }
			set
			{
				if (value < 0 || value > m_bitLength)
				{
					throw new ArgumentOutOfRangeException("value", value, "position outside the " + m_bitLength + " bits of the message");
				}
				m_readPosition = (int)value;
			}
		}
		#endregion

		#region Write
		public void Write(bool value)
		{
			_WriteBits(value ? 1UL : 0UL, 1);
		}

		public void Write(byte source)
		{
			_WriteBits(source, 8);
		}

		/// <summary>
		/// Writes the low numberOfBits bits of source (1 to 8).
		/// </summary>
		public void Write(byte source, int numberOfBits)
		{
			if (numberOfBits < 1 || numberOfBits > 8)
			{
				throw new ArgumentOutOfRangeException("numberOfBits", numberOfBits, "must be between 1 and 8");
			}
			_WriteBits(source, numberOfBits);
		}

		public void Write(sbyte source)
		{
			_WriteBits((byte)source, 8);
		}

		public void Write(short source)
		{
			_WriteBits((ushort)source, 16);
		}

		public void Write(ushort source)
		{
			_WriteBits(source, 16);
		}

		public void Write(int source)
		{
			_WriteBits((uint)source, 32);
		}

		public void Write(uint source)
		{
			_WriteBits(source, 32);
		}

		public void Write(long source)
		{
			_WriteBits((ulong)source, 64);
		}

		public void Write(ulong source)
		{
			_WriteBits(source, 64);
		}

		public void Write(float source)
		{
			SingleUIntUnion union;
			union.UIntValue = 0;
			union.SingleValue = source;
			_WriteBits(union.UIntValue, 32);
		}

		public void Write(string source)
		{
			if (string.IsNullOrEmpty(source))
			{
				WriteVariableUInt32(0);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(source);
			WriteVariableUInt32((uint)bytes.Length);
			Write(bytes);
		}

		public void Write(byte[] source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			_WriteBytes(source, 0, source.Length);
		}

		/// <summary>
		/// Writes value 7 bits a byte; returns the number of bytes written (1 to 5).
		/// </summary>
		public int WriteVariableUInt32(uint value)
		{
			int count = 1;
			while (value >= 0x80)
			{
				_WriteBits((value & 0x7F) | 0x80, 8);
				value >>= 7;
				count++;
			}
			_WriteBits(value, 8);
			return count;
		}
		#endregion

		#region Read
		public bool ReadBoolean()
		{
			return _ReadBits(1) != 0;
		}

		public byte ReadByte()
		{
			return (byte)_ReadBits(8);
		}

		/// <summary>
		/// Reads numberOfBits bits (1 to 8) as written by Write(byte, numberOfBits).
		/// </summary>
		public byte ReadByte(int numberOfBits)
		{
			if (numberOfBits < 1 || numberOfBits > 8)
			{
				throw new ArgumentOutOfRangeException("numberOfBits", numberOfBits, "must be between 1 and 8");
			}
			return (byte)_ReadBits(numberOfBits);
		}

		public sbyte ReadSByte()
		{
			return (sbyte)(byte)_ReadBits(8);
		}

		public short ReadInt16()
		{
			return (short)(ushort)_ReadBits(16);
		}

		public ushort ReadUInt16()
		{
			return (ushort)_ReadBits(16);
		}

		public int ReadInt32()
		{
			return (int)(uint)_ReadBits(32);
		}

		public uint ReadUInt32()
		{
			return (uint)_ReadBits(32);
		}

		public long ReadInt64()
		{
			return (long)_ReadBits(64);
		}

		public ulong ReadUInt64()
		{
			return _ReadBits(64);
		}

		public float ReadFloat()
		{
			SingleUIntUnion union;
			union.SingleValue = 0;
			union.UIntValue = (uint)_ReadBits(32);
			return union.SingleValue;
		}

		public string ReadString()
		{
			int byteCount = (int)ReadVariableUInt32();
			if (byteCount == 0)
			{
				return string.Empty;
			}
			if ((long)byteCount * 8 > m_bitLength - m_readPosition)
			{
				throw new InvalidOperationException("ReadString: a string of " + byteCount + " bytes does not fit in the " + (m_bitLength - m_readPosition) + " bits left");
			}
			byte[] bytes = _ReadBytes(byteCount);
			return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
		}

		public uint ReadVariableUInt32()
		{
			uint value = 0;
			int shift = 0;
			while (true)
			{
				byte part = (byte)_ReadBits(8);
				if (shift == 28 && (part & 0x70) != 0)
				{
					throw new InvalidOperationException("ReadVariableUInt32: more than 32 bits");
				}
				value |= (uint)(part & 0x7F) << shift;
				if ((part & 0x80) == 0)
				{
					return value;
				}
				shift += 7;
				if (shift > 28)
				{
					throw new InvalidOperationException("ReadVariableUInt32: more than 5 bytes");
				}
			}
		}
		#endregion

		#region Internal
		internal void _WriteBits(ulong value, int numberOfBits)
		{
			int newLength = m_bitLength + numberOfBits;
			_EnsureBufferSize(newLength);
			NetBitWriter.WriteUInt64(value, numberOfBits, m_data, m_bitLength);
			m_bitLength = newLength;
		}

		internal void _WriteBytes(byte[] source, int offset, int count)
		{
			int newLength = m_bitLength + count * 8;
			_EnsureBufferSize(newLength);
			if ((m_bitLength & 7) == 0)
			{
				Buffer.BlockCopy(source, offset, m_data, m_bitLength >> 3, count);
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					NetBitWriter.WriteByte(source[offset + i], 8, m_data, m_bitLength + i * 8);
				}
			}
			m_bitLength = newLength;
		}

		internal ulong _ReadBits(int numberOfBits)
		{
			if (m_readPosition + numberOfBits > m_bitLength)
			{
				throw new InvalidOperationException("Reading " + numberOfBits + " bits at bit " + m_readPosition + " goes past the end of the message (" + m_bitLength + " bits)");
			}
			ulong value = NetBitWriter.ReadUInt64(m_data, numberOfBits, m_readPosition);
			m_readPosition += numberOfBits;
			return value;
		}

		internal byte[] _ReadBytes(int count)
		{
			if (m_readPosition + count * 8 > m_bitLength)
			{
				throw new InvalidOperationException("Reading " + count + " bytes at bit " + m_readPosition + " goes past the end of the message (" + m_bitLength + " bits)");
			}
			byte[] result = new byte[count];
			if ((m_readPosition & 7) == 0)
			{
				Buffer.BlockCopy(m_data, m_readPosition >> 3, result, 0, count);
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					result[i] = NetBitWriter.ReadByte(m_data, 8, m_readPosition + i * 8);
				}
			}
			m_readPosition += count * 8;
			return result;
		}

		/// <summary>
		/// Copies the written bits (LengthBytes bytes; the unused bits of the last byte are zero when written through this class).
		/// </summary>
		internal byte[] _CopyPayload()
		{
			byte[] result = new byte[LengthBytes];
			Buffer.BlockCopy(m_data, 0, result, 0, result.Length);
			return result;
		}

		internal void _SetPayload(byte[] data, int bitLength)
		{
			m_data = data;
			m_bitLength = 0;
			m_readPosition = 0;
			LengthBits = bitLength;
		}

		internal void _Reset()
		{
			m_bitLength = 0;
			m_readPosition = 0;
		}

		void _EnsureBufferSize(int numberOfBits)
		{
			int byteLength = (numberOfBits + 7) >> 3;
			if (m_data == null)
			{
				m_data = new byte[byteLength + c_overAllocateBytes];
				return;
			}
			if (m_data.Length < byteLength)
			{
				Array.Resize(ref m_data, Math.Max(byteLength + c_overAllocateBytes, m_data.Length * 2));
			}
		}
		#endregion
	}
}
