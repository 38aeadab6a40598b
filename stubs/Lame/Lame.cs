// Stand-in for the LAME encoder wrapper (Yeti.MMedia.Mp3 with WaveLib's WaveFormat): the writer
// hands the PCM it is given to Debian's lame, which encodes it at the configured bit rate, and
// copies the MP3 that lame produces into the stream it was given. Closing the writer finishes the
// MP3 and closes that stream.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace WaveLib
{
    public class WaveFormat
    {
        public int nSamplesPerSec;
        public short wBitsPerSample;
        public short nChannels;

        public WaveFormat(int rate, int bits, int channels)
        {
            nSamplesPerSec = rate;
            wBitsPerSample = (short)bits;
            nChannels = (short)channels;
        }
    }
}

namespace Yeti.MMedia.Mp3
{
    using WaveLib;

    public class LHV1
    {
        /// <summary>
        /// Bit rate in kbit/s.
        /// </summary>
        public uint dwBitrate = 128;
    }

    public class Mp3Format
    {
        public LHV1 lhv1 = new LHV1();
    }

    public class BE_CONFIG
    {
        public Mp3Format format = new Mp3Format();
    }

    public class Mp3WriterConfig
    {
        public Mp3WriterConfig(WaveFormat format)
        {
            Format = format;
            Mp3Config = new BE_CONFIG();
        }

        public WaveFormat Format { get; private set; }
        public BE_CONFIG Mp3Config { get; private set; }
    }

    public class Mp3Writer
    {
        private readonly Stream output;
        private readonly Process lame;
        private readonly Thread copier;

        public Mp3Writer(Stream output, Mp3WriterConfig config)
        {
            this.output = output;
            WaveFormat f = config.Format;
            ProcessStartInfo psi = new ProcessStartInfo("lame", String.Format(CultureInfo.InvariantCulture,
                "--quiet -r -s {0} --bitwidth {1} --signed --little-endian -m {2} -b {3} - -",
                f.nSamplesPerSec / 1000.0, f.wBitsPerSample, f.nChannels == 1 ? "m" : "j",
                config.Mp3Config.format.lhv1.dwBitrate));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            lame = Process.Start(psi);
            lame.ErrorDataReceived += delegate { };
            lame.BeginErrorReadLine();
            copier = new Thread(delegate() { lame.StandardOutput.BaseStream.CopyTo(output); });
            copier.Start();
        }

        public void Write(byte[] buffer, int index, int count)
        {
            lame.StandardInput.BaseStream.Write(buffer, index, count);
        }

        public void Close()
        {
            lame.StandardInput.Close();
            copier.Join();
            lame.WaitForExit();
            lame.Close();
            output.Close();
        }
    }
}
