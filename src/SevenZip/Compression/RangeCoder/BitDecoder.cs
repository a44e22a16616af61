namespace SevenZip.Compression.RangeCoder
{
    /// <summary>
    /// One adaptive bit: Prob is the chance of a 0 in 1/2048ths, starting at one half and moving
    /// 1/32 of the way towards each decoded value.
    /// </summary>
    struct BitDecoder
    {
        public const int kNumBitModelTotalBits = 11;
        public const uint kBitModelTotal = (1 << kNumBitModelTotalBits);
        const int kNumMoveBits = 5;

        uint Prob;

        public void Init() { Prob = kBitModelTotal >> 1; }

        public uint Decode(Decoder rangeDecoder)
        {
            uint newBound = (rangeDecoder.Range >> kNumBitModelTotalBits) * Prob;
            if (rangeDecoder.Code < newBound)
            {
                rangeDecoder.Range = newBound;
                Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
                rangeDecoder.Normalize();
                return 0;
            }
            else
            {
                rangeDecoder.Range -= newBound;
                rangeDecoder.Code -= newBound;
                Prob -= Prob >> kNumMoveBits;
                rangeDecoder.Normalize();
                return 1;
            }
        }
    }
}
