using System;
using System.Collections;
using System.Collections.Generic;

namespace Text2GoLib.Models
{
    /// <summary>
    /// Event that is fired when an item is added into a list.  Receivers of this event
    /// are primarily views.
    /// </summary>
    public delegate void ItemsInsertedHandler(object sender, ListInsertEventArgs e);

    /// <summary>
    /// Event that is fired when an item is removed from a list.  Receivers of this event
    /// are primarily views.
    /// </summary>
    public delegate void ItemsRemovedHandler(object sender, ListRemoveEventArgs e);

    /// <summary>
    /// Event that is fired when an item is changed, but not added or removed, from the
    /// list.  Receivers of this event are primarily views.
    /// </summary>
    public delegate void ItemsChangedHandler(object sender, ListChangeEventArgs e);

    /// <summary>
    /// SortedListModel
    /// 
    /// An abstract class that provides the base class for a "Dynamic List Data Model" such as described in the
    /// "GoF" Design Patterns book, and as implemented in Java's Swing Library. One example of just such a model would
    /// be a model that assumes ownership of a collection of objects, and stores them, sorted, in a vector
    /// or specified container. Most lists are sorted in some fashion, such as SCADA import lists (sorted by
    /// DTII address), events (sorted by date & time), data points (sorted by station address), so this is implemented
    /// to keep a list of objects sorted.
    /// 
    /// You should not call the add/remove functions of this model much.  Views listen for events, and are responsible
    /// for watching this model.  See Java's Swing library for details of their event model, which is very dynamic
    /// and clean in its implementation, and considered the best (espeically GoF).
    /// </summary>
    public class SortedListModel<T> : MarshalByRefObject, IEnumerable<T>, IList, IListModel
    {
        #region Fields

        private List<T> _items = new List<T>(); // The actual data of the list

        // Event handlers, who watch the model
        private ItemsInsertedHandler _itemsInserted;
        private ItemsRemovedHandler _itemsRemoved;
        private ItemsChangedHandler _itemsChanged;

        private ISortPredicate<T> _sortPredicate;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.  Does nothing, just creates a standard model.  You should
        /// set the SortPredicate and items first before using a list.
        /// </summary>
        public SortedListModel()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Called when an item (or items) is inserted into the list.  The sender is the ListModel object.
        /// </summary>
        public event ItemsInsertedHandler ItemsInserted
        {
            add { _itemsInserted += value; }
            remove { _itemsInserted -= value; }
        }

        /// <summary>
        /// Called when an item (or items) is removed from the list.  The sender is the ListModel object.
        /// </summary>
        public event ItemsRemovedHandler ItemsRemoved
        {
            add { _itemsRemoved += value; }
            remove { _itemsRemoved -= value; }
        }

        /// <summary>
        /// Called when multiple items in this list change, but the order of the items in the list do
        /// not change.  If any items do move, one of the move events will fire additionally.  The sender
        /// is the ListModel object.
        /// </summary>
        public event ItemsChangedHandler ItemsChanged
        {
            add { _itemsChanged += value; }
            remove { _itemsChanged -= value; }
        }

        /// <summary>
        /// Get or set the current sorting algoritm of this list
        /// </summary>
        public ISortPredicate<T> SortPredicate
        {
            get { return _sortPredicate; }
            set
            {
                if (_sortPredicate == value) return;

                if (_sortPredicate != null) _sortPredicate.SortPredicateChanged -= HandleSortPredicateChanged;
                _sortPredicate = value;
                _sortPredicate.SortPredicateChanged += HandleSortPredicateChanged;
                HandleSortPredicateChanged(this, EventArgs.Empty);
            }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                RemoveAt(index);
                Insert(value, index);
            }
        }

        /// <summary>
        /// Calls the insertmany function by default with an insert index of -1, which gives
        /// the item the last-sorted position
        /// </summary>
        /// <param name="items">The items to insert</param>
        public virtual void AddRange(IEnumerable<T> items)
        {
            InsertRange(items, -1);
        }

        /// <summary>
        /// Inserts a new object into the list model, into the specified index (or sorts it by
        /// sorting algorithm, if -1 is passed in)
        /// </summary>
        /// <param name="item">The item to add</param>
        /// <param name="insertIndex">The index to insert the item into, or -1 for sorted position</param>
        public virtual void Insert(T item, int insertIndex)
        {
            List<T> itemList = new List<T>(1);
            itemList.Add(item);
            InsertRange(itemList, insertIndex);
        }

