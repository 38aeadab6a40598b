/*
 * Reads the big-endian numbers and the strings of an MPEG-4/QuickTime file. Numbers go through
 * EndianConverter; text samples hold a 16-bit byte count and then the text, UTF-16 when it starts
 * with a byte-order mark, else UTF-8; short strings have an 8-bit count, and fixed-length ones
 * are a counted string padded to their field size.
 */
using System;
using System.IO;
using System.Text;

namespace QuickTime
{
    public class QTReader
    {
        BinaryReader reader;

        public QTReader(BinaryReader reader)
        {
            this.reader = reader;
        }

        public BinaryReader Reader
        {
            get { return reader; }
        }

        public long Length
        {
            get { return reader.BaseStream.Length; }
        }

        public long Position
        {
            get { return reader.BaseStream.Position; }
        }

        public long Seek(long offset, SeekOrigin origin)
        {
            return reader.BaseStream.Seek(offset, origin);
        }

        public byte ReadByte()
        {
            return reader.ReadByte();
        }

        public ushort ReadUInt16()
        {
            return EndianConverter.ConvertUInt16(reader.ReadUInt16());
        }

        public uint ReadUInt32()
        {
            return EndianConverter.ConvertUInt32(reader.ReadUInt32());
        }

        public ulong ReadUInt64()
        {
            return EndianConverter.ConvertUInt64(reader.ReadUInt64());
        }

        public void ReadData(byte[] data, int length)
        {
            if (reader.Read(data, 0, length) != length)
                throw new EndOfStreamException();
        }

        /// <summary>
        /// A text sample: 16-bit byte count, then the text, within maxLength bytes in all.
        /// </summary>
        public string ReadUnicodeString(long maxLength)
        {
            byte[] text = ReadCounted(ReadUInt16(), maxLength - 2);
            if (text.Length >= 2 && text[0] == 0xFE && text[1] == 0xFF)
                return Encoding.BigEndianUnicode.GetString(text, 2, text.Length - 2);
            if (text.Length >= 2 && text[0] == 0xFF && text[1] == 0xFE)
                return Encoding.Unicode.GetString(text, 2, text.Length - 2);
            return Encoding.UTF8.GetString(text);
        }

        public string ReadAsciiString(long maxLength)
        {
            return Encoding.UTF8.GetString(ReadCounted(ReadUInt16(), maxLength - 2));
        }

        public string ReadShortAsciiString(long maxLength)
        {
            return Encoding.UTF8.GetString(ReadCounted(ReadByte(), maxLength - 1));
        }

        /// <summary>
        /// A counted string in a field of length bytes, such as a 32-byte compressor name.
        /// </summary>
        public string ReadFixedLengthAsciiString(int length)
        {
            byte[] field = new byte[length];
            ReadData(field, length);
            return Encoding.ASCII.GetString(field, 1, Math.Min(field[0], length - 1));
        }

        byte[] ReadCounted(long count, long maxLength)
        {
            byte[] data = new byte[Math.Max(0, Math.Min(count, maxLength))];
            ReadData(data, data.Length);
            return data;
        }
    }
}
