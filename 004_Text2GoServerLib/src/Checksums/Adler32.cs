/*
 * Computes the Adler-32 checksum used by zlib, continuing from a previous value so data can be fed
 * in pieces; a fresh run starts from 1.
 */
namespace Checksums
{
    internal sealed class Adler32
    {
        /// <summary>
        /// This is the largest prime below 65536, and both running sums are reduced modulo it.
        /// </summary>
        private const int Base = 65521;
        /// <summary>
        /// This is the zlib bound on bytes summed before the sums could overflow 32 bits, so the
        /// reduction runs once per block instead of once per byte.
        /// </summary>
        private const int MaxBlock = 5552;

        internal static long UpdateAdler32(long adler, byte[] buffer, int offset, int count)
        {
            // A null buffer returns 1, the initial checksum, instead of throwing.
            if (buffer == null)
                return 1L;
            // The low value is the running sum of bytes and the high value is the sum of
            // successive low values, packed as high<<16 | low.
            long low = adler & 0xFFFFL;
            long high = adler >> 16 & 0xFFFFL;
            while (count > 0)
            {
                int block = (count < MaxBlock) ? count : MaxBlock;
                count -= block;
                // Sixteen bytes are added per pass; the remaining 0 to 15 bytes are handled by the
                // loop below.
                while (block >= 16)
                {
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    low += buffer[offset++] & 255;
                    high += low;
                    block -= 16;
                }
                if (block != 0)
                {
                    do
                    {
                        low += buffer[offset++] & 255;
                        high += low;
                    }
                    while (--block != 0);
                }
                low %= Base;
                high %= Base;
            }
            // For example, starting from 1 with the single byte 97 gives low 98 and high 98, so
            // the result is 0x00620062.
            return high << 16 | low;
        }
    }
}
