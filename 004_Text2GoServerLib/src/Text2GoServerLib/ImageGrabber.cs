/*
 * Runs a BrowserRenderWindow control on its own background STA thread with a Windows Forms message
 * loop, and sends capture requests to it through Control.BeginInvoke so the control is only
 * touched on the thread that created it. The singleton constructor starts that thread and blocks
 * until the renderer and its three delegates exist. Adding and cancelling a capture return at
 * once, while fetching an image blocks the caller until the render thread hands back a path.
 * Static helpers scale a bitmap to fit a target box and save it as a JPEG in an ArtworkCache
 * folder, keyed by document id. An event reports finished captures.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;
using Microsoft.Win32;
using EBook;
using Text2GoLib;

namespace Text2GoServerLib
{
    public class ImageGrabber
    {
        public delegate void ImageCaptureCompleteEventHandler(Object sender, ImageCaptureCompleteEventArgs e);
        private delegate void CapturePageHandler(int documentId, string pageUrl, int artworkWidth, int artworkHeight);
        private delegate string GetImageHandler(int documentId);
        private delegate void CancelCaptureHandler(int documentId);

        /// <summary>
        /// Created on the first read of Instance. Creating it starts the render thread, so only one
        /// render thread exists per instance.
        /// </summary>
        private static ImageGrabber _Instance = null;

        /// <summary>
        /// Set once by InitializeThreadUI after the renderer and delegates are assigned. The
        /// constructor waits on it so those fields are filled before any public method uses them.
        /// </summary>
        private AutoResetEvent _RendererInitializedEvent = new AutoResetEvent(false);
        private ImageCaptureCompleteEventHandler _ImageCaptureComplete;
        private BrowserRenderWindow _Renderer;
        private Thread _Thread;
        /// <summary>
        /// These three delegates are bound on the render thread to the renderer's methods. They are
        /// only passed to BeginInvoke, so their targets always run on that thread.
        /// </summary>
        private CapturePageHandler _AddWebPageDelegate;
        private CancelCaptureHandler _CancelCaptureDelegate;
        private GetImageHandler _GetImageDelegate;

        public static ImageGrabber Instance
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			get {
				if (_Instance == null)
					_Instance = new ImageGrabber();
				return _Instance;
			}
		}

        /// <summary>
        /// Synchronized accessors lock on this instance, so adding and removing handlers from
        /// different threads does not lose updates to the multicast delegate.
        /// </summary>
        public event ImageCaptureCompleteEventHandler ImageCaptureComplete
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                _ImageCaptureComplete += value;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                _ImageCaptureComplete -= value;
            }
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private ImageGrabber()
        {
            ThreadStart threadStarter = new ThreadStart(InitializeThreadUI);
            _Thread = new Thread(threadStarter);
            // Windows Forms controls need a single-threaded apartment. A background thread does
            // not keep the process alive at exit.
            _Thread.SetApartmentState(ApartmentState.STA);
            _Thread.IsBackground = true;
            _Thread.Name = this.GetType().ToString();
            _Thread.Start();
            // Wait for the Renderer to be initialized, so calling 
            // methods can assume the object is ready.
            _RendererInitializedEvent.WaitOne();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void addWebPageToCapture(int documentId, string pageUrl, int artworkWidth, int artworkHeight)
        {
            // Queues the call on the render thread and returns without waiting. Errors raised
            // there are not seen by this caller.
            _Renderer.BeginInvoke(_AddWebPageDelegate, new object[] {documentId, pageUrl, artworkWidth, artworkHeight});
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void cancelWebPageCapture(int documentId)
        {
            _Renderer.BeginInvoke(_CancelCaptureDelegate, new object[] {documentId});
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string getImageForWebPage(int documentId)
        {
            // EndInvoke blocks until the render thread has run getImageForWebPage, and then
            // returns its string result.
            IAsyncResult result = _Renderer.BeginInvoke(_GetImageDelegate, new object[] {documentId});
            return (string)_Renderer.EndInvoke(result);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static Bitmap ScaleImage(System.Drawing.Image srcImage, int destWidth, int destHeight)
        {
            try
            {
                int newWidth;
                int newHeight;
                // The side with the larger ratio to its target is set to the target exactly, and the
                // other side is scaled to keep the aspect ratio, capped at its own target. For
                // example, an 800x600 source with a 300x300 target gives 800*300 >
                // 600*300, so the width is 300 and the height is min(300, 600*300/800=225),
                // which is 225. Integer division truncates.
                if ((long)srcImage.Width*destHeight > (long)srcImage.Height*destWidth)
                {
                    newWidth = destWidth;
                    newHeight = Math.Min(destHeight, (srcImage.Height*destWidth)/srcImage.Width);
                }
                else
                {
                    newWidth = Math.Min(destWidth, (srcImage.Width*destHeight)/srcImage.Height);
                    newHeight = destHeight;
                }
                // A zero source dimension, or a computed size of zero, throws here or above. The
                // exception is logged and null is returned.
                Bitmap bitmap = new Bitmap(newWidth, newHeight);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Transparent);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(srcImage, new Rectangle(0, 0, newWidth, newHeight));
                    // Leaving the using block disposes only the Graphics. The caller owns the
                    // returned bitmap and must dispose it.
                    return bitmap;
                }
            }
            catch (Exception exc)
            {
                EventLogUtilities.logException(EventLogSource.GENERAL, exc);
            }
            return null;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string scaleAndSaveImage(Bitmap srcBitmap, int destWidth, int destHeight, int documentId)
        {
            try
            {
                // If ScaleImage returns null, Save below throws. The catch then logs it and null
                // is returned.
                using (Bitmap resizedImage = ImageGrabber.ScaleImage(srcBitmap, destWidth, destHeight))
                {
                    // For document 42 this gives ArtworkCache\artwork_42.jpg under the user app
                    // data path. A later save for the same id overwrites the file, and a missing
                    // folder makes Save throw.
                    string filename = string.Format("{0}\\artwork_{1}.jpg", Path.Combine(FileUtilities.UserAppDataPath,"ArtworkCache"), documentId);
                    resizedImage.Save(filename, ImageFormat.Jpeg);
                    return filename;
                }
            }
            catch (Exception exc)
            {
                EventLogUtilities.logException(EventLogSource.GENERAL, exc);
            }
            return null;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void RaiseImageCaptureComplete(int documentId)
        {
            // Handlers run synchronously on whatever thread calls this method. With no subscribers
            // nothing happens.
            ImageCaptureCompleteEventHandler handler = _ImageCaptureComplete;
            if (handler != null)
                handler(this, new ImageCaptureCompleteEventArgs(documentId));
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void InitializeThreadUI()
        {
            // The renderer must exist before the event is set, because the waiting constructor
            // returns as soon as it is signalled.
            createBrowserRenderWindow();

            _RendererInitializedEvent.Set();
            // A message loop with no main form keeps this thread alive and pumping messages, which
            // is what executes the BeginInvoke calls.
            Application.Run();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void createBrowserRenderWindow()
        {
            _Renderer = new BrowserRenderWindow();

            // Creating the handle here binds the control to this thread, which is the thread that
            // BeginInvoke marshals calls onto.
            IntPtr h = _Renderer.Handle;     // This creates the handle that is required by Create Control
            _Renderer.CreateControl();

            _AddWebPageDelegate = new CapturePageHandler(_Renderer.addWebPageToCapture);
            _CancelCaptureDelegate = new CancelCaptureHandler(_Renderer.cancelWebPageCapture);
            _GetImageDelegate = new GetImageHandler(_Renderer.getImageForWebPage);
        }
    }

    /// <summary>
    /// Carries the id of the document whose capture finished.
    /// </summary>
    public class ImageCaptureCompleteEventArgs : EventArgs
    {
        private int _DocumentId;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public ImageCaptureCompleteEventArgs(int documentId)
        {
            _DocumentId = documentId;
        }

        public int DocumentId
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return _DocumentId; }
        }
    }
}
