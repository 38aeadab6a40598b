/*
 * Loads an MPEG-4 atom tree from disk, can graft chapter tracks onto it, and writes the tree to a
 * new file. Read must run first: it opens the source through a QTReader that stays open and sets
 * the root atom. WriteWithChapters and ToString both pass that reader on, so Close belongs after
 * them. WriteWithChapters first computes chapter durations. It then builds a title track and, if
 * any chapter has a cover, an image track, each placing sample data into the movie data atom at
 * offsets from the first track. Last, it links those tracks to the first track through a chap
 * reference and switches the file type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Drawing;
using System.Drawing.Imaging;

namespace QuickTime
{
    public class QuickTimeFile
    {
        /// <summary>
        /// Time units per second for every added track and for chapter durations. Chapter start
        /// times are in milliseconds and are scaled by 600/1000, so a start of 2500 ms becomes 1500
        /// units.
        /// </summary>
        const uint DEFAULT_TIME_SCALE = 600;

        /// <summary>
        /// Holds the text that ToString returns; only AppendLine writes to it.
        /// </summary>
        string output;
        /// <summary>
        /// Source path opened by Read and OpenFile; WriteWithChapters writes to its own filename
        /// parameter, which shadows this field.
        /// </summary>
        string filename;
        /// <summary>
        /// Top of the parsed atom tree, set by Read; every chapter method searches and edits this
        /// tree in memory.
        /// </summary>
        QTRoot root;
        /// <summary>
        /// Left open after Read because root.Write and GetChapterText are handed it; Close releases
        /// it and sets it to null.
        /// </summary>
        QTReader reader;

        public QuickTimeFile(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Sizes the root from the reader's length and lets it parse its children from the reader;
        /// the stream is not closed here.
        /// </summary>
        public void Read()
        {
            reader = new QTReader(new BinaryReader(OpenFile()));
            root = new QTRoot(reader.Length);
            root.Read(reader);
        }

        /// <summary>
        /// A second call does nothing because reader has already been cleared.
        /// </summary>
        public void Close()
        {
            if (reader != null)
            {
                reader.Reader.Close();
                reader = null;
            }
        }

        /// <summary>
        /// A null or empty chapter list skips all chapter work, so the tree is written as it was
        /// read. FileMode.Create replaces any existing file at the target path.
        /// </summary>
        public void WriteWithChapters(string filename, List<AudioChapter> chapters)
        {
            if (chapters != null && chapters.Count > 0)
                AddChaptersToFile(chapters);

            QTWriter writer = new QTWriter(new BinaryWriter(File.Open(filename, FileMode.Create)));
            try
            {
                root.Write(reader, writer);
            }
            finally
            {
                writer.Writer.Close();
            }
        }

        /// <summary>
        /// Dumps the file length, the indented atom tree, then each track followed by the chapter
        /// text read from its sample table. Read must have run, since reader and root are used
        /// directly.
        /// </summary>
        public override string ToString()
        {
            output = "";
            AppendLine(String.Format("Length: {0}", reader.Length));

            OutputTree(root, 0);

            List<QTAtom> trackAtoms = root.FindChildrenByType("trak");
            AppendLine(String.Format("Tracks {0}:", trackAtoms.Count));
            foreach (QTAtom trackAtom in trackAtoms)
            {
                AppendLine(trackAtom.ToString());

                // Tracks where this lookup finds no stbl are listed without chapter text.
                QTSampleTableAtom sampleTableAtom = trackAtom.FindChildByType("stbl") as QTSampleTableAtom;

                if (sampleTableAtom != null)
                    AppendLine(sampleTableAtom.GetChapterText(reader));
            }
            return output;
        }

        /// <summary>
        /// Depth-first, four spaces per level: a child of the root gets 4 spaces, a grandchild 8.
        /// </summary>
        public void OutputTree(QTAtom parent, int level)
        {
            // This local builder shadows the output field and only formats one line.
            StringBuilder output = new StringBuilder();
            output.Append(' ', level * 4);
            output.Append(parent.ToString());
            AppendLine(output.ToString());

            foreach (QTAtom child in parent.Children)
                OutputTree(child, level + 1);
        }

        /// <summary>
        /// FileNotFoundException derives from IOException, so a missing file also waits through
        /// every retry before the last attempt throws.
        /// </summary>
        FileStream OpenFile()
        {
            // Sometimes iTunes is still holding the file we just tagged, try opening it a few times
            int retries = 10;
            // The test runs before the decrement, so the body runs ten times with a one-second
            // pause after each failure, about ten seconds in all before the final try.
            while (retries-- > 0)
            {
                try
                {
                    return File.Open(filename, FileMode.Open, FileAccess.Read);
                }
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
            // Last attempt, throws exception if unsuccessful
            return File.Open(filename, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Durations have to be set before the tracks are built, because CreateTimeToSample reads
        /// chapter.Duration. A returned id of 0 means the track was not built, because moov, a
        /// first track or mdat is missing, and that id is left out of the chap reference.
        /// </summary>
        void AddChaptersToFile(List<AudioChapter> chapters)
        {
            // Build chapter durations from start times
            CalculateDurations(chapters);

            List<uint> trackIds = new List<uint>();
            uint trackId = AddTextTrack(chapters);
            if (trackId > 0)
                trackIds.Add(trackId);

            // The image track is built only when some chapter has a cover; AddImageTrack then
            // fills in covers for the other chapters.
            AudioChapter chapterWithCoverImage = FindChapterWithCoverImage(chapters);
            if (chapterWithCoverImage != null)
            {
                trackId = AddImageTrack(chapters);
                if (trackId > 0)
                    trackIds.Add(trackId);
            }

            // Associate tracks with audio track so iTunes can find them, and add language
            AssociateTracks(trackIds);
        }

        /// <summary>
        /// Returns the first chapter in list order that has a cover, or null.
        /// </summary>
        AudioChapter FindChapterWithCoverImage(List<AudioChapter> chapters)
        {
            foreach (AudioChapter chapter in chapters)
                if (chapter.CoverImage != null)
                    return chapter;
            return null;
        }

        /// <summary>
        /// Each chapter except the last lasts until the next one starts; the last gets whatever
        /// remains of the first track's length. Example: a track of 60000 units at scale 1000 is 60
        /// s, which is 36000 units here. Chapters starting at 0 and 20000 ms then give 12000 units
        /// to the first and 24000 to the last.
        /// </summary>
        void CalculateDurations(List<AudioChapter> chapters)
        {
            QTTrackAtom audioTrack = FindFirstAudioTrack();
            if (audioTrack == null)
                return;

            // The long cast keeps Duration times 600 from overflowing 32 bits before the division.
            long remainingDuration = ((long)audioTrack.Duration * DEFAULT_TIME_SCALE / audioTrack.TimeScale);
            for (int i = 0; i < chapters.Count - 1; i++)
            {
                chapters[i].Duration = ((chapters[i + 1].StartTime - chapters[i].StartTime)
                    * DEFAULT_TIME_SCALE / 1000);
                remainingDuration -= chapters[i].Duration;
            }
            // If the start times reach or pass the end of the track, the last chapter keeps the
            // Duration it already had.
            if (remainingDuration > 0 && chapters.Count > 0)
                chapters[chapters.Count - 1].Duration = remainingDuration;
        }

        /// <summary>
        /// Turns the first track into the owner of the chapters: it switches ftyp to the audiobook
        /// type, enables the track and adds a tref with a chap reference to the new track ids. It
        /// also sets the media language and rewrites the handler and data-reference atoms. It
        /// returns without changes if ftyp or a track is missing. The later lookups of tkhd, mdhd,
        /// hdlr, minf and dref are not checked for null.
        /// </summary>
        void AssociateTracks(List<uint> trackIds)
        {
            QTFileTypeAtom fileTypeAtom = root.FindChildByType("ftyp") as QTFileTypeAtom;
            QTTrackAtom audioTrack = FindFirstAudioTrack();
            if (fileTypeAtom == null || audioTrack == null)
                return;
            fileTypeAtom.SetTypeToAudioBook();

            QTTrackHeaderAtom audioTrackHeader = audioTrack.FindChildByType("tkhd") as QTTrackHeaderAtom;
            audioTrackHeader.FlagsAndVersion = (uint)TRACK_HEADER_FLAGS.TRACK_ENABLED
                | (uint)TRACK_HEADER_FLAGS.TRACK_IN_MOVIE
                | (uint)TRACK_HEADER_FLAGS.TRACK_IN_PREVIEW
                | (uint)TRACK_HEADER_FLAGS.TRACK_IN_POSTER;

            // The ids come in the order the tracks were added, the text track first and then the
            // image track.
            QTTrackReferenceAtom trackReferenceAtom = MakeAtom("tref") as QTTrackReferenceAtom;
            trackReferenceAtom.AddTrackReference(new QTTrackReference(QTAtomType.StringToType("chap"), trackIds));
            audioTrack.InsertChild("mdia", trackReferenceAtom);

            QTMediaHeaderAtom mediaHeaderAtom = audioTrack.FindChildByType("mdhd") as QTMediaHeaderAtom;
            mediaHeaderAtom.Language = 0; // Default to English

            // The existing handler is overwritten in place with fixed sound-handler values rather
            // than replaced.
            QTHandlerReferenceAtom handlerReferenceAtom = audioTrack.FindChildByType("hdlr") as QTHandlerReferenceAtom;
            handlerReferenceAtom.ComponentType = QTAtomType.StringToType("dhlr");
            handlerReferenceAtom.ComponentSubtype = QTAtomType.StringToType("soun");
            handlerReferenceAtom.ComponentManufacturer = QTAtomType.StringToType("appl");
            handlerReferenceAtom.ComponentFlags = 0;
            handlerReferenceAtom.ComponentFlagsMask = 0x10021;
            handlerReferenceAtom.ComponentName = "Apple Sound Media Handler";

            QTAtom audioMediaInfoAtom = audioTrack.FindChildByType("minf");

            // A fresh data handler is inserted into minf at the position named dinf.
            handlerReferenceAtom = MakeAtom("hdlr") as QTHandlerReferenceAtom;
            handlerReferenceAtom.ComponentType = QTAtomType.StringToType("dhlr");
            handlerReferenceAtom.ComponentSubtype = QTAtomType.StringToType("url ");
            handlerReferenceAtom.ComponentManufacturer = QTAtomType.StringToType("appl");
            handlerReferenceAtom.ComponentFlags = 1;
            handlerReferenceAtom.ComponentFlagsMask = 0x1002E;
            handlerReferenceAtom.ComponentName = "Apple Alias Data Handler";
            audioMediaInfoAtom.InsertChild("dinf", handlerReferenceAtom);

            QTDataReferenceAtom dataReferenceAtom = audioMediaInfoAtom.FindChildByType("dref") as QTDataReferenceAtom;
            // Clearing first leaves dref holding exactly the one alis entry added next, whatever
            // references it had before.
            dataReferenceAtom.Clear();
            dataReferenceAtom.AddDataReference(new QTDataReference(QTAtomType.StringToType("alis"), 1, new byte[0]));
        }

        /// <summary>
        /// Builds a complete chapter-title track: header, edit list, media header and handler,
        /// media info with data reference, and a sample table with one text sample per chapter.
        /// Returns the new track id, or 0 with nothing changed if moov, a first track or mdat is
        /// missing.
        /// </summary>
        uint AddTextTrack(List<AudioChapter> chapters)
        {
            QTMovieAtom movieAtom = root.FindChildByType("moov") as QTMovieAtom;
            QTTrackAtom firstTrack = FindFirstAudioTrack();
            QTMovieDataAtom movieDataAtom = root.FindChildByType("mdat") as QTMovieDataAtom;
            if (movieAtom == null || firstTrack == null || movieDataAtom == null)
                return 0;

            // Example: a first track of 2,646,000 units at scale 44100 is 60 s, which gives 36000
            // units at scale 600.
            uint duration = (uint)((long)firstTrack.Duration * DEFAULT_TIME_SCALE / firstTrack.TimeScale);

            QTTrackAtom textTrack = MakeAtom("trak") as QTTrackAtom;
            QTTrackHeaderAtom trackHeader = MakeAtom("tkhd") as QTTrackHeaderAtom;
            trackHeader.TrackId = root.GetNewTrackId();
            // This track is left without TRACK_ENABLED, while the image track and, after
            // AssociateTracks, the audio track are enabled.
            trackHeader.FlagsAndVersion = (uint)TRACK_HEADER_FLAGS.TRACK_IN_MOVIE
                | (uint)TRACK_HEADER_FLAGS.TRACK_IN_PREVIEW | (uint)TRACK_HEADER_FLAGS.TRACK_IN_POSTER;
            trackHeader.Duration = (firstTrack.FindChildByType("tkhd") as QTTrackHeaderAtom).Duration;
            textTrack.AddChild(trackHeader);
            QTAtom editAtom = MakeAtom("edts");
            QTEditListAtom editListAtom = MakeAtom("elst") as QTEditListAtom;
            editListAtom.AddEditList(new QTEditList(trackHeader.Duration, 0, 0x10000));
            editAtom.AddChild(editListAtom);
            textTrack.AddChild(editAtom);

            QTAtom textMediaAtom = MakeAtom("mdia");
            QTMediaHeaderAtom textMediaHeaderAtom = MakeAtom("mdhd") as QTMediaHeaderAtom;
            // The same 600 scale is used for the durations written into stts, so the sample times
            // add up against this duration.
            textMediaHeaderAtom.TimeScale = DEFAULT_TIME_SCALE;
            textMediaHeaderAtom.Duration = duration;
            textMediaAtom.AddChild(textMediaHeaderAtom);
            QTHandlerReferenceAtom textHandlerReferenceAtom = MakeAtom("hdlr") as QTHandlerReferenceAtom;
            textHandlerReferenceAtom.ComponentType = QTAtomType.StringToType("mhlr");
            textHandlerReferenceAtom.ComponentSubtype = QTAtomType.StringToType("text");
            textHandlerReferenceAtom.ComponentManufacturer = QTAtomType.StringToType("appl");
            textHandlerReferenceAtom.ComponentFlags = 0x80000001;
            textHandlerReferenceAtom.ComponentFlagsMask = 0x10029;
            textHandlerReferenceAtom.ComponentName = "Tunes Text Media Handler";
            textMediaAtom.AddChild(textHandlerReferenceAtom);

            // The media info nests gmin and text atoms inside gmhd, then adds a data handler and a
            // dinf holding a single alis reference.
            QTAtom textMediaInfoAtom = MakeAtom("minf");
            QTAtom textBaseMediaInfoAtom = MakeAtom("gmhd");
            QTBaseMediaInfoAtom baseMediaInfoAtom = MakeAtom("gmin") as QTBaseMediaInfoAtom;
            textBaseMediaInfoAtom.AddChild(baseMediaInfoAtom);
            QTTextMediaInfoAtom textMediaInfo = MakeAtom("text") as QTTextMediaInfoAtom;
            textBaseMediaInfoAtom.AddChild(textMediaInfo);
            textMediaInfoAtom.AddChild(textBaseMediaInfoAtom);

            textHandlerReferenceAtom = MakeAtom("hdlr") as QTHandlerReferenceAtom;
            textHandlerReferenceAtom.ComponentType = QTAtomType.StringToType("dhlr");
            textHandlerReferenceAtom.ComponentSubtype = QTAtomType.StringToType("url ");
            textHandlerReferenceAtom.ComponentManufacturer = QTAtomType.StringToType("appl");
            textHandlerReferenceAtom.ComponentFlags = 0x00000001;
            textHandlerReferenceAtom.ComponentFlagsMask = 0x1002E;
            textHandlerReferenceAtom.ComponentName = "Apple Alias Data Handler";
            textMediaInfoAtom.AddChild(textHandlerReferenceAtom);
            QTAtom dataInfoAtom = MakeAtom("dinf");
            QTDataReferenceAtom dataReferenceAtom = MakeAtom("dref") as QTDataReferenceAtom;
            dataReferenceAtom.AddDataReference(new QTDataReference(QTAtomType.StringToType("alis"), 1, new byte[0]));
            dataInfoAtom.AddChild(dataReferenceAtom);
            textMediaInfoAtom.AddChild(dataInfoAtom);

            // Each chapter becomes its own chunk holding one sample, which the single (1, 1, 1)
            // stsc entry describes, so stsz and the chunk offsets each get one entry per chapter
            // in list order.
            QTSampleTableAtom sampleTableAtom = MakeAtom("stbl") as QTSampleTableAtom;
            QTSampleDescriptionAtom sampleDescriptionAtom = MakeAtom("stsd") as QTSampleDescriptionAtom;
            sampleDescriptionAtom.AddSampleDescription(new QTTextSampleDescription(1));
            sampleTableAtom.AddChild(sampleDescriptionAtom);

            // The time-to-sample table comes from the chapter durations, so each sample spans its
            // chapter.
            QTTimeToSampleAtom timeToSampleAtom = CreateTimeToSample(chapters);
            sampleTableAtom.AddChild(timeToSampleAtom);

            QTSampleToChunkAtom sampleToChunkAtom = MakeAtom("stsc") as QTSampleToChunkAtom;
            sampleToChunkAtom.AddSampleToChunk(new QTSampleToChunk(1, 1, 1));
            sampleTableAtom.AddChild(sampleToChunkAtom);

            QTSampleSizeAtom sampleSizeAtom = MakeAtom("stsz") as QTSampleSizeAtom;
            QTChunkOffsetAtom chunkOffsetAtom = CreateChunkOffsetAtom();

            foreach (AudioChapter chapter in chapters)
            {
                // The offset returned by InsertChunk for the chapter's start time is used both to
                // place the bytes in mdat and as the chunk offset, so the two always agree.
                byte[] chapterTextBytes = GetTextBytes(chapter.Name);
                long offset = firstTrack.InsertChunk(chapter.StartTime, (uint)chapterTextBytes.Length);
                movieDataAtom.InsertData(offset, chapterTextBytes);
                sampleSizeAtom.AddSampleSize((uint)chapterTextBytes.Length);
                chunkOffsetAtom.AddOffset((uint)offset);
            }
            sampleTableAtom.AddChild(sampleSizeAtom);
            sampleTableAtom.AddChild(chunkOffsetAtom);

            textMediaInfoAtom.AddChild(sampleTableAtom);
            textMediaAtom.AddChild(textMediaInfoAtom);
            textTrack.AddChild(textMediaAtom);

            movieAtom.AddTrack(textTrack);
            return trackHeader.TrackId;
        }

        /// <summary>
        /// Run-length encodes consecutive equal durations into stts entries, cast to uint. Example:
        /// durations 1500, 1500, 900 give (2, 1500) and (1, 900). An empty list gives an stts with
        /// no entries.
        /// </summary>
        QTTimeToSampleAtom CreateTimeToSample(List<AudioChapter> chapters)
        {
            QTTimeToSampleAtom timeToSampleAtom = MakeAtom("stts") as QTTimeToSampleAtom;
            uint duration = 0;
            uint count = 0;
            foreach (AudioChapter chapter in chapters)
            {
                if (chapter.Duration != duration)
                {
                    if (count > 0)
                        timeToSampleAtom.AddTimeToSample(new QTTimeToSample(count, duration));
                    duration = (uint)chapter.Duration;
                    count = 1;
                    continue;
                }
                count++;
            }
            if (count > 0)
                timeToSampleAtom.AddTimeToSample(new QTTimeToSample(count, duration));
            return timeToSampleAtom;
        }

        /// <summary>
        /// Builds a video track of PNG samples, one per chapter, sized from the first chapter with
        /// a cover. Before any check, it fills missing covers in place on the caller's chapters.
        /// Chapters before the first cover get that cover, and later ones inherit the latest cover
        /// before them. Example: null, A, null, B, null become A, A, A, B, B.
        /// </summary>
        uint AddImageTrack(List<AudioChapter> chapters)
        {
            QTMovieAtom movieAtom = root.FindChildByType("moov") as QTMovieAtom;
            QTTrackAtom firstTrack = FindFirstAudioTrack();
            QTMovieDataAtom movieDataAtom = root.FindChildByType("mdat") as QTMovieDataAtom;
            AudioChapter chapterForImage = FindChapterWithCoverImage(chapters);

            // Copy cover from previous chapters to chapters which don't define a cover
            Image firstImage = chapterForImage.CoverImage;
            foreach (AudioChapter chapter in chapters)
            {
                if (chapter.CoverImage == null)
                    chapter.CoverImage = firstImage;
                else
                    firstImage = chapter.CoverImage;
            }

            // The covers have already been filled in by this point even when this check returns 0.
            if (movieAtom == null || firstTrack == null || movieDataAtom == null ||
                chapters.Count == 0 || chapterForImage == null)
                return 0;

            uint duration = (uint)((long)firstTrack.Duration * DEFAULT_TIME_SCALE / firstTrack.TimeScale);

            QTTrackAtom imageTrack = MakeAtom("trak") as QTTrackAtom;
            QTTrackHeaderAtom trackHeader = MakeAtom("tkhd") as QTTrackHeaderAtom;
            trackHeader.TrackId = root.GetNewTrackId();
            trackHeader.FlagsAndVersion = (uint)TRACK_HEADER_FLAGS.TRACK_ENABLED
                | (uint)TRACK_HEADER_FLAGS.TRACK_IN_MOVIE | (uint)TRACK_HEADER_FLAGS.TRACK_IN_PREVIEW
                | (uint)TRACK_HEADER_FLAGS.TRACK_IN_POSTER;
            trackHeader.Duration = (firstTrack.FindChildByType("tkhd") as QTTrackHeaderAtom).Duration;
            // Track width and height are stored as 16.16 fixed point, hence the shift: 600 pixels
            // becomes 0x02580000.
            trackHeader.TrackWidth = (uint)(chapterForImage.CoverImage.Width << 16);
            trackHeader.TrackHeight = (uint)(chapterForImage.CoverImage.Height << 16);

            imageTrack.AddChild(trackHeader);
            QTAtom editAtom = MakeAtom("edts");
            QTEditListAtom editListAtom = MakeAtom("elst") as QTEditListAtom;
            editListAtom.AddEditList(new QTEditList(trackHeader.Duration, 0, 0x10000));
            editAtom.AddChild(editListAtom);
            imageTrack.AddChild(editAtom);

            QTAtom imageMediaAtom = MakeAtom("mdia");
            QTMediaHeaderAtom imageMediaHeaderAtom = MakeAtom("mdhd") as QTMediaHeaderAtom;
            imageMediaHeaderAtom.TimeScale = DEFAULT_TIME_SCALE;
            imageMediaHeaderAtom.Duration = duration;
            imageMediaAtom.AddChild(imageMediaHeaderAtom);

            QTHandlerReferenceAtom imageHandlerReferenceAtom = MakeAtom("hdlr") as QTHandlerReferenceAtom;
            imageHandlerReferenceAtom.ComponentType = QTAtomType.StringToType("mhlr");
            imageHandlerReferenceAtom.ComponentSubtype = QTAtomType.StringToType("vide");
            imageHandlerReferenceAtom.ComponentManufacturer = QTAtomType.StringToType("appl");
            imageHandlerReferenceAtom.ComponentFlags = 0;
            imageHandlerReferenceAtom.ComponentFlagsMask = 0x10023;
            imageHandlerReferenceAtom.ComponentName = "Apple Video Media Handler";
            imageMediaAtom.AddChild(imageHandlerReferenceAtom);

            QTAtom imageMediaInfoAtom = MakeAtom("minf");
            QTAtom imageVideoMediaInfoAtom = MakeAtom("vmhd");
            imageMediaInfoAtom.AddChild(imageVideoMediaInfoAtom);

            imageHandlerReferenceAtom = MakeAtom("hdlr") as QTHandlerReferenceAtom;
            imageHandlerReferenceAtom.ComponentType = QTAtomType.StringToType("dhlr");
            imageHandlerReferenceAtom.ComponentSubtype = QTAtomType.StringToType("url ");
            imageHandlerReferenceAtom.ComponentManufacturer = QTAtomType.StringToType("appl");
            imageHandlerReferenceAtom.ComponentFlags = 0x00000001;
            imageHandlerReferenceAtom.ComponentFlagsMask = 0x1002E;
            imageHandlerReferenceAtom.ComponentName = "Apple Alias Data Handler";
            imageMediaInfoAtom.AddChild(imageHandlerReferenceAtom);

            QTAtom dataInfoAtom = MakeAtom("dinf");
            QTDataReferenceAtom dataReferenceAtom = MakeAtom("dref") as QTDataReferenceAtom;
            dataReferenceAtom.AddDataReference(new QTDataReference(QTAtomType.StringToType("alis"), 1, new byte[0]));
            dataInfoAtom.AddChild(dataReferenceAtom);
            imageMediaInfoAtom.AddChild(dataInfoAtom);

            QTSampleTableAtom sampleTableAtom = MakeAtom("stbl") as QTSampleTableAtom;
            QTSampleDescriptionAtom sampleDescriptionAtom = MakeAtom("stsd") as QTSampleDescriptionAtom;

            // One sample description serves every sample, so all covers are described with the
            // first cover's width and height.
            QTVideoSampleDescription videoSampleDescription =
                new QTVideoSampleDescription("png ", 1);
            videoSampleDescription.Width = (ushort)chapterForImage.CoverImage.Width;
            videoSampleDescription.Height = (ushort)chapterForImage.CoverImage.Height;
            videoSampleDescription.Depth = 24;
            videoSampleDescription.CompressorName = "PNG image quality=normal";

            sampleDescriptionAtom.AddSampleDescription(videoSampleDescription);
            sampleTableAtom.AddChild(sampleDescriptionAtom);

            QTTimeToSampleAtom timeToSampleAtom = CreateTimeToSample(chapters);

            sampleTableAtom.AddChild(timeToSampleAtom);

            QTSampleToChunkAtom sampleToChunkAtom = MakeAtom("stsc") as QTSampleToChunkAtom;
            sampleToChunkAtom.AddSampleToChunk(new QTSampleToChunk(1, 1, 1));
            sampleTableAtom.AddChild(sampleToChunkAtom);

            QTSampleSizeAtom sampleSizeAtom = MakeAtom("stsz") as QTSampleSizeAtom;
            QTChunkOffsetAtom chunkOffsetAtom = CreateChunkOffsetAtom();

            // Every chapter now has a cover, so each one is encoded to PNG and stored. A cover
            // shared by several chapters is encoded and stored again for each of them.
            foreach (AudioChapter chapter in chapters)
            {
                byte[] imageBytes = GetImageBytes(chapter.CoverImage);
                long offset = firstTrack.InsertChunk(chapter.StartTime, (uint)imageBytes.Length);
                movieDataAtom.InsertData(offset, imageBytes);
                sampleSizeAtom.AddSampleSize((uint)imageBytes.Length);
                chunkOffsetAtom.AddOffset((uint)offset);
            }
            sampleTableAtom.AddChild(sampleSizeAtom);
            sampleTableAtom.AddChild(chunkOffsetAtom);

            imageMediaInfoAtom.AddChild(sampleTableAtom);
            imageMediaAtom.AddChild(imageMediaInfoAtom);
            imageTrack.AddChild(imageMediaAtom);

            movieAtom.AddTrack(imageTrack);

            return trackHeader.TrackId;
        }

        QTChunkOffsetAtom CreateChunkOffsetAtom()
        {
            QTTrackAtom trackAtom = FindFirstAudioTrack();
            if (trackAtom != null)
            {
                QTAtom stblAtom = trackAtom.FindChildByTypes(QTChunkOffsetAtomType.Id, QTChunkOffset64AtomType.Id);
                if (stblAtom != null)
                    return stblAtom.Header.AtomType.Create() as QTChunkOffsetAtom;
            }
            return null;
        }

        /// <summary>
        /// Re-encodes any input image as PNG to match the png sample description.
        /// </summary>
        byte[] GetImageBytes(Image image)
        {
            MemoryStream memoryStream = new MemoryStream();
            image.Save(memoryStream, ImageFormat.Png);
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Lays out one text sample as the string written by WriteUnicodeString, then two boxes of
        /// size, type and a 32-bit value, then the raw string. encd is 12 bytes, exactly its three
        /// fields. The styl size counts the raw UTF-16 text plus 14: for a 5-character title it is
        /// 5*2+2+12 = 24.
        /// </summary>
        byte[] GetTextBytes(string text)
        {
            MemoryStream memoryStream = new MemoryStream();
            QTWriter writer = new QTWriter(new BinaryWriter(memoryStream));
            writer.WriteUnicodeString(text);

            writer.WriteUInt32(12);
            writer.WriteUInt32(QTAtomType.StringToType("encd"));
            writer.WriteUInt32(256);

            writer.WriteUInt32((uint)(text.Length * 2 + 2 + 12));
            writer.WriteUInt32(QTAtomType.StringToType("styl"));
            writer.WriteUInt32(256);

            writer.WriteRawUnicodeString(text);

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Takes the first trak that FindChildrenByType returns, without checking its handler type,
        /// or null when there is none.
        /// </summary>
        QTTrackAtom FindFirstAudioTrack()
        {
            List<QTAtom> trackAtoms = root.FindChildrenByType("trak");
            if (trackAtoms.Count > 0)
                return trackAtoms[0] as QTTrackAtom;
            return null; // Shouldn't happen: corrupt M4A
        }

        /// <summary>
        /// Builds a fresh atom from the type registered for the four-character code. Callers cast
        /// with as, so a mismatched type shows up later as a null reference.
        /// </summary>
        QTAtom MakeAtom(string atomType)
        {
            return QTAtomTypeRegistry.Instance.GetAtom(atomType).Create();
        }

        /// <summary>
        /// Always appends CRLF line endings.
        /// </summary>
        void AppendLine(string line)
        {
            output += String.Format("{0}\r\n", line);
        }

    }
}
