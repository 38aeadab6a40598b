/*
 * Orders pronunciation-check entries. Entries are grouped first by State, then by the chosen
 * SortType, and the original word breaks ties. IsAscending negates the final result, which
 * reverses the State grouping too. Changing SortBy or IsAscending raises SortPredicateChanged so
 * listeners can re-sort.
 */
using System;
using System.Collections.Generic;
using Text2GoLib.Models;
using System.Collections;
using System.Windows.Forms;

namespace QuadaRen
{
	#region Sorting
	public class PronCheckEntrySorter : IComparer<PronCheckEntry>, ISortPredicate<PronCheckEntry>
	{
		#region Use Types

		public enum SortType { Alphabetic, WordLength, WordFrequency, CompoundWords }

		#endregion

		#region Data Members

		private bool _ascending = true;
		private SortType _sortType;

		#endregion

		#region Events
		public event EventHandler SortPredicateChanged;
		#endregion

		#region Properties
		public SortType SortBy
		{
			get { return this._sortType; }
			set
			{
				// The event fires only on an actual change.
				if (this._sortType != value)
				{
					this._sortType = value;
					FireSortPredicateChanged();
				}
			}
		}

		public bool IsAscending
		{
			get { return this._ascending; }
			set
			{
				if (this._ascending != value)
				{
					this._ascending = value;
					FireSortPredicateChanged();
				}
			}
		}
		#endregion

		#region IComparer<PronCheckEntry> implementation
		public int Compare(PronCheckEntry x, PronCheckEntry y)
		{
			if (x.State != y.State)
			{
				if (x.State < y.State)
					return -1;
				else
					return 1;
			}

			int res = 0;
			// Alphabetic has no case here, so res stays 0 and the word comparison alone decides.
			switch (this._sortType)
			{
				case SortType.WordLength:
					// For example, "cat" against "horse" gives 3 - 5 = -2, so shorter words come
					// first when ascending.
					res = x.OriginalWord.Length - y.OriginalWord.Length;
					break;
				case SortType.WordFrequency:
					res = x.Count - y.Count;
					break;
				case SortType.CompoundWords:
					// Compound words come before non-compound ones when ascending; two entries of
					// the same kind fall through to the word comparison.
					if (x.IsCompoundWord && !y.IsCompoundWord)
						res = -1;
					else if (!x.IsCompoundWord && y.IsCompoundWord)
						res = 1;
					break;
			}

			if (res == 0)
				res = String.Compare(x.OriginalWord, y.OriginalWord); // always compare words, even if sorting numerically

			return this._ascending ? res : -res;
		}
		#endregion

		#region Helper Methods

		private void FireSortPredicateChanged()
		{
			if (this.SortPredicateChanged != null)
				this.SortPredicateChanged(this, EventArgs.Empty);
		}

		#endregion
	}
	#endregion
}
