/*
 * Defines the QuickTime track atom and its type registration, and works out where new audio data
 * should go in a track. QTTrackAtomType builds a QTTrackAtom for each header it is given, and the
 * track reads its media header child for duration and time scale. InsertChunk turns a time in
 * milliseconds into a sample number using the time-to-sample table, maps that sample to a chunk
 * using the sample-to-chunk table, and looks up that chunk's file offset. It then asks the root
 * atom to shift later chunk offsets by the inserted length.
 */
using System;
using System.Collections.Generic;
using Text2GoLib;

namespace QuickTime
{
    // The QuickTime Track Atom (Container)
    public class QTTrackAtomType : QTAtomType
    {
        public const string Id = "trak";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QTTrackAtomType()
            : base(Id, true)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override QTAtom Create(QTAtomHdr header, QTAtom parent)
        {
            return new QTTrackAtom(header, parent);
        }
    }

    // The QuickTime Track Atom
    public class QTTrackAtom : QTAtom
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QTTrackAtom(QTAtomHdr header, QTAtom parent)
            : base(header, parent)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Read(QTReader reader)
        {
            base.Read(reader);
        }

        public uint Duration
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Duration and TimeScale look up the media header child on each read and give 0
                // when it is missing; InsertChunk refuses to work when the time scale is 0.
                QTMediaHeaderAtom hdr = FindChildByType("mdhd") as QTMediaHeaderAtom;
                if (hdr == null)
                    return 0;
                return hdr.Duration;
            }
        }

        public uint TimeScale
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                QTMediaHeaderAtom hdr = FindChildByType("mdhd") as QTMediaHeaderAtom;
                if (hdr == null)
                    return 0;
                return hdr.TimeScale;
            }
        }

        // returns point in file where chunk is to be inserted, or -1 if error
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public long InsertChunk(long timeInMSecs, uint length)
        {
            FindChildByType("mdia");
            QTTimeToSampleAtom stts = FindChildByType("stts") as QTTimeToSampleAtom;
            QTSampleToChunkAtom stsc = FindChildByType("stsc") as QTSampleToChunkAtom;
            QTChunkOffsetAtom stco = FindChildByTypes("stco", "co64") as QTChunkOffsetAtom;

            if (TimeScale == 0 || stts == null || stsc == null || stco == null)
                return -1;

            // find the sample where this timestamp is
            List<QTTimeToSample> sampleTable = stts.SampleTimeTable;
            // Walks the time-to-sample runs, each spanning Count * Duration time-scale units.
            // Example: with TimeScale 1000 and three runs of 10 samples of 100 units, each run
            // lasts 1000 ms. A time of 2500 ms passes two runs (20 samples, 500 ms left) and adds
            // round(500 / 100) = 5, giving sample 25. A time past all runs ends at the total
            // sample count.
            long numSamples = 0;
            foreach (QTTimeToSample samp in sampleTable)
            {
                long totalMsecs = samp.Count * samp.Duration;
                long chunkDurationInMSecs = 1000 * totalMsecs / TimeScale;

                if (timeInMSecs < chunkDurationInMSecs)
                {
                    numSamples += (long)Math.Round(timeInMSecs / (samp.Duration * 1000.0 / TimeScale));
                    break;
                }
                
                numSamples += samp.Count;
                timeInMSecs -= chunkDurationInMSecs;
            }

            // grab the chunk where this sample is located
            int sampleChunk = 0;
            long sampleIndex = numSamples;
            List<QTSampleToChunk> chunkTable = stsc.SampleToChunkTable;
            // Each sample-to-chunk run lasts until the next run's first chunk. Continuing the
            // example with runs starting at chunks 1 and 3, holding 4 and 2 samples per chunk: the
            // first run covers 2 chunks (8 samples), leaving 17, so the result is chunk 2 + 17 / 2
            // = 10, a zero-based index.
            for (int i = 0; i < chunkTable.Count; i++)
            {
                uint samplesPerChunk = chunkTable[i].SamplesPerChunk;
                if (i < chunkTable.Count - 1)
                {
                    uint total = chunkTable[i + 1].FirstChunk - chunkTable[i].FirstChunk;
                    if (sampleIndex < total * samplesPerChunk)
                    {
                        sampleChunk += (int)(sampleIndex / samplesPerChunk);
                        break;
                    }
                    sampleChunk += (int)total;
                    sampleIndex -= (long)total * samplesPerChunk;
                }
                else
                {
                    sampleChunk += (int)(sampleIndex / samplesPerChunk);
                    break;
                }
            }

            // get the position in the file where this chunk is located
            List<long> offsetTable = stco.OffsetTable;

            // Later chunk offsets are shifted by the inserted length before the position is
            // returned.
            if (sampleChunk < offsetTable.Count)
            {
                long offset = offsetTable[sampleChunk];

                // update offsets of all chunks beyond this position to point to their new positions in the file
                Root.UpdateChunkOffsets(offset, length);

                return offset;
            }
            return -1;
        }
    }
}
