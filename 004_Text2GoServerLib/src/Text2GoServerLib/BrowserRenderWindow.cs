/*
 * Renders queued web pages one at a time in a hidden WebBrowser form and saves each page as a
 * scaled artwork image. Callers queue Add and Remove requests in changesToRender, then BeginInvoke
 * executeChanges onto the form's thread, which applies the requests to webPagesToProcess and
 * starts the next Pending page. Each page moves from Pending to InProgress to Complete.
 * DocumentCompleted checks the loaded URL and starts rlTimeout, whose tick captures the window
 * with PrintWindow, saves the image and queues a Process request that raises the completion event.
 * wmTimeout fails a page that never finishes loading, and renderingInProgress keeps to one render
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Text2GoLib;

namespace Text2GoServerLib
{
	public class BrowserRenderWindow : Form
	{
		// Called on the main thread.
		delegate void PumpCallback();

		/// <summary>
		/// Bound to executeChanges in the constructor so that informWindowChanges can post it to
		/// the form's thread with BeginInvoke.
		/// </summary>
		PumpCallback documentChanged;
		// Kept on the main thread at all times.
		List<ImageCaptureInfo> webPagesToProcess = new List<ImageCaptureInfo>();

		/// <summary>
		/// Drained first in, first out by executeChanges; renderCompletionHandler also appends
		/// Process requests here.
		/// </summary>
		List<CaptureRequest> changesToRender = new List<CaptureRequest>();

		/// <summary>
		/// Set when a navigation starts and cleared by failWebPageRender or when Navigate throws, so
		/// processNextWebPage starts no second page while one is loading or waiting for capture.
		/// </summary>
		bool renderingInProgress;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		public System.Windows.Forms.WebBrowser mWebBrowser;
		/// <summary>
		/// Ticks after 45 seconds if DocumentCompleted has not stopped it; timeoutHandler then
		/// drops the page.
		/// </summary>
		private System.Windows.Forms.Timer wmTimeout;
		/// <summary>
		/// Started once the requested page has loaded; its tick, 15 seconds later, runs
		/// renderCompletionHandler, which takes the capture.
		/// </summary>
		private System.Windows.Forms.Timer rlTimeout;

		/// <summary>
		/// PrintWindow draws the window hwnd into the device context hdcBlt; nFlags 0 asks for the
		/// whole window.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BrowserRenderWindow()
		{
			InitializeComponent();
			// Script error dialogs are suppressed, so a faulty page raises no dialog in the hidden
			// window.
			mWebBrowser.ScriptErrorsSuppressed = true;

			documentChanged = new PumpCallback(executeChanges);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void addWebPageToCapture(int documentId, string pageUrl, int artworkWidth, int artworkHeight)
		{
			// The request is only recorded here; webPagesToProcess changes later, on the form's
			// thread, inside executeChanges.
			changesToRender.Add(new CaptureRequest(CaptureCommand.Add, new ImageCaptureInfo(documentId, pageUrl, artworkWidth, artworkHeight)));
			informWindowChanges();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void cancelWebPageCapture(int documentId)
		{
			// Only pages already moved into webPagesToProcess are found, so cancelling an Add that
			// is still queued in changesToRender does nothing.
			ImageCaptureInfo info = getWebPageToCapture(documentId);

			if (info != null)
			{
				changesToRender.Add(new CaptureRequest(CaptureCommand.Remove, info));
				informWindowChanges();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string getImageForWebPage(int documentId)
		{
			ImageCaptureInfo info = getWebPageToCapture(documentId);

			// Returns null both for unknown ids and for pages still Pending or InProgress, so
			// callers poll. A successful call removes the entry, so the same id returns null
			// afterwards.
			if (info != null && info.state == ImageCaptureState.Complete)
			{
				webPagesToProcess.Remove(info);
				return info.outputImagePath;
			}

			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void informWindowChanges()
		{
			try
			{
				// BeginInvoke posts executeChanges to the form's message loop and returns at once;
				// if it throws, for example when the window handle does not exist, the error is
				// logged and not passed to the caller.
				BeginInvoke(documentChanged);
			}
			catch (Exception ex)
			{
				EventLogUtilities.logException(EventLogSource.Server, ex);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void executeChanges()
		{
			// Every queued request is applied before a render is tried, so an Add followed by a
			// Remove for the same page takes effect in that order.
			while (changesToRender.Count > 0)
			{
				CaptureRequest change = changesToRender[0];
				changesToRender.RemoveAt(0);

				if (change != null)
				{
					ImageCaptureInfo info = change.Capture;

					switch (change.Command)
					{
						case CaptureCommand.Add:
							{
								webPagesToProcess.Add(info);
								break;
							}

						case CaptureCommand.Remove:
							{
								// Cancelling the page being loaded stops the browser and clears
								// renderingInProgress so the next page can start; a finished page
								// has its saved image deleted.
								if (info.state == ImageCaptureState.InProgress)
								{
									failWebPageRender();
								}
								else if (info.state == ImageCaptureState.Complete)
								{
									FileUtilities.deleteFile(info.outputImagePath);
								}

								webPagesToProcess.Remove(info);
								break;
							}

						case CaptureCommand.Process:
							{
								// Process requests come only from renderCompletionHandler after
								// the image is saved, so listeners are told once outputImagePath
								// is set.
								ImageGrabber.Instance.RaiseImageCaptureComplete(info.documentId);
								break;
							}
					}
				}
			}

			// Runs after every batch, even an empty one, so each handler that calls
			// informWindowChanges also restarts the queue.
			processNextWebPage();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void processNextWebPage()
		{
			// A page is still loading or waiting for capture; failWebPageRender clears the flag,
			// and a later informWindowChanges starts the next page.
			if (renderingInProgress)
				return;

			// Find the first enqueued page and render it.
			string uri = null;
			ImageCaptureInfo started = null;

			// Takes the first Pending page in list order, so pages render in the order they were
			// added.
			foreach (ImageCaptureInfo info in webPagesToProcess)
			{
				if (info.state == ImageCaptureState.Pending)
				{
					info.state = ImageCaptureState.InProgress;
					uri = info.url;
					started = info;
					break;
				}
			}

			// If no page is Pending, nothing starts and the window stays idle until the next
			// request.
			if (!string.IsNullOrEmpty(uri))
			{
				renderingInProgress = true;

				try
				{
					this.mWebBrowser.Navigate(uri);
					// The load timeout runs from navigation until onDocumentCompleted stops it.
					wmTimeout.Start();
				}
				// This seems to occur regularly when the page redirect URI is invalid (ie, "&#8211;" instead of "%23") and ends up looking like
				// "&amp;#8211;".
				catch (System.Runtime.InteropServices.COMException)
				{
					renderingInProgress = false;
					webPagesToProcess.Remove(started);
					informWindowChanges();
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		ImageCaptureInfo getWebPageToCapture(int documentId)
		{
			foreach (ImageCaptureInfo info in webPagesToProcess)
			{
				if (info.documentId == documentId)
				{
					return info;
				}
			}

			return null;
		}

		/// <summary>
		/// Called on the main thread.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void onDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// Find the InProgress page.
			foreach (ImageCaptureInfo info in webPagesToProcess)
			{
				// At most one page is InProgress at a time, so the first match is the page being
				// loaded.
				if (info.state == ImageCaptureState.InProgress)
				{
					wmTimeout.Stop();

					bool allowRender = false;

					try
					{
						// The capture goes ahead only when the browser's current Url equals the
						// requested one, so a page that ended up elsewhere fails; a stored URL
						// that Uri cannot parse also counts as a mismatch.
						Uri url = new Uri(info.url);
						allowRender = url == mWebBrowser.Url;
					}
					catch (Exception)
					{
					}

					if (allowRender)
					{
						rlTimeout.Start();
					}
					else
					{
						// The page is dropped without a completion event, so getImageForWebPage
						// returns null for it from then on.
						failWebPageRender();
						webPagesToProcess.Remove(info);
					}
					// The break is needed because the list may just have been modified; continuing
					// the foreach would throw.
					break;
				}
			}

			// Restarts the queue, which matters after a failure has cleared renderingInProgress.
			informWindowChanges();
		}

		/// <summary>
		/// Called on the main thread.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void failWebPageRender()
		{
			// Stops both timers first, so no leftover tick fires against the next page.
			wmTimeout.Stop();
			rlTimeout.Stop();
			renderingInProgress = false;
			mWebBrowser.Stop();

			// Writes Constants.kStandardErrorPageContent into a fresh document, replacing whatever
			// the browser had loaded. A browser without an engine (Mono's) loads no document.
			if (mWebBrowser.Document == null)
				return;
			mWebBrowser.Document.OpenNew(false);
			mWebBrowser.Document.Write(Constants.kStandardErrorPageContent);
		}

		/// <summary>
		/// Called on the main thread, only as a result of the timeout.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void timeoutHandler(object sender, EventArgs e)
		{
			// Reached when wmTimeout expires before DocumentCompleted, which is 45 seconds after
			// navigation.
			failWebPageRender();

			// Find the InProgress page and remove it from our collection.
			foreach (ImageCaptureInfo info in webPagesToProcess)
			{
				if (info.state == ImageCaptureState.InProgress)
				{
					// The entry is dropped with no event raised; the break keeps the foreach from
					// continuing over the modified list.
					webPagesToProcess.Remove(info);
					break;
				}
			}

			informWindowChanges();
		}

		/// <summary>
		/// Called on the main thread, only as a result of the renderTimeout.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void renderCompletionHandler(object sender, EventArgs e)
		{
			// Stopped at once so the tick fires only once per page.
			rlTimeout.Stop();

			// Find the InProgress page.
			foreach (ImageCaptureInfo info in webPagesToProcess)
			{
				if (info.state == ImageCaptureState.InProgress)
				{
					info.state = ImageCaptureState.Complete;

					// widthDiff and heightDiff are the form's border around the browser control;
					// adding them back sizes the browser's client area to the page.
					int widthDiff = this.Width - this.mWebBrowser.Width;
					int heightDiff = this.Height - this.mWebBrowser.Height;
					// The body's scroll width is the full laid-out page width, not just the
					// visible viewport.
					int widthMax = this.mWebBrowser.Document.Body.ScrollRectangle.Width;

                    this.Size = new Size(widthMax + widthDiff, widthMax + heightDiff);

					// Only the form's bottom-right pixel lands on screen, at (0,0); a 1030 by 1030
					// form sits at (-1029, -1029).
					this.Location = new System.Drawing.Point(1 - this.Width, 1 - this.Height);

					// Sized to the browser's client area after the resize above, with 24 bits per
					// pixel and no alpha.
					using (Bitmap bitmap = new Bitmap(this.mWebBrowser.ClientSize.Width, this.mWebBrowser.ClientSize.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
					using (Graphics g = Graphics.FromImage(bitmap))
					{
						IntPtr dc = g.GetHdc();
						// The form is shown only for the PrintWindow call and hidden straight
						// after, while parked almost entirely off screen.
						this.Show();
						PrintWindow(mWebBrowser.Handle, dc, 0);
						this.Hide();
						// The device context is released before the bitmap is scaled and saved;
						// the Graphics object cannot be used while its HDC is held.
						g.ReleaseHdc(dc);
						g.Flush();
						// Used here as cleanup: it stops the timers, clears renderingInProgress
						// and blanks the browser now that the pixels are in the bitmap, while the
						// page keeps its Complete state.
						failWebPageRender();

						// The returned path is what getImageForWebPage later hands out.
						info.outputImagePath = ImageGrabber.scaleAndSaveImage(bitmap, info.artworkCanvasSize.Width, info.artworkCanvasSize.Height, info.documentId);

						// Queued instead of raised here, so the event fires from executeChanges
						// after the informWindowChanges call below.
						changesToRender.Add(new CaptureRequest(CaptureCommand.Process, info));
					}
				}
			}

			// Posts executeChanges, which raises the Process event and then starts the next page.
			informWindowChanges();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mWebBrowser = new System.Windows.Forms.WebBrowser();
			this.wmTimeout = new System.Windows.Forms.Timer(this.components);
			this.rlTimeout = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// mWebBrowser
			// 
			this.mWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mWebBrowser.Location = new System.Drawing.Point(0, 0);
			this.mWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.mWebBrowser.Name = "mWebBrowser";
			this.mWebBrowser.ScrollBarsEnabled = false;
			this.mWebBrowser.Size = new System.Drawing.Size(292, 266);
			this.mWebBrowser.TabIndex = 0;
			this.mWebBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.onDocumentCompleted);
			// 
			// wmTimeout
			// 
			this.wmTimeout.Interval = 45000;
			this.wmTimeout.Tick += new System.EventHandler(this.timeoutHandler);
			// 
			// rlTimeout
			// 
			this.rlTimeout.Interval = 15000;
			this.rlTimeout.Tick += new System.EventHandler(this.renderCompletionHandler);
			// 
			// BrowserRenderWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.mWebBrowser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrowserRenderWindow";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "image_render";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Used within the render plan, defines what to do with each page.
		/// </summary>
		internal enum CaptureCommand
		{
			/// <summary>
			/// Puts the page into webPagesToProcess as Pending.
			/// </summary>
			Add,
			/// <summary>
			/// Stops the page's render if it is loading, or deletes its saved image if it is
			/// Complete, then drops it.
			/// </summary>
			Remove,
			/// <summary>
			/// Fires ImageCaptureComplete for the page's documentId.
			/// </summary>
			Process
		};

		/// <summary>
		/// Defines a change to be executed on the main window thread. Command is the action to take on the collection, and
		/// Capture is the page it applies to.
		/// </summary>
		internal class CaptureRequest
		{
			private CaptureCommand _Command;
			private ImageCaptureInfo _Capture;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal CaptureRequest(CaptureCommand command, ImageCaptureInfo capture)
			{
				_Command = command;
				_Capture = capture;
			}

			// What action should be taken upon the specified page.
            internal CaptureCommand Command
            { 
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get {return _Command;}
			}

			// The page which should be actioned on.
            internal ImageCaptureInfo Capture
            { 
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get {return _Capture;}
			}
		}
	}
}
