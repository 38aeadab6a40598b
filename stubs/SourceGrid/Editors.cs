// Stand-in for SourceGrid (cell editors, written from the callers in 002_QuadaRen): a text box or
// combo box laid over the cell; Enter, a click on the grid or leaving the grid stores the text,
// converted to the value type, through the cell's value model, and Escape drops it.
using System;
using System.Collections;
using System.Windows.Forms;
using SourceGrid.Cells.Models;

namespace SourceGrid.Cells.Editors
{
    public abstract class EditorBase
    {
        readonly Type m_valueType;

        protected EditorBase(Type valueType)
        {
            m_valueType = valueType;
            EditableMode = EditableMode.F2Key | EditableMode.AnyKey;
        }

        /// <summary>What opens this editor: F2 and a typed character unless set otherwise.</summary>
        public EditableMode EditableMode { get; set; }

        internal Control Control { get; private set; }

        internal abstract Control CreateControl();

        /// <summary>Fills the editor control from the cell's value before it is shown.</summary>
        protected virtual void OnStartingEdit(CellContext cellContext, Control editorControl)
        {
            IValueModel model = cellContext.Cell.Model.Find<IValueModel>();
            editorControl.Text = model == null ? string.Empty : Convert.ToString(model.GetValue(cellContext));
        }

        internal Control BeginEdit(GridVirtual grid, CellContext context)
        {
            if (Control == null)
            {
                Control = CreateControl();
                Control.Visible = false;
                Control.PreviewKeyDown += (sender, e) => e.IsInputKey |= e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape;
                Control.KeyDown += (sender, e) =>
                {
                    if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                    {
                        e.SuppressKeyPress = true;
                        ((GridVirtual)Control.Parent).EndEdit(e.KeyCode == Keys.Enter);
                    }
                };
            }
            if (Control.Parent != grid)
                grid.Controls.Add(Control);
            OnStartingEdit(context, Control);
            return Control;
        }

        internal object GetValue()
        {
            return Convert.ChangeType(Control.Text, m_valueType);
        }
    }

    public class TextBox : EditorBase
    {
        public TextBox(Type valueType) : base(valueType) { }

        internal override Control CreateControl()
        {
            return new System.Windows.Forms.TextBox { BorderStyle = BorderStyle.FixedSingle };
        }
    }

    /// <summary>A combo box offering StandardValues; other text may be typed as well.</summary>
    public class ComboBox : EditorBase
    {
        public ComboBox(Type valueType) : base(valueType) { }

        public ICollection StandardValues { get; set; }

        internal override Control CreateControl()
        {
            return new System.Windows.Forms.ComboBox();
        }

        protected override void OnStartingEdit(CellContext cellContext, Control editorControl)
        {
            System.Windows.Forms.ComboBox combo = (System.Windows.Forms.ComboBox)editorControl;
            combo.Items.Clear();
            if (StandardValues != null)
                foreach (object value in StandardValues)
                    combo.Items.Add(value);
            base.OnStartingEdit(cellContext, editorControl);
        }
    }
}