        /// <summary>
        /// Inserts more than one object into the list model.  Specify the insert index (0-based),
        /// or specify -1 to sort by sorting algorithm.
        /// </summary>
        /// <param name="items">The list of items to insert</param>
        /// <param name="insertIndex">Index to insert items at, or -1 for sorted position</param>
        public virtual void InsertRange(IEnumerable<T> items, int insertIndex)
        {
            List<T> listOfItems = GetItemsAsList(items);
            if (listOfItems.Count == 0) return;

            // Now sort the items, we'll add them in both methods, so sort first
            listOfItems.Sort(_sortPredicate);

            // Find the index to start adding at, 0-based and inclusive
            if (_items.Count == 0 || _sortPredicate.Compare(_items[_items.Count - 1], listOfItems[0]) <= 0)
            {
                // Our insert index is the last item of the current list, or we're adding to an empty list
                List<int> indices = GenerateRamp(_items.Count, listOfItems.Count);
                _items.AddRange(listOfItems);
                NotifyItemsInserted(indices, listOfItems);
            }
            else
            {
                // Insert in sorted order
                while (listOfItems.Count > 0)
                {
                    // Find the index for the first item
                    insertIndex = _items.BinarySearch(listOfItems[0], _sortPredicate);
                    if (insertIndex < 0) insertIndex = ~insertIndex; // Not found, the index of the next larger item
                    // else, we found an EXACT match, all other items in the list presumably sort behind this one

                    // Find, starting at the beginning of the items, how many items will be inserted at this point
                    int itemsAtThisIndex;
                    if (insertIndex < _items.Count)
                    {
                        itemsAtThisIndex = 1;
                        for (; itemsAtThisIndex < listOfItems.Count; itemsAtThisIndex++)
                            // We already have grabbed the first item, which is why we start with itemsatthisindex = one
                            if (_sortPredicate.Compare(listOfItems[itemsAtThisIndex], _items[insertIndex]) > 0)
                            {
                                // We reached an item that is greater than our item, so stop
                                // OR, we're at the end of the list
                                break;
                            }
                    }
                    else
                    {
                        // Just add ALL of the items into this index, since all of the items in the add list
                        // are the same being added
                        itemsAtThisIndex = listOfItems.Count;
                    }

                    // Add the items at this insert index
                    List<T> itemsToInsert = listOfItems.GetRange(0, itemsAtThisIndex);
                    _items.InsertRange(insertIndex, itemsToInsert); // Add the items like this so we have a 'to remove' list

                    // Remove all of the items that we just added, and append a new start point if there are anymore items
                    listOfItems.RemoveRange(0, itemsAtThisIndex);

                    // Notify the views of our ammendments
                    List<int> insertIndices = GenerateRamp(insertIndex, itemsAtThisIndex);
                    NotifyItemsInserted(insertIndices, itemsToInsert);
                }
            }
        }

        /// <summary>
        /// Removes the selected item from the list
        /// </summary>
        /// <param name="item"></param>
        public virtual void Remove(T item)
        {
            List<T> listOfItems = new List<T>(1);
            listOfItems.Add(item);
            RemoveRange(listOfItems);
        }

        /// <summary>
        /// Removes the selected range of items from this list.  Overriden because we want to do the remove
        /// conventionally, but we ALSO want to do out special sorted insert (which IS stable).  It is better
        /// to do one remove, though, because we don't have to do the BinarySearch of all items.
        /// </summary>
        /// <param name="items">The items to remove</param>
        public virtual void RemoveRange(IEnumerable<T> items)
        {
            List<T> listOfItems = GetItemsAsList(items);

            while (listOfItems.Count > 0)
            {
                // Find the item in our list
                int firstIndex = FindExactIndex(listOfItems[0]);
                if (firstIndex < 0)
                {
                    // Item does not exist in our list, remove it from the 'to remove' list and continue
                    // This is okay, because the notify items change function we call uses GetIndexOf
                    // to determine if an item exists before indexing it.
                    listOfItems.RemoveAt(0);
                }
                else
                {
                    // This item DOES exist in our list, so find out how many adjacent items are of the same value
                    int itemsAtIndex;
                    for (itemsAtIndex = 1; itemsAtIndex < listOfItems.Count &&
                                           firstIndex + itemsAtIndex < _items.Count; itemsAtIndex++)
                        if (!EqualityComparer<T>.Default.Equals(listOfItems[itemsAtIndex], _items[firstIndex + itemsAtIndex]))
                            break;

                    // Remove the items
                    List<T> itemsToRemove = listOfItems.GetRange(0, itemsAtIndex);
                    _items.RemoveRange(firstIndex, itemsAtIndex);
                    listOfItems.RemoveRange(0, itemsAtIndex);

                    List<int> removeIndices = GenerateRamp(firstIndex, itemsAtIndex);
                    NotifyItemsRemoved(removeIndices, itemsToRemove);
                }
            }
        }

