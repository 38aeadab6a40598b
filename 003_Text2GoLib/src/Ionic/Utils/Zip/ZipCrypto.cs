/*
 * The traditional PKWARE zip encryption: three keys that each byte of the password, and then of
 * the plain text, updates; a byte of key stream comes from the third key. DecryptMessage
 * decrypts the bytes in order and carries the keys over to the next call.
 */
using System;

namespace Ionic.Utils.Zip
{
    public class ZipCrypto
    {
        private uint[] keys = { 0x12345678, 0x23456789, 0x34567890 };

        public ZipCrypto(string password)
        {
            foreach (char c in password)
            {
                UpdateKeys((byte)c);
            }
        }

        public byte[] DecryptMessage(byte[] cipherText, int length)
        {
            byte[] plainText = new byte[length];
            for (int i = 0; i < length; i++)
            {
                uint temp = (keys[2] & 0xFFFF) | 2;
                plainText[i] = (byte)(cipherText[i] ^ (byte)((temp * (temp ^ 1)) >> 8));
                UpdateKeys(plainText[i]);
            }
            return plainText;
        }

        private void UpdateKeys(byte b)
        {
            keys[0] = Crc32(keys[0], b);
            keys[1] = (keys[1] + (keys[0] & 0xFF)) * 134775813 + 1;
            keys[2] = Crc32(keys[2], (byte)(keys[1] >> 24));
        }

        private static uint Crc32(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return crc;
        }
    }
}
