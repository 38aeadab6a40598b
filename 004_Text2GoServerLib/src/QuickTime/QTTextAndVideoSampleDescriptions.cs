/*
 * Two sample-description subclasses, one for text tracks and one for video tracks, hold the fields
 * that follow the common part handled by QTSampleDescription. Each reads its fields from a
 * QTReader in a fixed order and writes them back through a QTWriter in the same order and widths.
 * Because no field varies in size, CalculateNewLength returns a constant for each kind. ToString
 * builds a dump of the base description followed by one formatted line per field. Fields left
 * unread keep their initialisers, and those defaults are what a newly built description writes.
 */
using System;
using System.Text;

namespace QuickTime {
    public class QTTextSampleDescription : QTSampleDescription {
        /// <summary>
        /// Total length returned by CalculateNewLength. WriteData emits 43 bytes
        /// (4+4+2+2+2+8+8+2+2+1+2+2+2+2), so 16 of the 59 lie outside this class's fields. Adding
        /// or resizing a field means changing this number.
        /// </summary>
        private const uint ExtraLength = 59;
        /// <summary>
        /// The initial values 4 and 1 for displayFlags and justification are written as they are
        /// when ReadData is never called.
        /// </summary>
        private uint displayFlags = 4;
        private uint justification = 1;
        private ushort backgroundColor1;
        private ushort backgroundColor2;
        private ushort backgroundColor3;
        private ulong defaultTextBox;

        /// <summary>
        /// Used when parsing, where length, type and reference come from the caller. Fields keep
        /// their defaults until ReadData fills them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public QTTextSampleDescription(ulong length, uint typeId, ushort referenceId) : base(length, typeId, referenceId) { }
        /// <summary>
        /// Builds a new text description whose length is ExtraLength and whose type id is made by
        /// QTAtomType.StringToType from a string taken from Strings.PayloadLoader.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public QTTextSampleDescription(ushort referenceId) : this(QTTextSampleDescription.ExtraLength,
            QTAtomType.StringToType(Strings.PayloadLoader.LoadDecryptedString(29472)), referenceId) { }

        /// <summary>
        /// Always consumes exactly 43 bytes, whatever dataLength says. The order and widths must
        /// match WriteData, or a read-then-write pass shifts every later field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ReadData(QTReader reader, int dataLength) {
            displayFlags = reader.ReadUInt32();
            justification = reader.ReadUInt32();

            backgroundColor1 = reader.ReadUInt16();
            backgroundColor2 = reader.ReadUInt16();
            backgroundColor3 = reader.ReadUInt16();

            defaultTextBox = reader.ReadUInt64();
            // The 8-byte reserved value is kept in a field so WriteData puts back the same bytes
            // between the text box and the font number.
            reserved = reader.ReadUInt64();

            fontNumber = reader.ReadUInt16();
            fontFace = reader.ReadUInt16();
            // reserved4 is one byte and reserved5 is two, so ReadByte followed by ReadUInt16 keeps
            // the foreground colour fields at their expected offsets.
            reserved4 = reader.ReadByte();
            reserved5 = reader.ReadUInt16();

