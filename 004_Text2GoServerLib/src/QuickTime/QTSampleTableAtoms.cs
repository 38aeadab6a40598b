/*
 * The sample tables of a track besides the descriptions and chunk offsets: time-to-sample (stts,
 * runs of samples of equal duration), sample-to-chunk (stsc, runs of chunks holding equal sample
 * counts) and sample sizes (stsz, one size for all samples or a size each). Each reads its version
 * word, count and entries, and writes them back with a header sized from the current entries.
 */
using System.Collections.Generic;

namespace QuickTime
{
    /// <summary>
    /// One stts entry: Count consecutive samples that each last Duration. Entries (3, 100) and (2,
    /// 50) describe 5 samples lasting 3·100 + 2·50 = 400 units in all.
    /// </summary>
    public class QTTimeToSample
    {
        uint count;
        uint duration;

        public QTTimeToSample(uint count, uint duration)
        {
            this.count = count;
            this.duration = duration;
        }

        public uint Count
        {
            get { return count; }
        }

        /// <summary>
        /// Duration of each sample of the run, in the media's time scale.
        /// </summary>
        public uint Duration
        {
            get { return duration; }
        }
    }

    public class QTTimeToSampleAtomType : QTAtomType
    {
        public const string Id = "stts";

        public QTTimeToSampleAtomType() : base(Id, false) { }

        public override QTAtom Create(QTAtomHdr header, QTAtom parent)
        {
            return new QTTimeToSampleAtom(header, parent);
        }
    }

    public class QTTimeToSampleAtom : QTAtom
    {
        uint flagsAndVersion;
        /// <summary>
        /// Starts empty so an atom made for a new file can be filled through AddTimeToSample and
        /// written without ever calling Read.
        /// </summary>
        List<QTTimeToSample> sampleTimes = new List<QTTimeToSample>();

        public QTTimeToSampleAtom(QTAtomHdr header, QTAtom parent) : base(header, parent) { }

        public List<QTTimeToSample> SampleTimeTable
        {
            get { return sampleTimes; }
        }

        public void AddTimeToSample(QTTimeToSample timeToSample)
        {
            sampleTimes.Add(timeToSample);
        }

        public override void Read(QTReader reader)
        {
            flagsAndVersion = reader.ReadUInt32();
            uint count = reader.ReadUInt32();
            // Read replaces the list rather than appending to it, so entries added before Read are
            // discarded.
            sampleTimes = new List<QTTimeToSample>();
            for (uint i = 0; i < count; i++)
                sampleTimes.Add(new QTTimeToSample(reader.ReadUInt32(), reader.ReadUInt32()));
        }

        public override void Write(QTReader reader, QTWriter writer)
        {
            // The header is written with the length computed from the current list, so entries
            // added after Read are counted in it.
            Header.Write(writer, CalculateNewLength());
            writer.WriteUInt32(flagsAndVersion);
            // The count written is the list's size, not the value read, so it always matches the
            // entries that follow.
            writer.WriteUInt32((uint)sampleTimes.Count);
            foreach (QTTimeToSample sampleTime in sampleTimes)
            {
                writer.WriteUInt32(sampleTime.Count);
                writer.WriteUInt32(sampleTime.Duration);
            }
        }

        public override long CalculateNewLength()
        {
            // 16 bytes cover the header, the version word and the count, and each entry adds 8.
            // Three entries give 16 + 3·8 = 40.
            return 16 + 8 * sampleTimes.Count;
        }
    }

    /// <summary>
    /// One stsc entry. From FirstChunk up to the chunk before the next entry's FirstChunk, every
    /// chunk holds SamplesPerChunk samples. Entries (1, 4, 1) and (3, 2, 1) in a five-chunk track
    /// give chunks 1–2 four samples each and chunks 3–5 two each, 14 in all.
    /// </summary>
    public class QTSampleToChunk
    {
        uint firstChunk;
        uint samplesPerChunk;
        uint sampleDescriptionId;

        public QTSampleToChunk(uint firstChunk, uint samplesPerChunk, uint sampleDescriptionId)
        {
            this.firstChunk = firstChunk;
            this.samplesPerChunk = samplesPerChunk;
            this.sampleDescriptionId = sampleDescriptionId;
        }

