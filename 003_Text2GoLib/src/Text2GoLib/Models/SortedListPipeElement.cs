/*
 * Keeps its own list of T, copied from a source list model and ordered by an ISortPredicate<T>,
 * and reports every change to it as insert or remove events with positions in that sorted list.
 * Source insertions arrive as source indices: the items are read back from the source, sorted, and
 * merged in contiguous runs. Source removals arrive as the removed items, which are found by
 * binary search and cut out in runs. Setting the predicate, or the predicate raising its own
 * change event, empties the list with one removal event and rebuilds it from every source index.
 * Reads and enumeration come straight from the private list, and synchronization is delegated to
 * the source.
 */
using System.Collections;
using System.Collections.Generic;

namespace Text2GoLib.Models {


	/// <summary>
	/// Summary description for SortedListPipeElement.
	/// </summary>
	public class SortedListPipeElement<T> : System.MarshalByRefObject,
		IEnumerable<T>, System.Collections.IEnumerable, System.Collections.ICollection, IListModel, System.Collections.IList {

		#region Private data.

		/// <summary>
		/// Its indices are the ones handed to InsertInternal, and ToList reads the items back from
		/// it, so it must already hold inserted items when it raises ItemsInserted.
		/// </summary>
		IListModel sourceList;
		/// <summary>
		/// The sorted copy; each insert into it or removal from it is followed by a notification,
		/// so listeners' positions stay in step with it.
		/// </summary>
		List<T> list;

		/// <summary>
		/// Used as the comparer for both List.Sort and BinarySearch; binary search only finds items
		/// while this same rule orders the list.
		/// </summary>
		ISortPredicate<T> predicate;

		#endregion

		#region Events

		/// <summary>Event to handle inclusion of list items.</summary>
		public event ItemsInsertedHandler ItemsInserted;
		
		/// <summary>Event to handle removal of list items.</summary>
		public event ItemsRemovedHandler ItemsRemoved;

		/// <summary>Event to handle changes of list items.</summary>
		public event ItemsChangedHandler ItemsChanged;
		#endregion

		#region Constructor
		/// <summary>Constructor.
		/// </summary>
		public SortedListPipeElement(IListModel sourceList) : base()
		{
			this.sourceList = sourceList;

			// The capacity is only sized to the source; the list itself starts empty.
			this.list = new List<T>(this.sourceList.Count);

			this.sourceList.ItemsInserted += 
				new ItemsInsertedHandler(this.sourceList_ItemsInserted);
			this.sourceList.ItemsRemoved += 
				new ItemsRemovedHandler(this.sourceList_ItemsRemoved);
			this.sourceList.ItemsChanged += 
				new ItemsChangedHandler(this.sourceList_ItemsChanged);

			// Fills the list by reusing the rebuild path: the empty list produces an empty removal
			// event, then all source items are inserted.
			this.SortedListPipeElement_SortPredicateChanged(this, System.EventArgs.Empty);
		}
		#endregion

		#region Public properties

		public ISortPredicate<T> SortPredicate {
			get { 
				return this.predicate; 
			}
			set { 
				// Assigning the same instance causes no rebuild; that predicate's own changes
				// still arrive through its event.
				if (this.predicate == value) return;

				// Unsubscribes the old predicate so its later changes no longer rebuild this list.
				if (this.predicate != null) {
					this.predicate.SortPredicateChanged -= 
						new System.EventHandler(this.SortedListPipeElement_SortPredicateChanged);
				}

				this.predicate = value;
				this.predicate.SortPredicateChanged +=
					new System.EventHandler(this.SortedListPipeElement_SortPredicateChanged);

				// Re-sorts everything under the new rule.
				this.SortedListPipeElement_SortPredicateChanged(this, System.EventArgs.Empty);
			} 
		}

		public T this[int index] {
			get {
				return this.list[index];
			}
			set {
				// Replacement is done as a removal followed by an insertion at the same index.
				this.RemoveAt(index);
				this.Insert(value, index); 
			}
		}

		#endregion

		#region Public functions

		public virtual void AddRange(IEnumerable<T> items)
		{
			this.InsertRange(items, -1);
		}

		public virtual void Insert(T item, int insertIndex)
		{
			List<T> list = new List<T>(1);
			list.Add(item);
			this.InsertRange(list,insertIndex);
		}

		public virtual void InsertRange(IEnumerable<T> items, int insertIndex)
		{
		}

		public virtual void Remove(T item)
		{
			List<T> list = new List<T>(1);
			list.Add(item);
			this.RemoveRange(list);
		}

		public virtual void RemoveRange(IEnumerable<T> items)
		{
		}

		public virtual void RemoveRange(IEnumerable<int> indices)
		{
		}

		public void NotifyItemChanged(object changedItem)
		{
			List<object> list = new List<object>(1);
			list.Add(changedItem);
			this.NotifyItemsChanged(list);
		}

		public void NotifyItemsChanged(IEnumerable<T> changedItems)
		{
			// The boxed copy is only built when someone listens.
			if (this.ItemsChanged != null) {
				List<object> list = new List<object>();
				foreach (T item in changedItems) list.Add(item);
				this.NotifyItemsChanged(list);
			}
		}

		public void NotifyItemsChanged(IEnumerable<object> changedItems)
		{
			if (this.ItemsChanged != null) {
				this.ItemsChanged(this,new ListChangeEventArgs(GetItemsAsList(changedItems)));
			}
		}

		public T[] ToArray()
		{
			return null;
		}

		public virtual void Sort(System.Comparison<T> comparison)
		{
		}
		#endregion

		#region Protected functions

		protected List<T> GetItemsAsList(IEnumerable<T> items) 
		{
			// An argument that is already a List is returned as is, not copied, so the caller and
			// the result share one instance.
			List<T> list = items as List<T>;
			if (list == null) {
				list = new List<T>();
				foreach (T item in items) list.Add(item);
			}

			return list;
		}

		protected List<object> GetItemsAsList(IEnumerable<object> items) 
		{
			List<object> list = items as List<object>;
			if (list == null) {
				list = new List<object>();
				foreach (object item in items) list.Add(item);
			}
			return list;
		}

		protected List<int> GetIndicesAsList(IEnumerable<int> indices) 
		{
			List<int> list = indices as List<int>;
			if (list == null) {
				list = new List<int>();
				foreach (int index in indices) list.Add(index);
			}
			return list;
		}

		protected internal void NotifyItemsInserted(List<int> indices, List<T> insertedItems) 
		{
			if (this.ItemsInserted != null) {
				// Items are boxed into an object list for the event args, and only when a handler
				// is attached.
				List<object> insertedObjects = new List<object>(insertedItems.Count);
				foreach (T item in insertedItems) insertedObjects.Add(item);

				this.ItemsInserted(this,new ListInsertEventArgs(indices, insertedObjects));
			}
		}

		protected internal void NotifyItemsRemoved(List<int> indices, List<T> removedItems) 
		{
			if (this.ItemsRemoved != null) {
				List<object> removedObjects = new List<object>(removedItems.Count);
				foreach (T item in removedItems) removedObjects.Add(item);

				this.ItemsRemoved(this, new ListRemoveEventArgs(indices, removedObjects));
			}
		}

		/// <summary>Returns a list containing integers starting at 'firstIndex' and accending for 'count' items</summary>
		protected static List<int> GenerateRamp(int firstIndex, int count) 
		{
			// Describes one contiguous run, for example GenerateRamp(3, 2) gives [3, 4]; a count
			// of 0 gives an empty list.
			List<int> indices = new List<int>(count);
			for (int t = 0; t<count; t++) 
			{
				indices.Add(firstIndex + t);
			}
			return indices;
		}

		#endregion

		#region IList implementation

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Add(object value)
		{
			return -1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Clear()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Contains(object value)
		{
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int IndexOf(object value)
		{
			return -1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Insert(int index, object value)
		{
			this.Insert((T)value, index);
		}

		public bool IsFixedSize
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		public bool IsReadOnly
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Remove(object value)
		{
			this.Remove((T)value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void RemoveAt(int itemIndex)
		{
			List<int> list = new List<int>(1);
			list.Add(itemIndex);
			this.RemoveRange(list);
		}

		object System.Collections.IList.this[int index]
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.list[index];
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.RemoveAt(index);
				this.Insert((T)value, index);
			}
		}
		#endregion

		#region ICollection

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CopyTo(System.Array array, int index)
		{
		}

        public int Count
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.list.Count;
            }
        }

        public bool IsSynchronized
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Both this and SyncRoot come from the source, so locking SyncRoot uses the same
                // object as locking the source.
                return this.sourceList.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.sourceList.SyncRoot;
            }
        }
		#endregion

