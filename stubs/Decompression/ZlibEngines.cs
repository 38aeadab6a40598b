// Stand-in for the obfuscated zlib engines that Decompression.InflateStream drives: BlockState
// inflates and WindowState deflates a whole zlib stream (RFC 1950 wrapper, or raw RFC 1951 data
// when the window bits are negative), handing the DEFLATE coding on to System.IO.Compression.
// Return codes are zlib's: 0 ok, 1 stream end, -2 stream error, -3 data error, -5 buffer error.
using System;
using System.IO;
using System.IO.Compression;

namespace Decompression
{
    internal sealed class BlockState
    {
        private bool raw;
        private MemoryStream input = new MemoryStream();
        private byte[] output;
        private int delivered;

        // Init(stream, windowBits).
        internal int LaYf5GTOj(InflateStream z, int windowBits)
        {
            raw = windowBits < 0;
            z.TotalIn = z.TotalOut = 0;
            z.Message = null;
            return 0;
        }

        // Inflate(stream, flush): takes all the input; output comes once a whole stream is in.
        internal int gq(InflateStream z, int flush)
        {
            if (z.OutputBuffer == null || (z.InputBuffer == null && z.InputAvailable != 0))
                return -2;
            int taken = z.InputAvailable;
            if (output == null)
            {
                input.Write(z.InputBuffer, z.InputOffset, taken);
                z.InputOffset += taken;
                z.TotalIn += taken;
                z.InputAvailable = 0;
                if (taken == 0 && flush != 4)
                    return -5;
                output = Decode(z, flush == 4);
                if (z.Message != null)
                    return -3;
                if (output == null)
                    return taken == 0 ? -5 : 0;
            }
            int n = Math.Min(output.Length - delivered, z.OutputAvailable);
            Array.Copy(output, delivered, z.OutputBuffer, z.OutputOffset, n);
            delivered += n;
            z.OutputOffset += n;
            z.OutputAvailable -= n;
            z.TotalOut += n;
            return delivered == output.Length ? 1 : (n == 0 ? -5 : 0);
        }

        // The inflated data when the input holds a whole stream, else null (Message set when it
        // can't be one).
        private byte[] Decode(InflateStream z, bool last)
        {
            byte[] data = input.ToArray();
            int start = raw ? 0 : 2, trailer = raw ? 0 : 4;
            if (!raw && data.Length >= 2 && ((data[0] & 0x0F) != 8 || (data[0] << 8 | data[1]) % 31 != 0 || (data[1] & 0x20) != 0))
                z.Message = "incorrect header";
            if (z.Message != null || data.Length < start + trailer || (raw && !last))
                return null;
            byte[] result;
            try
            {
                using (DeflateStream d = new DeflateStream(new MemoryStream(data, start, data.Length - start - trailer), CompressionMode.Decompress))
                using (MemoryStream m = new MemoryStream())
                {
                    d.CopyTo(m);
                    result = m.ToArray();
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            if (raw)
                return result;
            long adler = Checksums.Adler32.UpdateAdler32(1, result, 0, result.Length);
            long stored = (long)data[data.Length - 4] << 24 | (long)data[data.Length - 3] << 16 | (long)data[data.Length - 2] << 8 | data[data.Length - 1];
            if (adler != stored)
                return null;
            z.Checksum = adler;
            return result;
        }

        // End(stream).
        internal int BYDIcspax(InflateStream z)
        {
            input = null;
            output = null;
            return 0;
        }

        // Sync(stream): no flush points are searched for.
        internal int HM8HRPBXi(InflateStream z)
        {
            return -3;
        }

        // SetDictionary(stream, dictionary, length): preset dictionaries are not taken.
        internal int U69ne57R3(InflateStream z, byte[] dictionary, int length)
        {
            return -2;
        }
    }

    internal sealed class WindowState
    {
        internal byte[] QUh12dKVPM = new byte[0]; // pending output
        internal int lm;                          // offset of the next pending byte
        internal int eop1Ka58SO;                  // pending byte count
        internal int Y7P18XLAuh;                  // 1: raw deflate, 0: zlib wrapper and Adler-32
        private CompressionLevel level;
        private MemoryStream input = new MemoryStream();
        private bool finished;

        // Init(stream, level, windowBits).
        internal int H7J26C1rn(InflateStream z, int compressionLevel, int windowBits)
        {
            Y7P18XLAuh = windowBits < 0 ? 1 : 0;
            z.Checksum = 1;
            z.TotalIn = z.TotalOut = 0;
            return XL34kIVp8(z, compressionLevel, 0);
        }

        // Params(stream, level, strategy).
        internal int XL34kIVp8(InflateStream z, int compressionLevel, int strategy)
        {
            if (compressionLevel < -1 || compressionLevel > 9)
                return -2;
            level = compressionLevel == 0 ? CompressionLevel.NoCompression
                : compressionLevel >= 1 && compressionLevel <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            return 0;
        }

        // Deflate(stream, flush): gathers the input; with flush 4 (finish) the stream is written.
        internal int aMsRdD23T(InflateStream z, int flush)
        {
            if (z.OutputBuffer == null || (z.InputBuffer == null && z.InputAvailable != 0))
                return -2;
            if (!finished)
            {
                byte[] chunk = new byte[z.InputAvailable];
                input.Write(chunk, 0, z.ReadInput(chunk, 0, chunk.Length));
                if (flush == 4)
                {
                    finished = true;
                    QUh12dKVPM = Encode(z);
                    lm = 0;
                    eop1Ka58SO = QUh12dKVPM.Length;
                }
            }
            z.FlushPendingOutput();
            return finished && eop1Ka58SO == 0 ? 1 : 0;
        }

        private byte[] Encode(InflateStream z)
        {
            MemoryStream m = new MemoryStream();
            if (Y7P18XLAuh == 0)
            {
                m.WriteByte(0x78);
                m.WriteByte(0x9C);
            }
            using (DeflateStream d = new DeflateStream(m, level, true))
                input.WriteTo(d);
            if (Y7P18XLAuh == 0)
                for (int shift = 24; shift >= 0; shift -= 8)
                    m.WriteByte((byte)(z.Checksum >> shift));
            return m.ToArray();
        }

        // End(): a stream left unfinished is a data error, as in zlib.
        internal int gA989xcn1()
        {
            bool complete = finished && eop1Ka58SO == 0;
            input = null;
            QUh12dKVPM = null;
            return complete ? 0 : -3;
        }

        // SetDictionary(stream, dictionary, length): preset dictionaries are not taken.
        internal int mUOWZTIUR(InflateStream z, byte[] dictionary, int length)
        {
            return -2;
        }
    }
}
