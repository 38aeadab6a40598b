/*
 * Event data that hands handlers the list of items that changed; the constructor keeps the
 * caller's list reference, so later changes to that list show through ChangedItems.
 */
using System;
using System.Collections.Generic;

namespace Text2GoLib.Models
{
  #region Delegates & EventArgs

  [Serializable()]
  public class ListChangeEventArgs : EventArgs {
    #region Fields
    private List<object> changedItems;
    #endregion //Fields

    #region Construction
    public ListChangeEventArgs(List<object> changedItems) {
      this.changedItems = changedItems;
    }
    #endregion //Construction

    #region Properties
    public List<object> ChangedItems { get { return changedItems; } }
    #endregion //Properties
  }
  #endregion //Delegates & EventArgs
}
