// Stand-in for the obfuscator's helpers that 003 calls: the hidden-string lookup answers a
// neutral placeholder built from its number (nothing is decoded), and the obfuscated base class
// of ZipCrypto_AES is an empty class.
namespace qbhdMbBdRu0cv6Jhkj
{
    internal static class nQH3Gw5d76g0rlrCjp
    {
        internal static string y2D22d58d(int id)
        {
            return id.ToString();
        }
    }
}

namespace MOXIkNeQ6psLpbeySU
{
    public abstract class ll4W9KYN4UxfcX5hcH
    {
    }
}
