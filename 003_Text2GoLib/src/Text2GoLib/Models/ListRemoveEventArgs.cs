using System;
using System.Collections.Generic;

namespace Text2GoLib.Models
{
    /// <summary>
    /// Custom EventArgs for ItemsRemoved events.  These events indicate that items were removed
    /// from a list.
    /// </summary>
    [Serializable]
    public class ListRemoveEventArgs : EventArgs
    {
        #region Fields

        private List<int> _indices; // the indices of the removed items
        private List<object> _removedItems; // the items themselves

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for a new event concerning the removal of items from a list
        /// </summary>
        /// <param name="indices">A List of Int32's that represent the indices the items were removed from</param>
        /// <param name="removedItems">A List containing the objects that were removed</param>
        public ListRemoveEventArgs(List<int> indices, List<object> removedItems)
        {
            _indices = indices;
            _removedItems = removedItems;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The List&lt;Int32&gt; that contains the indices of the removed items
        /// </summary>
        public List<int> Indices => _indices;

        /// <summary>
        /// The List&lt;Object&gt; that contains the items that were removed
        /// </summary>
        public List<object> RemovedItems => _removedItems;

        #endregion
    }
}
