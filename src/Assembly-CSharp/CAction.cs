/*
 * Holds one game command as an EAction opcode plus a 128-byte argument buffer, read and written
 * through typed methods that share one byte cursor, Offset. Writers and readers both move Offset
 * forward. A sender writes arguments in order, the cursor is set back to 0, and a reader then
 * pulls the same types in the same order. Instances come from a static pool of 1024: Create hands
 * out a free one, Return frees it, and Reset drops the pool so the next Create builds a new one.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using MOBA;

public class CAction
{
    /// <summary>
    /// Private, so instances without arguments are only built by InitPool.
    /// </summary>
    private CAction(EAction opCode) { this.OpCode = opCode; }
    public CAction(EAction opCode, params byte[] args)
    {
        this.OpCode = opCode;
        // CopyTo throws if more than 128 bytes are passed, and Offset is left at 0.
        args.CopyTo(m_argData, 0);
    }
    private static List<CAction> s_PoolInstance = null;

    public EAction OpCode{ get; private set;}
    public byte[] Args { get { return m_argData; } }
    /// <summary>
    /// Reports the cursor position, so it matches the number of bytes written only until Offset is
    /// moved back for reading.
    /// </summary>
    public byte DataLength { get { return Offset; }}
    private byte[] m_argData = new byte[128];
    /// <summary>
    /// Byte position of the next read or write; the NetBitWriter calls take it in bits, as Offset *
    /// 8.
    /// </summary>
    public byte Offset { get; set; }

    public void Write(byte data)
    {
        byte byteSize = 1; //Sizeof(byte)
        NetBitWriter.WriteByte(data, byteSize * 8, m_argData, Offset * 8);
        Offset += byteSize;
    }

    public void Write(ushort data)
    {
        byte byteSize = 2; //Sizeof(ushort)
        NetBitWriter.WriteUInt16(data, byteSize * 8, m_argData, Offset * 8);
        Offset += byteSize;
    }

    public void Write(short data)
    {
        byte byteSize = 2; //Sizeof(ushort)
        // The cast keeps the two's-complement bits: -1 is stored as 0xFFFF, and ReadInt16 casts it
        // back to -1.
        NetBitWriter.WriteUInt16((ushort)data, byteSize * 8, m_argData, Offset * 8);
        Offset += byteSize;
    }

    public void Write(uint data)
    {
        byte byteSize = 4; //Sizeof(uint)
        NetBitWriter.WriteUInt32(data, byteSize * 8, m_argData, Offset * 8);
        Offset += byteSize;
    }

    public void Write(float source)
    {
        SingleUIntUnion union;
        // Assigning the uint first makes the union definitely assigned; setting the float then
        // exposes its raw bits as a uint for the four-byte writer.
        union.UIntValue = 0;
        union.SingleValue = source;
        Write(union.UIntValue);
    }

    public byte ReadByte()
    {
        byte value;
        byte byteSize = 1;
        value = NetBitWriter.ReadByte(m_argData, byteSize * 8, Offset * 8);

        Offset += byteSize;
        return value;
    }

    public ushort ReadUInt16()
    {
        ushort value;
        byte byteSize = 2;
        value = NetBitWriter.ReadUInt16(m_argData, byteSize * 8, Offset * 8);

        Offset += byteSize;
        return value;
    }

    public short ReadInt16()
    {
        short value;
        byte byteSize = 2;
        value = (short)NetBitWriter.ReadUInt16(m_argData, byteSize * 8, Offset * 8); ;

        Offset += byteSize;
        return value;
    }

    public uint ReadUInt32()
    {
        uint value;
        byte byteSize = 4;
        value = NetBitWriter.ReadUInt32(m_argData, byteSize * 8, Offset * 8);

        Offset += byteSize;
        return value;
    }

    public float ReadFloat()
    {
        float value;
        byte byteSize = 4;
        // Reads the four bytes at Offset with BitConverter instead of NetBitWriter.
        value = BitConverter.ToSingle(m_argData, Offset);

        Offset += byteSize;
        return value;
    }

    //*** Pool ***
    public bool IsActive { get; private set; }

    /// <summary>
    /// IsActive true means free to hand out, so every newly built pooled instance starts free.
    /// </summary>
    private static void InitPool()
    {
        s_PoolInstance = new List<CAction>();
        for (int i = 0; i < 1024; ++i)
        {
            CAction pAction = new CAction(EAction.NONE);
            pAction.IsActive = true;
            s_PoolInstance.Add(pAction);
        }
    }

    public static void Reset()
    {
        // Instances already handed out are no longer tracked, and the next Create builds 1024 new
        // ones.
        s_PoolInstance = null;
    }

    public static CAction Create(EAction cmd)
    {
        if (s_PoolInstance == null)
            InitPool();

        for (int i = 0; i < s_PoolInstance.Count; ++i)
        {
            CAction pAction = s_PoolInstance[i];
            // Linear scan in which the first free instance wins.
            if (pAction.IsActive)
            {
                pAction.IsActive = false;
                pAction.OpCode = cmd;
                // Earlier argument bytes stay in the buffer and are overwritten as the new command
                // writes from position 0.
                pAction.Offset = 0;
                return pAction;
            }
        }

        // Reached when all 1024 instances are handed out at once.
        throw new Exception("[CAction] Pool Is Empty !");
    }

    public static void Return(CAction cmd)
    {
        // Only marks the instance free; its opcode and bytes stay until Create reuses it.
        cmd.IsActive = true;
    }
}
