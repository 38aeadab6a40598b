// Stand-in for the licensing library's LicenseCrypto helpers that
// Infralution.Licensing.RSACryptoServiceProvider uses: the RSA key as XML (an element of the given
// name holding base64 Modulus, Exponent and the private parts) and the terminal-server test.
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;

namespace Infralution.Licensing
{
    internal static class LicenseCrypto
    {
        private static readonly string[] Names = { "Modulus", "Exponent", "P", "Q", "DP", "DQ", "InverseQ", "D" };

        internal static void ReadRSAKeyXml(RSACryptoServiceProvider rsa, XmlReader reader, string elementName)
        {
            byte[][] parts = new byte[Names.Length][];
            reader.ReadStartElement(elementName);
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                int index = Array.IndexOf(Names, reader.LocalName);
                string text = reader.ReadElementContentAsString();
                if (index >= 0)
                    parts[index] = Convert.FromBase64String(text);
            }
            if (parts[0] == null || parts[1] == null)
                throw new CryptographicException(elementName);
            RSAParameters parameters = new RSAParameters();
            parameters.Modulus = parts[0];
            parameters.Exponent = parts[1];
            parameters.P = parts[2];
            parameters.Q = parts[3];
            parameters.DP = parts[4];
            parameters.DQ = parts[5];
            parameters.InverseQ = parts[6];
            parameters.D = parts[7];
            rsa.ImportParameters(parameters);
        }

        internal static void WriteRSAKeyXml(RSACryptoServiceProvider rsa, XmlWriter writer, string elementName, bool includePrivateParameters)
        {
            RSAParameters p = rsa.ExportParameters(includePrivateParameters);
            byte[][] parts = { p.Modulus, p.Exponent, p.P, p.Q, p.DP, p.DQ, p.InverseQ, p.D };
            writer.WriteStartElement(elementName);
            for (int i = 0; i < parts.Length; i++)
                if (parts[i] != null)
                    writer.WriteElementString(Names[i], Convert.ToBase64String(parts[i]));
            writer.WriteEndElement();
        }

        internal static bool IsTerminalServerSession()
        {
            return SystemInformation.TerminalServerSession;
        }
    }
}
