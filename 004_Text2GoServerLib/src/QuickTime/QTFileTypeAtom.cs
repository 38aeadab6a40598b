/*
 * Models the file type block that names a major brand, a minor version and a list of compatible
 * brands. The type class creates the block when its four-character id is met. Read fills the
 * fields from the stream, and SetTypeToAudioBook overwrites them with the audiobook brand set.
 * Write emits the fields behind a header carrying the length from CalculateNewLength.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace QuickTime
{
	public class QTFileTypeAtomType : QTAtomType
	{
		public const string Id = "ftyp";

		public QTFileTypeAtomType() : base(Id, false)
		{  }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override QTAtom Create(QTAtomHdr header, QTAtom parent)
		{
			return new QTFileTypeAtom(header, parent);
		}
	}

	public class QTFileTypeAtom : QTAtom
	{
		private uint major;
		private uint minor;
		private List<uint> compatible = new List<uint>();

		public QTFileTypeAtom(QTAtomHdr header, QTAtom parent) : base(header, parent)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetTypeToAudioBook()
		{
			// The major brand is M4A, and the compatible list repeats it, then adds M4P, M4B and a
			// zero entry, giving the four brands that CalculateNewLength sizes for.
			major = QTAtomType.StringToType("M4A ");
			minor = 0;
			compatible.Clear();
			compatible.Add(major);
			compatible.Add(QTAtomType.StringToType("M4P "));
			compatible.Add(QTAtomType.StringToType("M4B "));
			compatible.Add(0);
		}

		public uint MajorBrand
		{
			get { return this.major; }
			set { this.major = value; }
		}

		public uint MinorVersion
		{
			get { return this.minor; }
			set { this.minor = value; }
		}
		
		public List<uint> CompatibleBrands
		{
			get { return compatible; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Read(QTReader reader)
		{
			major = reader.ReadUInt32();
			minor = reader.ReadUInt32();
			// Brands fill what is left after the 8-byte header and the 8 bytes of major and minor,
			// at 4 bytes each; e.g. length 32 gives 4 brands, and any length under 16 gives 0.
			long count = Math.Max(0L, Header.Length - 16) / 4;
			compatible = new List<uint>();
			for (int i = 0; i < count; i++)
				compatible.Add( reader.ReadUInt32() );
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Write(QTReader reader, QTWriter writer)
		{
			Header.Write( writer, CalculateNewLength() );
			writer.WriteUInt32(major);
			writer.WriteUInt32(minor);
			foreach (uint type in compatible)
			    writer.WriteUInt32(type);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			StringBuilder info = new StringBuilder();
			info.AppendFormat("  {0}\n", QTFileTypeAtomType.Id);
			info.AppendFormat("  Major Type:  {0}\n", QTAtomType.TypeToString(major));
			info.AppendFormat("  Minor Version: {0}\n", Convert.ToString(minor, 16));
			foreach (uint type in compatible)
				info.AppendFormat("  Compatible Type: {0}\n", QTAtomType.TypeToString(type));
			return info.ToString();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override long CalculateNewLength()
		{
			// 16 bytes of header, major brand and minor version, plus 4 per compatible brand; 32
			// for the four that SetTypeToAudioBook writes.
			return 4 + // length
				   4 + // type
				   4 + // major brand
				   4 + // minor
				   4 * compatible.Count; // compatible brands
		}
	}
}
