/*
 * Cell view that tints each original-word cell by its entry's NewState after the base view is
 * prepared. The grid row is mapped to a list entry by subtracting the fixed rows. Correct gives
 * green, Incorrect red and Unchecked white, and any other state leaves BackColor unchanged.
 */
using SourceGrid.Cells.Views;
using System.Windows.Forms;
using SourceGrid;
using System.Drawing;

namespace QuadaRen
{
  ///<summary>Displays the remaining OriginalWord</summary>
  public class OriginalWordView : SourceGrid.Cells.Views.Cell
  {
    protected override void PrepareView(SourceGrid.CellContext context)
    {
      base.PrepareView(context);
      Text2GoLib.Models.IListModel pronList = ((PronunciationGrid)context.Grid).TheArray;
      PronCheckEntry entry =
        (PronCheckEntry)(pronList[context.Position.Row - context.Grid.FixedRows]);
      // shade correct/incorrect words
      switch (entry.NewState)
      {
        case PronNewState.Correct:
          // Alpha 32 out of 255 keeps the tint faint over the cell background.
          this.BackColor = Color.FromArgb(32, 0, 255, 0); // light green
          break;
        case PronNewState.Incorrect:
          this.BackColor = Color.FromArgb(32, 255, 0, 0); // light red
          break;
        case PronNewState.Unchecked:
          this.BackColor = Color.White;
          break;
      }
    }
  }
}
