/*
 * Tests the QuickTime atom library in two ways: against a real .m4a that ffmpeg writes for the
 * test, and against a track tree built atom by atom in memory. Run starts an external program,
 * reads its output and fails the test if the program exits non-zero. MakeM4a uses Run to write a
 * temporary file. Make creates an empty atom of the given type through the type registry, and the
 * in-memory test builds its tree from these atoms.
 */
using System;
using System.Diagnostics;
using System.IO;
using QuickTime;
using Xunit;

namespace Tests
{
    public class QuickTimeTests
    {
        static string Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                // Standard output is read to its end before WaitForExit, so a program that fills
                // the pipe is not left waiting for a reader; standard error is read after exit and
                // goes into the assertion's message.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, program + ": " + process.StandardError.ReadToEnd());
                return output;
            }
        }

        /// <summary>
        /// A second of sine, AAC in an .m4a as Debian's ffmpeg writes it (one chunk, moov last).
        /// </summary>
        static string MakeM4a()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".m4a");
            Run("ffmpeg", "-v error -f lavfi -i sine=frequency=440:duration=1 -c:a aac \"" + path + "\"");
            return path;
        }

        static QTAtom Make(string type)
        {
            return QTAtomTypeRegistry.Instance.GetAtom(type).Create();
        }

        [Fact]
        public void FileWithoutChaptersIsWrittenBackUnchanged()
        {
            string source = MakeM4a();
            string target = source + ".copy.m4a";
            QuickTimeFile file = new QuickTimeFile(source);
            file.Read();
            // With null chapters the test expects the output to match the source byte for byte, so
            // every atom is written back exactly as it was read.
            file.WriteWithChapters(target, null);
            file.Close();
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
        }

        /// <summary>
        /// A chapter inserted into a track whose offsets are 64-bit, in its last (here only) chunk,
        /// goes before that chunk, which moves up by the inserted length.
        /// </summary>
        [Fact]
        public void ChunkInsertedIntoLastChunkOfA64BitOffsetTable()
        {
            // The tree holds the fewest atoms InsertChunk needs: a media header with a time scale,
            // plus a sample table with time-to-sample, sample-to-chunk and chunk offset entries,
            // all in chunk 1.
            QTRoot root = new QTRoot(0);
            QTTrackAtom track = Make("trak") as QTTrackAtom;
            QTMediaHeaderAtom mediaHeader = Make("mdhd") as QTMediaHeaderAtom;
            mediaHeader.TimeScale = 1000;
            QTAtom sampleTable = Make("stbl");
            QTTimeToSampleAtom timeToSample = Make("stts") as QTTimeToSampleAtom;
            timeToSample.AddTimeToSample(new QTTimeToSample(10, 100));
            QTSampleToChunkAtom sampleToChunk = Make("stsc") as QTSampleToChunkAtom;
            sampleToChunk.AddSampleToChunk(new QTSampleToChunk(1, 10, 1));
            QTChunkOffsetAtom chunkOffsets = Make("co64") as QTChunkOffsetAtom;
            // 0x100000000 is one more than the largest 32-bit value, so this offset fits only in a
            // co64 table.
            chunkOffsets.AddOffset(0x100000000);
            sampleTable.AddChild(timeToSample);
            sampleTable.AddChild(sampleToChunk);
            sampleTable.AddChild(chunkOffsets);
            track.AddChild(mediaHeader);
            track.AddChild(sampleTable);
            root.AddChild(track);

            // The answer is where the new chunk goes, which is the old chunk's offset. That chunk
            // then moves up by the 20 inserted bytes.
            Assert.Equal(0x100000000, track.InsertChunk(500, 20));
            Assert.Equal(0x100000000 + 20, chunkOffsets.OffsetTable[0]);
        }
    }
}
