using System;
using System.IO;
using System.Text;

namespace QuickTime
{
	/// <summary>
	/// Sample table atom type
	/// </summary>
	public class QTSampleTableAtomType : QTAtomType
	{
		public const string Id = "stbl";

		/// <summary>
		/// Constructor
		/// </summary>
		public QTSampleTableAtomType()
			: base(Id, true)
		{
			return;
		}

		/// <summary>
		/// Create an instance of this atom type
		/// </summary>
		/// <param name="header"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		public override QTAtom Create(QTAtomHdr header, QTAtom parent)
		{
			return new QTSampleTableAtom(header, parent);
		}
	}

	public class QTSampleTableAtom : QTAtom
	{
		public QTSampleTableAtom(QTAtomHdr header, QTAtom parent)
			: base(header, parent)
		{
			return;
		}

        /// <summary>
        /// Extract the text contained within this audio book
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public string GetChapterText(QTReader reader)
        {
            QTSampleDescriptionAtom sampleDescriptionAtom;
            sampleDescriptionAtom = FindChildByType(QTSampleDescriptionAtomType.Id) as QTSampleDescriptionAtom;
            if (sampleDescriptionAtom == null ||
                (!sampleDescriptionAtom.ContainsType(QTSampleDescription.TextId)
                && !sampleDescriptionAtom.ContainsType(QTSampleDescription.UrlId)))
            {
                return string.Empty;
            }

            QTChunkOffsetAtom chunkOffsetAtom;
            chunkOffsetAtom = FindChildByTypes(QTChunkOffsetAtomType.Id, QTChunkOffset64AtomType.Id)
                as QTChunkOffsetAtom;
            QTSampleSizeAtom sampleSizeAtom;
            sampleSizeAtom = FindChildByType(QTSampleSizeAtomType.Id) as QTSampleSizeAtom;
            if (chunkOffsetAtom == null || sampleSizeAtom == null)
            {
                return string.Empty;
            }

            StringBuilder textBuilder = new StringBuilder();
            int chunkCount = Math.Min(chunkOffsetAtom.OffsetTable.Count, sampleSizeAtom.SizeTable.Count);
            for (int i = 0; i < chunkCount; i++)
            {
                reader.Seek(chunkOffsetAtom.OffsetTable[i], SeekOrigin.Begin);
                if (sampleDescriptionAtom.ContainsType(QTSampleDescription.TextId))
                {
                    // old text protocol
                    textBuilder.AppendFormat("({0})", reader.ReadUnicodeString(sampleSizeAtom.SizeTable[i]));
                }
                else
                {
                    // protocol is referencing a web-page
                    string text = reader.ReadAsciiString(sampleSizeAtom.SizeTable[i]);
                    reader.Seek(12, SeekOrigin.Current);       // skip 12-bytes
                    string url = reader.ReadShortAsciiString(sampleSizeAtom.SizeTable[i]);
                    textBuilder.AppendFormat("<a href=\"{1}\">{0}</a>", text, url);
                }
            }

            return textBuilder.ToString();
        }
	}


    /// <summary>
    /// Sample description atom type
    /// </summary>
    public class QTSampleDescriptionAtomType : QTAtomType
    {
        public const string Id = "stsd";

        /// <summary>
        /// Constructor
        /// </summary>
        public QTSampleDescriptionAtomType()
            : base(Id, false)
        {
            return;
        }

        /// <summary>
        /// Create an instance of this atom
        /// </summary>
        /// <param name="header"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override QTAtom Create(QTAtomHdr header, QTAtom parent)
        {
            return new QTSampleDescriptionAtom(header, parent);
        }
    }

	/// <summary>
	/// Sample description
	/// </summary>
	public class QTSampleDescription
	{
        public const string TextId = "text";
        public const string UrlId = "tx3g";
        public const string ImagePngUrl = "png ";
        public const string ImageJpegUrl = "jpeg";
        public const string ImageGifUrl = "gif ";
        public const string ImageTiffUrl = "tiff";


