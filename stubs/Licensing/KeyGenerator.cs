// Stand-in for the licence-key library that LicenseValidator calls (Licensing.KeyGenerator): it
// accepts no key and finds no licence, like a licence server that always refuses. It makes no key.
using System.IO;

namespace Licensing
{
    internal class KeyGenerator
    {
        // Sets up the library with its validation parameters, which this stand-in has no use for.
        internal static void IWv10ohTl(string parameters)
        {
        }

        // Checks a licence key and returns the licence it grants; this stand-in has no means to
        // verify a key, so every key is refused.
        internal LicenseModels.TrialLicense rk(string key)
        {
            return null;
        }

        // Loads the licence installed at path: the key stored there goes through rk like any other.
        internal LicenseModels.TrialLicense IjkV7ZR9t(string product, string path)
        {
            if (!File.Exists(path))
                return null;
            return rk(File.ReadAllText(path).Trim());
        }

        internal void InstallLicense(string path, string key)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, key);
        }

        internal void UninstallLicense(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
