/*
 * Reads, rebuilds and prints movie container atoms: a track reference atom holding a list of
 * QTTrackReference entries, an edit list atom holding fixed 12-byte QTEditList entries, and a
 * media data type that carries only its identifier. Each atom's Read replaces its list from the
 * QTReader, CalculateNewLength recomputes the size from the current list, and Write passes that
 * size to Header.Write before writing the entries. Because of this, entries added after reading
 * are counted in the written header. QTEditListAtomType links the elst identifier to
 * QTEditListAtom through Create.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace QuickTime
{
	/// <summary>
	/// Track reference atom.
	/// </summary>
	public class QTTrackReferenceAtom: QTAtom
	{
		/// <summary>
		/// Entries are kept in file order. Read replaces this list, while CalculateNewLength and
		/// Write use its current contents, so changes made through AddTrackReference or
		/// TrackReferenceTable alter what is written.
		/// </summary>
		private List<QTTrackReference> trackReferences = new List<QTTrackReference>();
		
		/// <summary>
		/// Track reference atom constructor.
		/// </summary>
		/// <param name="header"></param>
		/// <param name="parent"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QTTrackReferenceAtom(QTAtomHdr header, QTAtom parent): base(header, parent)
		{
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddTrackReference(QTTrackReference trackRef)
		{
			trackReferences.Add(trackRef);
		}
		
		/// <summary>
		/// Load atom attributes.
		/// </summary>
		/// <param name="reader">Reader to load atom attributes from</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Read(QTReader reader)
		{		
			// The bytes after the 8-byte atom header belong to the reference entries, and the loop
			// subtracts each entry's Length until none remain. For example, Header.Length 28 with
			// entries of 12 and 8 bytes gives 20, then 8, then 0, and the loop stops. An entry
			// that overshoots makes bytesLeft negative, which also ends the loop.
			long bytesLeft = Header.Length - 8; // Allow for header
			
			// A fresh list discards anything added before the read, so Read must come before any
			// AddTrackReference calls whose entries should survive.
			trackReferences = new List<QTTrackReference>();
			while (bytesLeft > 0)
			{
				QTTrackReference trackRef = QTTrackReference.Read(reader);
				
				trackReferences.Add(trackRef);
				
				bytesLeft -= trackRef.Length;
			}
		}
		
		/// <summary>
		/// Write 
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="writer"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Write(QTReader reader, QTWriter writer)
		{
			// The header length comes from CalculateNewLength rather than from the length that was
			// read, so it matches the entries written next. For the 28-byte example, 8 + 12 + 8
			// again gives 28.
			Header.Write(writer, CalculateNewLength());
			
			foreach (QTTrackReference trackRef in trackReferences)
				trackRef.Write(writer);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			
			// Formats a summary with the entry count, then appends each entry by its index;
			// AppendFormat uses each QTTrackReference's own ToString for its text.
			s.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(78288), 
			               Strings.PayloadLoader.LoadDecryptedString(78380), 
			               trackReferences.Count);
			
			for (int i = 0; i < trackReferences.Count; i++)
				s.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(78392), i, trackReferences[i]);
			
			return s.ToString();
		}
		
		/// <summary>
		/// Adds 8 for the header to each entry's Length, so with no entries the atom is just its
		/// 8-byte header.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override long CalculateNewLength()
		{
			long size = 8; // atom.header
			
			foreach (QTTrackReference trackRef in trackReferences)
				size += trackRef.Length;
			
			return size;
		}
		
		/// <summary>
		/// Returns the live list, not a copy, so changes made through it are seen by
		/// CalculateNewLength and Write.
		/// </summary>
		public List<QTTrackReference> TrackReferenceTable
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {  return trackReferences; }
		}
	}
	
	/// <summary>
	/// Media data atom.
	/// </summary>
	public class QTMediaDataAtomType: QTAtomType
	{
		/// <summary>
		/// This four-character atom identifier is passed to the QTAtomType base; this type does not
		/// override Create.
		/// </summary>
		public const string Id = "mdat";
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QTMediaDataAtomType(): base(Id, false)
		{
		}
	}

	/// <summary>
	/// Edit list atom.
	/// </summary>
	public class QTEditListAtomType: QTAtomType
	{
		public const string Id = "elst";
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QTEditListAtomType(): base(Id, false)
		{
		}
		
		/// <summary>
		/// Each header and parent become a new QTEditListAtom, which fills its entries when Read is
		/// called.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override QTAtom Create(QTAtomHdr header, QTAtom parent)
		{
			return new QTEditListAtom(header, parent);
		}
	}
	
	/// <summary>
	/// Edit list.
	/// </summary>
	public class QTEditList
	{
		/// <summary>
		/// Serialized size of one entry is 12 bytes, the three 4-byte fields written by Write.
		/// QTEditListAtom uses it both to cap the entry count and to size the atom.
		/// </summary>
		public const int Length = 12;
		/// <summary>
		/// All three fields are unsigned, so the –1 empty-edit marker described below is held as
		/// 4294967295, with every bit set.
		/// </summary>
		uint duration;
		uint mediaTime;
		uint mediaRate;
		
		/// <summary>
		/// Edit list constructor.
		/// </summary>
		/// <param name="duration">duration of an atom in the table (track’s movie duration)</param>
		/// <param name="mediaTime">starting offset within the media, in media’s time scale; a value of –1 indicates a “dwell,”; an empty edit.</param>
		/// <param name="mediaRate">relative rate at which to play the media corresponding to this edit segment 0 specifies an edit dwell, in which a single media time is displayed for the duration of the edit segment</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QTEditList(uint duration, uint mediaTime, uint mediaRate)
		{
			this.duration = duration;
			this.mediaTime = mediaTime;
			this.mediaRate = mediaRate;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static QTEditList Read(QTReader reader)
		{
			// Reads the fields in the same order that Write emits them; changing the order in only
			// one method breaks round trips.
			uint duration = reader.ReadUInt32();
			uint mediaTime = reader.ReadUInt32();
			uint mediaRate = reader.ReadUInt32();
			
			return new QTEditList(duration, mediaTime, mediaRate);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Write(QTWriter writer)
		{
			writer.WriteUInt32(Duration);
			writer.WriteUInt32(MediaTime);
			writer.WriteUInt32(MediaRate);
		}
		
		public uint Duration
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {  return this.duration; }
		}
		
		public uint MediaTime
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {  return this.mediaTime; }
		}
		
		public uint MediaRate
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {  return this.mediaRate; }
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return string.Format(Strings.PayloadLoader.LoadDecryptedString(78442), Duration, MediaTime, MediaRate);
		}
	}
	
	/// <summary>
	/// Edit list atom.
	/// </summary>
	public class QTEditListAtom: QTAtom
	{
		/// <summary>
		/// Read replaces this list, while Write and CalculateNewLength use its current count, so an
		/// AddEditList call after reading adds entries to the output.
		/// </summary>
		private List<QTEditList> editLists = new List<QTEditList>();
		
		/// <summary>
		/// Edit list atom constructor.
		/// </summary>
		/// <param name="header"></param>
		/// <param name="parent"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QTEditListAtom(QTAtomHdr header, QTAtom parent): base(header, parent)
		{
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Read(QTReader reader)
		{
			// Skips the 4-byte word that Write emits as 0. Its value is not kept, so any nonzero
			// flags are written back as 0.
			reader.ReadUInt32();
			uint count = reader.ReadUInt32();
			
			// Entries cannot extend past the end of the atom (header + version + flags + count)
			long maxEntries = (Header.Length - 16) / QTEditList.Length;
			// Integer division truncates toward zero, so the quotient is negative only when
			// Header.Length is 4 or less; for example, (4 - 16) / 12 = -1. Lengths 5 to 27 give 0
			// and read no entries. As a clamp example, Header.Length 40 gives (40 - 16) / 12 = 2,
			// so a declared count of 5 reads only 2 entries.
			if (maxEntries < 0)
				maxEntries = 0;
			if (count > maxEntries)
				count = (uint)maxEntries;
			
			// The clamp above keeps this capacity within what the atom's length allows.
			editLists = new List<QTEditList>((int)count);
			
			for (int i = 0; i < count; i++)
			{
				QTEditList editList = QTEditList.Read(reader);
				
				editLists.Add(editList);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Write(QTReader reader, QTWriter writer)
		{
			Header.Write(writer, CalculateNewLength());
			
			// A zero fills the version and flags word that Read skips. The count written next
			// equals the number of entries that follow, so the stored count and the header length
			// agree.
			writer.WriteUInt32(0);
			writer.WriteUInt32((uint)editLists.Count);
			foreach (QTEditList editList in editLists)
				editList.Write(writer);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddEditList(QTEditList editList)
		{
			editLists.Add(editList);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			// Follows the same shape as the track reference summary: a count heading, then each
			// QTEditList by index, whose ToString formats its duration, media time and rate.
			s.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(78540), 
			               Strings.PayloadLoader.LoadDecryptedString(78610), 
			               editLists.Count);
			
			for (int i = 0; i < editLists.Count; i++)
				s.AppendFormat(Strings.PayloadLoader.LoadDecryptedString(78622), 
				                   i, 
				                   editLists[i]);
			
			return s.ToString();
		}
		
		/// <summary>
		/// Allows 16 fixed bytes plus 12 per entry; three edits give 16 + 36 = 52, which is the
		/// length Write puts in the header.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override long CalculateNewLength()
		{
			long size = 16; // atom.header + version + flags + count
			
			// 12 bytes per edit
			return size + (editLists.Count * QTEditList.Length);
		}
	}
}
