/*
 * A menu item that adds clipboard text to the queue and tracks whether the clipboard holds usable
 * text. The first time it gets a parent outside design mode, it subscribes to the server's
 * ClipboardContentsChanged event and sets its image and caption. Every change then reruns
 * setEnabled, which enables the item only when TextSource reports text and refreshes its tooltip.
 * Losing its parent unsubscribes it.
 */
using System;
using System.Windows.Forms;

namespace QuadaRen
{
	public class AddFromClipboardToolStripMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// True while this item is subscribed to the server's clipboard event.
		/// </summary>
		private bool ClipboardHandlerSet;

		private IToolTipManager toolTipManager = new AutomaticToolTipManager();
		/// <summary>
		/// The setter reapplies the current tooltip through the new manager straight away.
		/// </summary>
		public IToolTipManager ToolTipManager { get { return toolTipManager; } set { toolTipManager = value; setToolTip(); } }

		protected override void OnParentChanged(ToolStrip oldParent, ToolStrip newParent)
		{
			base.OnParentChanged(oldParent, newParent);
			if (DesignMode)
				return;

			// The first parent change only subscribes and returns; later changes unsubscribe when
			// newParent is null.
			if (!ClipboardHandlerSet)
			{
				ClipboardHandlerSet = true;
				Text2GoLocalServer.Instance.ClipboardContentsChanged += onClipboardContentsChanged;
				Image = SharedProperties.AddFromClipboard;
				Text = "Add to queue";
				setEnabled();
				return;
			}

			if (newParent == null && ClipboardHandlerSet)
			{
				ClipboardHandlerSet = false;
				Text2GoLocalServer.Instance.ClipboardContentsChanged -= onClipboardContentsChanged;
			}
		}

		private void onClipboardContentsChanged(object sender, EventArgs e)
		{
			setEnabled();
		}

		private void setEnabled()
		{
			Enabled = TextSource.IsTextAvailable;
			setToolTip();
		}

		private void setToolTip()
		{
			if (DesignMode)
				return;
			if (!TextSource.IsTextAvailable)
				ToolTipManager.setToolTip(this, "The clipboard doesn't contain any valid text.");
			else
				ToolTipManager.setToolTip(this, "Text to be added to the text queue:\r\n" + Text2GoLib.StringUtilities.getStartAndEndOfTextBlock(TextSource.Text, 120));
		}
	}
}
