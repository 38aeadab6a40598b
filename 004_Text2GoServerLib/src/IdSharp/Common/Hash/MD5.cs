/*
 * Computes MD5 digests of a file, stream or byte array and returns either the raw 16 bytes or a
 * lowercase hex string. Every overload ends up in the stream version, which hashes through one
 * provider instance shared by all calls.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace IdSharp.Common.Hash
{
    public static class MD5
    {
        private static readonly MD5CryptoServiceProvider _md5 = new MD5CryptoServiceProvider();

        public static string Calculate(string path)
        {
            byte[] hash = CalculateDigest(path);
            return GetDigestAsHexadecimalString(hash);
        }

        public static string Calculate(Stream stream)
        {
            byte[] hash = CalculateDigest(stream);
            return GetDigestAsHexadecimalString(hash);
        }

        public static string Calculate(byte[] data)
        {
            byte[] hash = CalculateDigest(data);
            return GetDigestAsHexadecimalString(hash);
        }


        public static byte[] CalculateDigest(string path)
        {
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return CalculateDigest(fs);
            }
        }

        public static byte[] CalculateDigest(Stream stream)
        {
            // make sure we're at the start of the stream!
            stream.Position = 0;
            // Reads to the end of the stream, leaving it positioned there.
            lock (_md5)
            {
                return _md5.ComputeHash(stream);
            }
        }

        public static byte[] CalculateDigest(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                return CalculateDigest(ms);
            }
        }

        /// <summary>
        /// Appends two lowercase hex digits for each byte, so a 16-byte digest always gives 32
        /// characters and a zero byte stays as "00".
        /// </summary>
        private static string GetDigestAsHexadecimalString(byte[] data)
        {
            string hash = String.Empty;
            foreach (byte b in data)
                hash += String.Format("{0:x2}", b);

            return hash;
        }
    }
}