            foreColor1 = reader.ReadUInt16();
            foreColor2 = reader.ReadUInt16();
            foreColor3 = reader.ReadUInt16();
        }

        /// <summary>
        /// Mirrors ReadData field for field. Any change to one must be made to the other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void WriteData(QTWriter writer) {
            writer.WriteUInt32(displayFlags);
            writer.WriteUInt32(justification);

            writer.WriteUInt16(backgroundColor1);
            writer.WriteUInt16(backgroundColor2);
            writer.WriteUInt16(backgroundColor3);

            writer.WriteUInt64(defaultTextBox);
            writer.WriteUInt64(reserved);

            writer.WriteUInt16(fontNumber);
            writer.WriteUInt16(fontFace);
            writer.WriteByte(reserved4);
            writer.WriteUInt16(reserved5);

            writer.WriteUInt16(foreColor1);
            writer.WriteUInt16(foreColor2);
            writer.WriteUInt16(foreColor3);
        }

        /// <summary>
        /// Only the display flags are shown in hexadecimal, through Convert.ToString(value, 16).
        /// The other fields are formatted as plain numbers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString() {
            StringBuilder text = new StringBuilder();
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29484), base.ToString());

            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29498), Convert.ToString(displayFlags, 16));
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29540), justification);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29592), backgroundColor1);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29646), backgroundColor2);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29704), backgroundColor3);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29760), defaultTextBox);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29806), fontNumber);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29844), fontFace);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29878), foreColor1);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29932), foreColor2);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(29990), foreColor3);

            return text.ToString();
        }

        /// <summary>
        /// Returns the constant because every field has a fixed width, so the length never depends
        /// on the values held.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override uint CalculateNewLength() {
            return QTTextSampleDescription.ExtraLength;
        }

        /// <summary>
        /// Declaration order has no effect on the byte layout. The layout is fixed only by the call
        /// order in ReadData and WriteData.
        /// </summary>
        private ushort fontNumber;
        private ushort fontFace;
        private byte reserved4;
        private ushort reserved5;
        private ushort foreColor1;
        private ushort foreColor2;
        private ushort foreColor3;
        private ulong reserved;
    }

    /// <summary>
    /// Holds the video-specific fields. The public Width, Height, Depth and CompressorName
    /// properties let a caller describe a new track before it is written.
    /// </summary>
    public class QTVideoSampleDescription : QTSampleDescription {
        /// <summary>
        /// WriteData emits 70 bytes (2+2+4+4+4+2+2+4+4+4+2+32+2+2), leaving the same 16 outside the
        /// fields as the text description.
        /// </summary>
        private const uint ExtraLength = 86;
        /// <summary>
        /// The default encoder id is converted once per instance by StringToType. ReadData
        /// overwrites it with the file's value.
        /// </summary>
        private uint encodedByName = QTAtomType.StringToType(Strings.PayloadLoader.LoadDecryptedString(30046));
        private uint vendor;
        /// <summary>
        /// Like the resolution, clutId and frameCount initialisers below, 1024 is what a new
        /// description writes if the field is never read.
        /// </summary>
        private uint spatialQuality = 1024;
        /// <summary>
        /// These properties are the only way for callers to set size, depth and compressor name, so
        /// they must be set before WriteData for a new description.
        /// </summary>
        public ushort Width { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return width; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { width = value; } }
        public ushort Height { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return height; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { height = value; } }
        public string CompressorName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return compressorName; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { compressorName = value; } }
        public ushort Depth { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return depth; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { depth = value; } }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public QTVideoSampleDescription(ulong length, uint typeId, ushort referenceId) : base(length, typeId, referenceId) { }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public QTVideoSampleDescription(string type, ushort referenceId) : this(QTVideoSampleDescription.ExtraLength,
            QTAtomType.StringToType(type), referenceId) { }

        /// <summary>
        /// Always consumes 70 bytes, regardless of dataLength. The compressor name always takes 32
        /// bytes, so depth and clutId follow at a fixed offset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ReadData(QTReader reader, int dataLength) {
            codecVersion = reader.ReadUInt16();
            codecRevisionLevel = reader.ReadUInt16();
            encodedByName = reader.ReadUInt32();
            vendor = reader.ReadUInt32();
            spatialQuality = reader.ReadUInt32();
            width = reader.ReadUInt16();
            height = reader.ReadUInt16();
            horiRes = reader.ReadUInt32();
            vertRes = reader.ReadUInt32();
            dataSize = reader.ReadUInt32();
            frameCount = reader.ReadUInt16();
            compressorName = reader.ReadFixedLengthAsciiString(32);
            depth = reader.ReadUInt16();
            clutId = reader.ReadUInt16();
        }

        /// <summary>
        /// Writes the fields in exactly the order ReadData reads them. The compressor name always
        /// occupies a 32-byte slot, matching ReadFixedLengthAsciiString(32).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void WriteData(QTWriter writer) {
            writer.WriteUInt16(codecVersion);
            writer.WriteUInt16(codecRevisionLevel);
            writer.WriteUInt32(encodedByName);
            writer.WriteUInt32(vendor);
            writer.WriteUInt32(spatialQuality);
            writer.WriteUInt16(width);
            writer.WriteUInt16(height);
            writer.WriteUInt32(horiRes);
            writer.WriteUInt32(vertRes);
            writer.WriteUInt32(dataSize);
            writer.WriteUInt16(frameCount);
            writer.WriteFixedLengthAsciiString(compressorName, 32);
            writer.WriteUInt16(depth);
            writer.WriteUInt16(clutId);
        }

        /// <summary>
        /// encodedByName is printed as its numeric uint value, not converted back to its four
        /// characters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString() {
            StringBuilder text = new StringBuilder();
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30058), base.ToString());
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30072), codecVersion);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30104), codecRevisionLevel);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30138), encodedByName);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30168), vendor);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30216), spatialQuality);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30262), width);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30290), height);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30320), horiRes);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30378), vertRes);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30432), dataSize);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30466), frameCount);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30504), compressorName);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30550), depth);
            text.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(30578), clutId);
            return text.ToString();
        }

        /// <summary>
        /// Constant for the same reason as the text description: every field, including the name,
        /// has a fixed size.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override uint CalculateNewLength() {
            return QTVideoSampleDescription.ExtraLength;
        }

        private ushort codecVersion;
        private ushort codecRevisionLevel;
        private ushort width;
        private ushort height;
        private uint horiRes = 0x00480000;
        private uint vertRes = 0x00480000;
        private ushort depth;
        private string compressorName;
        private ushort clutId = 0xFFFF;
        private ushort frameCount = 1;
        private uint dataSize = 0;
    }
}