		#region IEnumerable
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerator<T> GetEnumerator() {
			return this.list.GetEnumerator();
		}
		#endregion

		public override object InitializeLifetimeService()
		{
			// A null lease makes the remoted object live as long as its application domain,
			// instead of expiring when a lease runs out.
			return null;
		}

		#region Event delegates
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void sourceList_ItemsChanged(object sender, ListChangeEventArgs e)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void sourceList_ItemsRemoved(object sender, ListRemoveEventArgs e)
		{
			// Removals come as items rather than indices, because source positions do not match
			// positions in this sorted list.
			this.RemoveInternal(e.RemovedItems);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void sourceList_ItemsInserted(object sender, ListInsertEventArgs e)
		{
			// These are source indices; ToList reads the new items from the source at these
			// positions.
			this.InsertInternal(e.Indices);
		}
		#endregion

		#region Updating of lists.
		private int FindExactIndex(T item, int index)
		{
			for (int i = index; i >= 0 && this.predicate.Compare(item, this.list[i]) == 0; i--) {
				if (EqualityComparer<T>.Default.Equals(item, this.list[i])) return i;
			}
			for (int i = index + 1; i < this.list.Count && this.predicate.Compare(item, this.list[i]) == 0; i++) {
				if (EqualityComparer<T>.Default.Equals(item, this.list[i])) return i;
			}
			return index;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private List<T> ToList(List<int> indices) 
		{
			List<T> list = new List<T>(indices.Count);
			foreach (int index in indices) {
				T item = (T) this.sourceList[index];
				list.Add(item);
			}
			// Sorted so that InsertInternal can merge the new items in ascending runs.
			list.Sort(this.predicate);
			return list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveInternal(List<object> removedObjects) 
		{
			List<T> removedItems = new List<T>(removedObjects.Count);
			// Each object is cast to T, which throws InvalidCastException for an object of another
			// type.
			foreach (T item in removedObjects) removedItems.Add(item);

			// Go through all removed items
			while (removedItems.Count > 0) {
				// Find location of the items in our list.
				int index = this.list.BinarySearch(removedItems[0], this.predicate);
				if (index >= 0) index = this.FindExactIndex(removedItems[0], index);
				// An item that the predicate cannot find is dropped without raising an event.
				if (index < 0) {
					// Not in our list.
					removedItems.RemoveAt(0);
				}
				else {
					// The predicate determines a index in our list - now find a range that will be affected.
					int removeCount;
					// The run grows while the next removed item, in the order the source reported
					// them, compares equal to the next list position, and it stops at the end of
					// the list. For example, list [a, b, c] with removed [b, c] gives index 1 and
					// removeCount 2, so one event reports indices [1, 2].
					for (removeCount = 1; removeCount < removedItems.Count && index + removeCount < this.list.Count; removeCount++) {
						// Check if it is a real match.
						if (this.predicate.Compare(removedItems[removeCount], this.list[index + removeCount]) != 0
							|| !EqualityComparer<T>.Default.Equals(removedItems[removeCount], this.list[index + removeCount])) {
							break;
						}
					}
					List<T> itemsToRemove = removedItems.GetRange(0, removeCount);
					this.list.RemoveRange(index, removeCount);
					removedItems.RemoveRange(0, removeCount);
					List<int> affectedIndices = 
						SortedListPipeElement<T>.GenerateRamp(index, removeCount);
					// One event per run; its indices are the positions before this run was cut
					// out, but after earlier runs were removed.
					this.NotifyItemsRemoved(affectedIndices, itemsToRemove);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InsertInternal(List<int> indices) 
		{
			List<T> newItems = this.ToList(indices); // This list is sorted.

			if (newItems.Count == 0) return; // Nothing to do - should not happen.

			// Fast path: when the list is empty, or its last item sorts at or before the first new
			// one, everything is appended. For example, list [1, 4] with new items [4, 6] appends
			// at indices [2, 3].
			if (this.list.Count == 0 || this.predicate.Compare(this.list[this.list.Count -1], newItems[0]) <= 0) 
			{
				// Easy case of just appending.
				List<int> newIndices = SortedListPipeElement<T>.GenerateRamp(this.list.Count, newItems.Count);
				this.list.AddRange(newItems);
				this.NotifyItemsInserted(newIndices, newItems);
				return;
			}

			// The common case of just updating parts of the list:
			while (newItems.Count > 0) 
			{

				// Find location of first item to add.
				int index = this.list.BinarySearch(newItems[0], this.predicate);
				// A negative BinarySearch result is the complement of the insertion point.
				if (index < 0) index = ~ index;

				int insertCount;
				if (index < this.list.Count) {
					// We need to find out how big a range the inserted items fill.
					for (insertCount = 1; insertCount < newItems.Count; insertCount++) {
						// New items that sort at or before list[index] all go in before it. For
						// example, list [2, 5, 9] with new items [3, 4, 7] gives index 1 and
						// insertCount 2, so the list becomes [2, 3, 4, 5, 9]. The next pass then
						// places 7 alone at index 4.
						if (this.predicate.Compare(newItems[insertCount], this.list[index]) > 0) {
							break;
						}
					}
				}
				else {
					// All items need to be inserted at the end of the list.
					insertCount = newItems.Count;
				}

				List<T> insertedItems = newItems.GetRange(0, insertCount);
				this.list.InsertRange(index, insertedItems);
				newItems.RemoveRange(0, insertCount);

				List<int> insertedIndices = SortedListPipeElement<T>.GenerateRamp(index, insertCount);
				// One event per run; its indices are valid after this run and all earlier runs
				// have been inserted.
				this.NotifyItemsInserted(insertedIndices, insertedItems);
			}
		}

		#endregion
		
		void SortedListPipeElement_SortPredicateChanged(object sender, System.EventArgs e)
		{
			// GetRange copies the items, so the removal event still carries them after Clear.
			List<T> removedItems = this.list.GetRange(0, this.list.Count);
			List<int> affectedIndices = SortedListPipeElement<T>.GenerateRamp(0, this.list.Count);
			this.list.Clear();
			this.NotifyItemsRemoved(affectedIndices, removedItems);

			// With the list now empty, InsertInternal takes the append path, so all source items
			// arrive in one insertion event.
			this.InsertInternal(SortedListPipeElement<T>.GenerateRamp(0, this.sourceList.Count));
		}
	}
}
