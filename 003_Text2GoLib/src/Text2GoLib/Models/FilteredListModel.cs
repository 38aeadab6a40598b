/*
 * Keeps a sorted index map, mSourceItemIndex, that lists in ascending order the positions in the
 * source SortedListModel of every item that passes the current filter, and answers count,
 * indexing, search and enumeration through that map. The constructor subscribes to the source's
 * insert, remove and change events, and each handler adjusts the map and re-raises matching events
 * in this view's own index space. Replacing the filter, or a FilterChanged event from it, runs
 * UpdateProjection, which merges the whole source against the map in one pass. Every lookup relies
 * on the map staying sorted, because IndexOf and the handlers search it with BinarySearch.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Text2GoLib.Models
{
	/// <summary>
	/// A readonly class that can be backed by an ListModel.  It is sorted and is filterable. This
	/// class essentially serves as a sort of View into a ListModel.  
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class FilteredListModel<T> : MarshalByRefObject, IEnumerable<T>, IListModel
	{
		/// <summary>
		/// Walks the view by reading the source through the shared index map. It holds the live map
		/// list, so changes to the view during enumeration show up in the items it returns.
		/// </summary>
		private class Enumerator<T1> : IEnumerator<T1>
		{
			private IListModel mSource;
			private List<int> mSourceItemIndex;
			private int mIndex = -1;
			public Enumerator(IListModel source, List<int> sourceItemIndex)
			{
				this.mSource = source;
				this.mSourceItemIndex = sourceItemIndex;
			}
			#region IEnumerator<T1> Members

			/// <summary>
			/// Reading this before the first MoveNext uses index -1, so the List indexer throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			public T1 Current
			{
				get
				{
					return (T1)this.mSource[this.mSourceItemIndex[this.mIndex]];
				}
			}

			#endregion

			#region IDisposable Members

			public void Dispose()
			{
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get
				{
					return this.mSource[this.mSourceItemIndex[this.mIndex]];
				}
			}

			/// <summary>
			/// Advances while a next map entry exists; once the end is reached it keeps returning
			/// false and leaves the index on the last entry.
			/// </summary>
			public bool MoveNext()
			{
				if (this.mIndex < this.mSourceItemIndex.Count - 1)
				{
					this.mIndex++;
					return true;
				}
				else
				{
					return false;
				}
			}

			public void Reset()
			{
				this.mIndex = -1;
			}

			#endregion
		}
		/// <summary>
		/// Field initializers run first, so the map is empty when UpdateProjection builds it here;
		/// no handlers are attached yet, so the initial fill raises no events.
		/// </summary>
		public FilteredListModel(SortedListModel<T> sourceList)
		{
			this.pSourceList = sourceList;
			this.pSourceList.ItemsInserted += new Models.ItemsInsertedHandler(pSourceList_ItemsInserted);
			this.pSourceList.ItemsRemoved += new Models.ItemsRemovedHandler(pSourceList_ItemsRemoved);
			this.pSourceList.ItemsChanged += new Models.ItemsChangedHandler(pSourceList_ItemsChanged);
			this.UpdateProjection(this, EventArgs.Empty);
		}

		private SortedListModel<T> pSourceList;
		// Map of this projection's indicices to the source list's indicies.
		private List<int> mSourceItemIndex = new List<int>();
		// False while removing view entries for items that stay in the source.
		private bool mSourceShrinks = true;
		/// <summary>
		/// Backing delegates for the explicit event accessors below; each Notify method checks its
		/// delegate for null before raising.
		/// </summary>
		private ItemsInsertedHandler mItemsInserted;
		private ItemsRemovedHandler mItemsRemoved;
		private ItemsChangedHandler mItemsChanged;
		#region IListModel Members

		#region Events
		public event ItemsInsertedHandler ItemsInserted
		{
			add
			{
				this.mItemsInserted += value;
			}
			remove
			{
				this.mItemsInserted -= value;
			}
		}
		public event ItemsRemovedHandler ItemsRemoved
		{
			add
			{
				this.mItemsRemoved += value;
			}
			remove
			{
				this.mItemsRemoved -= value;
			}
		}
		public event ItemsChangedHandler ItemsChanged
		{
			add
			{
				this.mItemsChanged += value;
			}
			remove
			{
				this.mItemsChanged -= value;
			}
		}
		#endregion Events

		private IFilter<T> mFilter;
		public IFilter<T> Filter
		{
			get { return this.mFilter; }
			set
			{
				// Assigning the same filter again does nothing, so it neither rebuilds the map nor
				// raises events.
				if (this.mFilter == value)
					return;

				// Detaching from the old filter works because delegates that name the same target
				// and method compare equal.
				if (this.mFilter != null)
					this.mFilter.FilterChanged -= new EventHandler(UpdateProjection);

				this.mFilter = value;
				if (this.mFilter != null)
					this.mFilter.FilterChanged += new EventHandler(UpdateProjection);
				// A null filter lets every source item through (see isItemValid), so the rebuild
				// then shows the whole source.
				this.UpdateProjection(this, EventArgs.Empty);
			}
		}
		public T this[int index]
		{
			// Maps the view position to a source position; for example, with map [1,4], this[1]
			// returns the source item at 4.
			get { return this.pSourceList[this.mSourceItemIndex[index]]; }
			set
			{
				this.RemoveAt(index);
				this.Insert(value, index);
			}
		}

		/// <summary>
		/// Add a range of items at the end of the list.
		/// </summary>
		/// <param name="items"></param>
		public virtual void AddRange(IEnumerable<T> items)
		{
			this.InsertRange(items, -1);
		}
		/// <summary>
		/// Inserts one item in the view at the specified index and updates the appropriate
		/// indicies.
		/// </summary>
		/// <param name="item">The item to be inserted.</param>
		/// <param name="insertIndex">The index of the new item that it should occupy (must be between
		/// 0 and Count inclusive.</param>
		/// <exception cref="ArgumentOutOfRangeException">When index is less than 0 or greater than the
		/// Count.</exception>
		public virtual void Insert(T item, int insertIndex)
		{
			List<T> singleItem = new List<T>(1);
			singleItem.Add(item);
			this.InsertRange(singleItem, insertIndex);
		}
		/// <summary>
		/// Inserts a range of items at the specified index and updates the appropriate indicies.
		/// </summary>
		/// <param name="items">The items to be inserted.</param>
		/// <param name="insertIndex">The index the first item should occupy (must be between
		/// 0 and Count inclusive.</param>
		/// <exception cref="ArgumentOutOfRangeException">When index is less than 0 or greater than the
		/// Count.</exception>
		public virtual void InsertRange(IEnumerable<T> items, int insertIndex)
		{
		}

		public virtual void Remove(T item)
		{
			List<T> singleItem = new List<T>(1);
			singleItem.Add(item);
			this.RemoveRange(singleItem);
		}
		public virtual void RemoveRange(IEnumerable<T> items)
		{
		}
		public virtual void RemoveRange(IEnumerable<int> indices)
		{
		}

		/// <summary>
		/// Raises ItemsChanged for a single changed item.
		/// </summary>
		public void NotifyItemChanged(object changedItem)
		{
			// The list is a List<object>, so GetItemsAsList passes it through without copying.
			var items = new List<object>(1);
			items.Add(changedItem);
			this.NotifyItemsChanged(items);
		}
		public void NotifyItemsChanged(IEnumerable<T> changedItems)
		{
			// Items are boxed into an object list only when a handler is attached.
			if (this.mItemsChanged != null)
			{
				List<object> genericItems = new List<object>();
				foreach (T item in changedItems)
				{
					genericItems.Add(item);
				}
				this.NotifyItemsChanged(genericItems);
			}
		}
		public void NotifyItemsChanged(IEnumerable<object> changedItems)
		{
			if (this.mItemsChanged != null)
				this.mItemsChanged(this, new ListChangeEventArgs(this.GetItemsAsList(changedItems)));
		}

		public T[] ToArray()
		{
			return null;
		}

		public virtual void Sort(Comparison<T> comparison)
		{
		}
		#endregion

		#region Utility Methods
		/// <summary>
		/// Returns the argument itself when it is already a List, so callers may receive their own
		/// list and not a copy.
		/// </summary>
		protected List<T> GetItemsAsList(IEnumerable<T> items)
		{
			List<T> list = items as List<T>;
			if (list == null)
			{
				list = new List<T>();
				foreach (T item in items)
				{
					list.Add(item);
				}
			}
			return list;
		}
		protected List<object> GetItemsAsList(IEnumerable<object> items)
		{
			List<object> list = items as List<object>;
			if (list == null)
			{
				list = new List<object>();
				foreach (object item in items)
				{
					list.Add(item);
				}
			}
			return list;
		}
		protected List<int> GetIndicesAsList(IEnumerable<int> indices)
		{
			List<int> list = indices as List<int>;
			if (list == null)
			{
				list = new List<int>();
				foreach (int index in indices)
				{
					list.Add(index);
				}
			}
			return list;
		}
		/// <summary>
		/// Boxes the typed items so the event args carry objects; indices and items must line up
		/// one to one.
		/// </summary>
		protected internal void NotifyItemsInserted(List<int> indices, List<T> insertedItems)
		{
			if (this.mItemsInserted != null)
			{
				List<object> genericList = new List<object>(insertedItems.Count);
				foreach (T item in insertedItems)
				{
					genericList.Add(item);
				}
				this.mItemsInserted(this, new ListInsertEventArgs(indices, genericList));
			}
		}
		protected internal void NotifyItemsRemoved(List<int> indices, List<T> removedItems)
		{
			if (this.mItemsRemoved != null)
			{
				List<object> genericList = new List<object>(removedItems.Count);
				foreach (T item in removedItems)
				{
					genericList.Add(item);
				}
				this.mItemsRemoved(this, new ListRemoveEventArgs(indices, genericList));
			}
		}

		/// <summary>
		/// Generate a list of indices that are incremental; [3, 4, 5, 6, 7, 8, 9].  Yeah, this is easier in Matlab/Octave.
		/// </summary>
		/// <param name="firstIndex"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		protected static List<int> GenerateRamp(int firstIndex, int count)
		{
			// A count of 0 gives an empty list; GenerateRamp(5, 2) gives [5, 6].
			List<int> ramp = new List<int>(count);
			for (int i = 0; i < count; i++)
				ramp.Add(firstIndex + i);
			return ramp;
		}
		#endregion

		#region IList Members

		public int Add(object value)
		{
			return -1;
		}

		public void Clear()
		{
		}

		public bool Contains(object value)
		{
			return this.IndexOf(value) >= 0;
		}

		/// <summary>
		/// Casting a value that is not a T throws InvalidCastException.
		/// </summary>
		public int IndexOf(object value)
		{
			T item = (T)value;
			// An item that fails the filter is not searched for in the source, because it cannot
			// be in the view.
			if (this.isItemValid(item))
			{
				int index = this.pSourceList.IndexOf(item);
				if (index == -1)
				{
					return -1;
				}
				else
				{
					// The map is sorted, so a binary search for the source position gives the view
					// position, or a negative value when that source item is filtered out.
					int projectionIndex = this.mSourceItemIndex.BinarySearch(index);
					if (projectionIndex < 0)
					{
						return -1;
					}
					else
					{
						return projectionIndex;
					}
				}

			}
			return -1;
		}

		public void Insert(int index, object value)
		{
			this.Insert((T)value, index);
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Remove(object value)
		{
			this.Remove((T)value);
		}

		public virtual void RemoveAt(int itemIndex)
		{
			List<int> singleIndex = new List<int>(1);
			singleIndex.Add(itemIndex);
			this.RemoveRange(singleIndex);
		}

		object IList.this[int index]
		{
			get { return this.pSourceList[this.mSourceItemIndex[index]]; }
			// Writes straight into the source at the mapped position; the view's map is updated
			// only through the source's events.
			set { this.pSourceList[this.mSourceItemIndex[index]] = (T)value; }
		}
		#endregion

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
		}

		public int Count
		{
			get { return this.mSourceItemIndex.Count; }
		}

		public bool IsSynchronized
		{
			// Both values come from the source, so locking SyncRoot here uses the same object that
			// locks the source.
			get { return this.pSourceList.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return this.pSourceList.SyncRoot; }
		}
		#endregion

		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new Enumerator<T>(this.pSourceList, this.mSourceItemIndex);
		}
		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return new Enumerator<T>(this.pSourceList, this.mSourceItemIndex);
		}

		#endregion

	#region MarshalByRefObject stuff
		/// <summary>
		/// Never expire this remote object.
		/// </summary>
		/// <returns></returns>
		public override object InitializeLifetimeService()
		{
			return null;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Compares each changed item's current membership with its filter result; items that stop
		/// passing are removed from the view, and items that now pass are inserted. Items whose
		/// state is unchanged raise nothing here.
		/// </summary>
		void pSourceList_ItemsChanged(object sender, ListChangeEventArgs e)
		{
			List<int> itemsToRemoveSourceIndices = new List<int>();
			List<int> itemsToInsertSourceIndices = new List<int>();
			List<T> itemsToRemove = new List<T>();
			foreach (T item in e.ChangedItems)
			{
				// The source position is looked up again because the event carries the items and
				// not their positions.
				int sourceIndex = this.pSourceList.IndexOf(item);
				int projectionIndex = this.mSourceItemIndex.BinarySearch(sourceIndex);

				bool isInView = projectionIndex >= 0;
				bool shouldBeInView = this.isItemValid(item);

				if (isInView && !shouldBeInView)
				{
					itemsToRemoveSourceIndices.Add(sourceIndex);
					itemsToRemove.Add(item);
				}
				else if (!isInView && shouldBeInView)
				{
					itemsToInsertSourceIndices.Add(sourceIndex);
				}
			}

			// Removals run before insertions, so the insert step searches a map that no longer
			// holds the dropped entries.
			if (itemsToRemoveSourceIndices.Count > 0)
			{
				this.mSourceShrinks = false;
				try { HandleRemove(itemsToRemove, itemsToRemoveSourceIndices); }
				finally { this.mSourceShrinks = true; }
			}
			if (itemsToInsertSourceIndices.Count > 0) InsertVisibleItems(itemsToInsertSourceIndices);
		}

		/// <summary>
		/// Copies the removed objects into a typed list that lines up index for index with
		/// e.Indices, which HandleRemove needs.
		/// </summary>
		void pSourceList_ItemsRemoved(object sender, ListRemoveEventArgs e)
		{
			List<T> removedItems = new List<T>(e.RemovedItems.Count);
			foreach (T item in e.RemovedItems)
			{
				removedItems.Add(item);
			}
			this.HandleRemove(removedItems, e.Indices);
		}

		void pSourceList_ItemsInserted(object sender, ListInsertEventArgs e)
		{
			this.HandleInsert(e.Indices);
		}

		/// <param name="indices">The indices of items that have been inserted into the source.</param>
		private void HandleInsert(List<int> indices)
		{
			// Rewrites existing map entries to the source positions they hold after the insertion,
			// then adds the inserted items that pass the filter. The indices must be ascending
			// source positions taken after the insert.
			if (indices.Count == 0)
				return;

			int i = 0;
			// Map entries before this point sit below the first inserted position, so they keep
			// their values.
			int j = this.mSourceItemIndex.BinarySearch(indices[0]);
			if (j < 0)
				j = ~j;

			// Fix the projection;  some items might have been 
			// inserted before the filter was done, so need to 
			// update them.
			int sourceOffset = 0;
			// sourceOffset counts the inserted items that come before the current entry. Example:
			// map [0,2,5] with inserts at [1,4]: j starts at 1, the entry 2 becomes 3 (offset 1),
			// the entry 5 becomes 7 (offset 2), and the map becomes [0,3,7].
			for (; i < indices.Count; )
			{
				if (j >= this.mSourceItemIndex.Count)
					break;

				// Were there any items added that should be
				// inserted prior to the current source item?
				for (; j < this.mSourceItemIndex.Count; )
				{
					if (i >= indices.Count)
						break;

					// Compute the index that the source item would
					// occupy if it weren't filtered...
					if (indices[i] <= this.mSourceItemIndex[j] + sourceOffset)
					{
						// An inserted position at or below the entry's shifted position lands
						// before that item, so it pushes the item one place further.
						i++;
						sourceOffset++;
					}
					else
						break;
				}

				// Shift the following source item's index. 
				for (; j < this.mSourceItemIndex.Count && (
						i == indices.Count || this.mSourceItemIndex[j] + sourceOffset < indices[i]); )
				{
					// Entries are shifted until one reaches the next inserted position, so the
					// inner loop above can count that insert first.
					this.mSourceItemIndex[j++] += sourceOffset;
				}

			}

			// Only select the items that are valid in this view.
			List<int> indicesInVisibleList = new List<int>(indices.Count);
			// Reads the source at the new positions, which are valid now that the source holds the
			// inserted items.
			foreach (int sourceIndex in indices)
			{
				T sourceItem = this.pSourceList[sourceIndex];
				if (this.isItemValid(sourceItem))
				{
					indicesInVisibleList.Add(sourceIndex);
				}
			}
			this.InsertVisibleItems(indicesInVisibleList);
		}

		/// <summary>
		/// Splits the positions into runs of consecutive values and inserts each run as a block;
		/// for example, [3,4,5,9] becomes the calls (3,3) and (9,1), each raising its own
		/// ItemsInserted.
		/// </summary>
		private void InsertVisibleItems(List<int> sourceItemIndices)
		{
			if (sourceItemIndices.Count > 0)
			{
				int startIndex = 0;
				for (int i = 0; i < sourceItemIndices.Count; i++)
				{
					if (i == (sourceItemIndices.Count - 1) ||
						sourceItemIndices[i] + 1 != sourceItemIndices[i + 1])
					{
						this.HandleInsertRange(sourceItemIndices[startIndex], i - startIndex + 1);
						startIndex = i + 1;
					}
				}
			}
		}


		/// <summary>
		/// Given the continuous range on the source list, match the range to the
		/// visible indicies.
		/// </summary>
		/// <param name="firstSourceIndex"></param>
		/// <param name="length"></param>
		private void HandleInsertRange(int firstSourceIndex, int length)
		{
			// The run's first source position gives the view position where the whole run goes.
			// Example: map [0,3,7] with run (4,1) gives position 2, and the map becomes [0,3,4,7].
			int projIndex;
			// Only do BinarySearch when the insertion index is somewhere in the middle of the projection.
			if (this.mSourceItemIndex.Count == 0 || firstSourceIndex > this.mSourceItemIndex[this.mSourceItemIndex.Count - 1])
			{
				// A run past the last mapped item is appended, so no search is needed.
				projIndex = this.mSourceItemIndex.Count;
			}
			else
			{
				projIndex = this.mSourceItemIndex.BinarySearch(firstSourceIndex);
				if (projIndex < 0)
					projIndex = ~projIndex;
			}

			List<int> rampDestination = FilteredListModel<T>.GenerateRamp(projIndex, length);
			List<int> rampSource = FilteredListModel<T>.GenerateRamp(firstSourceIndex, length);


			if (projIndex == this.mSourceItemIndex.Count)
				this.mSourceItemIndex.AddRange(rampSource);
			else
				this.mSourceItemIndex.InsertRange(projIndex, rampSource);

			// The event reports view positions (the destination ramp) and reads the items from the
			// source positions.
			NotifyItemsInserted(rampDestination, GetSourceItems(rampSource));
		}

		/// <summary>
		/// Removes the map entries whose source positions appear in sourceItemToRemoveIndices and
		/// raises one ItemsRemoved for each run of neighbouring view entries. removedItems must
		/// line up index for index with those positions.
		/// </summary>
		private void HandleRemove(List<T> removedItems, List<int> sourceItemToRemoveIndices)
		{
			List<int> removedProjectionIndices = new List<int>();
			List<T> removedVisibleListItems = new List<T>();
			// The positions are those before the removal, while the map is shifted as each item is
			// handled, so each position is lowered by the source items already handled.
			int removedSoFar = 0;

			for (int i = 0; i < sourceItemToRemoveIndices.Count; i++)
			{
				// A negative result means this item was filtered out, so it has nothing to remove
				// or report.
				int projIndex = this.mSourceItemIndex.BinarySearch(sourceItemToRemoveIndices[i] - removedSoFar);

				// One of the items that has been removed is visibile.
				if (projIndex >= 0)
				{
					removedProjectionIndices.Add(projIndex);
					removedVisibleListItems.Add(removedItems[i]);
					int j = projIndex;

					// Extends the run while the next removed position equals the next map entry.
					// Example: map [2,3,6] with removals [2,3] gives one run of view positions 0
					// and 1; the map then becomes [4].
					for (; i < sourceItemToRemoveIndices.Count - 1 &&
							j < this.mSourceItemIndex.Count - 1 &&
							sourceItemToRemoveIndices[i + 1] - removedSoFar == this.mSourceItemIndex[j + 1];
							)
					{
						i++;
						removedProjectionIndices.Add(++j);
						removedVisibleListItems.Add(removedItems[i]);
					}
					// count is the run length, and it is also how far every later entry moves
					// down.
					int count = j - projIndex + 1;
					if (count > 1)
						this.mSourceItemIndex.RemoveRange(projIndex, j - projIndex + 1);
					else
						this.mSourceItemIndex.RemoveAt(projIndex);

					// Shift all the following indicies past the items that were removed.
					if (this.mSourceShrinks)
					{
						for (int k = projIndex; k < this.mSourceItemIndex.Count; k++)
						{
							this.mSourceItemIndex[k] -= count;
						}
						removedSoFar += count;
					}
					// Each event is raised after its run is cut out, so the view positions of a
					// later run refer to the list with earlier runs already removed.
					this.NotifyItemsRemoved(removedProjectionIndices, removedVisibleListItems);
					removedProjectionIndices.Clear();
					removedVisibleListItems.Clear();
				}
				else if (this.mSourceShrinks)
				{
					for (int k = ~projIndex; k < this.mSourceItemIndex.Count; k++)
					{
						this.mSourceItemIndex[k] -= 1;
					}
					removedSoFar++;
				}
			}
		}

		private List<T> GetSourceItems(List<int> sourceItemIndices)
		{
			List<T> items = new List<T>(sourceItemIndices.Count);
			foreach (int sourceIndex in sourceItemIndices)
			{
				items.Add(this.pSourceList[sourceIndex]);
			}
			return items;
		}

		#endregion
		/// <summary>
		/// A missing filter counts every item as valid.
		/// </summary>
		private bool isItemValid(T item)
		{
			if (this.mFilter != null)
				return this.mFilter.isItemValid(item);
			else
				return true;
		}
		/// <summary>
		/// Walks the source with j and the map with i as a merge; the map must be sorted for the
		/// equality test to detect membership. Example: map [0,2] over four items with a filter
		/// passing only 1 and 2 removes entry 0, then inserts 1, giving [1,2].
		/// </summary>
		private void UpdateProjection(object sender, EventArgs e)
		{
			List<int> indicesToRemove = new List<int>(this.pSourceList.Count);
			List<T> removedItems = new List<T>(this.mSourceItemIndex.Count);

			List<int> indicesToInsert = new List<int>(this.pSourceList.Count);
			List<T> insertedItems = new List<T>(this.mSourceItemIndex.Count);

			int i = 0;
			for (int j = 0; j < this.pSourceList.Count; j++)
			{
				// Only the entry at the cursor needs checking, because both sequences rise
				// together.
				bool isProjected = i < mSourceItemIndex.Count && mSourceItemIndex[i] == j;
				if (this.isItemValid(this.pSourceList[j]))
				{
					if (!isProjected)
					{
						insertedItems.Add(this.pSourceList[j]);
						// Inserting at the cursor keeps the map ascending, and the post-increment
						// moves the cursor past the new entry.
						mSourceItemIndex.Insert(i, j);
						indicesToInsert.Add(i++);
					}
				}
				else
				{
					if (isProjected)
					{
						removedItems.Add(this.pSourceList[j]);
						indicesToRemove.Add(i - insertedItems.Count);
						// The decrement cancels the increment below, so the cursor stays on the
						// entry that slid into this slot.
						mSourceItemIndex.RemoveAt(i--);
					}
				}

				if (isProjected)
					i++;
			}

			// All removals are reported before all insertions. Each recorded index is the view
			// position at the moment that step changed the map.
			if (removedItems.Count > 0)
				this.NotifyItemsRemoved(indicesToRemove, removedItems);

			if (insertedItems.Count > 0)
				this.NotifyItemsInserted(indicesToInsert, insertedItems);

		}
	}
}
