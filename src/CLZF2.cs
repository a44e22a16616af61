/*
 * Compresses in one greedy pass. A hash of each three-byte window finds the last position with the
 * same hash, a confirmed match is extended up to 264 bytes, and the bytes between matches are
 * flushed as literal runs. Decompress walks the control bytes and copies literal runs and back
 * references into an array that Reserve grows. The stream carries no original length, so the
 * output size is only known after decoding.
 */
using System;
using System.IO;

/// <summary>
/// LZF compression of whole arrays, in the plain LZF stream layout (no header). A control byte
/// below 32 starts a run of ctrl+1 literal bytes; otherwise its top 3 bits hold the match length
/// minus 2 (7 means a length byte follows) and its low 5 bits with the next byte give the distance
/// back minus 1.
/// </summary>
public static class CLZF2
{
    private const int HLOG = 14;
    private const int HSIZE = 1 << HLOG;
    private const int MAX_LIT = 1 << 5;
    private const int MAX_OFF = 1 << 13;
    /// <summary>
    /// 264 is the longest match: len 264 gives l = 262, written as 7 in the control byte plus 255
    /// in the extra byte, the most a byte can hold.
    /// </summary>
    private const int MAX_REF = (1 << 8) + (1 << 3);

    public static byte[] Compress(byte[] inputBytes)
    {
        int length = inputBytes.Length;
        MemoryStream output = new MemoryStream(length / 2 + 16);
        int[] hashTable = new int[HSIZE];
        // -1 marks an empty slot, because 0 is a real input position.
        for (int i = 0; i < HSIZE; i++)
            hashTable[i] = -1;

        int ip = 0;
        int litStart = 0;
        // Hashing needs three bytes, so the last two bytes always go out through the final literal
        // flush.
        while (ip + 2 < length)
        {
            uint triple = (uint)((inputBytes[ip] << 16) | (inputBytes[ip + 1] << 8) | inputBytes[ip + 2]);
            int hash = (int)((triple * 2654435761u) >> (32 - HLOG));
            int reference = hashTable[hash];
            hashTable[hash] = ip;
            int off = ip - reference - 1;
            // Each slot keeps only one position and different triples can share a slot, so the
            // three bytes are compared before a match is taken; off < MAX_OFF keeps off >> 8
            // within the 5 low bits of the control byte.
            if (reference >= 0 && off < MAX_OFF
                && inputBytes[reference] == inputBytes[ip]
                && inputBytes[reference + 1] == inputBytes[ip + 1]
                && inputBytes[reference + 2] == inputBytes[ip + 2])
            {
                int maxLen = Math.Min(MAX_REF, length - ip);
                int len = 3;
                while (len < maxLen && inputBytes[reference + len] == inputBytes[ip + len])
                    len++;

                WriteLiterals(output, inputBytes, litStart, ip - litStart);
                int l = len - 2;
                if (l < 7)
                {
                    // Example: len 5 at off 300 gives l 3, so the control byte is (300 >> 8) + (3
                    // << 5) = 97 and the final byte is 300 & 255 = 44.
                    output.WriteByte((byte)((off >> 8) + (l << 5)));
                }
                else
                {
                    output.WriteByte((byte)((off >> 8) + (7 << 5)));
                    output.WriteByte((byte)(l - 7));
                }
                output.WriteByte((byte)off);
                ip += len;
                litStart = ip;
            }
            else
            {
                ip++;
            }
        }
        WriteLiterals(output, inputBytes, litStart, length - litStart);
        return output.ToArray();
    }

    /// <summary>
    /// Splits a stretch into runs of at most 32 bytes, each led by run - 1, so a 70-byte stretch
    /// becomes runs of 32, 32 and 6.
    /// </summary>
    private static void WriteLiterals(MemoryStream output, byte[] inputBytes, int start, int count)
    {
        while (count > 0)
        {
            int run = Math.Min(count, MAX_LIT);
            output.WriteByte((byte)(run - 1));
            output.Write(inputBytes, start, run);
            start += run;
            count -= run;
        }
    }

    /// <summary>
    /// Throws InvalidDataException when a run or a back reference reaches outside the data.
    /// </summary>
    public static byte[] Decompress(byte[] inputBytes)
    {
        int length = inputBytes.Length;
        byte[] output = new byte[Math.Max(16, length * 2)];
        int ip = 0;
        int op = 0;
        while (ip < length)
        {
            int ctrl = inputBytes[ip++];
            if (ctrl < MAX_LIT)
            {
                int run = ctrl + 1;
                if (ip + run > length)
                    throw new InvalidDataException("LZF literal run past the end");
                output = Reserve(output, op + run);
                Buffer.BlockCopy(inputBytes, ip, output, op, run);
                ip += run;
                op += run;
            }
            else
            {
                int len = ctrl >> 5;
                if (len == 7)
                {
                    if (ip >= length)
                        throw new InvalidDataException("LZF data cut short");
                    len += inputBytes[ip++];
                }
                if (ip >= length)
                    throw new InvalidDataException("LZF data cut short");
                // Reverses the encoder: with control 97 and next byte 44 at op 1000, the distance
                // is (1 << 8) + 44 + 1 = 301, so the copy starts at 699.
                int reference = op - ((ctrl & 0x1f) << 8) - 1 - inputBytes[ip++];
                if (reference < 0)
                    throw new InvalidDataException("LZF reference before the start");
                len += 2;
                output = Reserve(output, op + len);
                // The copy goes byte by byte, so a reference that overlaps the bytes being written
                // repeats them; distance 1 with len 10 writes the previous byte ten times.
                for (int i = 0; i < len; i++)
                    output[op++] = output[reference++];
            }
        }
        byte[] result = new byte[op];
        Buffer.BlockCopy(output, 0, result, 0, op);
        return result;
    }

    private static byte[] Reserve(byte[] buffer, int size)
    {
        if (size <= buffer.Length)
            return buffer;
        byte[] bigger = new byte[Math.Max(size, buffer.Length * 2)];
        Buffer.BlockCopy(buffer, 0, bigger, 0, buffer.Length);
        return bigger;
    }
}
