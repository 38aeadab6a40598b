/*
 * Works the check dialog's word list into the pronunciation server. Start walks every listed word
 * with a PronunciationCheckerWithCancel, which selects each row and speaks its word, so the user
 * can hear the list and mark words on the way; CancelEditing ends a grid edit without keeping it
 * and suspends the walk, Resume continues it, and Reset stops it and sets the word the next Start
 * begins at. Save hands rows to the pronunciation server of the given voice: Update stores the
 * changed verdicts (Correct) and corrections (Incorrect) of the rows, PurgeSelection takes their stored corrections and good-word
 * marks out again, and PurgeAll does so for every listed word. Words whose correction is locked
 * are left alone.
 */
using System.Collections.Generic;
using SourceGrid;
using Text2GoLib.Models;
using Text2GoServerLib.TextTransform;
using CheckerState = QuadaRen.PronunciationCheckerWithCancel.CheckerState;

namespace QuadaRen
{
    public class WordListIntegrator
    {
        public enum IntegrationState { Idle, Running, Suspended }
        public enum GridSaveCmd { Update, PurgeSelection, PurgeAll }

        private readonly Text2GoLocalServer mServer;
        private readonly FilteredListModel<PronCheckEntry> mList;
        private readonly PronunciationGrid mGrid;
        private readonly PronunciationCheckerWithCancel mChecker;
        private int mFirstIndex;

        public WordListIntegrator(Text2GoLocalServer server, FilteredListModel<PronCheckEntry> list, PronunciationGrid grid)
        {
            mServer = server;
            mList = list;
            mGrid = grid;
            mChecker = new PronunciationCheckerWithCancel(server, grid);
            mChecker.SetDelay(server.SettingsUpdater.InterwordPause);
        }

        public IntegrationState GetState()
        {
            switch (mChecker.GetState())
            {
                case CheckerState.Running: return IntegrationState.Running;
                case CheckerState.Paused: return IntegrationState.Suspended;
                default: return IntegrationState.Idle;
            }
        }

        public void Start()
        {
            List<int> rows = new List<int>();
            for (int index = mFirstIndex; index < mList.Count; index++)
                rows.Add(mGrid.FixedRows + index);
            mChecker.ResumeChecking(rows.ToArray(), null, PronunciationCheckerWithCancel.PronCheckPositionReference.Beginning);
        }

        public void Resume()
        {
            mChecker.Resume();
        }

        public void Reset(int firstIndex)
        {
            mChecker.Close();
            mFirstIndex = firstIndex;
        }

        public void CancelEditing()
        {
            Position active = mGrid.Selection.ActivePosition;
            if (!active.IsEmpty())
            {
                CellContext context = new CellContext(mGrid, active);
                if (context.IsEditing())
                    context.EndEdit(false);
            }
            if (mChecker.GetState() == CheckerState.Running)
                mChecker.Pause();
        }

        /// <summary>
        /// rows are grid rows, header rows included; PurgeAll ignores them.
        /// </summary>
        public void Save(int[] rows, string voice, GridSaveCmd cmd)
        {
            List<PronCheckEntry> entries = new List<PronCheckEntry>();
            if (cmd == GridSaveCmd.PurgeAll)
                entries.AddRange(mList);
            else
                foreach (int row in rows)
                    if (row >= mGrid.FixedRows && row - mGrid.FixedRows < mList.Count)
                        entries.Add(mList[row - mGrid.FixedRows]);

            List<string> goodWords = new List<string>();
            List<string> notGoodWords = new List<string>();
            List<PronEntry> added = new List<PronEntry>();
            List<PronEntry> removed = new List<PronEntry>();
            List<PronEntry> updated = new List<PronEntry>();
            List<PronEntry> updatedOriginals = new List<PronEntry>();
            List<PronCheckEntry> changed = new List<PronCheckEntry>();
            foreach (PronCheckEntry entry in entries)
            {
                if ((entry.Correction != null && !entry.Correction.IsEditable)
                    || (entry.OriginalCorrection != null && !entry.OriginalCorrection.IsEditable)
                    || (cmd == GridSaveCmd.Update && !entry.IsModified))
                    continue;

                if (cmd != GridSaveCmd.Update)
                {
                    if (entry.State == PronCheckState.CorrectPron)
                        notGoodWords.Add(entry.OriginalWord);
                    else if (entry.State == PronCheckState.CorrectedPron && entry.OriginalCorrection != null)
                        removed.Add(entry.OriginalCorrection);
                    else
                        continue;
                    entry.State = PronCheckState.CorrectlySpelt;
                    entry.NewState = PronNewState.Unchecked;
                    entry.Correction = null;
                    entry.OriginalCorrection = null;
                }
                else if (entry.NewState == PronNewState.Correct && entry.State != PronCheckState.CorrectPron)
                {
                    goodWords.Add(entry.OriginalWord);
                    if (entry.State == PronCheckState.CorrectedPron && entry.OriginalCorrection != null)
                        removed.Add(entry.OriginalCorrection);
                    entry.State = PronCheckState.CorrectPron;
                }
                else if (entry.NewState == PronNewState.Incorrect && entry.Correction != null)
                {
                    if (entry.State == PronCheckState.CorrectedPron && entry.OriginalCorrection != null)
                    {
                        updated.Add(entry.Correction);
                        updatedOriginals.Add(entry.OriginalCorrection);
                    }
                    else
                        added.Add(entry.Correction);
                    if (entry.State == PronCheckState.CorrectPron)
                        notGoodWords.Add(entry.OriginalWord);
                    entry.State = PronCheckState.CorrectedPron;
                    entry.ResetCorrectionChanges();
                }
                else
                    continue;
                changed.Add(entry);
            }
            if (changed.Count == 0)
                return;

            PronServer pronServer = mServer.GetLanguageTransformsForVoice(voice ?? mServer.CurrentVoiceName).PronunciationServer;
            if (added.Count + removed.Count + updated.Count > 0)
                pronServer.UpdatePronEntries(added, removed, updated, updatedOriginals);
            if (goodWords.Count + notGoodWords.Count > 0)
                pronServer.UpdateCorrectWordList(goodWords, notGoodWords);
            mList.NotifyItemsChanged(changed);
        }
    }
}
