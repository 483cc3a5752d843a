namespace PRIRORA.Security
{
    /// <summary>
    /// A guarded integer: kept in memory masked with a key of its own, so that the plain value
    /// (coins, gems...) cannot be found and changed by scanning the memory.
    /// </summary>
    public struct SecureInt
    {
        private static System.Random s_random = new System.Random();

        private int m_key;
        private int m_masked;

        public SecureInt(int value)
        {
            m_key = s_random.Next();
            m_masked = value ^ m_key;
        }

        public int Value
        {
            get { return m_masked ^ m_key; }
        }

        public static implicit operator int(SecureInt value)
        {
            return value.Value;
        }

        public static implicit operator SecureInt(int value)
        {
            return new SecureInt(value);
        }
    }
}
