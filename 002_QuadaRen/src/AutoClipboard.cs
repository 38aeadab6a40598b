/*
 * Watches the local server's clipboard-change event and hands each newly copied, non-empty text to
 * a subclass; AutoAddTextFromClipboard passes it to the server's addText, AutoSpeakTextFromClipboard
 * to its speakText. Setting IsActive subscribes or unsubscribes the handler, and a repeated event
 * carrying the same text as the last accepted copy is dropped. Disposing deactivates the monitor and releases the server reference.
 */
using System;
using System.Windows.Forms;

using Text2GoLib;

namespace QuadaRen
{
    public abstract class AutoClipboardMonitor : IDisposable
    {
        bool mIsActive;

        protected Text2GoLocalServer mLocalServer;

        bool mIsDisposed;


        /// <summary>
        /// Holds the last text passed to ProcessNewText; each new clipboard text is compared with
        /// it so that duplicate events are dropped.
        /// </summary>
        string mPreviousTextFromClipboard = string.Empty;
        DateTime mLastChangeTime;


        public AutoClipboardMonitor(Text2GoLocalServer localServer)
        {
            mLocalServer = localServer;
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set
            {
                // Only a real change acts here, so setting the same value twice never subscribes
                // twice.
                if (mIsActive != value)
                {
                    // clear knowledge of clipboard before activating or deactivating this auto clip check
                    mPreviousTextFromClipboard = string.Empty;

                    mIsActive = value;

                    if (mIsActive)
                    {
                        mLocalServer.ClipboardContentsChanged += OnClipboardContentsChanged;
                        isSubscribed = true;
                    }
                    else
                    {
                        // isSubscribed guards the removal, so deactivating only unsubscribes a
                        // handler that this monitor added.
                        if (isSubscribed)
                        {
                            mLocalServer.ClipboardContentsChanged -= OnClipboardContentsChanged;
                            isSubscribed = false;
                        }
                    }
                }
            }
        }

        void OnClipboardContentsChanged(object sender, EventArgs e)
        {
            if (TextSource.IsTextAvailable)
            {
                // some programs will fire more than one clipboard change event for one copy operation;
                // we address this by simply refusing to process a second copy that is the same as the previous one
                string t = TextSource.Text;
                // Empty text is ignored and leaves the stored text unchanged. The previous text is
                // recorded only after ProcessNewText returns, so if that call throws, the same
                // text is offered again on the next event.
                if (!string.IsNullOrEmpty(t) && t != mPreviousTextFromClipboard)
                {
                    ProcessNewText(t);
                    mPreviousTextFromClipboard = t;
                    mLastChangeTime = DateTime.Now;
                }
            }
        }

        protected abstract void ProcessNewText(string text);

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Repeated Dispose calls return here, so the cleanup runs at most once.
            if (mIsDisposed)
                return;

            if (isDisposing)
            {
                IsActive = false; // removes ref to ClipboardContentsChanged event from mLocalServer

                mLocalServer = null;
            }

            mIsDisposed = true;
        }
        #endregion


        // true while this monitor is subscribed to the server's clipboard event
        bool isSubscribed;
    }




    public class AutoAddTextFromClipboard : AutoClipboardMonitor
    {
        public AutoAddTextFromClipboard(Text2GoLocalServer localServer) :
            base(localServer)
        {
        }

        /// <summary>
        /// Hands each accepted text to the server's addText with two empty strings and true.
        /// </summary>
        protected override void ProcessNewText(string text)
        {
            mLocalServer.addText(text, string.Empty, string.Empty, true);
        }
    }

    /// <summary>
    /// Speaks each newly copied text at once instead of queueing it.
    /// </summary>
    public class AutoSpeakTextFromClipboard : AutoClipboardMonitor
    {
        public AutoSpeakTextFromClipboard(Text2GoLocalServer localServer) :
            base(localServer)
        {
        }

        protected override void ProcessNewText(string text)
        {
            mLocalServer.speakText(text, string.Empty);
        }
    }
}
