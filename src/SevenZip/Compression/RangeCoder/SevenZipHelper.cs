/*
 * Bit-tree decoding over a range decoder. A symbol of NumBitLevels bits is read one bit at a time,
 * each through the Models entry chosen by the bits read so far. Models is indexed like a binary
 * heap from 1, so an n-bit tree uses entries 1 to 2^n-1. Init has to run before decoding. The file
 * also defines two exceptions, one for bad data and one for bad parameters.
 */
namespace SevenZip.Compression.RangeCoder
{
    internal struct BitTreeDecoder
    {
        BitDecoder[] Models;
        int NumBitLevels;
 
        public BitTreeDecoder(int numBitLevels)
        {
            NumBitLevels = numBitLevels;
            Models = new BitDecoder[1 << numBitLevels];
        }
 
        public void Init()
        {
            for (uint i = 1; i < (1 << NumBitLevels); i++)
                Models[i].Init();
        }
 
        public uint Decode(Decoder rangeDecoder)
        {
            uint m = 1;
            for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
                m = (m << 1) + Models[m].Decode(rangeDecoder);
            // m gains one bit per level and ends in [2^n, 2^(n+1)); removing the leading 1 leaves
            // the symbol. For n=3 and bits 1,0,1, m goes 1, 3, 6, 13, and 13-8 gives 5.
            return m - ((uint)1 << NumBitLevels);
        }
 
        /// <summary>
        /// Walks the tree the same way, but the first bit decoded becomes the lowest bit of the
        /// result: bits 1,1,0 give 1|2|0 = 3.
        /// </summary>
        public uint ReverseDecode(Decoder rangeDecoder)
        {
            uint m = 1;
            uint symbol = 0;
            for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
            {
                uint bit = Models[m].Decode(rangeDecoder);
                m <<= 1;
                m += bit;
                symbol |= (bit << bitIndex);
            }
            return symbol;
        }

        /// <summary>
        /// Same reverse walk over a caller's shared array, reading the tree that starts at
        /// startIndex, so entry startIndex+m is used.
        /// </summary>
        public static uint ReverseDecode(BitDecoder[] Models, uint startIndex,
            Decoder rangeDecoder, int NumBitLevels)
        {
            uint m = 1;
            uint symbol = 0;
            for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
            {
                uint bit = Models[startIndex + m].Decode(rangeDecoder);
                m <<= 1;
                m += bit;
                symbol |= (bit << bitIndex);
            }
            return symbol;
        }
    }
}
namespace SevenZip
{
    class DataErrorException : System.ApplicationException
    {
        public DataErrorException() : base("Data Error") { }
    }

    class InvalidParamException : System.ApplicationException
    {
        public InvalidParamException() : base("Invalid Parameter") { }
    }
}
