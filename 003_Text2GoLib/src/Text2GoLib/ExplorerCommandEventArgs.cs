/*
 * Carries a single ExplorerCommand to event handlers; the command is set once in the constructor
 * and can only be read afterwards.
 */
using System;
using Microsoft.Win32;

namespace Text2GoLib
{
  [Serializable()]
  public class ExplorerCommandEventArgs : EventArgs {
    private ExplorerCommand explorerCommand;

    #region Construction
    public ExplorerCommandEventArgs(ExplorerCommand command)
    {
      explorerCommand=command;
    }
    #endregion //Construction

    #region Properties

    public ExplorerCommand Command
    {
      get {return explorerCommand;}
    }

    #endregion //Properties
  }
}
