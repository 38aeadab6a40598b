/*
 * Implements the tooltip manager interface for menu items and holds no state of its own.
 * setToolTip stores the given text on the item, and clearToolTip sets that text to null.
 */
using System;
using System.Windows.Forms;
using Text2GoLib;

namespace QuadaRen
{
    public class AutomaticToolTipManager : IToolTipManager
    {
        // This relies on the Automatic Tooltip system of .NET to generate tooltips
        // setting the tooltip text to null clears the tooltip

        public void setToolTip(ToolStripMenuItem menuItem, String tooltipText)
        {
            menuItem.ToolTipText = tooltipText;
        }

        public void clearToolTip(ToolStripMenuItem menuItem)
        {
            menuItem.ToolTipText = null;
        }
    }
}
