/*
 * Represents one lockstep game action: a 16-bit type code plus a list of boxed integer or string
 * arguments, written to and read from Lidgren messages. Each argument goes out as a one-byte type
 * tag followed by its value, and reading uses that tag to pick the matching read call, so _Write
 * and _Read must stay in step. Instances are pooled, and Reset returns one to an empty state with
 * type -1.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace JNetworkLayer
{
    public class JAction : JPoolableObject
    {
        public JAction()
        {
            //for prepare action and not send
            Args = new List<Object>();
        }

        public JAction(short type)
        {
            Type = type;
            Args = new List<Object>();
        }

        public short Type { get; private set; }
        /// <summary>
        /// Stored and written as a single byte, so more than 255 arguments wrap; for example, 256
        /// becomes 0.
        /// </summary>
        public byte ArgsCount { get; private set; }
        public List<Object> Args { get; private set; }

        public void SetType(short type)
        {
            Type = type;
        }

        /// <summary>
        /// Accepts only the exact runtime types byte, short, ushort, int, uint, long, ulong and
        /// string; sbyte, float, bool and anything else throw. A null argument fails earlier, on
        /// GetType.
        /// </summary>
        public void AddArgument(Object obj)
        {
            if (!_IsSupportedType(obj))
            {
                throw new System.Exception("JAction.AddArgument - don't supported type");
            }
            Args.Add(obj);
            ArgsCount = (byte)Args.Count;
        }

        /// <summary>
        /// Wire layout: Int16 type, byte argument count, then one tagged value per argument.
        /// </summary>
        public virtual void Serialize(NetOutgoingMessage ms)
        {
            ms.Write(Type);
            ms.Write(ArgsCount);
            for (int i = 0; i < ArgsCount; i++)
            {
                _Write(ms, Args[i]);
            }
        }

        /// <summary>
        /// Clears earlier arguments before reading, so a reused pooled instance holds only the new
        /// data. An unknown tag makes _Read return null, which aborts with an exception and leaves
        /// the arguments read so far in Args.
        /// </summary>
        public virtual void DeSerialize(NetIncomingMessage ms)
        {
            Type = ms.ReadInt16();
            ArgsCount = ms.ReadByte();
            Args.Clear();
            for (int i = 0; i < ArgsCount; i++)
            {
                Object obj = _Read(ms);
                if (obj == null)
                {
                    throw new System.Exception("JAction.DeSerialize - Data Wrong Format");
                }
                Args.Add(obj);
            }
        }

        public virtual void Execute()
        {
        }

        #region Internal Method
        private void _Write(NetOutgoingMessage ms, Object value)
        {
            // Compares exact types rather than assignability, matching _IsSupportedType. A value
            // of any other type writes nothing.
            if (value.GetType() == typeof(System.Byte))
            {
                ms.Write((byte)JActionDataType.JByte);
                ms.Write((byte)value);
            }
            else if (value.GetType() == typeof(System.Int16))
            {
                ms.Write((byte)JActionDataType.JShort);
                ms.Write((short)value);
            }
            else if (value.GetType() == typeof(System.UInt16))
            {
                ms.Write((byte)JActionDataType.JUShort);
                ms.Write((ushort)value);
            }
            else if (value.GetType() == typeof(System.Int32))
            {
                ms.Write((byte)JActionDataType.JInt);
                ms.Write((int)value);
            }
            else if (value.GetType() == typeof(System.UInt32))
            {
                ms.Write((byte)JActionDataType.JUInt);
                ms.Write((uint)value);
            }
            else if (value.GetType() == typeof(System.Int64))
            {
                ms.Write((byte)JActionDataType.JLong);
                ms.Write((Int64)value);
            }
            else if (value.GetType() == typeof(System.UInt64))
            {
                ms.Write((byte)JActionDataType.JULong);
                ms.Write((UInt64)value);
            }
            else if (value.GetType() == typeof(System.String))
            {
                ms.Write((byte)JActionDataType.JString);
                ms.Write((String)value);
            }
        }
        private Object _Read(NetIncomingMessage ms)
        {
            // The tag byte is consumed even when it is unknown, so after a failed read the stream
            // position is already past the tag.
            byte type = ms.ReadByte();
            JActionDataType t = (JActionDataType)type;
            switch (t)
            {
                case JActionDataType.JByte:
                    return ms.ReadByte();
                case JActionDataType.JShort:
                    return ms.ReadInt16();
                case JActionDataType.JUShort:
                    return ms.ReadUInt16();
                case JActionDataType.JInt:
                    return ms.ReadInt32();
                case JActionDataType.JUInt:
                    return ms.ReadUInt32();
                case JActionDataType.JLong:
                    return ms.ReadInt64();
                case JActionDataType.JULong:
                    return ms.ReadUInt64();
                case JActionDataType.JString:
                    return ms.ReadString();
            }
            return null;
        }

        private bool _IsSupportedType(Object val)
        {
            Type type = val.GetType();
            return (type == typeof(System.Byte) ||
                type == typeof(System.Int16) ||
                type == typeof(System.UInt16) ||
                type == typeof(System.Int32) ||
                type == typeof(System.UInt32) ||
                type == typeof(System.Int64) ||
                type == typeof(System.UInt64) ||
                type == typeof(System.String));
        }

        public override void Recycle(params object[] args)
        {
            base.Recycle(args);
        }

        public override void Reset()
        {
            // -1 marks an action with no type assigned.
            Type = -1;
            Args.Clear();
            ArgsCount = 0;
            base.Reset();
        }

        #endregion
    }
}
