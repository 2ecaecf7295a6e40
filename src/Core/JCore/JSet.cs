using System;

namespace JCore
{
	/// <summary>
	/// A set of flags by index (bit set) that grows as flags are set. An index never set reads false.
	/// Used to mark which properties of a JObjectState differ between two snapshots.
	/// </summary>
	public class JSet
	{
		#region Constant
		private const int BITS_PER_WORD = 32;
		#endregion

		#region Data Member
		private uint[] m_Words = new uint[1];
		#endregion

		#region Property
		public bool this[int index]
		{
			get
			{
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				int word = index / BITS_PER_WORD;
				if (word >= m_Words.Length)
				{
					return false;
				}
				return (m_Words[word] & (1u << (index % BITS_PER_WORD))) != 0;
			}
		}
		#endregion

		#region Public Methods
		public void Set(int index, bool value)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			int word = index / BITS_PER_WORD;
			if (word >= m_Words.Length)
			{
				if (!value)
				{
					return;
				}
				Array.Resize(ref m_Words, Math.Max(word + 1, m_Words.Length * 2));
			}

			uint mask = 1u << (index % BITS_PER_WORD);
			if (value)
			{
				m_Words[word] |= mask;
			}
			else
			{
				m_Words[word] &= ~mask;
			}
		}
		#endregion
	}
}
