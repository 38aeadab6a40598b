using System.Windows.Forms;

namespace QuadaRen
{
    /// <summary>
    /// This interface enables the client to specify a tooltip, which
    /// is then displayed when the user hovers over a menu option.
    /// </summary>
    public interface IToolTipManager
    {
        /// <summary>
        /// Called by the client to set a tooltip string for a given menu item.
        /// Provides the client an opportunity to display this tooltip.
        /// </summary>
        /// <param name="menuItem">The menu item for which the tooltip should be set.</param>
        /// <param name="tooltipText">The text to be used as the tooltip.</param>
        void setToolTip(ToolStripMenuItem menuItem, string tooltipText);

        /// <summary>
        /// Called by the client to clear a tooltip for a given menu item.
        /// Provides the client an opportunity to stop displaying tooltips.
        /// </summary>
        /// <param name="menuItem">The menu item for which the tooltip should be cleared.</param>
        void clearToolTip(ToolStripMenuItem menuItem);
    }
}
