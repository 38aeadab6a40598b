// Stand-in for the obfuscator's hidden-string helpers that 002 calls (StringResources.Get, and
// ProcessMemoryHelper.DecryptResourceString for AboutForm and, through this assembly, 001): each
// answers a neutral placeholder built from the string's number; nothing is decoded.
namespace QuadaRen
{
    internal static class StringResources
    {
        public static string Get(int id)
        {
            return id.ToString();
        }
    }
}

namespace ProcessMemoryTools
{
    public static class ProcessMemoryHelper
    {
        public static string DecryptResourceString(int id)
        {
            return id.ToString();
        }
    }
}
