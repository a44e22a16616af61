/*
 * Packs a whole byte array into one self-describing LZMA blob and unpacks it again with
 * SharpCompress's LzmaStream. Compression encodes into a separate buffer first, because the
 * properties and length header must come before the compressed bytes. Decompression reads that
 * 13-byte header back, then pulls exactly the recorded length out of the decoder.
 */
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

/// <summary>
/// Whole-array LZMA in the .lzma layout: 5 bytes of coder properties, the uncompressed length as
/// 8 bytes little-endian, then the compressed stream.
/// </summary>
public static class LZMAtools
{
    public static byte[] CompressByteArrayToLZMAByteArray(byte[] inByteArray)
    {
        using (MemoryStream outStream = new MemoryStream())
        {
            byte[] packed;
            byte[] properties;
            using (MemoryStream body = new MemoryStream())
            {
                // Disposing the encoder ends the stream, so packed is taken only after this using
                // block closes; Properties is read while the encoder is still open.
                using (LzmaStream encoder = new LzmaStream(LzmaEncoderProperties.Default, false, body))
                {
                    encoder.Write(inByteArray, 0, inByteArray.Length);
                    properties = encoder.Properties;
                }
                packed = body.ToArray();
            }
            outStream.Write(properties, 0, 5);
            // Example: a 1000-byte input writes 1000 as eight bytes, so the result is 5 + 8 header
            // bytes followed by packed.
            outStream.Write(BitConverter.GetBytes((long)inByteArray.Length), 0, 8);
            outStream.Write(packed, 0, packed.Length);
            return outStream.ToArray();
        }
    }

    public static byte[] DecompressLZMAByteArrayToByteArray(byte[] inByteArray)
    {
        byte[] properties = new byte[5];
        Array.Copy(inByteArray, 0, properties, 0, 5);
        long outSize = BitConverter.ToInt64(inByteArray, 5);
        // The body starts at offset 13, which is 5 property bytes plus 8 length bytes; an input
        // shorter than that throws before any decoding.
        using (MemoryStream inStream = new MemoryStream(inByteArray, 13, inByteArray.Length - 13))
        using (LzmaStream decoder = new LzmaStream(properties, inStream, inByteArray.Length - 13, outSize))
        {
            byte[] result = new byte[outSize];
            int read = 0;
            // Read may return fewer bytes than asked for, so it loops until outSize bytes are
            // filled; a read of zero or less before then means the data ended early and throws.
            while (read < result.Length)
            {
                int n = decoder.Read(result, read, result.Length - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return result;
        }
    }
}
