// Stand-in for the licensing library's LargeInteger that Infralution.Licensing.RSACryptoServiceProvider
// uses: a non-negative integer read from and written to big-endian bytes, on System.Numerics.BigInteger.
using System;
using System.Numerics;

namespace Infralution.Licensing
{
    internal class LargeInteger
    {
        private readonly BigInteger value;

        private LargeInteger(BigInteger value)
        {
            this.value = value;
        }

        // bytes: big-endian, unsigned.
        public LargeInteger(byte[] bytes)
        {
            byte[] little = new byte[bytes.Length + 1];
            for (int i = 0; i < bytes.Length; i++)
                little[i] = bytes[bytes.Length - 1 - i];
            value = new BigInteger(little);
        }

        // Big-endian, unsigned, without leading zero bytes.
        public byte[] getBytes()
        {
            byte[] little = value.ToByteArray();
            int length = little.Length;
            while (length > 1 && little[length - 1] == 0)
                length--;
            byte[] big = new byte[length];
            for (int i = 0; i < length; i++)
                big[i] = little[length - 1 - i];
            return big;
        }

        public LargeInteger modPow(LargeInteger exponent, LargeInteger modulus)
        {
            return new LargeInteger(BigInteger.ModPow(value, exponent.value, modulus.value));
        }

        public static bool operator >=(LargeInteger a, LargeInteger b)
        {
            return a.value >= b.value;
        }

        public static bool operator <=(LargeInteger a, LargeInteger b)
        {
            return a.value <= b.value;
        }
    }
}
