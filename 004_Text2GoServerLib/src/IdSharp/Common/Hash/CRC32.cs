/*
 * Computes the CRC-32 checksum of a file, stream or byte array. A lookup table is built once in
 * the static constructor and drives a byte-at-a-time loop in the stream overload. The path and
 * array overloads open a stream and pass it to that overload, and the string overloads format its
 * result as hex.
 */
using System;
using System.IO;

namespace IdSharp.Common.Hash
{
    public static class CRC32
    {
        private const int CHUNK_SIZE = 1024;

        private static readonly uint[] _crc32Lookup;

        /// <summary>
        /// Builds one table entry for each byte value by running its eight bits through the
        /// shift-and-xor step, so the main loop can process a whole byte with a single lookup.
        /// </summary>
        static CRC32()
        {
            _crc32Lookup = new uint[256];

            const uint poly = 0xedb88320;
            for (uint index = 0; index < 256; index++)
            {
                uint temp = index;
                for (uint pos = 8; pos > 0; pos--)
                {
                    if ((temp & 1) == 1)
                        temp = (temp >> 1) ^ poly;
                    else
                        temp = (temp >> 1);
                }

                _crc32Lookup[index] = temp;
            }
        }

        public static string Calculate(string path)
        {
            // Formats as uppercase hex with no zero padding, so a checksum of 0x0ABCDEF0 becomes
            // "ABCDEF0".
            return String.Format("{0:X}", (uint)CalculateInt32(path));
        }

        public static string Calculate(Stream stream)
        {
            return String.Format("{0:X}", (uint)CalculateInt32(stream));
        }

        public static string Calculate(byte[] data)
        {
            return String.Format("{0:X}", (uint)CalculateInt32(data));
        }

        public static Int32 CalculateInt32(string path)
        {
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return CalculateInt32(fs);
            }
        }

        public static Int32 CalculateInt32(Stream stream)
        {
            // Rewinds first, so the whole stream is hashed whatever its current position; a stream
            // that cannot seek throws here.
            stream.Position = 0;

            uint hashValue = UInt32.MaxValue;
            byte[] chunk = new byte[CHUNK_SIZE];

            int numBytesRead = stream.Read(chunk, 0, CHUNK_SIZE);
            while (numBytesRead > 0)
            {
                for (int index = 0; index < numBytesRead; index++)
                {
                    // Combines the low byte of the running value with the input byte to pick a
                    // table entry, then xors that entry into the running value shifted right by
                    // eight bits.
                    hashValue = (hashValue >> 8) ^ _crc32Lookup[chunk[index] ^ (hashValue & 0x000000FF)];
                }

                numBytesRead = stream.Read(chunk, 0, CHUNK_SIZE);
            }

            // The register starts at all ones and is inverted at the end; the result is then cast
            // to Int32, so values above Int32.MaxValue come out negative.
            return (Int32)~hashValue;
        }

        public static Int32 CalculateInt32(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                return CalculateInt32(ms);
            }
        }
    }
}
