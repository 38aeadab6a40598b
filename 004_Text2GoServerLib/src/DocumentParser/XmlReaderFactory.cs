/*
 * Opens the XML files of an unpacked book. Document type declarations are skipped and nothing
 * outside the file is fetched, so a package or NCX file that names a DTD on the web still reads
 * offline.
 */
using System.Xml;

namespace DocumentParser
{
    static class XmlReaderFactory
    {
        public static XmlReader CreateForLocalFile(string path)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.IgnoreComments = true;
            return XmlReader.Create(path, settings);
        }
    }
}
