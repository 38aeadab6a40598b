/*
 * Shows a progress dialog with a label giving the PronServer's current state as localized text.
 * State changes arrive on another thread and are passed to the UI thread with BeginInvoke. There
 * the label is updated, and the dialog closes itself once the server is Ready or Speaking. If the
 * user closes the dialog in any other state, the server's operation is cancelled.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Text2GoServerLib.TextTransform;

namespace QuadaRen
{
    public partial class ShowProgressDlg : Form
    {
        public ShowProgressDlg()
        {
            InitializeComponent();
        }

        #region m_asyncBehavior

        PronServer m_pronServer;

        public ShowProgressDlg(PronServer pronServer)
        {
            InitializeComponent();
            m_pronServer = pronServer;

            // Created once, so every cross-thread notification reuses the same delegate with
            // BeginInvoke.
            m_stateChangedDelegate = new StateChangedHandlerDelegate(OnPronServerStateChangedFn);

            if (! DesignMode)
                m_pronServer.PronServerStateChanged += OnRemotePronServerStateChanged;

            setPronServerState(m_pronServer.State);
        }

        #region Threadsafe update to UI 

        delegate void StateChangedHandlerDelegate();
        StateChangedHandlerDelegate m_stateChangedDelegate;

        /// the PronServerStateChanged event handler called from a remote thread 
        public void OnRemotePronServerStateChanged(object sender, EventArgs e)
        {
            // call the local handler (OnPronServerStateChangedFn) 
            // inside this application's main thead 
            // Before the handle exists, OnLoad reads the current state instead.
            if (this.IsHandleCreated)
                this.BeginInvoke(m_stateChangedDelegate);
        }

        /// <summary>
        /// Runs on the UI thread and reads the state fresh from the server rather than from the
        /// event.
        /// </summary>
        void OnPronServerStateChangedFn()
        {
            PronServerState state = m_pronServer.State;
            setPronServerState(state);

            if (state == PronServerState.Ready || state == PronServerState.Speaking)
                Close();
        }
        #endregion
        #endregion

        void setPronServerState(PronServerState state)
        {
            // The resource key comes from the enum name, so state Ready looks up
            // Message_PronServer_Ready; a state with no matching string leaves the label empty.
            string message = string.Format("Message_PronServer_{0}", state);
            lblPronServerState.Text = Properties.Resources.ResourceManager.GetString(message);
        }

        void OnLoad(object s, EventArgs a)
        {
            // Covers a server that reached Ready or Speaking before the dialog loaded, so the
            // dialog closes at once.
            OnPronServerStateChangedFn();
        }

        // event handler
        void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            if (! DesignMode)
            {
                m_pronServer.PronServerStateChanged -= OnRemotePronServerStateChanged;
                
                PronServerState state = m_pronServer.State;
                // Ready or Speaking means the dialog closed itself after success, so nothing is
                // cancelled.
                if (state != PronServerState.Ready && state != PronServerState.Speaking) // see OnPronServerStateChangedFn
                {
                    m_pronServer.cancel(); // show progress dialog was closed by user : cancel operation
                }
            }
            
        }

    }
}
