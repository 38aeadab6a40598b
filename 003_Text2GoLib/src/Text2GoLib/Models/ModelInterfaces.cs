/*
 * The contracts of the list, sort, filter and selection models. IListModel is an IList that tells
 * its listeners about inserted, removed and changed items; the sorted and filtered models and the
 * grids of the client work through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Text2GoLib.Models
{
    public interface IListModel : IList
    {
        event ItemsInsertedHandler ItemsInserted;
        event ItemsRemovedHandler ItemsRemoved;
        event ItemsChangedHandler ItemsChanged;
        void NotifyItemChanged(object changedItem);
    }

    /// <summary>
    /// The order of a sorted model; SortPredicateChanged makes the model sort itself again.
    /// </summary>
    public interface ISortPredicate<T> : IComparer<T>
    {
        event EventHandler SortPredicateChanged;
    }

    /// <summary>
    /// Decides which items a filtered model shows; FilterChanged makes the model rebuild its view.
    /// </summary>
    public interface IFilter<T>
    {
        event EventHandler FilterChanged;
        bool isItemValid(T item);
    }

    public interface ISelectionModel<T> where T : class
    {
    }

    public interface IGeneralSelectionModel<T> : ISelectionModel<T> where T : class
    {
    }
}