        /// <summary>
        /// Removes the items at the specified indices from the list
        /// </summary>
        /// <param name="indices">The indices to remove</param>
        public virtual void RemoveRange(IEnumerable<int> indices)
        {
            // A sorted copy, whatever order the caller gives the indices in
            List<int> listOfIndices = new List<int>(indices);
            listOfIndices.Sort();

            // Get the items we'll be removing
            List<T> itemsToRemove = new List<T>(listOfIndices.Count);
            foreach (int index in listOfIndices) itemsToRemove.Add(_items[index]);

            // Make sure we remove them in DESCENDING order, since removing one will affect an index
            // lower than it, we want to remove all of the higher indices first
            for (int i = listOfIndices.Count - 1; i >= 0; i--) _items.RemoveAt(listOfIndices[i]);

            // Notify subscribers
            NotifyItemsRemoved(listOfIndices, itemsToRemove);
        }

        /// <summary>
        /// Used by model objects to indiciate that a single item has had some attribute change in it,
        /// such as the text value of a row being changed.  Views will catch this event and tell to
        /// update that item's visual presentation.
        /// </summary>
        /// <param name="changedItem">The item that has changed</param>
        public void NotifyItemChanged(object changedItem)
        {
            List<object> list = new List<object>(1);
            list.Add(changedItem);
            NotifyItemsChanged(list);
        }

        /// <summary>
        /// Called when multiple items in the list have had some attribute changed.  The order of the items
        /// stays the same, but the order of the items CAN change due to the change of the attribute that
        /// the items are sorted in.  In this case, the ItemsMoved event will ALSO fire.
        /// </summary>
        /// <param name="changedItems">The items that changed</param>
        public void NotifyItemsChanged(IEnumerable<T> changedItems)
        {
            if (_itemsChanged != null)
            {
                List<object> allItems = new List<object>();
                foreach (T item in changedItems) allItems.Add(item);
                NotifyItemsChanged(allItems);
            }
        }

