/*
 * Builds a media data block whose payload gets extra byte runs spliced in at chosen offsets.
 * InsertData records each run against the original payload. CalculateNewLength adds the runs'
 * sizes to the old length. Write streams the original bytes from the reader and emits each run at
 * its place; with no runs recorded, the block is written unchanged.
 */
using System.IO;
using System.Collections.Generic;

namespace QuickTime
{
	public class QTMovieDataAtom : QTAtom
	{
		/// <summary>
		/// Runs to splice in, ordered by offset within the original payload, which starts after the
		/// 8-byte header.
		/// </summary>
		private List<DataInsert> dataInserts = new List<DataInsert>();

		public QTMovieDataAtom(QTAtomHdr header, QTAtom parent) : base(header, parent)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void InsertData(long position, byte[] data)
		{
			// Turns the absolute position into a payload offset, then subtracts the sizes of
			// earlier runs so the offset is stored in original-payload terms; e.g. a block at 1000
			// and position 1108 give 100, and an earlier 10-byte run at 40 makes it 90.
			position -= (Header.Position + 8);
			int idx;
			for(idx=0; idx < dataInserts.Count; idx++) {
                if (dataInserts[idx].Position > position) {
                    break;
                }
                position -= dataInserts[idx].Data.Length;
			}

			DataInsert insert = new DataInsert(position, data);
			dataInserts.Insert(idx, insert);
		}

		public override void Write(QTReader reader, QTWriter writer)
		{
			if (dataInserts.Count == 0) {
				base.Write( reader, writer );
				return;
			}

			Header.Write(writer, CalculateNewLength());

			long startPos = Header.Position + 8;
            long totalCloneLength = 0;

            foreach (DataInsert insert in dataInserts) {
                // Counts the original bytes still to copy before this run; it is zero when a run
                // directly follows the previous one.
                long cloneLength = insert.Position - totalCloneLength;
                if (cloneLength > 0) {
                    reader.Seek(startPos + totalCloneLength, SeekOrigin.Begin);
                    CopyData(reader, writer, cloneLength);
                    totalCloneLength += cloneLength ;
                }
                writer.WriteData(insert.Data, insert.Data.Length);
            }

			// clone remainder
			long remainder = Header.Length - 8 - totalCloneLength;
			// Copies whatever original payload lies after the last run, since runs only mark
			// insertion points and replace nothing.
			if (remainder > 0) {
				reader.Seek( startPos + totalCloneLength, SeekOrigin.Begin );
				CopyData(reader, writer, remainder);
			}
		}

		public override long CalculateNewLength()
		{
			long newLength = Header.Length;
			foreach (DataInsert insert in dataInserts)
				newLength += insert.Data.Length;
			return newLength;
		}
	}

}
