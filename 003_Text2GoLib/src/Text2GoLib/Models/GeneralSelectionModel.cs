/*
 * Keeps the selected items of a list in order and raises SelectionChanged only when an operation
 * actually alters them. In single-selection mode every path keeps at most one item. The first item
 * in the list is the one GetSelection reports. Items are matched with Equals through List methods,
 * except in SetSelection, which compares references.
 */
using System;
using System.Collections.Generic;

namespace Text2GoLib.Models
{
    public class GeneralSelectionModel<T> : ISelectionModel<T>, IGeneralSelectionModel<T> where T : class
    {
        private event EventHandler selectionChanged = null;
        private bool isMultipleSelectionEnabled = true;

        private List<T> selectedItemList = new List<T>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GeneralSelectionModel(bool isMultipleSelectionEnabled)
        {
            this.isMultipleSelectionEnabled = isMultipleSelectionEnabled;
        }

        public bool IsMultipleSelectionEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.isMultipleSelectionEnabled; }
            // Assigning the current value does nothing. Switching to single selection while
            // several items are selected keeps only the first one, through SetSelection, which
            // raises SelectionChanged. A selection of one item or none stays as it is and raises
            // no event.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (this.isMultipleSelectionEnabled == value)
                {
                    return;
                }
                this.isMultipleSelectionEnabled = value;

                // Enforce single selection if multiple selection has been disabled
                if (!this.isMultipleSelectionEnabled && this.selectedItemList.Count > 1)
                {
                    this.SetSelection(this.selectedItemList[0]);
                }
            }
        }

        /// <summary>
        /// Replaces the whole selection, unless the new items already match it in count and
        /// membership in any order; then no event fires. In single mode only the first item
        /// survives, so [A, B, C] becomes [A]. The input is read twice, once by the comparison and
        /// once by AddRange, so it must be enumerable more than once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetCompleteSelection(IEnumerable<T> selectedItems)
        {
            if (this.IsSelectionEqualTo(selectedItems))
            {
                return;
            }
            List<T> previousItemList = new List<T>(this.selectedItemList);
            this.selectedItemList.Clear();
            this.selectedItemList.AddRange(selectedItems);

            // Enforce single selection if multiple selection has been disabled
            if(!this.IsMultipleSelectionEnabled && this.selectedItemList.Count > 1)
            {			
			    this.selectedItemList.RemoveRange(1, this.selectedItemList.Count - 1);
            }

            if (!this.isSelectionEqual(previousItemList))
            {
                this.onSelectionChanged();
            }
        }

        /// <summary>
        /// Empty input does nothing. In single mode the call is ignored whenever something is
        /// already selected; otherwise only the first item is added. In multiple mode all items are
        /// appended. Either way SelectionChanged fires once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddToSelection(IEnumerable<T> selectedItems)
        {
            List<T> items = GeneralSelectionModel<T>.toList(selectedItems);
            
            // Check if there are any additions
            if (items.Count == 0)
            {
                return;
            }

            // Make sure the list is not emptied by selecting in several operations
            if (!this.IsMultipleSelectionEnabled)
            {
                if (this.selectedItemList.Count > 0)
                {
                    return;
                }
                this.selectedItemList.Add(items[0]);                
            }
            else
            {
                this.selectedItemList.AddRange(items);
            }

            this.onSelectionChanged();
        }

        /// <summary>
        /// Removes the first occurrence of each given item. SelectionChanged fires once, and only
        /// if at least one item was actually found.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveFromSelection(IEnumerable<T> selectedItems)
        {
            List<T> items = GeneralSelectionModel<T>.toList(selectedItems);
            if (items.Count == 0)
            {
                return;
            }
            bool changed = false;
            foreach (T selectedItem in items.ToArray())
            {
                if (this.selectedItemList.Remove(selectedItem))
                {
                    changed = true;
                }
            }
            if (changed)
            {
                this.onSelectionChanged();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsSelectionEqualTo(IEnumerable<T> selectedItems)
        {
            return this.isSelectionEqual(GeneralSelectionModel<T>.toList(selectedItems));
        }

        /// <summary>
        /// Returns the internal list itself, not a copy. Changes made through it raise no event and
        /// bypass the single-selection rule.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<T> GetCompleteSelection()
        {
            return this.selectedItemList;
        }

        public event EventHandler SelectionChanged
        {
            // Synchronized locks on this model while a handler is added or removed.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.selectionChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.selectionChanged -= value;
            }
        }

        /// <summary>
        /// A null item clears the selection. Otherwise the selection becomes just this item, and
        /// the event fires unless it already held exactly this one object. Because T is a class, !=
        /// compares references, so an equal but distinct object still counts as a change.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSelection(T selectedItem)
        {
            if (selectedItem == null)
            {
                this.ClearSelection();
                return;
            }

            if (this.selectedItemList.Count != 1 || selectedItem != this.GetSelection())
            {
                this.selectedItemList.Clear();
                this.selectedItemList.Add(selectedItem);
                this.onSelectionChanged();
            }
        }

        /// <summary>
        /// Fires SelectionChanged only if something was selected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearSelection()
        {
            if (selectedItemList.Count > 0)
            {
                this.selectedItemList.Clear();
                this.onSelectionChanged();
            }
        }

        /// <summary>
        /// Returns the earliest item still in the list, or null when nothing is selected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public T GetSelection()
        {
            if (this.selectedItemList.Count == 0)
            {
                return null;
            }

            return this.selectedItemList[0];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isItemSelected(T item)
        {
            return this.selectedItemList.Contains(item);
        }

        /// <summary>
        /// Passes this model as the sender with EventArgs.Empty. With no subscribers, nothing
        /// happens.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void onSelectionChanged()
        {
            if (this.selectionChanged != null)
            {
                this.selectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the argument itself when it already is a List&lt;T&gt;, so no copy is made and
        /// callers must not change it. Any other sequence is copied, and null input throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<T> toList(IEnumerable<T> items)
        {
            List<T> list = items as List<T>;
            if ( list == null )
            {
                list = new List<T>();
                foreach (T item in items)
                {
                    list.Add(item);
                }
            }
            return list;
        }

       /// <summary>
       /// Compares the counts first, then removes each given item from a copy of the selection, so
       /// order does not matter: [B, A] equals a selection of [A, B].
       /// </summary>
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool isSelectionEqual(List<T> selectedItemList)
		{
			if (selectedItemList.Count != this.selectedItemList.Count)
			{
				return false;
			}
			List<T> remainingItemList = new List<T>(this.selectedItemList);
			foreach (T item in selectedItemList)
			{
				if (!remainingItemList.Remove(item))
				{
					return false;
				}
			}
			return true;
		}

    }
}
