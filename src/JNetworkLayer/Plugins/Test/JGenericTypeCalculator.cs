/*
 * Maps a numeric Type to a calculator object that adds two values of that type; the map is built
 * on the first lookup. Callers receive Object and must cast it to the matching Calculator<T>
 * before calling Add.
 */
using System.Collections.Generic;
using System;

namespace JNetworkLayer
{
    class JGenericTypeCaculator
    {
        private static Dictionary<Type, Object> m_Mapping;

        public JGenericTypeCaculator()
        {
        }

        public static Object GetCalculator(Type type)
        {
            if (m_Mapping == null)
            {
                Init();
            }
            // Types without an entry, such as Int64, UInt64 or Decimal, return null.
            if (m_Mapping.ContainsKey(type)) return m_Mapping[type];
            return null;
        }

        private static void Init()
        {
            m_Mapping = new Dictionary<Type, object>();
            m_Mapping[typeof(Byte)] = new CalculatorByte();
            m_Mapping[typeof(SByte)] = new CalculatorSByte();
            m_Mapping[typeof(Int16)] = new CalculatorShort();
            m_Mapping[typeof(UInt16)] = new CalculatorUShort();
            m_Mapping[typeof(Int32)] = new CalculatorInt();
            m_Mapping[typeof(UInt32)] = new CalculatorUInt();
            m_Mapping[typeof(Single)] = new CalculatorFloat();
            m_Mapping[typeof(Double)] = new CalculatorDouble();
        }

        #region Internal class calculator
        /// <summary>
        /// Each subclass fixes T to one numeric type, so once the caller has cast the result of
        /// GetCalculator, Add takes and returns that type directly.
        /// </summary>
        public abstract class Calculator<T>
        {
            public abstract T Add(T a, T b);
        }

        public class CalculatorByte : Calculator<Byte>
        {
            public override byte Add(byte a, byte b)
            {
                // The sum is computed as int and cast back, wrapping modulo 256: 200 + 100 gives
                // 44.
                return (byte)(a + b);
            }
        }

        public class CalculatorSByte : Calculator<SByte>
        {
            public override sbyte Add(sbyte a, sbyte b)
            {
                // Wraps the same way within the signed range: 100 + 100 gives -56.
                return (sbyte)(a + b);
            }
        }

        public class CalculatorInt : Calculator<Int32>
        {
            public override int Add(int a, int b)
            {
                return a + b;
            }
        }

        public class CalculatorUInt : Calculator<UInt32>
        {
            public override uint Add(uint a, uint b)
            {
                return a + b;
            }
        }

        public class CalculatorShort : Calculator<Int16>
        {
            public override short Add(short a, short b)
            {
                return (short)(a + b);
            }
        }

        public class CalculatorUShort : Calculator<UInt16>
        {
            public override ushort Add(ushort a, ushort b)
            {
                // Wraps modulo 65536: 65535 + 1 gives 0.
                return (ushort)(a + b);
            }
        }

        public class CalculatorFloat : Calculator<Single>
        {
            public override float Add(float a, float b)
            {
                return a + b;
            }
        }

        public class CalculatorDouble : Calculator<Double>
        {
            public override Double Add(Double a, Double b)
            {
                return a + b;
            }
        }
        #endregion
    }
}
