/*
 * Writes big-endian numbers and strings in the layout QTReader reads: numbers through
 * EndianConverter, a text sample as a 16-bit byte count and UTF-16 text behind a byte-order mark,
 * and fixed-length strings as a counted string padded with zeros to the field size.
 */
using System;
using System.IO;
using System.Text;

namespace QuickTime
{
    public class QTWriter
    {
        BinaryWriter writer;

        public QTWriter(BinaryWriter writer)
        {
            this.writer = writer;
        }

        public BinaryWriter Writer
        {
            get { return writer; }
        }

        public void WriteByte(byte value)
        {
            writer.Write(value);
        }

        public void WriteUInt16(ushort value)
        {
            writer.Write(EndianConverter.ConvertUInt16(value));
        }

        public void WriteUInt32(uint value)
        {
            writer.Write(EndianConverter.ConvertUInt32(value));
        }

        public void WriteUInt64(ulong value)
        {
            writer.Write(EndianConverter.ConvertUInt64(value));
        }

        public void WriteData(byte[] data, int length)
        {
            writer.Write(data, 0, length);
        }

        public void WriteFixedLengthAsciiString(string text, int length)
        {
            byte[] field = new byte[length];
            byte[] chars = Encoding.ASCII.GetBytes(text ?? "");
            field[0] = (byte)Math.Min(chars.Length, length - 1);
            Array.Copy(chars, 0, field, 1, field[0]);
            WriteData(field, length);
        }

        /// <summary>
        /// 16-bit byte count, then the byte-order mark and the UTF-16 text.
        /// </summary>
        public void WriteUnicodeString(string text)
        {
            WriteUInt16((ushort)(text.Length * 2 + 2));
            WriteRawUnicodeString(text);
        }

        /// <summary>
        /// The byte-order mark and the big-endian UTF-16 text, with no count.
        /// </summary>
        public void WriteRawUnicodeString(string text)
        {
            WriteUInt16(0xFEFF);
            byte[] chars = Encoding.BigEndianUnicode.GetBytes(text);
            WriteData(chars, chars.Length);
        }
    }
}
