/*
 * Wraps a List<T> so that every insert and removal made through it raises an event carrying the
 * affected indices and items, boxed to object. All single-item and IList entry points lead into
 * InsertRange or one of the RemoveRange overloads. Those change the inner list first and notify
 * afterwards, so handlers always see the list already updated. The list never raises ItemsChanged
 * on its own; callers report edits to items through NotifyItemChanged or NotifyItemsChanged. As a
 * MarshalByRefObject with no lease, one instance can be shared across application domains.
 */
namespace Text2GoLib.Models
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Text2GoLib;

    public class ListModel<T> : MarshalByRefObject, IEnumerable<T>, ICollection, IListModel, IList
    {
        private List<T> _items;

        /// <summary>
        /// Explicit accessors keep the handlers in private delegate fields, so the Notify methods
        /// can skip boxing work when nothing is attached.
        /// </summary>
        public event ItemsInsertedHandler ItemsInserted
        {
            add { itemsInserted += value; }
            remove { itemsInserted -= value; }
        }

        public event ItemsRemovedHandler ItemsRemoved
        {
            add { itemsRemoved += value; }
            remove { itemsRemoved -= value; }
        }

        public event ItemsChangedHandler ItemsChanged
        {
            add { itemsChanged += value; }
            remove { itemsChanged -= value; }
        }

        private ItemsInsertedHandler itemsInserted;
        private ItemsRemovedHandler itemsRemoved;
        private ItemsChangedHandler itemsChanged;

        //
        // Constructors
        //
        public ListModel()
        {
            _items = new List<T>();
        }

        public ListModel(List<T> existingList)
        {
            // The given list is used directly, not copied, so edits made to it elsewhere raise no
            // events.
            _items = existingList;
        }

        //
        // Interface for an IList<T>
        //
        public T this[int index]
        {
            get
            {
                return _items[index];
            }
            set
            {
                // Replacement is a removal followed by an insert, so handlers get ItemsRemoved
                // then ItemsInserted, not ItemsChanged. For the last index, e.g. 2 in a three-item
                // list, removal leaves two items, and Insert sees index 2 equal to Count and
                // appends, which puts the new item back at position 2.
                RemoveAt(index);
                Insert(value, index);
            }
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            // -1 is the append marker that InsertRange understands.
            InsertRange(items, -1);
        }

        public virtual void Insert(T item, int insertIndex)
        {
            List<T> oneItemList = new List<T>(1);
            oneItemList.Add(item);
            InsertRange(oneItemList, insertIndex);
        }

        public virtual void InsertRange(IEnumerable<T> items, int insertIndex)
        {
            // An empty input returns here before any change or event.
            List<T> allItems = GetItemsAsList(items);
            if (allItems.Count == 0)
            {
                return;
            }

            // Any negative index, or one at or past the end, appends, and the reported indices
            // then start at the old count. Example: inserting two items at index 10 into a
            // three-item list appends them and reports indices 3 and 4.
            if (insertIndex < 0 ||
                insertIndex >= _items.Count)
            {
                insertIndex = _items.Count;
                _items.AddRange(allItems);
            }
            else
            {
                _items.InsertRange(insertIndex, allItems);
            }

            NotifyItemsInserted(GenerateRamp(insertIndex, allItems.Count), allItems);
        }

        public virtual void Remove(T item)
        {
            List<T> oneItemList = new List<T>(1);
            oneItemList.Add(item);
            RemoveRange(oneItemList);
        }

        public virtual void RemoveRange(IEnumerable<T> items)
        {
            // Each item is matched by equality and only its first occurrence is removed. Items not
            // found add no index, while the event still receives the whole input list.
            List<T> removedItems = GetItemsAsList(items);
            if (removedItems.Count == 0)
            {
                return;
            }
            List<int> indices = new List<int>(removedItems.Count);

            int itemIndex;
            foreach (T item in removedItems)
            {
                itemIndex = _items.IndexOf(item);
                if (itemIndex != -1)
                {
                    _items.RemoveAt(itemIndex);
                    indices.Add(itemIndex);
                }
            }
            NotifyItemsRemoved(indices, removedItems);
        }

        public virtual void RemoveRange(IEnumerable<int> indices)
        {
            List<int> removedIndices = GetIndicesAsList(indices);
            if (removedIndices.Count == 0)
            {
                return;
            }

            // Each item is read before it is removed, so the event can report what went. An
            // out-of-range index throws from the inner list after the earlier indices are already
            // removed, and no event is raised.
            List<T> removedItems = new List<T>(removedIndices.Count);

            foreach (int itemIndex in removedIndices)
            {
                removedItems.Add(_items[itemIndex]);
                _items.RemoveAt(itemIndex);
            }
            NotifyItemsRemoved(removedIndices, removedItems);
        }

        public void NotifyItemChanged(object changedItem)
        {
            // A single item is wrapped in a one-element list; change events carry items only, no
            // indices.
            List<object> o = new List<object>(1);
            o.Add(changedItem);
            NotifyItemsChanged(o);
        }

        public void NotifyItemsChanged(IEnumerable<T> changedItems)
        {
            if (itemsChanged != null)
            {
                // Items are boxed only when a handler is attached, then passed to the object
                // overload.
                List<object> untyped = new List<object>();
                foreach (T item in changedItems)
                {
                    untyped.Add(item);
                }
                NotifyItemsChanged(untyped);
            }
        }

        public void NotifyItemsChanged(IEnumerable<object> changedItems)
        {
            if (itemsChanged != null)
            {
                itemsChanged(this, new ListChangeEventArgs(GetItemsAsList(changedItems)));
            }
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        public virtual void Sort(Comparison<T> comparison)
        {
            // Reorders without raising any event, so listeners that hold indices must refresh
            // themselves.
            _items.Sort(comparison);
        }


        //
        // Protected helpers
        //
        protected List<T> GetItemsAsList(IEnumerable<T> items)
        {
            // Returns the argument itself when it already is a List<T>, and copies it otherwise.
            // Callers must not assume that they get a fresh list.
            List<T> returnList = items as List<T>;
            if (returnList == null)
            {
                returnList = new List<T>();
                foreach (T item in items)
                {
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        protected List<object> GetItemsAsList(IEnumerable<object> items)
        {
            List<object> returnList = items as List<object>;
            if (returnList == null)
            {
                returnList = new List<object>();
                foreach (object item in items)
                {
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        protected List<int> GetIndicesAsList(IEnumerable<int> indices)
        {
            List<int> returnList = indices as List<int>;
            if (returnList == null)
            {
                returnList = new List<int>();
                foreach (int i in indices)
                {
                    returnList.Add(i);
                }
            }
            return returnList;
        }

        protected internal void NotifyItemsInserted(List<int> indices, List<T> insertedItems)
        {
            // Boxing into a new list happens only when a handler exists. Being protected internal,
            // this also lets subclasses and the assembly report their own edits.
            if (itemsInserted != null)
            {
                List<object> untyped = new List<object>(insertedItems.Count);
                foreach (T item in insertedItems)
                {
                    untyped.Add(item);
                }
                itemsInserted(this, new ListInsertEventArgs(indices, untyped));
            }
        }

        protected internal void NotifyItemsRemoved(List<int> indices, List<T> removedItems)
        {
            if (itemsRemoved != null)
            {
                List<object> untyped = new List<object>(removedItems.Count);
                foreach (T item in removedItems)
                {
                    untyped.Add(item);
                }
                itemsRemoved(this, new ListRemoveEventArgs(indices, untyped));
            }
        }

        protected static List<int> GenerateRamp(int firstIndex, int count)
        {
            // Builds consecutive indices, e.g. (3, 2) gives [3, 4]; a count of 0 gives an empty
            // list.
            List<int> indices = new List<int>(count);

            for (int i = 0; i < count; i++)
            {
                indices.Add(firstIndex + i);
            }
            return indices;
        }

        //
        // Interface implementation for IList
        //
        public int Add(object value)
        {
            // The leading int selects Insert(int, object), which casts and appends. The returned
            // position is read after the insert, so it is the new last index. A value of the wrong
            // type throws on the cast before any change.
            Insert(-1, (T)value);
            return _items.Count - 1;
        }

        public void Clear()
        {
            // A snapshot is taken before clearing so the event can carry the removed items with
            // indices 0 to n-1. An empty list still raises the event, with empty lists.
            List<T> removedItems = new List<T>(_items.Count);
            foreach (T item in _items)
            {
                removedItems.Add(item);
            }
            _items.Clear();
            NotifyItemsRemoved(GenerateRamp(0, removedItems.Count), removedItems);
        }

        public bool Contains(object value)
        {
            return _items.Contains((T)value);
        }

        public int IndexOf(object value)
        {
            return _items.IndexOf((T)value);
        }

        public void Insert(int index, object value)
        {
            Insert((T)value, index);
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
            Remove((T)value);
        }

        public virtual void RemoveAt(int itemIndex)
        {
            // Goes through the index-based RemoveRange, so the event carries the removed item too.
            List<int> removedIndices = new List<int>(1);
            removedIndices.Add(itemIndex);
            RemoveRange(removedIndices);
        }

        object IList.this[int index]
        {
            get
            {
                return _items[index];
            }
            set
            {
                // Casts and delegates to the typed setter, so non-generic callers get the same
                // remove-then-insert events.
                this[index] = (T)value;
            }
        }

        //
        // Interface implementation for ICollection and IEnumerable
        //
        public void CopyTo(Array array, int index)
        {
            // The target must be a T[]; any other array type fails the cast.
            _items.CopyTo((T[])array, index);
        }

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return ((ICollection)_items).IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return ((ICollection)_items).SyncRoot;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerators come straight from the inner list, so changing the ListModel during a
            // foreach makes the next MoveNext throw.
            return _items.GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps a remoted instance from ever expiring.
            return null;
        }
    }
}
