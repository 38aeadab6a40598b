/*
 * Holds a track's table of chunk start offsets in either the 32-bit or the 64-bit table form. Both
 * type classes create the same atom class, and the header's type decides the entry width. Read
 * checks the stored count against the atom size before loading. Callers can change entries through
 * OffsetTable or AddOffset. Write emits version, count and entries at the chosen width, behind a
 * header sized by CalculateNewLength.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuickTime
{
	public class QTChunkOffsetAtomType : QTAtomType
	{
		public const string Id = "stco";

		public QTChunkOffsetAtomType() : base(Id, false)
		{  }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override QTAtom Create(QTAtomHdr header, QTAtom parent)
		{
			return new QTChunkOffsetAtom(header, parent);
		}
	}

	public class QTChunkOffset64AtomType : QTAtomType
	{
		public const string Id = "co64";

		public QTChunkOffset64AtomType() : base(Id, false)
		{  }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override QTAtom Create(QTAtomHdr header, QTAtom parent)
		{
			return new QTChunkOffsetAtom(header, parent);
		}
	}

	//http://developer.apple.com/documentation/QuickTime/QTFF/Atoms/stco_atom.html#//apple_ref/doc/uid/TP40000939-CH204-34274
	public class QTChunkOffsetAtom : QTAtom
	{
		private List<Int64> chunkOffsets = new List<long>();

		public QTChunkOffsetAtom(QTAtomHdr header, QTAtom parent) : base(header, parent)
		{  }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool Is64bit() {
			// Width depends only on which type class created the header, so a table read as stco
			// is also written back with 4-byte entries.
			return this.Header.AtomType is QTChunkOffset64AtomType;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Read(QTReader reader)
		{
			// Skips the version and flags word.
			reader.ReadUInt32();
			uint numEntries = reader.ReadUInt32();
			// Entries may only use the bytes after the 8-byte header, the version word and the
			// count; e.g. a 40-byte table allows 6 entries at 32 bits or 3 at 64 bits, so a larger
			// stored count throws before any list is sized from it.
			long maxEntries = Math.Max(0L, Header.Length - 16) / (Is64bit() ? 8 : 4);
			if (numEntries > maxEntries)
				throw new InvalidDataException("Chunk offset entry count exceeds atom size.");
			chunkOffsets = new List<long>((int) numEntries);

			for (int ix = 0; ix < numEntries; ix++)
				chunkOffsets.Add( Is64bit() ? (long)reader.ReadUInt64() : reader.ReadUInt32() );
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Write(QTReader reader, QTWriter writer)
		{
			Header.Write(writer, CalculateNewLength());
			writer.WriteUInt32(0); // version
			writer.WriteUInt32((uint)chunkOffsets.Count);
            foreach (Int64 cOffset in chunkOffsets) {
                if (this.Is64bit())
                    writer.WriteUInt64((ulong)cOffset);
                else
				    writer.WriteUInt32((uint)cOffset);
            }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			StringBuilder info = new StringBuilder();
			info.AppendFormat("  EntryCount: {0}\n", chunkOffsets.Count);
			for (int ix = 0; ix < chunkOffsets.Count; ix++) {
				// Each line shows the gap to the next offset, which is the chunk's span, and EOF
				// for the last entry.
				string deltaOffset = (ix < (chunkOffsets.Count - 1)) ?
					Convert.ToString(chunkOffsets[ix+1] - chunkOffsets[ix]) :
					"EOF";
				info.AppendFormat("  Offset[{0}]: 0x{1,5}    {2,5}   {3,5}\n", ix, Convert.ToString(chunkOffsets[ix], 16), chunkOffsets[ix], deltaOffset);
            }
			return info.ToString();
		}

		public void AddOffset(Int64 offset)
		{
			chunkOffsets.Add(offset);
		}

		public List<Int64> OffsetTable
		{
			get { return chunkOffsets; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override long CalculateNewLength()
		{
			long minHead = 
				   4 + // length
				   4 + // type
				   4 + // version:flags
				   4 + // numEntries
				   0;  // table mul
			// e.g. 5 entries give 16 + 20 = 36 bytes, or 16 + 40 = 56 in the 64-bit form.
			return minHead + (chunkOffsets.Count *
			                  (this.Is64bit() ? 8 : 4));
		}
	}

}
