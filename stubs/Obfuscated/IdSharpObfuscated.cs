// Stand-in for the obfuscated IdSharp internals that InvolvedPersonListFrame calls (frame header and text encoding helpers); names kept as they stand, nothing decoded.
using System.IO;
using System.Text;
using IdSharp.Tagging.ID3v2;
using IdSharp.Tagging.ID3v2.Frames;

namespace p6MRvu5OTN0SmGPnbO7
{
    internal class b
    {
        /// <summary>A frame header: it reads nothing and writes the frame body as it is.</summary>
        internal class FrameHeaderData : IFrameHeader
        {
            public int FrameSizeExcludingAdditions { get; private set; }

            public void ZRG1bcds8(TagReadingInfo tagReadingInfo, ref Stream stream)
            {
            }

            public byte[] Z0kI3U6Gs(MemoryStream body, ID3v2TagVersion tagVersion, string frameId)
            {
                return body.ToArray();
            }
        }
    }
}

namespace vjDXqcfaYc1UMwLRrYO
{
    internal static class EncodingHelper
    {
        private static Encoding Get(EncodingType type)
        {
            return type == EncodingType.ISO88591 ? Encoding.GetEncoding(28591) : type == EncodingType.UTF8 ? Encoding.UTF8 : type == EncodingType.UTF16BE ? Encoding.BigEndianUnicode : Encoding.Unicode;
        }

        /// <summary>Reads one zero-terminated string in the given encoding.</summary>
        public static string pe(EncodingType type, Stream stream, ref int bytesLeft)
        {
            int width = (type == EncodingType.ISO88591 || type == EncodingType.UTF8) ? 1 : 2;
            MemoryStream text = new MemoryStream();
            byte[] unit = new byte[width];
            while (bytesLeft >= width && stream.Read(unit, 0, width) == width)
            {
                bytesLeft -= width;
                if (unit[0] == 0 && unit[width - 1] == 0)
                    break;
                text.Write(unit, 0, width);
            }
            if (bytesLeft < width)
                bytesLeft = 0;
            return Get(type).GetString(text.ToArray());
        }

        public static byte[] XF8kcMTcC(ID3v2TagVersion tagVersion, EncodingType type, string value, bool terminate)
        {
            byte[] text = Get(type).GetBytes(value ?? string.Empty);
            int width = (type == EncodingType.ISO88591 || type == EncodingType.UTF8) ? 1 : 2;
            byte[] result = new byte[text.Length + (terminate ? width : 0)];
            text.CopyTo(result, 0);
            return result;
        }
    }
}
