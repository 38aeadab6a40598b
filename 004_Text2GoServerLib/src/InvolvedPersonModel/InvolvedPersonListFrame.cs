/*
 * Models a tag frame that lists involved persons, each one a pair of an involvement and a name,
 * kept in a bindable collection. Read first passes the stream to the frame header, then takes one
 * encoding byte and consumes value pairs until the header's frame size is used up. GetBytes writes
 * the same layout back: the encoding byte, then a pair for every entry that is not blank on both
 * sides. That body is handed to the header together with the frame ID for the requested tag
 * version. Changes to the encoding raise PropertyChanged, while edits to the collection go through
 * the BindingList's own notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using IdSharp.Common;
using IdSharp.Tagging.ID3v1;
using IdSharp.Tagging.ID3v2;
using IdSharp.Tagging.ID3v2.Frames;
using IdSharp.Tagging.ID3v2.Frames.Items;
using IdSharp.Tagging.Interfaces;
using p6MRvu5OTN0SmGPnbO7;
using vjDXqcfaYc1UMwLRrYO;

namespace InvolvedPersonModel
{
    internal sealed class InvolvedPersonListFrame : INotifyPropertyChanged, ITextEncoding, IInvolvedPersonList, IFrame
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InvolvedPersonListFrame()
        {
            // The header and the collection are created once and never replaced, so FrameHeader
            // and Items always return the same instances.
            frameHeader = new b.FrameHeaderData();
            items = new InvolvedPersonCollection();
        }

        /// <summary>
        /// Unlike a plain delegate field update, each accessor retries a compare-and-swap until no
        /// other thread has changed the delegate between the read and the write. This keeps
        /// concurrent subscriptions from being lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChanged;
                do
                {
                    propertyChangedEventHandler = propertyChangedEventHandler2;
                    propertyChangedEventHandler2 = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler, value), propertyChangedEventHandler);
                }
                while (propertyChangedEventHandler2 != propertyChangedEventHandler);
            }

            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChanged;
                do
                {
                    propertyChangedEventHandler = propertyChangedEventHandler2;
                    propertyChangedEventHandler2 = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler, value), propertyChangedEventHandler);
                }
                while (propertyChangedEventHandler2 != propertyChangedEventHandler);
            }
        }

        public EncodingType TextEncoding
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return textEncoding; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                textEncoding = value;
                // Assigning TextEncoding, including the assignment made inside Read, always raises
                // PropertyChanged.
                OnPropertyChanged(Strings.PayloadLoader.LoadDecryptedString(70356));
            }
        }

        public BindingList<IInvolvedPerson> Items
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return items; }
        }

        public IFrameHeader FrameHeader
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return frameHeader; }
        }

        /// <summary>
        /// Only the three listed tag versions have an ID. Any other version value throws
        /// ArgumentException, and GetBytes passes that exception on once there is something to
        /// write.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFrameID(ID3v2TagVersion tagVersion)
        {
            if (tagVersion == ID3v2TagVersion.ID3v24)
            {
                return Strings.PayloadLoader.LoadDecryptedString(70384);
            }
            if (tagVersion == ID3v2TagVersion.ID3v23)
            {
                return Strings.PayloadLoader.LoadDecryptedString(70396);
            }
            if (tagVersion == ID3v2TagVersion.ID3v22)
            {
                return Strings.PayloadLoader.LoadDecryptedString(70408);
            }
            throw new ArgumentException(Strings.PayloadLoader.LoadDecryptedString(70418));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Read(TagReadingInfo tagReadingInfo, Stream stream)
        {
            // The header is read before anything else, and it receives the stream by reference, so
            // the header call may replace the stream the rest of the method reads from.
            frameHeader.ZRG1bcds8(tagReadingInfo, ref stream);
            // Existing entries are dropped so that a read replaces the list rather than appending
            // to it.
            items.Clear();
            // bytesLeft is passed by reference to every later read so that each read can count
            // down the remaining frame body. A size of zero or less leaves the list empty and
            // keeps the encoding unchanged.
            int bytesLeft = frameHeader.FrameSizeExcludingAdditions;
            if (bytesLeft > 0)
            {
                // The first body byte is the text encoding, and it is used for every pair that
                // follows.
                TextEncoding = (EncodingType)Utils.ReadByte(stream, ref bytesLeft);
                while (bytesLeft > 0)
                {
                    string involvement = EncodingHelper.pe(TextEncoding, stream, ref bytesLeft);
                    string name = EncodingHelper.pe(TextEncoding, stream, ref bytesLeft);
                    // A pair is skipped only when both values are empty. Uses the
                    // non-short-circuit &, so both checks always run. For example, an empty
                    // involvement with the name "X" is still kept.
                    if (!(string.IsNullOrEmpty(involvement) & string.IsNullOrEmpty(name)))
                    {
                        // AddNew creates the item and adds it to the BindingList, so list
                        // listeners see the new entry before its fields are filled in.
                        IInvolvedPerson involvedPerson = items.AddNew();
                        involvedPerson.Involvement = involvement;
                        involvedPerson.Name = name;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] GetBytes(ID3v2TagVersion tagVersion)
        {
            // An empty collection yields a zero-length array, with no header and no encoding byte,
            // which means no frame is written at all.
            if (Items.Count == 0)
            {
                return new byte[0];
            }
            byte[] result;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The encoding byte is written first, mirroring the order Read expects.
                memoryStream.WriteByte((byte)textEncoding);
                bool hasEntries = false;
                foreach (IInvolvedPerson involvedPerson in Items)
                {
                    // The same both-empty rule as in Read keeps blank entries out of the output.
                    if (!(string.IsNullOrEmpty(involvedPerson.Involvement) & string.IsNullOrEmpty(involvedPerson.Name)))
                    {
                        Utils.Write(memoryStream, EncodingHelper.XF8kcMTcC(tagVersion, textEncoding, involvedPerson.Involvement, true));
                        Utils.Write(memoryStream, EncodingHelper.XF8kcMTcC(tagVersion, textEncoding, involvedPerson.Name, true));
                        hasEntries = true;
                    }
                }
                // If every entry was blank, the result is also empty instead of a frame holding
                // only the encoding byte. For example, two items with empty involvement and name
                // give zero bytes.
                if (!hasEntries)
                {
                    result = new byte[0];
                }
                else
                {
                    // The header call receives the body stream, the tag version and the matching
                    // frame ID, and it produces the final bytes returned to the caller.
                    result = frameHeader.Z0kI3U6Gs(memoryStream, tagVersion, GetFrameID(tagVersion));
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private b.FrameHeaderData frameHeader;

        private EncodingType textEncoding;

        private InvolvedPersonCollection items;

        private PropertyChangedEventHandler propertyChanged;
    }
}
