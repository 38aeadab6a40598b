/*
 * Shows one shared ToolTip for any number of ToolStripMenuItems, each with its own registered
 * text. setToolTip attaches an item's hover, leave and click handlers once and stores its text,
 * and clearToolTip detaches them and forgets the text. On hover the tip is first shown far off
 * screen and hidden again, so the Popup handler can record its size. That size then places the
 * visible tip above or below the item and inside the screen. The recorded size is state shared by
 * the hover and Popup handlers, and it is cleared after each placement and whenever the tip is
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QuadaRen
{
	/// <summary>
	/// This is a manual tool tip manager for ToolStripMenuItems.  It maintains a 
	/// single tool tip instance for the subscribed tool strip menu items and also handles event 
	/// subscription for showing and hiding the tool tip.  The text to be shown is set 
	/// via the setToolTip method.
	/// <para>
	/// The tool tip is first shown off screen to measure its size and is then shown
	/// above or below the menu item, kept within the screen bounds.
	/// </para>
	/// </summary>
	public class ManualToolTipManager : IToolTipManager
	{
		#region Class Data Members
		/// <summary>
		/// One instance is used for every subscribed item, and its Popup event is the only source
		/// of the size stored in defaultTooltipSize.
		/// </summary>
		private ToolTip ttip = new ToolTip();
		/// <summary>
		/// A key being present also marks that the item's handlers are attached, so repeated
		/// setToolTip or clearToolTip calls never attach or detach them twice.
		/// </summary>
		private Dictionary<ToolStripMenuItem, String> menuItemToolTipMap = new Dictionary<ToolStripMenuItem, String>();
		/// <summary>
		/// Size.Empty means no measurement is held, and then the next Popup records the tip's size
		/// instead of forcing one on it.
		/// </summary>
		private Size defaultTooltipSize = Size.Empty;
		#endregion

		/// <summary>
		/// This constructor subscribes to the Popup event of the shared ToolTip control.
		/// </summary>
		public ManualToolTipManager()
		{
			ttip.Popup += onPopupForPositionCalculation;
		}

		#region IToolTipManager Method Implementations
		/// <summary>
		/// Once the specified menu item is subscribed this method will display the specified tool tip 
		/// text the next time the menu item is hovered.
		/// </summary>
		/// <param name="menuItem">The menu item.</param>
		/// <param name="tooltipText">The tool tip text.</param>
		public void setToolTip(ToolStripMenuItem menuItem, String tooltipText)
		{
			if (!menuItemToolTipMap.ContainsKey(menuItem))
			{
				// this menu item is not already subscribed so do so and clear its default tooltip
				menuItem.ToolTipText = null;
				menuItem.MouseHover += menuItemMouseHover;
				menuItem.MouseLeave += deactivateTool;
				// Hiding on Click as well as on MouseLeave removes the tip once the item is
				// chosen.
				menuItem.Click += deactivateTool;
			}

			// For an item that is already subscribed this only overwrites the text, so the next
			// hover shows the new text.
			menuItemToolTipMap[menuItem] = tooltipText;
		}

		/// <summary>
		/// Once the specified menu item is subscribed this method will clear the previously set tool tip event 
		/// subscriptions.
		/// </summary>
		/// <param name="menuItem">The menu item.</param>
		public void clearToolTip(ToolStripMenuItem menuItem)
		{
			if (menuItemToolTipMap.ContainsKey(menuItem))
			{
				menuItem.MouseHover -= menuItemMouseHover;
				menuItem.MouseLeave -= deactivateTool;
				menuItem.Click -= deactivateTool;
				menuItemToolTipMap.Remove(menuItem);
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// This method simply hides the shared instance of the tooltip.
		/// </summary>
		/// <param name="sender">The object sending the event.</param>
		/// <param name="e">The arguments for the event.</param>
		private void deactivateTool(object sender, System.EventArgs e)
		{
			var menuItem = sender as ToolStripMenuItem;
			// The tip was shown against the parent ToolStrip, so it is hidden against the same
			// window. Clearing the size makes the next hover measure again.
			ttip.Hide(menuItem.GetCurrentParent());
			defaultTooltipSize = Size.Empty;
		}

		/// <summary>
		/// This method handles all MouseHover events for subscribed menu items.  It will
		/// lookup the menu item and show the associated tool text if it finds one.
		/// </summary>
		/// <param name="sender">The object sending the event.</param>
		/// <param name="e">The arguments for the event.</param>
		private void menuItemMouseHover(object sender, System.EventArgs e)
		{
			var menuItem = sender as ToolStripMenuItem;
			String text;
			if (menuItemToolTipMap.TryGetValue(menuItem, out text))
			{
				ToolStrip parent = menuItem.GetCurrentParent();
				// Showing at -10000,-10000 raises Popup without a visible tip, so
				// onPopupForPositionCalculation can record the size before the real Show, and the
				// Hide right after removes it. If no size gets recorded, x and y stay 0 and the
				// tip appears at the parent's origin.
				ttip.Show(text, parent, -10000, -10000, 6000);
				ttip.Hide(parent);
				int x = 0;
				int y = 0;
				if (!defaultTooltipSize.IsEmpty)
				{
					Point p = parent.PointToScreen(menuItem.Bounds.Location);
					Rectangle rect = Screen.GetBounds(parent);
					// Compares screen distances from the item's top edge. On a screen spanning Y 0
					// to 1080, an item at Y 900 is 900 from the top and 180 from the bottom, so
					// the tip goes above it. y itself is in the parent's client coordinates, like
					// Bounds.
					if (Math.Abs(p.Y - rect.Top) > Math.Abs(rect.Bottom - p.Y)) // if closer to bottom
						y = menuItem.Bounds.Top - defaultTooltipSize.Height - menuItem.Height / 2;
					else // if closer to top
						y = menuItem.Bounds.Bottom + menuItem.Height / 2 + 1;
					// Centres the tip on the item and converts the result to screen X for
					// clamping. For example, an item 200 wide and a tip 300 wide give client X
					// -50.
					x = parent.PointToScreen(new Point((menuItem.Width - defaultTooltipSize.Width) / 2, 0)).X;
					if (x + defaultTooltipSize.Width > rect.Right) x = rect.Right - defaultTooltipSize.Width; // don't show off right of screen
					x = Math.Max(rect.Left, x); // or off left edge of screen
					// Converts back to client coordinates because Show positions the tip relative
					// to parent.
					x = parent.PointToClient(new Point(x, 0)).X;
					defaultTooltipSize = Size.Empty;
				}
				ttip.Show(text, parent, x, y, 6000);
			}
		}

		/// <summary>
		/// This method handles the shared ToolTip control's Popup event by capturing the
		/// tip's size when none is known and otherwise applying the captured size.
		/// </summary>
		/// <param name="sender">The object sending the event.</param>
		/// <param name="e">The arguments for the event.</param>
		private void onPopupForPositionCalculation(object sender, PopupEventArgs e)
		{
			// When a size is known the tip is forced to it; otherwise the shown tip's own size is
			// recorded for the next placement.
			if (!defaultTooltipSize.IsEmpty)
				e.ToolTipSize = defaultTooltipSize;
			else
				defaultTooltipSize = e.ToolTipSize;
		}
		#endregion
	}
}
