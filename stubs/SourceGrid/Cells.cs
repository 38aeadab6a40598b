// Stand-in for SourceGrid (virtual cells, their models and views, written from the callers in
// 002_QuadaRen): a cell is shared by many positions and learns its row through the CellContext;
// its models give the value, image and tool tip, its view paints it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Models;

namespace SourceGrid.Cells
{
    public interface ICellVirtual
    {
        ModelContainer Model { get; }

        /// <summary>Null for a cell that cannot be edited.</summary>
        EditorBase Editor { get; set; }

        Views.Cell View { get; set; }

        void AddController(ControllerBase controller);
    }
}

namespace SourceGrid.Cells.Virtual
{
    public class CellVirtual : ICellVirtual
    {
        internal readonly List<ControllerBase> Controllers = new List<ControllerBase>();

        public CellVirtual()
        {
            Model = new ModelContainer();
            View = Views.Cell.Default;
        }

        public ModelContainer Model { get; private set; }

        public EditorBase Editor { get; set; }

        public Views.Cell View { get; set; }

        public void AddController(ControllerBase controller)
        {
            Controllers.Add(controller);
        }
    }

    /// <summary>The corner cell above the row headers.</summary>
    public class Header : CellVirtual
    {
        public Header()
        {
            View = Views.Cell.HeaderView;
        }
    }

    /// <summary>
    /// A fixed cell at the left of a row. Rows all share one height, so none is resized whatever
    /// ResizeEnabled says.
    /// </summary>
    public class RowHeader : Header
    {
        public bool ResizeEnabled { get; set; }
    }

    /// <summary>A fixed cell at the top of a column; with ResizeEnabled its right edge can be dragged.</summary>
    public class ColumnHeader : Header
    {
        public bool ResizeEnabled { get; set; }

        /// <summary>The rows belong to the grid's owner, so the grid itself never sorts them.</summary>
        public bool AutomaticSortEnabled { get; set; }
    }
}

namespace SourceGrid.Cells.Models
{
    public interface IModel
    {
    }

    public interface IValueModel : IModel
    {
        object GetValue(CellContext cellContext);

        void SetValue(CellContext cellContext, object value);
    }

    public interface IImage : IModel
    {
        Image GetImage(CellContext cellContext);
    }

    public interface IToolTipText : IModel
    {
        string GetToolTipText(CellContext cellContext);
    }

    /// <summary>A cell with no value.</summary>
    public class NullValueModel : IValueModel
    {
        public object GetValue(CellContext cellContext)
        {
            return null;
        }

        public void SetValue(CellContext cellContext, object value)
        {
        }
    }

    /// <summary>The models of a cell; each kind is taken from the first model that has it.</summary>
    public class ModelContainer
    {
        readonly List<IModel> m_models = new List<IModel>();

        public void AddModel(IModel model)
        {
            m_models.Add(model);
        }

        internal T Find<T>() where T : class
        {
            foreach (IModel model in m_models)
                if (model is T)
                    return (T)model;
            return null;
        }
    }
}

namespace SourceGrid.Cells.Views
{
    /// <summary>Paints a cell: its background, the model's image and the model's value as text.</summary>
    public class Cell
    {
        public static readonly Cell Default = new Cell();

        internal static readonly Cell HeaderView = new Cell { BackColor = SystemColors.Control, m_raised = true };

        bool m_raised;

        public Cell()
        {
            BackColor = SystemColors.Window;
        }

        public Color BackColor { get; set; }

        /// <summary>Called before each painting of a cell, to adapt the view to it.</summary>
        protected virtual void PrepareView(CellContext context)
        {
        }

        internal void Draw(CellContext context, Graphics graphics, Rectangle bounds)
        {
            PrepareView(context);
            if (BackColor.A < 255)
                graphics.FillRectangle(SystemBrushes.Window, bounds);
            using (Brush brush = new SolidBrush(BackColor))
                graphics.FillRectangle(brush, bounds);
            Rectangle content = Rectangle.Inflate(bounds, -2, -1);
            IImage imageModel = context.Cell.Model.Find<IImage>();
            Image image = imageModel == null ? null : imageModel.GetImage(context);
            if (image != null)
            {
                int size = Math.Min(content.Height, image.Height);
                graphics.DrawImage(image, content.X, content.Y + (content.Height - size) / 2, size * image.Width / Math.Max(1, image.Height), size);
                content = Rectangle.FromLTRB(content.X + size * image.Width / Math.Max(1, image.Height) + 2, content.Y, content.Right, content.Bottom);
            }
            IValueModel valueModel = context.Cell.Model.Find<IValueModel>();
            object value = valueModel == null ? null : valueModel.GetValue(context);
            TextRenderer.DrawText(graphics, Convert.ToString(value), context.Grid.Font, content, SystemColors.ControlText,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            if (m_raised)
            {
                ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.RaisedInner);
            }
            else
            {
                graphics.DrawLine(Pens.LightGray, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
                graphics.DrawLine(Pens.LightGray, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
            }
        }
    }
}
