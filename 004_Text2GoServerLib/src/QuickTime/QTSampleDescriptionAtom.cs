/*
 * An atom holds a list of sample descriptions. Read takes a version and a count, then hands each
 * entry to QTSampleDescription.Read. Write emits the header with the computed length, a zero
 * version, the count and then each description, so the length CalculateNewLength reports must
 * cover exactly those bytes. The version read from a file is dropped, and Write always writes 0.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuickTime {
    public class QTSampleDescriptionAtom : QTAtom {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QTSampleDescriptionAtom(QTAtomHdr header, QTAtom parent) : base(header, parent) {
        }

        /// <summary>
        /// Returns true at the first description whose IsType matches, and false for an empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ContainsType(string type) {
            foreach (QTSampleDescription description in sampleDescriptions)
                if (description.IsType(type)) return true;
            return false;
        }

        /// <summary>
        /// Appends without checking for duplicates. Write emits the descriptions in insertion
        /// order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddSampleDescription(QTSampleDescription sampleDescr) {
            sampleDescriptions.Add(sampleDescr);
        }

        /// <summary>
        /// Starts a fresh list, so descriptions added before Read are discarded. The version is
        /// read only to move the reader past it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Read(QTReader reader) {
            uint version = reader.ReadUInt32();
            uint count = reader.ReadUInt32();
            sampleDescriptions = new List<QuickTime.QTSampleDescription>();
            for (int i = 0; i < count; i++) {
                QTSampleDescription sampleDescription = QTSampleDescription.Read(reader);
                sampleDescriptions.Add(sampleDescription);
            }
        }

        /// <summary>
        /// The header length comes from CalculateNewLength, which must count every byte written
        /// below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Write(QTReader reader, QTWriter writer) {
            Header.Write(writer, CalculateNewLength());

            writer.WriteUInt32(0);	    // version
            writer.WriteUInt32((uint)sampleDescriptions.Count);
            foreach (QTSampleDescription description in sampleDescriptions)
                description.Write(writer);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString() {
            StringBuilder text = new StringBuilder();
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30620), Strings.PayloadLoader.LoadDecryptedString(30718), sampleDescriptions.Count);
            for (int i = 0; i < sampleDescriptions.Count; i++)
                text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30730), i, sampleDescriptions[i]);
            return text.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override long CalculateNewLength() {
            // The base of 16 includes the 8 bytes of version and count written by Write. With two
            // descriptions whose Length is 59 and 86, the result is 16+59+86 = 161.
            long length = 16;
            foreach (QTSampleDescription description in sampleDescriptions)
                length += (long)description.Length;
            return length;
        }

        private List<QTSampleDescription> sampleDescriptions = new List<QuickTime.QTSampleDescription>();
    }
}
