using System;
using MOBA;

/// <summary>
/// One command of the player (select a point, a target, an owner, play a skill) with its arguments
/// packed in a byte buffer, as the network and the input controller read them back.
/// </summary>
public class CInputCommand
{
	#region Constant
	private const int MAX_ARGUMENT_LENGTH = 64;
	#endregion

	#region Variable
	private byte[] m_argData = new byte[MAX_ARGUMENT_LENGTH];
	private byte m_nDataLength;
	#endregion

	#region Constructor
	public CInputCommand(EInputCommand opCode)
	{
		OpCode = opCode;
		Offset = 0;
		m_nDataLength = 0;
	}
	#endregion

	#region Property
	public EInputCommand OpCode { get; private set; }

	/// <summary>
	/// Read/write position in the argument buffer
	/// </summary>
	public byte Offset { get; set; }

	/// <summary>
	/// Number of bytes written in the argument buffer
	/// </summary>
	public byte DataLength
	{
		get { return m_nDataLength; }
	}

	public byte[] Args
	{
		get { return m_argData; }
	}
	#endregion

	#region Write
	public void Write(byte data)
	{
		m_argData[Offset] = data;
		_Advance(1);
	}

	public void Write(ushort data)
	{
		m_argData[Offset] = (byte)(data & 0xFF);
		m_argData[Offset + 1] = (byte)((data >> 8) & 0xFF);
		_Advance(2);
	}

	public void Write(float data)
	{
		byte[] bytes = BitConverter.GetBytes(data);
		if (!BitConverter.IsLittleEndian)
		{
			Array.Reverse(bytes);
		}
		Buffer.BlockCopy(bytes, 0, m_argData, Offset, 4);
		_Advance(4);
	}
	#endregion

	#region Read
	public byte ReadByte()
	{
		byte value = m_argData[Offset];
		Offset += 1;
		return value;
	}

	public ushort ReadUInt16()
	{
		ushort value = (ushort)(m_argData[Offset] | (m_argData[Offset + 1] << 8));
		Offset += 2;
		return value;
	}

	public float ReadFloat()
	{
		byte[] bytes = new byte[4];
		Buffer.BlockCopy(m_argData, Offset, bytes, 0, 4);
		if (!BitConverter.IsLittleEndian)
		{
			Array.Reverse(bytes);
		}
		Offset += 4;
		return BitConverter.ToSingle(bytes, 0);
	}
	#endregion

	#region Private Method
	private void _Advance(byte byteSize)
	{
		Offset += byteSize;
		if (Offset > m_nDataLength)
		{
			m_nDataLength = Offset;
		}
	}
	#endregion
}
