// Stand-in for SAPI 5 (the SpeechLib COM library): the voices are those of Debian's espeak-ng,
// which also makes the speech. SAPI XML is passed on as espeak-ng markup. Speech into an
// SpMemoryStream is raw PCM (22 kHz, 16 bit, mono). With no sound device here, a voice without an
// output stream speaks to the speaker stand-in: it plays the audio at its own pace, sentence by
// sentence, into a WAV file in Speaker.Folder, and can be paused, resumed and skipped. Events come
// one at a time on one thread, as SAPI delivers them on the thread that owns the voices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SpeechLib
{
    [Flags]
    public enum SpeechVoiceSpeakFlags
    {
        SVSFlagsAsync = 1,
        SVSFPurgeBeforeSpeak = 2,
        SVSFIsXML = 8
    }

    public enum SpeechStreamSeekPositionType
    {
        SSSPTRelativeToCurrentPosition = 1
    }

    public delegate void SpeechEndStreamEventHandler(int StreamNumber, object StreamPosition);
    public delegate void SpeechSentenceEventHandler(int StreamNumber, object StreamPosition, int CharacterPosition, int Length);

    /// <summary>
    /// One installed voice; the attributes are those SAPI keeps for a voice (Name, Language as
    /// hexadecimal locale ids, Gender, Age, Vendor).
    /// </summary>
    public class SpObjectToken
    {
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal SpObjectToken(string description)
        {
            Description = description;
        }

        internal string Description;
        internal string EngineVoice;
        internal Dictionary<string, string> Attributes { get { return attributes; } }

        /// <summary>
        /// SAPI looks up the description for the locale it is given; this stub ignores the locale
        /// and always answers the same text.
        /// </summary>
        public string GetDescription(int locale)
        {
            return Description;
        }

        public string GetAttribute(string name)
        {
            string value;
            return attributes.TryGetValue(name, out value) ? value : String.Empty;
        }
    }

    public class SpObjectTokens : IEnumerable
    {
        private readonly List<SpObjectToken> tokens;

        internal SpObjectTokens(List<SpObjectToken> tokens)
        {
            this.tokens = tokens;
        }

        public int Count { get { return tokens.Count; } }

        public SpObjectToken Item(int index)
        {
            return tokens[index];
        }

        public IEnumerator GetEnumerator()
        {
            return tokens.GetEnumerator();
        }
    }

    public class SpWaveFormatEx
    {
        public int SamplesPerSec = 22050;
        public short BitsPerSample = 16;
        public short Channels = 1;
        public int AvgBytesPerSec { get { return SamplesPerSec * BlockAlign; } }
        public short BlockAlign { get { return (short)(Channels * BitsPerSample / 8); } }
    }

    public class SpAudioFormat
    {
        private readonly SpWaveFormatEx format = new SpWaveFormatEx();

        public SpWaveFormatEx GetWaveFormatEx()
        {
            return format;
        }
    }

    /// <summary>
    /// Raw PCM in memory; a voice writes at the current position and moves it on.
    /// </summary>
    public class SpMemoryStream
    {
        private readonly object sync = new object();
        private MemoryStream data = new MemoryStream();

        public SpMemoryStream()
        {
            Format = new SpAudioFormat();
        }

        public SpAudioFormat Format { get; private set; }

        /// <summary>
        /// Moves the position from the current one and answers the new one as a decimal, as SAPI does.
        /// </summary>
        public object Seek(object position, SpeechStreamSeekPositionType origin)
        {
            // The origin argument is ignored, so the move is always from the current position;
            // SAPI also honours moves from the start or the end of the stream.
            lock (sync)
                return (decimal)data.Seek(Convert.ToInt64(position), SeekOrigin.Current);
        }

        public object GetData()
        {
            lock (sync)
                return data.ToArray();
        }

        /// <summary>
        /// Replaces the contents (null empties the stream) and moves to the start.
        /// </summary>
        public void SetData(object bytes)
        {
            lock (sync)
            {
                data = new MemoryStream();
                byte[] b = bytes as byte[];
                if (b != null)
                    data.Write(b, 0, b.Length);
                data.Position = 0;
            }
        }

        internal void Write(byte[] pcm)
        {
            lock (sync)
                data.Write(pcm, 0, pcm.Length);
        }
    }

    public class SpVoiceStatus
    {
        internal SpVoiceStatus(int lastQueued)
        {
            LastStreamNumberQueued = lastQueued;
        }

        public int LastStreamNumberQueued { get; private set; }
    }

    /// <summary>
    /// Where the speaker stand-in keeps what it plays: the folder the SPEECHLIB_SPEAKER_FOLDER
    /// environment variable names, else SpeechLibSpeaker in the temporary folder. Each stream
    /// spoken aloud becomes one WAV file.
    /// </summary>
    public static class Speaker
    {
        private static int fileCount;

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("SPEECHLIB_SPEAKER_FOLDER");
                if (String.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "SpeechLibSpeaker");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        internal static string NextFile()
        {
            return Path.Combine(Folder, String.Format("speaker-{0}-{1:yyyyMMdd-HHmmss}-{2}.wav",
                Process.GetCurrentProcess().Id, DateTime.Now, Interlocked.Increment(ref fileCount)));
        }
    }

    public class SpVoice
    {
        private class Request
        {
            public int Stream;
            public string Text;
            public bool Xml;
            public bool Purged;
            public SpMemoryStream Output;
            public SpObjectToken Voice;
        }

        private static readonly object tokenSync = new object();
        private static List<SpObjectToken> tokens;
        private static readonly Queue<ThreadStart> events = new Queue<ThreadStart>();
        private static Thread eventThread;

        private readonly object sync = new object();
        private readonly Queue<Request> queue = new Queue<Request>();
        private Thread worker;
        private Request current;
        private Process engine;
        private int lastQueued, lastDone;
        private bool paused, abort;
        private int sentence, sentenceCount;
        private int? skipTo;

        public event SpeechEndStreamEventHandler EndStream;
        public event SpeechSentenceEventHandler Sentence;

        public SpVoice()
        {
            SpObjectTokens all = GetVoices();
            if (all.Count == 0)
                throw new InvalidOperationException("espeak-ng lists no voices");
            Voice = all.Item(0);
            Volume = 100;
        }

        public SpObjectToken Voice { get; set; }
        public int Volume { get; set; }
        public SpMemoryStream AudioOutputStream { get; set; }

        public SpVoiceStatus Status
        {
            get { lock (sync) return new SpVoiceStatus(lastQueued); }
        }

        /// <summary>
        /// espeak-ng's voices, its preferred ones (lowest priority number) first.
        /// </summary>
        public SpObjectTokens GetVoices(string requiredAttributes = "", string optionalAttributes = "")
        {
            // SAPI filters the voices by the required and optional attribute strings; this stub
            // ignores both arguments and always answers every espeak-ng voice.
            lock (tokenSync)
            {
                if (tokens == null)
                    tokens = loadVoices();
                return new SpObjectTokens(tokens);
            }
        }

        /// <summary>
        /// Queues the text and answers its stream number (0 when only purging, with no text).
        /// Purging drops what is queued and stops what is being spoken; each of those streams
        /// still ends with EndStream. Without the async flag the call waits until it is spoken.
        /// </summary>
        public int Speak(string text, SpeechVoiceSpeakFlags flags)
        {
            Request r;
            lock (sync)
            {
                if ((flags & SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak) != 0)
                {
                    foreach (Request q in queue)
                        q.Purged = true;
                    if (current != null)
                        abortCurrent();
                }
                if (String.IsNullOrEmpty(text) && (flags & SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak) != 0)
                    return 0;
                r = new Request();
                r.Stream = ++lastQueued;
                r.Text = text ?? String.Empty;
                r.Xml = (flags & SpeechVoiceSpeakFlags.SVSFIsXML) != 0;
                r.Output = AudioOutputStream;
                r.Voice = Voice;
                queue.Enqueue(r);
                if (worker == null)
                {
                    worker = new Thread(work);
                    worker.IsBackground = true;
                    worker.Start();
                }
                Monitor.PulseAll(sync);
                if ((flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0)
                    while (lastDone < r.Stream)
                        Monitor.Wait(sync);
            }
            return r.Stream;
        }

        public void Pause()
        {
            lock (sync)
                paused = true;
        }

        public void Resume()
        {
            lock (sync)
            {
                paused = false;
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>
        /// Moves the speaker by sentences, the one kind of item SAPI skips by, from the start of
        /// the current sentence (0 starts it again). Answers the number of sentences moved.
        /// </summary>
        public int Skip(string type, int numItems)
        {
            // SAPI accepts only "Sentence" as the item type; this stub never looks at the type
            // argument and always moves by sentences.
            lock (sync)
            {
                if (current == null || current.Output != null)
                    return 0;
                int target = Math.Max(0, Math.Min(sentenceCount, sentence + numItems));
                skipTo = target;
                Monitor.PulseAll(sync);
                return target - sentence;
            }
        }

        private void abortCurrent()
        {
            abort = true;
            try
            {
                if (engine != null && !engine.HasExited)
                    engine.Kill();
            }
            catch (InvalidOperationException)
            {
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // The engine ended between the check and the kill.
            }
            Monitor.PulseAll(sync);
        }

        private void work()
        {
            while (true)
            {
                Request r;
                lock (sync)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(sync);
                    r = queue.Dequeue();
                    current = r;
                    abort = r.Purged;
                    skipTo = null;
                }
                long position = 0;
                try
                {
                    if (!abort)
                        position = r.Output != null ? speakToStream(r) : speakToSpeaker(r);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("SpeechLib stand-in: " + ex.Message);
                }
                lock (sync)
                {
                    current = null;
                    lastDone = r.Stream;
                    Monitor.PulseAll(sync);
                }
                int stream = r.Stream;
                raise(delegate
                {
                    SpeechEndStreamEventHandler h = EndStream;
                    if (h != null)
                        h(stream, (decimal)position);
                });
            }
        }

        private long speakToStream(Request r)
        {
            byte[] pcm = synthesize(r.Voice, r.Text, r.Xml);
            lock (sync)
                if (abort)
                    return 0;
            r.Output.Write(pcm);
            return pcm.Length;
        }

        private long speakToSpeaker(Request r)
        {
            List<int> starts = sentenceStarts(r.Text);
            SpWaveFormatEx format = new SpWaveFormatEx();
            int chunk = format.AvgBytesPerSec / 20;
            long played = 0;
            using (FileStream wav = new FileStream(Speaker.NextFile(), FileMode.Create))
            {
                writeWavHeader(wav, format, 0);
                lock (sync)
                {
                    sentence = 0;
                    sentenceCount = starts.Count;
                }
                while (true)
                {
                    int index;
                    lock (sync)
                    {
                        if (abort || sentence >= sentenceCount)
                            break;
                        index = sentence;
                    }
                    int start = starts[index];
                    int length = (index + 1 < starts.Count ? starts[index + 1] : r.Text.Length) - start;
                    long at = played;
                    raise(delegate
                    {
                        SpeechSentenceEventHandler h = Sentence;
                        if (h != null)
                            h(r.Stream, (decimal)at, start, length);
                    });
                    byte[] pcm = synthesize(r.Voice, r.Text.Substring(start, length), r.Xml);
                    for (int offset = 0; offset < pcm.Length; offset += chunk)
                    {
                        lock (sync)
                        {
                            while (paused && !abort && skipTo == null)
                                Monitor.Wait(sync);
                            if (abort || skipTo != null)
                                break;
                        }
                        int n = Math.Min(chunk, pcm.Length - offset);
                        wav.Write(pcm, offset, n);
                        played += n;
                        Thread.Sleep(n * 1000 / format.AvgBytesPerSec);
                    }
                    lock (sync)
                    {
                        sentence = skipTo.HasValue ? skipTo.Value : sentence + 1;
                        skipTo = null;
                    }
                }
                wav.Position = 0;
                writeWavHeader(wav, format, played);
            }
            return played;
        }

        /// <summary>
        /// Runs espeak-ng on the text and answers the PCM of the WAV it writes, scaled to the
        /// voice's volume.
        /// </summary>
        private byte[] synthesize(SpObjectToken voice, string text, bool xml)
        {
            ProcessStartInfo psi = new ProcessStartInfo("espeak-ng", "-b 1 -m --stdout -v " + voice.EngineVoice);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            Process p;
            lock (sync)
            {
                if (abort)
                    return new byte[0];
                p = engine = Process.Start(psi);
            }
            MemoryStream wav = new MemoryStream();
            Thread reader = new Thread(delegate() { p.StandardOutput.BaseStream.CopyTo(wav); });
            reader.Start();
            p.ErrorDataReceived += delegate { };
            p.BeginErrorReadLine();
            byte[] input = Encoding.UTF8.GetBytes("<speak>" + toMarkup(text, xml) + "</speak>");
            try
            {
                p.StandardInput.BaseStream.Write(input, 0, input.Length);
                p.StandardInput.Close();
            }
            catch (IOException)
            {
            }
            reader.Join();
            p.WaitForExit();
            lock (sync)
                engine = null;
            p.Close();
            return scale(pcmOf(wav.ToArray()), Volume);
        }

        /// <summary>
        /// SAPI XML as espeak-ng markup: silence becomes a break, emph becomes emphasis, other tags
        /// are left for espeak-ng to skip, and a stray &amp; or &lt; becomes text. Plain text is
        /// escaped whole.
        /// </summary>
        private static string toMarkup(string text, bool xml)
        {
            if (!xml)
                return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            text = Regex.Replace(text, @"&(?!(#\d+|#x[0-9a-fA-F]+|[A-Za-z]+);)", "&amp;");
            text = Regex.Replace(text, @"<(?![A-Za-z/!?])", "&lt;");
            text = Regex.Replace(text, @"<silence\s+msec\s*=\s*""(\d+)""\s*/>", "<break time=\"$1ms\"/>", RegexOptions.IgnoreCase);
            return Regex.Replace(text, @"<(/?)emph>", "<$1emphasis>", RegexOptions.IgnoreCase);
        }

        private static byte[] pcmOf(byte[] wav)
        {
            for (int i = 12; i + 8 <= wav.Length; )
            {
                int size = BitConverter.ToInt32(wav, i + 4);
                if (Encoding.ASCII.GetString(wav, i, 4) == "data")
                {
                    int length = (wav.Length - i - 8) & ~1;
                    byte[] pcm = new byte[length];
                    Array.Copy(wav, i + 8, pcm, 0, length);
                    return pcm;
                }
                i += 8 + size;
            }
            return new byte[0];
        }

        private static byte[] scale(byte[] pcm, int volume)
        {
            if (volume >= 100)
                return pcm;
            for (int i = 0; i + 1 < pcm.Length; i += 2)
            {
                short s = (short)(BitConverter.ToInt16(pcm, i) * Math.Max(0, volume) / 100);
                pcm[i] = (byte)s;
                pcm[i + 1] = (byte)(s >> 8);
            }
            return pcm;
        }

        private static void writeWavHeader(Stream s, SpWaveFormatEx f, long dataLength)
        {
            BinaryWriter w = new BinaryWriter(s);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write((int)(36 + dataLength));
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write(f.Channels);
            w.Write(f.SamplesPerSec);
            w.Write(f.AvgBytesPerSec);
            w.Write(f.BlockAlign);
            w.Write(f.BitsPerSample);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write((int)dataLength);
            w.Flush();
        }

        /// <summary>
        /// Where sentences start: after ., ! or ? (closing quotes and brackets may follow) and
        /// white space, and after a line break.
        /// </summary>
        private static List<int> sentenceStarts(string text)
        {
            List<int> starts = new List<int>();
            bool atStart = true;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (Char.IsWhiteSpace(c))
                {
                    if (c == '\n' || c == '\r')
                        atStart = true;
                    else if (!atStart)
                    {
                        int j = i - 1;
                        while (j >= 0 && "\"')]\u201D\u2019".IndexOf(text[j]) != -1)
                            j--;
                        atStart = j >= 0 && ".!?".IndexOf(text[j]) != -1;
                    }
                }
                else if (atStart)
                {
                    starts.Add(i);
                    atStart = false;
                }
            }
            if (starts.Count == 0)
                starts.Add(0);
            return starts;
        }

        private static List<SpObjectToken> loadVoices()
        {
            ProcessStartInfo psi = new ProcessStartInfo("espeak-ng", "--voices");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            List<KeyValuePair<int, SpObjectToken>> found = new List<KeyValuePair<int, SpObjectToken>>();
            using (Process p = Process.Start(psi))
            {
                string line;
                p.StandardOutput.ReadLine();
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    string[] f = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    int priority;
                    if (f.Length < 5 || !Int32.TryParse(f[0], out priority))
                        continue;
                    SpObjectToken t = new SpObjectToken(f[3].Replace('_', ' '));
                    t.EngineVoice = f[4];
                    t.Attributes["Name"] = f[3];
                    t.Attributes["Language"] = localeIdOf(f[1]);
                    t.Attributes["Gender"] = f[2].EndsWith("F") ? "Female" : "Male";
                    t.Attributes["Age"] = "Adult";
                    t.Attributes["Vendor"] = "eSpeak NG";
                    found.Add(new KeyValuePair<int, SpObjectToken>(priority * 1000 + found.Count, t));
                }
                p.WaitForExit();
            }
            found.Sort(delegate(KeyValuePair<int, SpObjectToken> a, KeyValuePair<int, SpObjectToken> b) { return a.Key.CompareTo(b.Key); });
            return found.ConvertAll(delegate(KeyValuePair<int, SpObjectToken> e) { return e.Value; });
        }

        private static string localeIdOf(string language)
        {
            try
            {
                return new CultureInfo(language).LCID.ToString("X");
            }
            catch (ArgumentException)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Hands an event to the one thread that raises them, in the order they were raised.
        /// </summary>
        private static void raise(ThreadStart e)
        {
            lock (events)
            {
                events.Enqueue(e);
                if (eventThread == null)
                {
                    eventThread = new Thread(pumpEvents);
                    eventThread.IsBackground = true;
                    eventThread.Start();
                }
                Monitor.Pulse(events);
            }
        }

        private static void pumpEvents()
        {
            while (true)
            {
                ThreadStart e;
                lock (events)
                {
                    while (events.Count == 0)
                        Monitor.Wait(events);
                    e = events.Dequeue();
                }
                try
                {
                    e();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("SpeechLib stand-in event handler: " + ex);
                }
            }
        }
    }
}
