/*
 * Tells the program when the clipboard's text changes. There is one monitor per process, made on
 * first use of Instance on the UI thread. It does not rely on a clipboard-change window message,
 * which Mono never sends: a Windows Forms timer reads the clipboard's text twice a second and
 * raises ClipboardContentsChanged once for each text that differs from the last one read, also
 * when the clipboard is emptied. Setting Instance to null stops the monitor.
 */
using System;
using System.Windows.Forms;

namespace QuadaRen
{
    public class ClipboardMonitor : IDisposable
    {
        private static ClipboardMonitor instance;

        private Timer timer = new Timer();
        private string lastText;

        public event EventHandler ClipboardContentsChanged;

        /// <summary>
        /// The text already on the clipboard when the monitor starts is not reported.
        /// </summary>
        public ClipboardMonitor()
        {
            lastText = TextSource.Text;
            timer.Interval = 500;
            timer.Tick += onTimerTick;
            timer.Start();
        }

        public static ClipboardMonitor Instance
        {
            get
            {
                if (instance == null)
                    instance = new ClipboardMonitor();
                return instance;
            }
            set
            {
                if (instance != null && instance != value)
                    instance.Dispose();
                instance = value;
            }
        }

        private void onTimerTick(object sender, EventArgs e)
        {
            string text = TextSource.Text;
            if (text == lastText)
                return;
            lastText = text;
            EventHandler handler = ClipboardContentsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