        /// <summary>
        /// One-based number of the first chunk of the run.
        /// </summary>
        public uint FirstChunk
        {
            get { return firstChunk; }
        }

        public uint SamplesPerChunk
        {
            get { return samplesPerChunk; }
        }

        public uint SampleDescriptionId
        {
            get { return sampleDescriptionId; }
        }
    }

    public class QTSampleToChunkAtomType : QTAtomType
    {
        public const string Id = "stsc";

        public QTSampleToChunkAtomType() : base(Id, false) { }

        public override QTAtom Create(QTAtomHdr header, QTAtom parent)
        {
            return new QTSampleToChunkAtom(header, parent);
        }
    }

    public class QTSampleToChunkAtom : QTAtom
    {
        uint flagsAndVersion;
        List<QTSampleToChunk> sampleToChunks = new List<QTSampleToChunk>();

        public QTSampleToChunkAtom(QTAtomHdr header, QTAtom parent) : base(header, parent) { }

        public List<QTSampleToChunk> SampleToChunkTable
        {
            get { return sampleToChunks; }
        }

        public void AddSampleToChunk(QTSampleToChunk sampleToChunk)
        {
            sampleToChunks.Add(sampleToChunk);
        }

        public override void Read(QTReader reader)
        {
            flagsAndVersion = reader.ReadUInt32();
            uint count = reader.ReadUInt32();
            sampleToChunks = new List<QTSampleToChunk>();
            for (uint i = 0; i < count; i++)
                sampleToChunks.Add(new QTSampleToChunk(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
        }

        public override void Write(QTReader reader, QTWriter writer)
        {
            Header.Write(writer, CalculateNewLength());
            writer.WriteUInt32(flagsAndVersion);
            writer.WriteUInt32((uint)sampleToChunks.Count);
            foreach (QTSampleToChunk sampleToChunk in sampleToChunks)
            {
                writer.WriteUInt32(sampleToChunk.FirstChunk);
                writer.WriteUInt32(sampleToChunk.SamplesPerChunk);
                writer.WriteUInt32(sampleToChunk.SampleDescriptionId);
            }
        }

        public override long CalculateNewLength()
        {
            // Each entry adds 12 bytes, so two entries give 16 + 24 = 40.
            return 16 + 12 * sampleToChunks.Count;
        }
    }

    /// <summary>
    /// With a common sample size other than 0 the table is empty and only the count is stored.
    /// </summary>
    public class QTSampleSizeAtom : QTAtom
    {
        uint flagsAndVersion;
        uint sampleSize;
        uint sampleCount;
        List<uint> sampleSizes = new List<uint>();

        public QTSampleSizeAtom(QTAtomHdr header, QTAtom parent) : base(header, parent) { }

        public List<uint> SizeTable
        {
            get { return sampleSizes; }
        }

        public void AddSampleSize(uint size)
        {
            sampleSizes.Add(size);
        }

        public override void Read(QTReader reader)
        {
            flagsAndVersion = reader.ReadUInt32();
            sampleSize = reader.ReadUInt32();
            sampleCount = reader.ReadUInt32();
            sampleSizes = new List<uint>();
            // Per-sample sizes follow only when the common size is 0. Otherwise nothing after the
            // count is read and the list stays empty.
            if (sampleSize == 0)
                for (uint i = 0; i < sampleCount; i++)
                    sampleSizes.Add(reader.ReadUInt32());
        }

        public override void Write(QTReader reader, QTWriter writer)
        {
            Header.Write(writer, CalculateNewLength());
            writer.WriteUInt32(flagsAndVersion);
            writer.WriteUInt32(sampleSize);
            // With a common size of 0, the written count is the list's size and matches the
            // entries that follow. Otherwise the count read from the file is written back
            // unchanged.
            writer.WriteUInt32(sampleSize == 0 ? (uint)sampleSizes.Count : sampleCount);
            foreach (uint size in sampleSizes)
                writer.WriteUInt32(size);
        }

        public override long CalculateNewLength()
        {
            // 20 bytes cover the header and the three words. A file with common size 512 for 1000
            // samples is written back as 20 bytes, and one with size 0 and 3 listed sizes as 20 +
            // 12 = 32.
            return 20 + 4 * sampleSizes.Count;
        }
    }
}
