/*
 * Cell controller whose constructor is empty and whose edit-start and edit-end overrides only call
 * the SourceGrid base handlers, so it adds no behaviour of its own to ControllerBase.
 */
using System;
using SourceGrid.Cells.Controllers;
using System.ComponentModel;
using SourceGrid.Cells.Views;
using System.Windows.Forms;
using SourceGrid;

namespace QuadaRen
{
  ///<summary>Handles user input in CorrectionView</summary>
  public class NewWordController : ControllerBase
  {
    public NewWordController()
    {
    }

    public override void OnEditStarting(SourceGrid.CellContext sender, CancelEventArgs e)
    {
      base.OnEditStarting(sender, e);
    }

    public override void OnEditEnded(SourceGrid.CellContext sender, EventArgs e)
    {
      base.OnEditEnded(sender, e);
    }
  }
}
