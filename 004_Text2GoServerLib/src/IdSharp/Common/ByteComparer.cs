/*
 * Compares byte arrays for equality, either over their whole length or over a bounded prefix. Both
 * overloads treat two nulls as equal and a single null as unequal, then scan index by index and
 * stop at the first differing byte.
 */
using System.Runtime.CompilerServices;

namespace IdSharp.Common
{
    /// <summary>
    /// Provides a fast, trivial byte sequence comparer.
    /// </summary>
    public static class ByteComparer
    {
        /// <summary>
        /// Compares two byte arrays.
        /// </summary>
        /// <param name="x">The array to compare with <paramref name="y"/>.</param>
        /// <param name="y">The array to compare with <paramref name="x"/>.</param>
        /// <returns>True if the sequences are equal, false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Compare(byte[] x, byte[] y)
        {
            // Nulls are handled first so the loop never reads a null array, and a length mismatch
            // ends the comparison before any byte is read.
            if (x == null && y == null)
                return true;
            else if (x == null || y == null)
                return false;
            else if (x.Length != y.Length)
                return false;

            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compares two byte arrays up to <paramref name="maxLength"/> items.
        /// </summary>
        /// <param name="x">The array to compare with <paramref name="y"/>.</param>
        /// <param name="y">The array to compare with <paramref name="x"/>.</param>
        /// <param name="maxLength">The maximum number of bytes to compare.</param>
        /// <returns>True if compared equal, false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Compare(byte[] x, byte[] y, int maxLength)
        {
            // Same null rules as the full comparison, but the lengths are not required to match.
            if (x == null && y == null)
                return true;
            else if (x == null || y == null)
                return false;

            // Only as many bytes as the smallest of the two lengths and maxLength are scanned, so
            // a prefix matches: {1,2,3} against {1,2} with maxLength 10 scans 2 bytes and returns
            // true.
            int length = (int)Utils.Min(x.Length, y.Length, maxLength);
            for (int i = 0; i < length; i++)
            {
                if (x[i] != y[i])
                    return false;
            }

            return true;
        }
    }
}
