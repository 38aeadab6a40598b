/*
 * Shows the documents of a remote list model in a three-column details ListView, with title,
 * location and play list name, plus a state icon and tooltip per row. Setting Documents detaches
 * from the old model, fetches the new model's items while subscribing to its insert, remove and
 * change notifications, and rebuilds every row. Each public notification handler only queues a
 * matching private handler with BeginInvoke. The private handlers then update rows by index, or by
 * the Tag that holds each Text2GoDoc. The user's selection is copied into the selection model, and
 * ListEmptyStateChanged fires when the list moves between empty and non-empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Text2GoLib;
using Text2GoLib.Models;
using Text2GoServerLib;

namespace QuadaRen
{
	/// <summary>
	/// This user control wraps a ListView with three columns containing list of documents in queue.
	/// </summary>
	/// <remarks>
	/// The view mirrors a remote list model of documents and keeps itself in sync by listening
	/// to its insert, remove and change notifications.  When documents are inserted into an
	/// empty list the first item becomes selected.  The selection is tracked by the
	/// selection model exposed by the SelectionModel property.
	/// </remarks>
	public class Text2GoDocListView : UserControl
	{
		// synchronize paramters for messages received from remote listener when documents collection changes
		private delegate void onRemoteItemsInsertedMethodInvoker(object source, ListInsertEventArgs e);
		private delegate void onRemoteItemsRemovedMethodInvoker(object source, ListRemoveEventArgs e);
		private delegate void onRemoteItemsChangedMethodInvoker(object source, ListChangeEventArgs e);

		/// <summary>
		/// The remote model being mirrored. It is null when none is set or when attaching to it
		/// threw a RemotingException.
		/// </summary>
		private AsyncListModel<Text2GoDoc> document;
		/// <summary>
		/// These are created once in the constructor and reused by every BeginInvoke, each pointing
		/// at the UI-thread handler for the same kind of event.
		/// </summary>
		private onRemoteItemsInsertedMethodInvoker onRemoteItemsInserted_;
		private onRemoteItemsRemovedMethodInvoker onRemoteItemsRemoved_;
		private onRemoteItemsChangedMethodInvoker onRemoteItemsChanged_;
		/// <summary>
		/// Owns imageList1, so disposing it in Dispose also releases the images.
		/// </summary>
		private IContainer components;
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		/// <summary>
		/// Empty after InitializeComponent and filled by onLoad; row icons depend on the order of
		/// those Add calls.
		/// </summary>
		private ImageList imageList1;
		// This object represents the model for this class using the MVC pattern
		private GeneralSelectionModel<Text2GoDoc> selectionModel = new GeneralSelectionModel<Text2GoDoc>(true); // use disable deselect argument

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public Text2GoDocListView()
		{
			// InitializeComponent must run first, because every other member works on listView1.
			InitializeComponent();
			onRemoteItemsInserted_ = new onRemoteItemsInsertedMethodInvoker(onInsert);
			onRemoteItemsRemoved_ = new onRemoteItemsRemovedMethodInvoker(onRemove);
			onRemoteItemsChanged_ = new onRemoteItemsChangedMethodInvoker(onChange);
		}

		/// <summary>
		/// Returns true if the local copy of the model is empty, false otherwise.
		/// </summary>
		public bool IsEmpty { get { return document == null ? true : document.Count == 0; } }

		/// <summary>
		/// Gets or sets the collection of Text2GoDoc objects that represent the
		/// documents in the queue.  When set it causes the control to refresh
		/// the view with the info in the collection.
		/// </summary>
		public AsyncListModel<Text2GoDoc> Documents
		{
			get { return document; }
			set
			{
				// Setting the same model again does nothing, so its listeners are never attached
				// twice.
				if (document == value)
					return;

				// This stays false if reading the old model's count throws.
				bool oldIsEmpty = false;
				List<Text2GoDoc> items = null;
				try
				{
					oldIsEmpty = IsEmpty;
					// first release previous remote model
					if (document != null)
						document.removeListeners(onRemoteItemsInserted, onRemoteItemsRemoved, onRemoteItemsChanged);

					document = value;

					// second subscribe to new remote model
					if (document != null) 
						items = document.getItemsAndListenToChanges(onRemoteItemsInserted, onRemoteItemsRemoved, onRemoteItemsChanged);
				}
				catch (System.Runtime.Remoting.RemotingException)
				{
					// On a remoting failure in any of the steps above, the control keeps no model
					// and items stays null, so setGUI shows an empty list.
					document = null;
				}

				// third fill in view
				setGUI(items);
				// This is compared after the rebuild. For example, switching from a model with
				// three documents to a null one raises ListEmptyStateChanged once.
				if (IsEmpty != oldIsEmpty)
					onEmptyChanged();
			}
		}

		/// <summary>
		/// Gets the selection model this class uses to track the document selection.
		/// </summary>
		public GeneralSelectionModel<Text2GoDoc> SelectionModel { get { return selectionModel; } }

		/// <summary>
		/// Delegate used for registering a handler on the ListViewDoubleClick event which
		/// re-exposes the ListViewDoubleClick event.
		/// </summary>
		public event EventHandler ListViewDoubleClick { add { listView1.DoubleClick += value; } remove { listView1.DoubleClick -= value; } }

		/// <summary>
		/// Event that is raised when empty state of this class bound collection changes.
		/// </summary>
		public event EventHandler ListEmptyStateChanged;

		/// <summary>
		/// This method is called when the remote delegate has items inserted into the collection.
		/// </summary>
		/// <param name="source">The object which sent the event.</param>
		/// <param name="e">The specific event arguments.</param>
		public void onRemoteItemsInserted(object source, ListInsertEventArgs e)
		{
			// Only queues onInsert on the UI thread with the same arguments and returns, so the
			// remote caller does not wait for the rows to be built.
			BeginInvoke(onRemoteItemsInserted_, source, e);
		}

		/// <summary>
		/// This method is called when the remote delegate has items removed from the collection.
		/// </summary>
		/// <param name="source">The object which sent the event.</param>
		/// <param name="e">The specific event arguments.</param>
		public void onRemoteItemsRemoved(object source, ListRemoveEventArgs e)
		{
			// Same hand-off as onRemoteItemsInserted, here to onRemove.
			BeginInvoke(onRemoteItemsRemoved_, source, e);
		}

		/// <summary>
		/// This method is called when the remote delegate has items changed in the collection.
		/// </summary>
		/// <param name="source">The object which sent the event.</param>
		/// <param name="e">The specific event arguments.</param>
		public void onRemoteItemsChanged(object source, ListChangeEventArgs e)
		{
			// Same hand-off as onRemoteItemsInserted, here to onChange.
			BeginInvoke(onRemoteItemsChanged_, source, e);
		}

		/// <summary>
		/// This method is overridden to prevent both this class and its sub-controls
		/// from disappearing on the remoted client.
		/// </summary>
		/// <returns>Null.</returns>
		public override object InitializeLifetimeService()
		{
			// require this object and it all sub-controls to last forever
			return null;
		}

		/// <summary>
		/// Raises the ListEmptyStateChanged event for all subscribers.
		/// </summary>
		private void onEmptyChanged()
		{
			// Skipped when nothing has subscribed.
			if (ListEmptyStateChanged != null)
				ListEmptyStateChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// This method is called when the view is created and sets up the list view images.
		/// </summary>
		/// <param name="sender">The object which invoked the event.</param>
		/// <param name="e">The specific event arguments.</param>
		private void onLoad(object sender, EventArgs e)
		{
			// Positions 0 to 7 here are the indexes stateToID returns. For example, Speaking maps
			// to 2, the third image added. Adding, removing or reordering these lines changes
			// which icon each state shows.
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentNew);
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentOpen);
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentPlay);
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentPause);
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentStop);
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentWarning);
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentPaused);
			imageList1.Images.Add(QuadaRen.Properties.Resources.DocumentLink);
		}

		/// <summary>
		/// Refreshes the complete view with the given state loaded from the server.
		/// </summary>
		/// <param name="docList">The collection of Text2GoDoc objects to be shown.</param>
		private void setGUI(List<Text2GoDoc> docList)
		{
			// Clearing first means a null list, as after a failed remote call, leaves the view
			// empty.
			listView1.Items.Clear();
			if (docList == null)
				return;
			foreach (Text2GoDoc doc in docList)
				listView1.Items.Add(createListViewItem(doc));
		}

		/// <summary>
		/// Creates a new item based on the specified document.
		/// </summary>
		/// <param name="doc">The document to be represented with the output item.</param>
		/// <returns>A complete ListViewItem that represents the given document.</returns>
		private static ListViewItem createListViewItem(Text2GoDoc doc)
		{
			var item = new ListViewItem();
			setItemValues(item, doc);
			return item;
		}

		/// <summary>
		/// Modifies a ListViewItem based on the specified document.
		/// </summary>
		/// <param name="item">The item to be populated with data from the document.</param>
		/// <param name="doc">The document whose data is to be displayed on the item.</param>
		private static void setItemValues(ListViewItem item, Text2GoDoc doc)
		{
			// Clearing lets onChange reuse an existing row: the Location and Play List columns are
			// rebuilt rather than appended after the old ones.
			item.SubItems.Clear();
			item.Text = doc.Title;
			// The Tag holds the document itself; onChange finds rows by it and
			// onSelectedIndexChanged reads selections from it.
			item.Tag = doc;
			// The resource key is built from the enum name, so Paused gives DocumentStatePaused. A
			// state with no such resource gets a null tooltip.
			string docState = string.Format("DocumentState{0}", doc.CurrentState);
			item.ToolTipText = QuadaRen.Properties.Resources.ResourceManager.GetString(docState);
			item.SubItems.Add(doc.LocationName);
			item.ImageIndex = stateToID(doc.CurrentState);
			// TargetPlayList is read only when the document reports one, so a document without a
			// play list shows a blank third column.
			string plname = doc.IsTargetPlayListEmpty ? string.Empty : doc.TargetPlayList.Name;
			item.SubItems.Add(plname);
		}

		/// <summary>
		/// Returns the image index for each Text2GoDocState.
		/// </summary>
		/// <param name="state">The state to be converted to an id.</param>
		/// <returns>The index of the image that represents the specified state.</returns>
		private static int stateToID(Text2GoDocState state)
		{
			// Any state not listed falls to index 0, which is the first image added in onLoad.
			switch (state)
			{
				case Text2GoDocState.Ready:
					return 1;
				case Text2GoDocState.Speaking:
					return 2;
				case Text2GoDocState.Paused:
					return 3;
				case Text2GoDocState.Finished:
					return 4;
				case Text2GoDocState.Error:
					return 5;
				case Text2GoDocState.Stale:
					return 6;
				case Text2GoDocState.NotLoaded:
					return 7;
				default:
					return 0;
			}
		}

		/// <summary>
		/// This method is called on the UI thread when items are inserted into the remote
		/// collection.  It inserts matching ListViewItems and selects the first item if the
		/// list was empty before.
		/// </summary>
		/// <param name="source">The object which sent the event.</param>
		/// <param name="e">The specific event arguments.</param>
		private void onInsert(object source, ListInsertEventArgs e)
		{
			// Emptiness here is judged from the rows before inserting, not from the model.
			bool wasEmpty = listView1.Items.Count == 0;
			int i = 0;
			// Indices and InsertedItems are paired by position through i. Each index is applied to
			// the list as it stands after the earlier inserts.
			foreach (int index in e.Indices)
				listView1.Items.Insert(index, createListViewItem(e.InsertedItems[i++] as Text2GoDoc));

			// select first item if this ListView was empty before being processsed by this method
			if (wasEmpty && listView1.Items.Count > 0)
				listView1.SelectedIndices.Add(0);

			// Compares the model's emptiness now with the view's emptiness before, so the event
			// fires when the first documents arrive.
			if (IsEmpty != wasEmpty)
				onEmptyChanged();
		}

		/// <summary>
		/// This method is called on the UI thread when items are removed from the remote
		/// collection.  It removes the matching ListViewItems.
		/// </summary>
		/// <param name="source">The object which sent the event.</param>
		/// <param name="e">The specific event arguments.</param>
		private void onRemove(object source, ListRemoveEventArgs e)
		{
			bool wasEmpty = listView1.Items.Count == 0;
			// Indices are applied in order to the shrinking list. On five rows, Indices 1 then 3
			// remove the original rows 1 and 4.
			foreach (int index in e.Indices)
				listView1.Items.RemoveAt(index);

			// Fires when the last document goes, judged by the model's count.
			if (IsEmpty != wasEmpty)
				onEmptyChanged();
		}

		/// <summary>
		/// This method is called on the UI thread when items of the remote collection
		/// change.  It updates the matching ListViewItems.
		/// </summary>
		/// <param name="source">The object which sent the event.</param>
		/// <param name="e">The specific event arguments.</param>
		private void onChange(object source, ListChangeEventArgs e)
		{
			// Rows are matched by == between Tag and each changed object, which compares object
			// references because Tag is typed as object.
			var changedOnes = e.ChangedItems;
			foreach (ListViewItem lvi in listView1.Items)
			{
				foreach (var lit in changedOnes)
				{
					if (lvi.Tag == lit)
					{
						setItemValues(lvi, lit as Text2GoDoc);
						// Removing from changedOnes inside its own foreach works only because the
						// inner loop is left right afterwards, by break or return. Each matched
						// document is dropped so later rows are not checked against it.
						changedOnes.Remove(lit);
						if (changedOnes.Count != 0) break;// and go on to the next list item otherwise
						return;// since no point in continuing if we've changed them all so quit when we've found the match
					}
				}
			}
		}//onChange

		/// <summary>
		/// This method is called on the client control when ListViewItems are selected and
		/// deselected.  This method collects all the selected client ListViewItems and
		/// replaces the GeneralSelectionModel selection with their Text2GoDoc tags.
		/// </summary>
		/// <param name="sender">The object which sent the event.</param>
		/// <param name="e">The specific event arguments.</param>
		private void onSelectedIndexChanged(object sender, EventArgs e)
		{
			var tlv = listView1.SelectedItems;
			var li = new List<Text2GoDoc>(tlv.Count);
			foreach (ListViewItem lvi in tlv) li.Add(lvi.Tag as Text2GoDoc);
			// The whole selection is replaced each time, so the model matches the view exactly,
			// including an empty list when nothing is selected.
			selectionModel.SetCompleteSelection(li);
		}

		/// <summary>
		/// Cleans up any in use resources created by this instance of the class.
		/// </summary>
		/// <param name="disposing">True to dispose of any managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Detaches from the remote model so no notification reaches a disposed control.
			if (disposing && document != null)
			{
				try
				{
					document.removeListeners(onRemoteItemsInserted, onRemoteItemsRemoved, onRemoteItemsChanged);
				}
				catch (System.Runtime.Remoting.RemotingException)
				{
				}
				document = null;
			}
			// Disposes the container, and with it imageList1, only on explicit disposal.
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the child controls of this user control.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2,
				this.columnHeader3});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.ShowGroups = false;
			this.listView1.ShowItemToolTips = true;
			this.listView1.Size = new System.Drawing.Size(518, 379);
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.TabIndex = 2;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.onSelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Document";
			this.columnHeader1.Width = 213;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Location";
			this.columnHeader2.Width = 175;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Play List";
			this.columnHeader3.Width = 126;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// Text2GoDocListView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listView1);
			this.Name = "Text2GoDocListView";
			this.Size = new System.Drawing.Size(518, 379);
			this.Load += new System.EventHandler(this.onLoad);
			this.ResumeLayout(false);
		}
	}
}
