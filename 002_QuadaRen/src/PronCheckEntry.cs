/*
 * Holds one word's entry in a pronunciation check: the word and how often it occurs, the user's
 * correction with a baseline copy of it, suggested alternatives, and both the state the checker
 * assigned and the verdict the user sets. IsModified compares these to tell whether the user
 * changed anything, and ResetCorrectionChanges moves the baseline.
 */
using System.Collections.Generic;

using Text2GoServerLib.TextTransform;

namespace QuadaRen
{
    public class PronCheckEntry
    {
        public PronCheckEntry(PronCheckState state, string originalWord, int count)
            : this(state, originalWord, count, null /*correction*/, null /*suggestions*/)
        {
        }
        public PronCheckEntry(PronCheckState state, string originalWord, int count, List<string> suggestions)
            : this(state, originalWord, count, null /*correction*/, suggestions)
        {
        }
        /// <summary>
        /// The other constructors pass null for the missing correction and suggestions. The
        /// starting verdict follows the checker's state: CorrectedPron starts as Incorrect,
        /// CorrectPron as Correct, and anything else as Unchecked. As a result, a fresh entry in
        /// the New, Misspelt, CorrectlySpelt or CorrectPron state reports IsModified as false.
        /// </summary>
        public PronCheckEntry(PronCheckState state, string originalWord, int count, PronEntry correction, List<string> suggestions)
        {
            this.state = state;
            this.originalWord = originalWord;
            this.count = count;
            this.correction = correction;
            // The baseline is a separate PronEntry built from the correction rather than the same
            // reference, so IsModified can compare later edits against it; a null correction
            // leaves the baseline null.
            this.originalCorrection = this.correction != null ? new PronEntry(this.correction) : null;
            this.suggestions = suggestions;

            this.newState = PronNewState.Unchecked;
            if (this.state == PronCheckState.CorrectedPron)
                this.newState = PronNewState.Incorrect;
            else if (this.state == PronCheckState.CorrectPron)
                this.newState = PronNewState.Correct;
        }

        //
        // Properties
        //

        public bool IsModified
        {
            get 
            {
                // There are three cases, by checker state. For new or spelling-flagged words, a
                // change means the user marked the word Correct, or marked it Incorrect and
                // supplied a correction. For CorrectedPron, a change is a correction no longer
                // equivalent to the baseline, or any verdict other than Incorrect. For
                // CorrectPron, a change is any verdict other than Correct; for example, a
                // CorrectPron word set to Unchecked reports true. Any other state never counts as
                // modified.
                return ((this.State == PronCheckState.New) || (this.State == PronCheckState.Misspelt) || (this.State == PronCheckState.CorrectlySpelt))
                ? ((this.NewState == PronNewState.Incorrect) && (this.Correction != null)) || (this.NewState == PronNewState.Correct)
                : ((this.State == PronCheckState.CorrectedPron)
                ? ((this.Correction != null) && (!this.Correction.IsEquivalent(this.OriginalCorrection))) || (this.NewState != PronNewState.Incorrect)
                : ((this.State == PronCheckState.CorrectPron)
                ? (this.NewState != PronNewState.Correct)
                : false));
            }
        }

        public string OriginalWord
        {
            get { return this.originalWord; }
            set { this.originalWord = value;  }
        }

        public int Count
        {
            get { return this.count; }
        }

        public PronEntry Correction
        {
            get { return this.correction; }
            set { this.correction = value; }
        }

        public PronEntry OriginalCorrection
        {
            get { return this.originalCorrection; }
            set { this.originalCorrection = value;  }
        }

        public List<string> Suggestions
        {
            get { return this.suggestions; }
            set { this.suggestions = value; }
        }

        public PronCheckState State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        public PronNewState NewState
        {
            get { return this.newState; }
            set { this.newState = value; }
        }

        public bool IsCompoundWord
        {
            get { return this.isCompoundWord; }
            set { this.isCompoundWord = value;  }
        }

        //
        // Methods
        //

        public void ResetCorrectionChanges()
        {
            // After this call, the current correction of a CorrectedPron entry no longer counts as
            // a change.
            this.originalCorrection = new PronEntry(this.correction);
        }


        //
        // Private Data Members
        //
        private string originalWord;
        private int count;
        private PronEntry correction;
        private PronEntry originalCorrection;
        private List<string> suggestions;
        private PronCheckState state;
        private PronNewState newState;
        private bool isCompoundWord;
    }
}
