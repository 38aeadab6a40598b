/*
 * The ListModel the server hands to its clients. Changes are made under one lock, so a client can
 * take a copy of the items and start listening in one step without missing a change in between.
 * The listeners registered that way are called on a pool thread, in the order the changes were
 * made, so a slow or vanished client never holds up the server; a listener that throws is
 * dropped, as the server does with its own events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Text2GoLib.Models;

namespace Text2GoLib
{
    public class AsyncListModel<T> : ListModel<T>
    {
        private readonly object _lock = new object();
        private readonly Queue<KeyValuePair<Delegate, object[]>> _pending = new Queue<KeyValuePair<Delegate, object[]>>();
        private bool _delivering;
        private ItemsInsertedHandler _inserted;
        private ItemsRemovedHandler _removed;
        private ItemsChangedHandler _changed;

        public AsyncListModel()
        {
            ItemsInserted += delegate(object s, ListInsertEventArgs e) { post(_inserted, e); };
            ItemsRemoved += delegate(object s, ListRemoveEventArgs e) { post(_removed, e); };
            ItemsChanged += delegate(object s, ListChangeEventArgs e) { post(_changed, e); };
        }

        /// <summary>
        /// A copy of the items, so the caller can walk it while the list changes.
        /// </summary>
        public List<T> getItems()
        {
            lock (_lock)
                return new List<T>(ToArray());
        }

        public List<T> getItemsAndListenToChanges(ItemsInsertedHandler inserted,
            ItemsRemovedHandler removed, ItemsChangedHandler changed)
        {
            lock (_lock)
            {
                _inserted += inserted;
                _removed += removed;
                _changed += changed;
                return getItems();
            }
        }

        public void removeListeners(ItemsInsertedHandler inserted,
            ItemsRemovedHandler removed, ItemsChangedHandler changed)
        {
            lock (_lock)
            {
                _inserted -= inserted;
                _removed -= removed;
                _changed -= changed;
            }
        }

        public override void InsertRange(IEnumerable<T> items, int insertIndex)
        {
            lock (_lock)
                base.InsertRange(items, insertIndex);
        }

        public override void RemoveRange(IEnumerable<T> items)
        {
            lock (_lock)
                base.RemoveRange(items);
        }

        public override void RemoveRange(IEnumerable<int> indices)
        {
            lock (_lock)
                base.RemoveRange(indices);
        }

        public override void Sort(Comparison<T> comparison)
        {
            lock (_lock)
                base.Sort(comparison);
        }

        /// <summary>
        /// Queues one call per listener and starts a delivery pass unless one is running.
        /// </summary>
        private void post(Delegate listeners, EventArgs e)
        {
            if (listeners == null)
                return;
            lock (_pending)
            {
                foreach (Delegate listener in listeners.GetInvocationList())
                    _pending.Enqueue(new KeyValuePair<Delegate, object[]>(listener, new object[] { this, e }));
                if (_delivering)
                    return;
                _delivering = true;
            }
            ThreadPool.QueueUserWorkItem(deliver);
        }

        private void deliver(object state)
        {
            while (true)
            {
                KeyValuePair<Delegate, object[]> call;
                lock (_pending)
                {
                    if (_pending.Count == 0)
                    {
                        _delivering = false;
                        return;
                    }
                    call = _pending.Dequeue();
                }
                try
                {
                    call.Key.DynamicInvoke(call.Value);
                }
                catch (Exception)
                {
                    lock (_lock)
                    {
                        _inserted = (ItemsInsertedHandler)Delegate.Remove(_inserted, call.Key);
                        _removed = (ItemsRemovedHandler)Delegate.Remove(_removed, call.Key);
                        _changed = (ItemsChangedHandler)Delegate.Remove(_changed, call.Key);
                    }
                }
            }
        }
    }
}
