/*
 * Keeps pronunciation entries in a list, finds the position of an entry that matches exactly, and
 * reports the count that XML serialization skips.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Text2GoServerLib.TextTransform
{
	public class PronDictionary : TextTransformCollection
	{
		#region Private Members

		List<PronEntry> mEntries = new List<PronEntry>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Scans in list order and returns the index of the first entry IsIdenticalMatch accepts,
		/// or -1 when none matches or the list is empty.
		/// </summary>
		public int FindEquivalentEntry(PronEntry entry)
		{
			int index = 0;
			foreach (PronEntry pron in mEntries)
			{
				if (pron.IsIdenticalMatch(entry))
					return index;
				index++;	
			}

			return -1;
		}

		#endregion

		#region Public Properties		

		public List<PronEntry> Entries
		{
			get { return mEntries; }
			set { mEntries = value; }
		}

		[XmlIgnore]
		public override int EntryCount
		{
			get { return mEntries.Count; }
		}

		#endregion
	}
}
