namespace Intel.DAL.Common.BinaryUtilities
{
    #region BitData

    /// <summary>
    /// A sequence of bits; bit 0 is the first bit shifted.
    /// </summary>
    public class BitData
    {
        private readonly bool[] m_abBits;

        /// <summary>
        /// u32BitCount bits, taken from the low bits of u64Value; bits past the 64th are 0.
        /// </summary>
        public BitData(uint u32BitCount, ulong u64Value)
        {
            m_abBits = new bool[u32BitCount];
            for (int i = 0; i < m_abBits.Length && i < 64; i++)
            {
                m_abBits[i] = ((u64Value >> i) & 1) != 0;
            }
        }

        public uint BitCount => (uint)m_abBits.Length;

        public bool this[uint u32Index]
        {
            get { return m_abBits[u32Index]; }
            set { m_abBits[u32Index] = value; }
        }

        /// <summary>
        /// The value of the low 64 bits.
        /// </summary>
        public ulong ToUInt64()
        {
            ulong u64Value = 0;
            for (int i = System.Math.Min(m_abBits.Length, 64) - 1; i >= 0; i--)
            {
                u64Value = (u64Value << 1) | (m_abBits[i] ? 1UL : 0UL);
            }
            return u64Value;
        }
    }

    #endregion
}
