namespace JCore
{
	/// <summary>
	/// 32 bits packed in one uint, read and written by ranges of bits (used to pack a Vector3 for the network).
	/// </summary>
	public class JBitSet32
	{
		#region Data Member
		private uint m_Value;
		#endregion

		#region Property
		public uint Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Write value into bits [fromBit..toBit] (both included). Bits of value above the range are dropped.
		/// </summary>
		public void SetValueOfBits(int fromBit, int toBit, uint value)
		{
			uint mask = _Mask(fromBit, toBit);
			m_Value = (m_Value & ~mask) | ((value << fromBit) & mask);
		}

		/// <summary>
		/// Read bits [fromBit..toBit] (both included) as a number.
		/// </summary>
		public uint GetValueOfBits(int fromBit, int toBit)
		{
			return (m_Value & _Mask(fromBit, toBit)) >> fromBit;
		}
		#endregion

		#region Private Methods
		private static uint _Mask(int fromBit, int toBit)
		{
			int count = toBit - fromBit + 1;
			uint bits = count >= 32 ? uint.MaxValue : (1u << count) - 1u;
			return bits << fromBit;
		}
		#endregion
	}
}