        /// <summary>
        /// If you have something that changes the attribute of the items in the list, and needs to tell
        /// subscribers (I.E. Views) that the item has changed, call this function.  There is no reason to call
        /// this function if you are using the 'add/remove' functions of this class, because it will fire
        /// events when you do that.
        /// </summary>
        /// <param name="changedItems">The list of items that have changed</param>
        public void NotifyItemsChanged(IEnumerable<object> changedItems)
        {
            if (_itemsChanged != null) _itemsChanged(this, new ListChangeEventArgs(GetItemsAsList(changedItems)));
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        public virtual void Sort(Comparison<T> comparison)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Helper method, GetItemsAsList gets IEnumerable types as List&lt;T&gt; types.  This is as fast as can be done because
        /// we use the copy-constructor which copies the underlying array in the List type.  Much better than iterating.
        /// </summary>
        /// <param name="items">The object (that can be null) to copy as a List&lt;T&gt;, or null if null was passed in</param>
        /// <returns>The List&lt;T&gt; item, created or passed in.</returns>
        protected List<T> GetItemsAsList(IEnumerable<T> items)
        {
            List<T> itemsList = items as List<T>;
            if (itemsList != null) return itemsList.GetRange(0, itemsList.Count);

            // We couldn't cast it to List<T>, so we'll have to iterate it
            itemsList = new List<T>();
            foreach (T item in items) itemsList.Add(item);
            return itemsList;
        }

        protected List<object> GetItemsAsList(IEnumerable<object> items)
        {
            List<object> list = items as List<object>;
            if (list == null)
            {
                list = new List<object>();
                foreach (object item in items) list.Add(item);
            }

            return list;
        }

        protected List<int> GetIndicesAsList(IEnumerable<int> indices)
        {
            List<int> list = indices as List<int>;
            if (list == null)
            {
                list = new List<int>();
                foreach (int index in indices) list.Add(index);
            }

            return list;
        }

        /// <summary>
        /// Notifies subscribers of the ItemsInserted event.  This is protected because derivations of
        /// this class need to call this function as well, to provide the same event notification for
        /// any changes that they make in a derived class.
        /// </summary>
        /// <param name="indices"></param>
        /// <param name="insertedItems"></param>
        protected internal void NotifyItemsInserted(List<int> indices, List<T> insertedItems)
        {
            if (_itemsInserted != null)
            {
                List<object> insertedItemsObjects = new List<object>(insertedItems.Count);
                foreach (T item in insertedItems) insertedItemsObjects.Add(item);
                _itemsInserted(this, new ListInsertEventArgs(indices, insertedItemsObjects));
            }
        }

        /// <summary>
        /// Private method, used to raise the ItemsRemoved event
        /// </summary>
        protected internal void NotifyItemsRemoved(List<int> indices, List<T> removedItems)
        {
            if (_itemsRemoved != null)
            {
                List<object> removedItemsObjects = new List<object>(removedItems.Count);
                foreach (T item in removedItems) removedItemsObjects.Add(item);
                _itemsRemoved(this, new ListRemoveEventArgs(indices, removedItemsObjects));
            }
        }

        protected static List<int> GenerateRamp(int firstIndex, int count)
        {
            List<int> indices = new List<int>(count);
            for (int counter = 0; counter < count; counter++) indices.Add(firstIndex + counter);
            return indices;
        }

        private int FindExactIndex(T item)
        {
            int index = _items.BinarySearch(item, _sortPredicate);
            if (index < 0) return -1;
            while (index > 0 && _sortPredicate.Compare(_items[index - 1], item) == 0) index--;
            for (; index < _items.Count && _sortPredicate.Compare(_items[index], item) == 0; index++)
                if (EqualityComparer<T>.Default.Equals(_items[index], item)) return index;
            return -1;
        }

        #endregion

        #region IList members

        public int Add(object value)
        {
            T item = (T) value;

            // Sort at the insert point if it's -1
            int insertIndex = _items.BinarySearch(item, _sortPredicate);
            if (insertIndex < 0) insertIndex = ~insertIndex; // Off by one
            _items.Insert(insertIndex, item);

            // Notify our change handlers
            List<int> intList = new List<int>(1);
            intList.Add(insertIndex);
            List<T> itemsList = new List<T>(1);
            itemsList.Add(item);
            NotifyItemsInserted(intList, itemsList);

            return insertIndex;
        }

        public void Clear()
        {
            List<T> removeItems = _items.GetRange(0, _items.Count);
            _items.Clear();
            NotifyItemsRemoved(GenerateRamp(0, removeItems.Count), removeItems);
        }

        public bool Contains(object value)
        {
            return IndexOf(value) >= 0;
        }

        public int IndexOf(object value)
        {
            int index = FindExactIndex((T) value);
            if (index < 0) return -1;

            return index;
        }

        public void Insert(int index, object value)
        {
            Insert((T) value, index);
        }

        public bool IsFixedSize => false;

        public bool IsReadOnly => false;

        public void Remove(object value)
        {
            Remove((T) value);
        }

        public virtual void RemoveAt(int itemIndex)
        {
            List<int> listOfIndices = new List<int>(1);
            listOfIndices.Add(itemIndex);
            RemoveRange(listOfIndices);
        }

        object IList.this[int index]
        {
            get { return _items[index]; }
            set
            {
                RemoveAt(index);
                Insert((T) value, index);
            }
        }

        public void CopyTo(Array array, int index)
        {
        }

        public int Count => _items.Count;

        public bool IsSynchronized => ((ICollection)_items).IsSynchronized;

        public object SyncRoot => ((ICollection)_items).SyncRoot;

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the SortPredicateChanged event by re-sorting the items that we have.
        /// </summary>
        private void HandleSortPredicateChanged(object sender, EventArgs e)
        {
            // Sort the items
            List<T> originalItems = _items.GetRange(0, _items.Count);
            List<int> originalIndices = GenerateRamp(0, _items.Count);
            _items.Clear();
            NotifyItemsRemoved(originalIndices, originalItems);
            AddRange(originalItems);
        }

        #endregion
    }
}
