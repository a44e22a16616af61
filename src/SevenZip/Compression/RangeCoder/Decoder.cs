namespace SevenZip.Compression.RangeCoder
{
    /// <summary>
    /// Range decoder state: Code holds the next 32 bits of the coded stream relative to the low end
    /// of Range. Init reads the 5 leading bytes (the first is always 0).
    /// </summary>
    class Decoder
    {
        public const uint kTopValue = (1 << 24);
        public uint Range;
        public uint Code;
        public System.IO.Stream Stream;

        public void Init(System.IO.Stream stream)
        {
            Stream = stream;

            Code = 0;
            Range = 0xFFFFFFFF;
            for (int i = 0; i < 5; i++)
                Code = (Code << 8) | (byte)Stream.ReadByte();
        }

        /// <summary>
        /// Shifts in one more byte whenever Range falls below 2^24, so 24 bits of precision remain.
        /// </summary>
        public void Normalize()
        {
            while (Range < kTopValue)
            {
                Code = (Code << 8) | (byte)Stream.ReadByte();
                Range <<= 8;
            }
        }
    }
}
