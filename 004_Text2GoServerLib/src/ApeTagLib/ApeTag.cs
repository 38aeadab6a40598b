/*
 * Reads, writes and removes an APEv2-style metadata tag at the end of an audio stream. ReadTag
 * finds the 32-byte footer, either at the very end or 128 bytes before it, then checks it and
 * records where the tag starts and how many bytes it spans. Unless only the size is wanted, it
 * also parses each item into the key/value dictionary. GetBytes serialises that dictionary back
 * into header, items and footer. The static helpers build a throwaway instance to measure a tag,
 * test for one or cut one out of a file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Text2GoLib;
using Strings;

namespace ApeTagLib
{
    class ApeTag : IdSharp.Tagging.APEv2.IAPEv2
    {
        /// <summary>
        /// Eight-byte signature that GetBytes writes at the start of the header and footer; ReadTag
        /// compares a candidate footer's first 8 bytes with it to decide whether a tag exists.
        /// </summary>
        private static readonly byte[] apePreamble = System.Text.Encoding.ASCII.GetBytes(PayloadLoader.LoadDecryptedString(13424));

        /// <summary>
        /// Item values keyed by upper-cased key; ReadItem keeps the first non-empty value per key,
        /// and GetBytes writes items in dictionary enumeration order.
        /// </summary>
        private Dictionary<string, string> items = new Dictionary<string, string>();
        /// <summary>
        /// Absolute stream offset of the tag's first byte (its header, if it has one); stays 0 when
        /// ReadTag finds no valid tag.
        /// </summary>
        private long tagStart;
        /// <summary>
        /// Tag length including the 32-byte header when present; 0 means no valid tag, which HasTag
        /// and RemoveTag rely on.
        /// </summary>
        private int totalTagSize;
        private int tagVersion;

        internal long GetTagOffset()
        {
            return tagStart;
        }

        internal int GetTagSize()
        {
            return totalTagSize;
        }

        public byte[] GetBytes()
        {
            int tagSize;
            int itemCount = items.Count;
            // With no items nothing is written at all, not even an empty header and footer.
            if (itemCount != 0)
            {
                // Size starts at 32 for the footer, then adds per item 8 bytes of length and flags,
                // the key, one terminator byte and the value; e.g. one item TITLE=Hi gives
                // 32+8+5+1+2 = 48.
                tagSize = 32;
                foreach (KeyValuePair<string, string> kvp in items)
                    tagSize += 8 + kvp.Key.Length + 1 + System.Text.Encoding.UTF8.GetByteCount(kvp.Value);
            }
            else
                return new byte[0];

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(apePreamble, 0, 8);
                // Bytes 208 and 7 read little-endian as 208 + 7*256 = 2000, one of the two
                // versions ReadTag accepts.
                ms.WriteByte(208);
                ms.WriteByte(7);
                ms.WriteByte(0);
                ms.WriteByte(0);
                // Size, then item count, each little-endian, in the same byte order ReadTag
                // decodes.
                ms.WriteByte((byte)(tagSize & 0xFF));
                ms.WriteByte((byte)((tagSize >> 8) & 0xFF));
                ms.WriteByte((byte)((tagSize >> 16) & 0xFF));
                ms.WriteByte((byte)((tagSize >> 24) & 0xFF));
                ms.WriteByte((byte)(itemCount & 0xFF));
                ms.WriteByte((byte)((itemCount >> 8) & 0xFF));
                ms.WriteByte((byte)((itemCount >> 16) & 0xFF));
                ms.WriteByte((byte)((itemCount >> 24) & 0xFF));
                // Flags: three zero bytes, then 160 (0xA0) in byte 23, followed by 8 reserved zero
                // bytes to fill the 32-byte block. Bit 7 of byte 23 is what ReadTag reads as "tag
                // has header"; in the APEv2 layout bit 5 marks this block as the header.
                byte[] reserved = new byte[12];
                ms.Write(reserved, 0, 3);
                ms.WriteByte(160);
                reserved = new byte[8];
                ms.Write(reserved, 0, 8);

                // Each item is its value length (little-endian), four zero flag bytes, the ASCII
                // key, a zero terminator and the value in UTF-8.
                byte[] itemFlagBytes = new byte[4];
                foreach (KeyValuePair<string, string> kvp in items)
                {
                    int length = System.Text.Encoding.UTF8.GetByteCount(kvp.Value);
                    ms.WriteByte((byte)(length & 0xFF));
                    ms.WriteByte((byte)((length >> 8) & 0xFF));
                    ms.WriteByte((byte)((length >> 16) & 0xFF));
                    ms.WriteByte((byte)((length >> 24) & 0xFF));
                    ms.Write(itemFlagBytes, 0, 4);

                    ms.Write(System.Text.Encoding.ASCII.GetBytes(kvp.Key), 0, kvp.Key.Length);
                    ms.WriteByte(0);
                    ms.Write(System.Text.Encoding.UTF8.GetBytes(kvp.Value), 0, length);
                }
                // The footer repeats the header except that byte 23 is 0x80: the has-header bit is
                // set but the header-marker bit is not.
                ms.Write(apePreamble, 0, 8);
                ms.WriteByte(208);
                ms.WriteByte(7);
                ms.WriteByte(0);
                ms.WriteByte(0);
                ms.WriteByte((byte)(tagSize & 0xFF));
                ms.WriteByte((byte)((tagSize >> 8) & 0xFF));
                ms.WriteByte((byte)((tagSize >> 16) & 0xFF));
                ms.WriteByte((byte)((tagSize >> 24) & 0xFF));
                ms.WriteByte((byte)(itemCount & 0xFF));
                ms.WriteByte((byte)((itemCount >> 8) & 0xFF));
                ms.WriteByte((byte)((itemCount >> 16) & 0xFF));
                ms.WriteByte((byte)((itemCount >> 24) & 0xFF));
                reserved = new byte[3];
                ms.Write(reserved, 0, 3);
                ms.WriteByte(0x80);
                reserved = new byte[8];
                ms.Write(reserved, 0, 8);
                // Only the tag bytes are returned; attaching them to an audio file is left to the
                // caller.
                return ms.ToArray();
            }
        }

        public void Read(string file)
        {
            using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ReadStream(fs);
            }
        }

        /// <summary>
        /// Parses the full tag, items included, from the given stream, moving its position.
        /// </summary>
        public void ReadStream(Stream s)
        {
            ReadTag(s, true);
        }

        /// <summary>
        /// Resets the offset and size first, so a stream with no valid tag leaves both at 0. With
        /// readItems false only the footer is parsed and the existing items are kept; the size
        /// helpers use this.
        /// </summary>
        internal void ReadTag(Stream streamAudio, bool readItems)
        {
            totalTagSize = 0;
            tagStart = 0;

            if (readItems)
                items.Clear();

            int tagOffset = 0;

            byte[] abyID = new byte[32];
            // The footer is the last 32 bytes of the stream.
            streamAudio.Seek(-32, SeekOrigin.End);
            streamAudio.Read(abyID, 0, 32);

            if (!IdSharp.Common.ByteComparer.Compare(abyID, apePreamble, 8))
            {
                // If no footer is at the end, it tries again 128 bytes earlier, so a tag followed
                // by a 128-byte trailing block is still found; tagOffset records that gap.
                tagOffset = 128;
                streamAudio.Seek(-32 - 128, SeekOrigin.End);
                streamAudio.Read(abyID, 0, 32);

                if (!IdSharp.Common.ByteComparer.Compare(abyID, apePreamble, 8))
                    return;
            }

            tagVersion = 0;
            // Version is bytes 8 to 11, little-endian; only 2000 and 1000 are accepted.
            for (int c = 8; c < 8 + 4; c++)
                tagVersion += abyID[c] << ((c - 8) * 8);

            if (tagVersion != 2000 && tagVersion != 1000)
            {
                tagVersion = 0;
                return;
            }

            int tagSize = 0;
            for (int c = 12; c < 12 + 4; c++)
                tagSize += abyID[c] << ((c - 12) * 8);

            int itemCount = 0;
            for (int c = 16; c < 16 + 4; c++)
                itemCount += abyID[c] << ((c - 16) * 8);

            // The top bit of flag byte 23 says a 32-byte header precedes the items; tagSize itself
            // does not count it.
            bool tagHasHeader = ((abyID[23] >> 7) == 1);

            // Rejects a size smaller than the footer, a negative count, or a tag reaching past the
            // start of the stream.
            if (tagSize < 32 || itemCount < 0 ||
                tagOffset + (long)tagSize + (tagHasHeader ? 32 : 0) > streamAudio.Length)
            {
                tagVersion = 0;
                return;
            }

            totalTagSize += tagSize + (tagHasHeader ? 32 : 0);
            // E.g. a 10000-byte stream with no trailing block, tagSize 80 and a header gives
            // totalTagSize 112 and tagStart 9888.
            tagStart = (streamAudio.Length - (tagOffset + totalTagSize));

            if (readItems)
            {
                // Seek to beginning of tag
                streamAudio.Seek(-(tagOffset + tagSize), SeekOrigin.End);

                // The seek above skips the header, because tagSize covers only items and footer.
                // itemsEnd is the footer's first byte, and the loop stops at the declared count or
                // at that point, whichever comes first.
                long itemsEnd = streamAudio.Length - tagOffset - 32;
                for (int itemNum = 0; itemNum < itemCount && streamAudio.Position < itemsEnd; itemNum++)
                    ReadItem(streamAudio);
            }
        }

        /// <summary>
        /// Reads one item at the current position: 4 bytes of value length (little-endian), 4 flag
        /// bytes that are ignored, the key via ReadISO88591 (upper-cased), then the value via
        /// ReadUTF8.
        /// </summary>
        private void ReadItem(Stream streamAudio)
        {
            byte[] bReadBuffer = new byte[8];
            int iCharPos = 0;

            streamAudio.Read(bReadBuffer, 0, 8);

            for (int c = 0; c < 4; c++)
                iCharPos += bReadBuffer[c] << (c * 8);

            string key = IdSharp.Common.Utils.ReadISO88591(streamAudio).ToUpper();
            // A length that is negative or larger than the bytes left moves to the end of the
            // stream; this also ends ReadTag's loop, since the position is then past itemsEnd.
            if (iCharPos < 0 || iCharPos > streamAudio.Length - streamAudio.Position)
            {
                streamAudio.Seek(0, SeekOrigin.End);
                return;
            }
            string value = IdSharp.Common.Utils.ReadUTF8(streamAudio, iCharPos);

            // On a duplicate key (case-insensitive after upper-casing), a later value only
            // replaces an empty one.
            if (items.ContainsKey(key))
            {
                if (string.IsNullOrEmpty(items[key]))
                {
                    items[key] = value;
                }
            }
            else
            {
                items.Add(key, value);
            }
        }

        /// <summary>
        /// Restores the caller's stream position in finally, even if reading throws; returns 0 when
        /// there is no valid tag.
        /// </summary>
        public static int ReadTagSize(Stream input)
        {
            long iOldPos = input.Position;
            try
            {
                ApeTag ape = new ApeTag();
                ape.ReadTag(input, false);

                return ape.GetTagSize();
            }
            finally
            {
                input.Position = iOldPos;
            }
        }

        public static int ReadTagSizeFromFile(string file)
        {
            using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ReadTagSize(fs);
            }
        }

        public static bool HasTag(Stream input)
        {
            int iSize = ReadTagSize(input);

            return (iSize != 0);
        }

        public static bool HasTag(string file)
        {
            int iTagSize = ReadTagSizeFromFile(file);
            return (iTagSize != 0);
        }

        /// <summary>
        /// Removes an APEv2 tag.
        /// </summary>
        /// <param name="file">Audio file to remove APEv2 tag.</param>
        /// <returns>True if an APEv2 tag was found and removed, or false if no APEv2 tag was found.</returns>
        public static bool RemoveTag(string file)
        {
            // The file is opened read-only just to locate the tag and is closed before it is
            // rewritten.
            ApeTag ape = new ApeTag();
            using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ape.ReadTag(fs, false);
            }

            int size = ape.GetTagSize();
            long offset = ape.GetTagOffset();

            // Removes size bytes starting at tagStart, so a 128-byte block that followed the tag
            // stays at the end of the file.
            if (size > 0)
            {
                // Remove tag
                IdSharp.Common.Utils.ReplaceBytes(file, size, new byte[0], offset);
                return true;
            }
            else
                return false;
        }
    }
}