		private ulong length;
		private uint typeId;
		private ushort referenceId;
                private byte[] data;

		/// <summary>
        /// Create a sample description with the given length, type id and reference id
		/// </summary>
		public QTSampleDescription(ulong length, uint typeId, ushort referenceId)
		{
			this.length = length;
			this.typeId = typeId;
			this.referenceId = referenceId;
			return;
		}

        /// <summary>
        /// Read a sample description from the QT reader
        /// </summary>
        /// <param name="reader">QT reader object</param>
        /// <returns>Sample description</returns>
        public static QTSampleDescription Read(QTReader reader)
        {
            QTSampleDescription sampleDescription;
            ulong length = reader.ReadUInt32();
            uint typeId = reader.ReadUInt32();
            reader.Seek(6, SeekOrigin.Current);             // skip 6-bytes of reserved space
            ushort referenceId = reader.ReadUInt16();

            switch (QTAtomType.TypeToString(typeId))
            {
                case QTSampleDescription.TextId:
                    sampleDescription = new QTTextSampleDescription(length, typeId, referenceId);
                    break;
                case QTSampleDescription.UrlId:
                case QTSampleDescription.ImagePngUrl:
                case QTSampleDescription.ImageJpegUrl:
                case QTSampleDescription.ImageGifUrl:
                case QTSampleDescription.ImageTiffUrl:
                    sampleDescription = new QTVideoSampleDescription(length, typeId, referenceId);
                    break;
                default:
                    sampleDescription = new QTSampleDescription(length, typeId, referenceId);
                    break;
            }

            int dataLength = (int)sampleDescription.Length - 16;
            sampleDescription.ReadData(reader, dataLength);

            return sampleDescription;
        }

        /// <summary>
        /// Read the sample description data, if any
        /// </summary>
        /// <param name="reader">QT reader to retrieve data from</param>
        /// <param name="dataLength">Length of the data, if any</param>
        public virtual void ReadData(QTReader reader, int dataLength)
        {
            if (dataLength > 0)
            {
                this.data = new byte[dataLength];
                reader.ReadData(this.data, dataLength);
            }

            return;
        }

        /// <summary>
        /// Write a sample description to the QT writer
        /// </summary>
        /// <param name="writer">QT write object</param>
        public void Write(QTWriter writer)
        {
            writer.WriteUInt32(this.CalculateNewLength());
            writer.WriteUInt32(this.TypeId);
            writer.WriteUInt32(0);
            writer.WriteUInt16(0);
            writer.WriteUInt16(this.ReferenceId);
            WriteData(writer);
        }

        /// <summary>
        /// Write any sample specific data to the writer
        /// </summary>
        /// <param name="writer">QT writer object</param>
        public virtual void WriteData(QTWriter writer)
        {
            if (this.data != null)
            {
                writer.WriteData(this.data, this.data.Length);
            }
        }

		/// <summary>
        /// Sample description length
		/// </summary>
		public ulong Length
		{
			get { return this.length; }
		}

		/// <summary>
        /// Type id
		/// </summary>
		public uint TypeId
		{
			get { return this.typeId; }
		}

		/// <summary>
		/// Reference id
		/// </summary>
		public ushort ReferenceId
		{
			get { return this.referenceId; }
		}

        /// <summary>
        /// Check if the sample is of the given type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool IsType(string type)
        {
            return this.TypeId == QTAtomType.StringToType(type);
        }

        /// <summary>
        /// String description
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("Length: {0} Type: {1} ReferenceId: {2}",
                this.length, QTAtomType.TypeToString(this.typeId), this.referenceId);
        }

        /// <summary>
        /// Sample description data, if any
        /// </summary>
        public byte[] Data
        {
            get { return this.data; }
        }

        /// <summary>
        /// Calculate the new size this will assume when it is written
        /// </summary>
        /// <returns></returns>
        protected virtual uint CalculateNewLength()
        {
            uint length = 16;       // base size
            if (this.data != null)
            {
                length += (uint)this.data.Length;
            }

            return length;
        }
    }
}
