/*
 * Speaks a run of the check grid's words one after another, so that the user can judge each by
 * ear. ResumeChecking takes grid rows; a timer then selects each word's row and speaks the word
 * (its correction when the entry is marked Incorrect and has one) with the current voice, waits
 * until the speech has ended and the delay has passed, and raises PronChecked for the word just
 * heard. Pause, Resume and StepBack move through the run; any of them can be undone until Close,
 * which stops the run. A paused word is spoken again from its start on Resume.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SourceGrid;

namespace QuadaRen
{
    internal class PronunciationCheckerWithCancel
    {
        internal enum CheckerState { Idle, Running, Paused }
        internal enum PronCheckPositionReference { Beginning }

        public event EventHandler PronChecked;

        private readonly Text2GoLocalServer mServer;
        private readonly PronunciationGrid mGrid;
        private readonly Timer mTimer = new Timer();
        private List<PronCheckEntry> mWords = new List<PronCheckEntry>();
        private List<int> mRows = new List<int>();
        /// <summary>
        /// The word being spoken, or spoken next; every word before it has been checked.
        /// </summary>
        private int mPosition;
        private PronCheckEntry mLastChecked;
        private CheckerState mState = CheckerState.Idle;
        private int mDelay;
        private bool mSpoken;
        private DateTime mQuietSince = DateTime.MaxValue;

        internal PronunciationCheckerWithCancel(Text2GoLocalServer server, PronunciationGrid grid)
        {
            mServer = server;
            mGrid = grid;
            mTimer.Interval = 100;
            mTimer.Tick += onTick;
        }

        internal void SetDelay(int milliseconds) { mDelay = Math.Max(0, milliseconds); }
        internal int GetDelay() { return mDelay; }
        internal CheckerState GetState() { return mState; }
        internal bool IsOutOfRange() { return mPosition >= mWords.Count; }
        /// <summary>
        /// The number of words checked so far.
        /// </summary>
        internal int GetSize() { return mPosition; }
        internal PronCheckEntry GetCurrentWord() { return GetWordToProcess(mPosition); }
        /// <summary>
        /// The word heard last, or after StepBack the word stepped back to, which is heard next.
        /// </summary>
        internal PronCheckEntry GetLastCheckedWord() { return mLastChecked; }
        internal PronCheckEntry GetWordToProcess(int index)
        {
            return index >= 0 && index < mWords.Count ? mWords[index] : null;
        }

        /// <summary>
        /// rows are grid rows, header rows included. The run starts at its first word. dictId is
        /// not needed for listening.
        /// </summary>
        internal void ResumeChecking(int[] rows, string dictId, PronCheckPositionReference from)
        {
            mWords = new List<PronCheckEntry>();
            mRows = new List<int>();
            foreach (int row in rows)
            {
                int index = row - mGrid.FixedRows;
                if (index >= 0 && index < mGrid.TheArray.Count)
                {
                    mWords.Add((PronCheckEntry)mGrid.TheArray[index]);
                    mRows.Add(row);
                }
            }
            mPosition = 0;
            Resume();
        }

        internal void Pause()
        {
            mTimer.Stop();
            if (mState == CheckerState.Running)
            {
                mState = CheckerState.Paused;
                if (mSpoken)
                    mServer.cancelSpeaking();
            }
            mSpoken = false;
        }

        internal void Resume()
        {
            mSpoken = false;
            mState = IsOutOfRange() ? CheckerState.Idle : CheckerState.Running;
            if (mState == CheckerState.Running)
                mTimer.Start();
        }

        internal void StepBack()
        {
            if (mPosition == 0)
                return;
            mPosition--;
            mLastChecked = mWords[mPosition];
            mSpoken = false;
        }

        internal void Close()
        {
            Pause();
            mState = CheckerState.Idle;
        }

        /// <summary>
        /// Speaks the entry's correction when the user marked it Incorrect and gave one, otherwise
        /// its word; no cleanup runs, so the text is heard as it stands.
        /// </summary>
        internal static void SpeakEntry(Text2GoLocalServer server, string voiceName, PronCheckEntry entry)
        {
            string text = entry.NewState == PronNewState.Incorrect && entry.Correction != null
                ? entry.Correction.NewWord : entry.OriginalWord;
            server.speakText(server.getSettingsForVoice(voiceName ?? server.CurrentVoiceName), null, text, false);
        }

        private void onTick(object sender, EventArgs e)
        {
            if (IsOutOfRange())
            {
                Close();
                return;
            }
            if (!mSpoken)
            {
                mSpoken = true;
                mQuietSince = DateTime.MaxValue;
                mGrid.Selection.Focus(new Position(mRows[mPosition], mGrid.FixedColumns), true);
                SpeakEntry(mServer, null, mWords[mPosition]);
                return;
            }
            if (mServer.IsSpeaking)
                return;
            if (mQuietSince == DateTime.MaxValue)
                mQuietSince = DateTime.Now;
            if ((DateTime.Now - mQuietSince).TotalMilliseconds < mDelay)
                return;

            mLastChecked = mWords[mPosition];
            mPosition++;
            mSpoken = false;
            if (IsOutOfRange())
                Close();
            if (PronChecked != null)
                PronChecked(this, EventArgs.Empty);
        }
    }
}
