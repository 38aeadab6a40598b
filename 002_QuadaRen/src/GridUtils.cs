/*
 * Small helpers for the grid dialogs' controls.
 */
using System;
using System.Windows.Forms;

namespace QuadaRen
{
    internal static class GridUtils
    {
        /// <summary>
        /// Adds the names of enumType's members in declaration order, after clearing the box when
        /// clear is set, so that a box filled from empty has item i for the member of value i and
        /// its callers can cast SelectedIndex to the enum.
        /// </summary>
        internal static void LoadEnumIntoComboBox(ComboBox comboBox, Type enumType, bool clear)
        {
            if (clear)
                comboBox.Items.Clear();
            comboBox.Items.AddRange(Enum.GetNames(enumType));
        }
    }
}
