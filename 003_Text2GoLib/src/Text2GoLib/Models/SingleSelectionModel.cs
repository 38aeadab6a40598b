using System;
using System.Windows.Forms;

namespace Text2GoLib.Models
{
    /// <summary>
    /// SingleSelectionModel
    /// 
    /// Selection model that selects only one item at a time.  This is used,
    /// for example, in a listboxes that don't allow multiple selection.
    /// 
    /// This class is simple since it can only "get" and "set" the selected
    /// item, nothing more.  You can set any item as selected, whether pr
    /// not it's visible or even in the list model.  If you set the selected
    /// item to null, there will be no visible selection
    /// </summary>
    public class SingleSelectionModel<T> : ISelectionModel<T> where T : class
    {
        private EventHandler _selectionChanged;

        private T _selectedItem = null;

        public event EventHandler SelectionChanged
        {
            add { _selectionChanged += value; }
            remove { _selectionChanged -= value; }
        }

        public void SetSelection(T selectedItem)
        {
            if (_selectedItem != selectedItem)
            {
                _selectedItem = selectedItem;
                OnSelectionChanged();
            }
        }

        public void ClearSelection()
        {
            if (_selectedItem != null)
            {
                _selectedItem = null;
                OnSelectionChanged();
            }
        }

        public T GetSelection()
        {
            return _selectedItem;
        }

        /// <summary>
        /// Returns true if the specified item is the selected item
        /// </summary>
        /// <param name="item">The item to check</param>
        /// <returns>True if the item is selected</returns>
        public bool isItemSelected(T item)
        {
            return item == _selectedItem;
        }

        /// <summary>
        /// Triggers the selection changed event
        /// </summary>
        private void OnSelectionChanged()
        {
            if (_selectionChanged != null) _selectionChanged(this, EventArgs.Empty);
        }
    }
}
