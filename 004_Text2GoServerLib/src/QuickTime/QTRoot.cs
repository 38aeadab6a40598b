/*
 * A root atom spanning the whole file, at position 0, with no header of its own. Writing it first
 * works out where the mdat atom will land after the atoms before it change size. It then shifts
 * every track's chunk offsets by that move and writes the children in order.
 */
using System.Collections.Generic;
using QuickTime;

namespace QuickTime
{
	public class QTRoot : QTAtom
	{
		#region Constructors

		public QTRoot(long length)
			: base(new QTAtomHdr(0, length, false, QTAtomType.StringToType("root")), null)
		{
		}

		#endregion

		#region Public Methods

		public override void Write(QTReader reader, QTWriter writer)
		{
			reorderAtoms();
			foreach (QTAtom child in Children)
				child.Write(reader, writer);
		}

		public override long CalculateNewLength()
		{
			// Subtracts 8 from the base length, matching that Write emits only the children and no
			// root header.
			return base.CalculateNewLength() - 8;
		}

		/// <summary>
		/// Post-increments the movie header's next track id so each call hands out a new id. It
		/// returns 1 when there is no mvhd.
		/// </summary>
		public uint GetNewTrackId()
		{
			QTMovieHeaderAtom movieHeader = FindChildByType("mvhd") as QTMovieHeaderAtom;
			if (movieHeader == null)
				return 1;
			else
				return movieHeader.NextTrackId++;
		}

		/// <summary>
		/// Adds length to every stco or co64 entry at or after offset in every track. A negative
		/// length moves the offsets earlier.
		/// </summary>
		public void UpdateChunkOffsets(long offset, long length)
		{
			List<QTAtom> traks = FindChildrenByType("trak");
			foreach (QTAtom trak in traks)
			{
				List<QTAtom> chunkOffsets = trak.FindChildrenByTypes("stco", "co64");
				foreach (QTChunkOffsetAtom chunkOffset in chunkOffsets)
				{
					for (int i = 0; i < chunkOffset.OffsetTable.Count; i++)
					{
						if (chunkOffset.OffsetTable[i] >= offset)
							chunkOffset.OffsetTable[i] += length;
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Adjusts the chunk offsets when the mdat atom will be written at a different position than it was read from
		/// </summary>
		void reorderAtoms()
		{
			// Example: ftyp with new length 32, then moov with 1000, then an mdat read at position
			// 500. cumPos reaches 1032, so all offsets shift by +532. The loop stops after the
			// first mdat that moves.
			long cumPos = 0;
			foreach (QTAtom atom in Children)
			{
				if (atom.Header.TypeId == QTAtomType.StringToType("mdat"))
				{
					if (atom.Header.Position != cumPos)//the mdat atom moves
					{
						UpdateChunkOffsets(0, cumPos - atom.Header.Position);
						break;
					}
				}
				else
				{
					cumPos += atom.CalculateNewLength();
				}
			}
		}

		#endregion
	}
}
