// Stand-in for SourceGrid (cell controllers, written from the callers in 002_QuadaRen): the grid
// passes each mouse and edit event of a cell to the controllers added to that cell.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid.Cells.Models;

namespace SourceGrid.Cells.Controllers
{
    /// <summary>Reacts to the events of the cells it is added to; every handler does nothing by default.</summary>
    public abstract class ControllerBase
    {
        public virtual void OnMouseUp(CellContext sender, MouseEventArgs e)
        {
        }

        /// <summary>Setting e.Cancel keeps the editor closed.</summary>
        public virtual void OnEditStarting(CellContext sender, CancelEventArgs e)
        {
        }

        public virtual void OnEditEnded(CellContext sender, EventArgs e)
        {
        }

        public virtual void OnValueChanging(CellContext sender, DevAge.ComponentModel.ValueEventArgs e)
        {
        }

        public virtual void OnValueChanged(CellContext sender, EventArgs e)
        {
        }

        internal virtual void OnMouseEnter(CellContext sender)
        {
        }

        internal virtual void OnMouseLeave(CellContext sender)
        {
        }
    }

    /// <summary>The grid's Controller: hands each event to the controllers of the cell it concerns.</summary>
    internal sealed class CellControllers : ControllerBase
    {
        static ControllerBase[] Of(CellContext context)
        {
            Virtual.CellVirtual cell = context.Cell as Virtual.CellVirtual;
            return cell == null ? new ControllerBase[0] : cell.Controllers.ToArray();
        }

        public override void OnMouseUp(CellContext sender, MouseEventArgs e)
        {
            foreach (ControllerBase controller in Of(sender))
                controller.OnMouseUp(sender, e);
        }

        public override void OnEditStarting(CellContext sender, CancelEventArgs e)
        {
            foreach (ControllerBase controller in Of(sender))
                if (!e.Cancel)
                    controller.OnEditStarting(sender, e);
        }

        public override void OnEditEnded(CellContext sender, EventArgs e)
        {
            foreach (ControllerBase controller in Of(sender))
                controller.OnEditEnded(sender, e);
        }

        /// <summary>The cell is repainted with its new value.</summary>
        public override void OnValueChanged(CellContext sender, EventArgs e)
        {
            sender.Grid.Invalidate(sender.Grid.CellBounds(sender.Position));
        }

        internal override void OnMouseEnter(CellContext sender)
        {
            foreach (ControllerBase controller in Of(sender))
                controller.OnMouseEnter(sender);
        }

        internal override void OnMouseLeave(CellContext sender)
        {
            foreach (ControllerBase controller in Of(sender))
                controller.OnMouseLeave(sender);
        }
    }

    /// <summary>
    /// Shows the cell's IToolTipText model text (or else the grid's ToolTipText) while the mouse is
    /// over the cell.
    /// </summary>
    public class ToolTipText : ControllerBase
    {
        readonly ToolTip m_toolTip = new ToolTip();

        public ToolTipIcon ToolTipIcon
        {
            get { return m_toolTip.ToolTipIcon; }
            set { m_toolTip.ToolTipIcon = value; }
        }

        public bool IsBalloon
        {
            get { return m_toolTip.IsBalloon; }
            set { m_toolTip.IsBalloon = value; }
        }

        internal override void OnMouseEnter(CellContext sender)
        {
            IToolTipText model = sender.Cell.Model.Find<IToolTipText>();
            string text = model == null ? null : model.GetToolTipText(sender);
            if (string.IsNullOrEmpty(text))
                text = sender.Grid.ToolTipText;
            if (string.IsNullOrEmpty(text))
                return;
            Point point = sender.Grid.PointToClient(Cursor.Position);
            m_toolTip.Show(text, sender.Grid, point.X, point.Y + 20, m_toolTip.AutoPopDelay);
        }

        internal override void OnMouseLeave(CellContext sender)
        {
            m_toolTip.Hide(sender.Grid);
        }
    }
}
