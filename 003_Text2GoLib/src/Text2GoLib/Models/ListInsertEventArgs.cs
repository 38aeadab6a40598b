/*
 * Carries the positions and the items of an insertion into a list model to its event handlers.
 */
using System;
using System.Collections.Generic;

namespace Text2GoLib.Models
{
    [Serializable]
    public class ListInsertEventArgs : EventArgs
    {
        private List<int> indices;
        private List<object> insertedItems;

        /// <summary>
        /// Stores both lists as given, with no copy and no null check. The handler therefore sees
        /// the sender's own list objects, including any later changes to them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ListInsertEventArgs(List<int> indices, List<object> insertedItems)
        {
            this.indices = indices;
            this.insertedItems = insertedItems;
        }

        public List<int> Indices
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.indices; }
        }

        public List<object> InsertedItems
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.insertedItems; }
        }
    }
}
