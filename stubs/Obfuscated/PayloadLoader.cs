// Stand-in for the obfuscator's hidden-string loader that 004 calls: it answers a neutral
// placeholder built from the string's number; nothing is decoded.
namespace Strings
{
    public static class PayloadLoader
    {
        public static string LoadDecryptedString(int id)
        {
            return id.ToString();
        }
    }
}
