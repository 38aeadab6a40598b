/*
 * Sorts the words of documents for a pronunciation check and keeps the correct-word lists and
 * dictionary edits it relies on. checkPronunciation and FindCompoundWords start a worker delegate
 * in the background and return at once. The worker steps State forward and counts the documents'
 * words. It splits them into words found in the correct-word table, words found in the
 * pronunciation lookup table and the rest, and sends the rest to GoogleSpell in batches to split
 * them into correctly spelt and misspelt words. The compound-word search reuses those two lists.
 * Callers read the lists after PronServerStateChanged reports completion, and cancel sets a flag
 * the worker polls.
 */
namespace Text2GoServerLib.TextTransform
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Net;
	using System.Runtime.CompilerServices;
	using System.Text;

	using Text2GoLib;
	using Text2GoServerLib.TextTransform.Sharing;

    /// <summary>
    /// Public methods marked Synchronized lock on this instance, as do the two completion
    /// callbacks, so only one of them runs at a time. The background workers run without that lock
    /// and fill the result lists directly, but every State change they make takes the lock through
    /// the Synchronized setter.
    /// </summary>
    public class PronServer : ServerObject {

        // events
        public event EventHandler PronServerStateChanged;


        // constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PronServer(LanguageTransforms language, string dictionaryPathname) {
            this.m_currentLanguage = language;
            this.m_pronDictionaryLibrary = m_currentLanguage.PronDictionaryLibraries;
            this.m_dictionaryPathname = dictionaryPathname;
            // The two worker delegates are created once and reused by every checkPronunciation and
            // FindCompoundWords call through BeginInvoke.
            this.m_asyncCheckPronunciationDelegate = new CheckWorker(this.doCheckPronunciation);
            this.m_asyncFindCompoundWordsDelegate = new CompoundWordWorker(this.doFindCompoundWords);
        }


        // properties
        public PronServerState State {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_currentState; }

            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set {
                // Setting the same value again raises no event, so listeners hear of each state
                // once per change; a worker setting state waits for any running Synchronized call
                // to release the lock.
                if (value != this.m_currentState) {
                    m_currentState = value;

                    this.onStateChanged();
                }
            }
        }

        /// <summary>
        /// Returns the very list object passed to the last checkPronunciation call.
        /// </summary>
        public List<Text2GoDoc> DocsToCheck {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_docsToCheck; }
        }

        /// <summary>
        /// Filled by the worker with words found in the correct-word table and their occurrence
        /// counts, or in the no-document mode with every table key and count 0.
        /// </summary>
        public List<KeyValuePair<string, int>> CorrectWordList {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_correctWordList; }
        }

        /// <summary>
        /// Words matched in the pronunciation lookup table with their counts, or in the no-document
        /// mode every entry of the enabled or filtered dictionaries with count 0.
        /// </summary>
        public List<KeyValuePair<PronEntry, int>> CorrectedWordList {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_correctedWordList; }
        }

        /// <summary>
        /// Words the spell checker returned no correction for, with their counts.
        /// </summary>
        public List<KeyValuePair<string, int>> CorrectlySpeltWordList {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_correctlySpeltWordList; }
        }

        /// <summary>
        /// Words the spell checker corrected, or every word of a batch whose request failed with a
        /// WebException.
        /// </summary>
        public List<MisspeltWord> MisspeltWordList {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_misspeltWordList; }
        }

        public List<TextTransformCollection> TransformCollections {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_pronDictionaryLibrary.TransformCollections; }
        }

        public bool HaveLookedForCompoundWords {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_haveLookedForCompoundWords; }
        }

        /// <summary>
        /// Each pair holds a joined compound word and the length of its first part, so "notebook"
        /// split after four letters is stored as ("notebook", 4).
        /// </summary>
        public List<KeyValuePair<string, int>> CompoundWords {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_compoundWords; }
        }

        /// <summary>
        /// Counts the lookup table, which after LoadCorrectWordList holds the private list, applied
        /// changes and the shared list together.
        /// </summary>
        public int TotalCorrectWordCount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.m_correctWordLookupTable.Count; }
        }


        // methods
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void checkPronunciation(List<Text2GoDoc> documents, string dictionaryFilter) {
            // Resetting to Idle first means a previous Complete or Cancelled is reported as a
            // change again when the new run reaches it.
            this.State = PronServerState.Idle;

            // Clearing the flag lets a new run start after a cancelled one; the worker polls it
            // between steps.
            this.m_cancelRequested = false;

            this.m_docsToCheck = documents;

            // The filter is read only in the no-document mode, when documents is empty.
            this.m_dictionaryFilter = dictionaryFilter;

            // BeginInvoke runs doCheckPronunciation on a thread-pool thread and returns at once;
            // onCheckPronunciationComplete runs when it finishes and sets State to Complete.
            this.m_asyncCheckPronunciationDelegate.BeginInvoke(this.onCheckPronunciationComplete, null);
        }


        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void cancel() {
            // The comparison relies on the numeric order of PronServerState: only states strictly
            // between Idle and Complete count as running, so a cancel before a run starts or after
            // it ends is ignored.
            if (this.State > PronServerState.Idle && this.State < PronServerState.Complete)
                this.m_cancelRequested = true;
        }


        /// <summary>
        /// Gets the list of TextTransform Collections authored by the current user.
        /// </summary>
        /// <returns>the list of TextTransform Collections.</returns>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public List<TextTransformCollection> GetTransformCollectionsByAuthor(bool isSystem) {
            return this.m_pronDictionaryLibrary.GetTransformCollectionsByAuthor(isSystem);
        }


        /// <summary>
        /// Gets the default User dictionary for the currently log on user (or creates it)
        /// </summary>
        /// <returns>The Text Transform Collection object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public TextTransformCollection EnsureDefaultUserDictionaryExists(string id) {
            return this.m_pronDictionaryLibrary.EnsureDefaultUserCollectionExists(id);
        }


        // File formats for correct word list and change lists
        //Correct Word List: flat file with each word on a line
        //Correct Word Change List: flat file, each change on a line preceded by "+" for an added correct word and "*" for a removed correct word.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCorrectWordList(List<string> correctWords, List<string> incorrectWords) {
            lock (this.m_workerLock) lock (this) {
            // The change list is kept sorted by lower-case word so BinarySearch with CompareFirst,
            // which compares the keys, finds an existing change for the same word.
            IComparer<KeyValuePair<string, bool>> comparer = new CompareFirst<string, bool>();

            // Add words
            foreach (string word in correctWords) {
                // Add to change list
                KeyValuePair<string, bool> changeKvp = new KeyValuePair<string, bool>(word.ToLower(), true);
                // always add these lower case ("filter")
                int index = this.m_correctWordChangeList.BinarySearch(changeKvp, comparer);
                // A word not yet in the change list is inserted at the complement of the index
                // BinarySearch returns, keeping the order. A pending removal of the same word is
                // cancelled by the add and dropped, while a pending addition is left as is.
                // Example: with ("colour", false) queued, adding "Colour" removes that entry and
                // stores "Colour" under the key "colour".
                if (index < 0)
                    this.m_correctWordChangeList.Insert(~index, changeKvp);
                else if (this.m_correctWordChangeList[index].Value == false)
                    this.m_correctWordChangeList.RemoveAt(index);

                // Add to correct word lookup, preserving original case
                this.m_correctWordLookupTable[word.ToLower()] = word;
            }

            // Remove words
            foreach (string word in incorrectWords) {
                // Add to change list in lower case
                KeyValuePair<string, bool> changeKvp = new KeyValuePair<string, bool>(word.ToLower(), false);
                // Mirror of the add loop: a pending addition for the same word cancels out and is
                // removed, otherwise a removal is queued.
                int index = this.m_correctWordChangeList.BinarySearch(changeKvp, comparer);
                if (index < 0)
                    this.m_correctWordChangeList.Insert(~index, changeKvp);
                else if (this.m_correctWordChangeList[index].Value == true)
                    this.m_correctWordChangeList.RemoveAt(index);

                // Remove from correct word lookup, case insensitive
                this.m_correctWordLookupTable.Remove(word.ToLower());
            }

            // The change list file is rewritten after every call, and deleted if the adds and
            // removals cancelled to nothing; the main correct-word list file is not written here.
            saveCorrectWordChangeList(this.m_correctWordChangeList, GetCorrectWordChangeListPathname());
            }
        }


        // Pronunciation Entry routines.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdatePronEntries(List<PronEntry> addedEntries, List<PronEntry> removedEntries, List<PronEntry> updatedEntries, List<PronEntry> originalUpdatedEntries) {
            lock (this.m_workerLock) lock (this) {
            // Changes are logged before the collections' entry lists are edited.
            this.scanAndLogChanges(addedEntries, removedEntries, updatedEntries, originalUpdatedEntries);

            bool conditionalsInvolved = false;

            // Update the entry collection's dirty flag and add/remove entries
            foreach (PronEntry addedEntry in addedEntries) {
                // Marking the parent collection modified is what selects it for saving below; each
                // entry goes to its own collection, so one call can touch several.
                addedEntry.ParentCollection.IsModified = true;
                addedEntry.ParentCollection.Entries.Add(addedEntry);

                if (addedEntry.IsConditionalEntry) conditionalsInvolved = true;
            }

            foreach (PronEntry removedEntry in removedEntries) {
                removedEntry.ParentCollection.IsModified = true;
                removedEntry.ParentCollection.Entries.Remove(removedEntry);

                if (removedEntry.IsConditionalEntry) conditionalsInvolved = true;
            }

            // Updated entries are already in their collection, so only the dirty flag is set.
            foreach (PronEntry updatedEntry in updatedEntries) {
                updatedEntry.ParentCollection.IsModified = true;

                if (updatedEntry.IsConditionalEntry) conditionalsInvolved = true;
            }

            // Save the dirty collections.
            foreach (TextTransformCollection collection in this.m_pronDictionaryLibrary.TransformCollections)
                if (collection.IsModified)
                    this.m_pronDictionaryLibrary.saveTransformCollection(collection, this.m_pronDictionaryLibrary.GetTransformCollectionPathname(collection));

            // Update the lookup table
            this.m_pronDictionaryLibrary.RemoveEntriesFromLookupTable(removedEntries);
            // Updated entries are taken out and put back so the lookup table reflects their
            // current values; all removals run before any additions.
            this.m_pronDictionaryLibrary.RemoveEntriesFromLookupTable(updatedEntries);

            this.m_pronDictionaryLibrary.AddEntriesToLookupTable(updatedEntries);
            this.m_pronDictionaryLibrary.AddEntriesToLookupTable(addedEntries);

            // Reload the conditional pronunciation list if any added, removed or updated entries are conditional
            if (conditionalsInvolved) this.m_pronDictionaryLibrary.filterTextTransformsByCurrentVoice();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void FindCompoundWords() {
            // As in checkPronunciation, state and cancel flag are reset first; the search reads
            // the correctly spelt and misspelt lists left by the last pronunciation check, so it
            // finds nothing before one has run.
            this.State = PronServerState.Idle;

            this.m_cancelRequested = false;

            this.m_asyncFindCompoundWordsDelegate.BeginInvoke(this.onFindCompoundWordsComplete, null);
        }


        /// <summary>
        /// All three list files live in the dictionary folder given to the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCorrectWordChangeListPathname() { return Path.Combine(this.m_dictionaryPathname, "CorrectWordChangeList.txt"); }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCorrectWordListPathname() { return Path.Combine(this.m_dictionaryPathname, "CorrectWordList.txt"); }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSharedCorrectWordListPathname() { return Path.Combine(this.m_dictionaryPathname, "SharedCorrectWordList.txt"); }


        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void UploadCollections() {
            // A new manager is created per call and given the current language.
            AdminUploadManager m = new AdminUploadManager();
            m.UploadAll(this.m_currentLanguage);
        }


        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void MergeLocalContributions(string changeLogFilename) {
            AdminDownloadAndMergeManager m = new AdminDownloadAndMergeManager();
            m.MergeLocalDictionaryChanges(this.m_currentLanguage, changeLogFilename);
        }


        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void DownloadAndMergeContributions() {
            AdminDownloadAndMergeManager m = new AdminDownloadAndMergeManager();
            m.DownloadAndMerge(this.m_currentLanguage);
        }


        /// <summary>
        /// Applies a contributed change file to the shared correct-word list and returns how many
        /// of its changes took effect. It works only on local tables, so the in-memory correct-word
        /// table is unchanged until LoadCorrectWordList runs again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int AddContributionsToSharedCorrectWordList(string destPathname) {
            Dictionary<string, string> correctWordLookup = new Dictionary<string, string>();
            List<KeyValuePair<string, bool>> changeList = new List<KeyValuePair<string, bool>>();

            this.loadCorrectWordLookupTable(correctWordLookup, GetSharedCorrectWordListPathname());
            // Passing false leaves the contributed file as it is even when some of its lines were
            // skipped.
            this.loadCorrectWordChangeList(correctWordLookup, changeList, destPathname, false);
            saveCorrectWordLookupTable(correctWordLookup, GetSharedCorrectWordListPathname());

            // Only applied lines count: a '+' for a word already in the shared list or a '*' for
            // one not in it adds nothing.
            return changeList.Count;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadCorrectWordList() {
            // Both the table and the pending change list are cleared first, so a reload starts
            // from the files rather than merging twice.
            this.m_correctWordLookupTable.Clear();
            this.m_correctWordChangeList.Clear();

            try {
                // Load correct word list lookup table (these are case sensitive and as entered by the user)
                this.loadCorrectWordLookupTable(this.m_correctWordLookupTable, GetCorrectWordListPathname());

                // If super user, apply changes to the main correct word lookup table and delete the change list.
                if (RegistryUtilities.IsSuperUser) {
                    // The change file is folded into the main table here, and the applied changes
                    // are kept in the change list.
                    this.loadCorrectWordChangeList(this.m_correctWordLookupTable, this.m_correctWordChangeList, GetCorrectWordChangeListPathname(), true);

                    // Both files are rewritten only when at least one change applied.
                    if (this.m_correctWordChangeList.Count > 0) {
                        saveCorrectWordLookupTable(this.m_correctWordLookupTable, GetCorrectWordListPathname());
                        saveCorrectWordChangeList(this.m_correctWordChangeList, GetCorrectWordChangeListPathname());
                    }
                }

                // Load shared correct word lookup table 
                this.loadCorrectWordLookupTable(this.m_correctWordLookupTable, GetSharedCorrectWordListPathname());
                // The pending change file is applied on top of the merged table for every user,
                // refilling m_correctWordChangeList with the changes that still take effect.
                this.loadCorrectWordChangeList(this.m_correctWordLookupTable, this.m_correctWordChangeList, GetCorrectWordChangeListPathname(), true);
            }
            catch (Exception ex) {
                // A failure is logged and leaves the table holding whatever loaded before it.
                EventLogUtilities.logException(EventLogSource.ServerService, ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void removeEventHandlersForTarget(object target) {
            // Drops any PronServerStateChanged handler that belongs to the given target, through
            // the ServerObject helper.
            ServerObject.removeTargetEventHandler(ref this.PronServerStateChanged, target);
        }


		/// <summary>
		/// Shared signature of the two background workers, which take no arguments and read their
		/// input from fields.
		/// </summary>
		private delegate void CheckWorker();

		private delegate void CompoundWordWorker();

		// private methods
		// Determines if a new pronunciation was added, old one was removed, or update
		// with original entries
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void scanAndLogChanges(List<PronEntry> addedEntries, List<PronEntry> removedEntries, List<PronEntry> updatedEntries, List<PronEntry> originalUpdatedEntries) {
			// local variables
			List<PronEntryChange> list = new List<PronEntryChange>(addedEntries.Count + removedEntries.Count + updatedEntries.Count);

			// Every removal is queued as a change with no new entry, so while additions are
			// matched below, the list holds only removals and each OldEntry is set.
			if (removedEntries.Count > 0) {
				foreach (PronEntry pe in removedEntries)
					list.Add(new PronEntryChange(pe, null));
			}
			if (addedEntries.Count > 0) {
				// If a removed word is added again and differs only in its pronunciation,
				// neither the removal nor the addition is logged.

				List<PronEntryChange> addedChanges = new List<PronEntryChange>(addedEntries.Count);
				foreach (PronEntry pe in addedEntries) {
					bool isUpdate = false;
					// Each added entry is compared with queued removals of the same OriginalWord.
					// When GetFieldDifferences reports the value 256, that removal is dropped and
					// the addition skipped, so the pair leaves no log entry. Only the first such
					// removal is taken.
					for (int i = 0; i < list.Count; i++) {
						PronEntry oldPe = list[i].OldEntry;
						if (oldPe.OriginalWord == pe.OriginalWord) {
							int type = 0;
							pe.GetFieldDifferences(oldPe, ref type);
							if (type == 256) {
								list.RemoveAt(i);
								isUpdate = true;
								break;
							}
						}
					}

					// Additions are gathered apart and appended after matching, so they are never
					// compared with each other.
					if (!isUpdate) addedChanges.Add(new PronEntryChange(null, pe));
				}

				if (addedChanges.Count > 0) list.AddRange(addedChanges);
			}
			if (updatedEntries.Count > 0) {
				// Updates are paired by index, so originalUpdatedEntries[i] must be the earlier
				// copy of updatedEntries[i] and both lists must line up in length and order.
				for (int i = 0; i < originalUpdatedEntries.Count; i++)
					list.Add(new PronEntryChange(originalUpdatedEntries[i], updatedEntries[i]));
			}

			// The library is called only when at least one change remains.
			if (list.Count > 0) this.m_pronDictionaryLibrary.LogChangedEntries(list);
		}


		// Checks a list of incorrect words against Google's List
		[MethodImpl(MethodImplOptions.NoInlining)]
		private GoogleSpell.SpellResult googleSpellCheck(List<string> wordList, int startIndex, int count) {
			// Candidates are sent as one text with a newline after each, so correction offsets
			// point into that text and the caller tracks positions by adding each word's length
			// plus one.
			int stopIndex = startIndex + count;

			StringBuilder wordsBuffer = new StringBuilder();
			for (int i = startIndex; i < stopIndex; i++) {
				wordsBuffer.Append(wordList[i]);
				wordsBuffer.Append("\n");
			}
			string words = wordsBuffer.ToString();

			try {
				GoogleSpell.SpellRequest spellRequest = new GoogleSpell.SpellRequest(words, true, true, false);
				// A WebException turns into a null result, which the caller treats as a batch with
				// no findings; other exceptions reach the worker's completion callback.
				return GoogleSpell.SpellCheck.Check(spellRequest, this.m_currentLanguage.LanguageCultureInfo);
			}
			catch (WebException) { }

			return null;
		}

		/// <summary>
		/// Appends every split of the word into two parts of at least three letters as consecutive
		/// pairs. A 6-letter word gives maxIndex 3 and one pair; "notebook" gives i = 3, 4, 5:
		/// "not"/"ebook", "note"/"book", "noteb"/"ook". Callers rely on each split taking exactly
		/// two slots.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void checkForSpeltWordsWithExtraSpaces(List<string> candidateWords, string word) { 
			// Split the word into two parts, each at least 3 letters long.
			int minLength = 3;
			int length = word.Length;
			int maxIndex = length - minLength;

			for (int i = minLength; i <= maxIndex; i++) { 
				candidateWords.Add(word.Substring(0, i)); 
				candidateWords.Add(word.Substring(i)); 
			} 
		} 


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void onStateChanged() {
            // The null check skips the async dispatch when nobody listens.
            if (this.PronServerStateChanged != null)
                this.fireAsyncEvent(this.PronServerStateChanged, new object[] { this, EventArgs.Empty });
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doFindCompoundWords() {
            // Only words the spell check handled are searched; words already known correct or
            // found in the pronunciation dictionary are not.
            this.State = PronServerState.FindingCompoundWords;

            this.m_compoundWords.Clear();

            List<string> compoundWordCandidates = new List<string>();

            // Words under 6 letters cannot give two parts of at least three letters each; the
            // 60-letter cap bounds how many pairs one word adds.
            int minLength = 6;
            int maxLength = 60;
            foreach (KeyValuePair<string, int> kvp in this.m_correctlySpeltWordList)
                if (kvp.Key.Length >= minLength && kvp.Key.Length <= maxLength)
                    this.checkForSpeltWordsWithExtraSpaces(compoundWordCandidates, kvp.Key);

            foreach (MisspeltWord misspeltWord in this.m_misspeltWordList)
                if (misspeltWord.OriginalWord.Length >= minLength && misspeltWord.OriginalWord.Length <= maxLength)
                    this.checkForSpeltWordsWithExtraSpaces(compoundWordCandidates, misspeltWord.OriginalWord);

            // Candidates go out in batches of up to 100 strings, that is 50 pairs, and each pass
            // advances start by the number sent.
            int start = 0;
            while (start < compoundWordCandidates.Count && !this.m_cancelRequested) {
                int spellCheckCount = Math.Min(100, compoundWordCandidates.Count - start);

                // A full batch is trimmed at a word boundary so all splits of one word go in the
                // same request. The count first drops to 98, leaving the pair at 98 and 99 out,
                // then steps back two at a time while the preceding pair joins to the same word.
                // Example: if the pairs at 94 and 96 join to the same word as 98, the loop reaches
                // 92, adds 2 back and sends 94 strings; the next batch starts with all splits of
                // that word.
                if (spellCheckCount == 100) {
                    // Don't split up compound words between successive spell checks or we'll never find them.
                    spellCheckCount -= 2;
                    string curCompoundWord = compoundWordCandidates[start + spellCheckCount] + compoundWordCandidates[start + spellCheckCount + 1];

                    while (spellCheckCount > 0) {
                        spellCheckCount -= 2;

                        string prevCompoundWord = compoundWordCandidates[start + spellCheckCount] + compoundWordCandidates[start + spellCheckCount + 1];
                        if (prevCompoundWord != curCompoundWord) {
                            // Skip back up to the beginning of that next "word".
                            spellCheckCount += 2;
                            break;
                        }
                    }

                    if (spellCheckCount == 0)
                        spellCheckCount = 100;
                }

                // A null result skips the batch, so its pairs are never reported, but start still
                // advances past them.
                GoogleSpell.SpellResult spellResult = this.googleSpellCheck(compoundWordCandidates, start, spellCheckCount);

                if (spellResult != null) {
                    int curPosition = 0;
                    int curCorrection = 0;
                    // Positions are tracked through the sent text: each part's start is compared
                    // with the next correction offset, taken in order, and a pair counts as a
                    // compound only when neither part was corrected. Example: "note" and "book"
                    // sent as two lines start at 0 and 5; a correction at 5 marks "book" and drops
                    // that pair.
                    for (int i = start; i < start + spellCheckCount; i += 2) {
                        bool identified = true;
                        while (curCorrection < spellResult.Corrections.Length && spellResult.Corrections[curCorrection].Offset < curPosition)
                            curCorrection++;

                        if (curCorrection < spellResult.Corrections.Length) {
                            if (curPosition == spellResult.Corrections[curCorrection].Offset) {
                                identified = false;
                                curCorrection++;
                            }
                            curPosition += compoundWordCandidates[i].Length + 1;

                            if (curCorrection < spellResult.Corrections.Length && curPosition == spellResult.Corrections[curCorrection].Offset) {
                                curCorrection++;
                                identified = false;
                            }
                        }

                        curPosition += compoundWordCandidates[i + 1].Length + 1;

                        // The stored int is the first part's length, which is the split point
                        // inside the joined word.
                        if (identified)
                            this.m_compoundWords.Add(
                                new KeyValuePair<string, int>(compoundWordCandidates[i] + compoundWordCandidates[i + 1], compoundWordCandidates[i].Length)
                            );
                    }
                }

                start += spellCheckCount;
            }

            if (!this.m_cancelRequested)
                this.m_haveLookedForCompoundWords = true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void onFindCompoundWordsComplete(IAsyncResult asyncResult) {
            // EndInvoke rethrows any exception the worker threw; it is logged and State still
            // becomes Complete, so listeners are always told the search ended.
            lock (this) {
                try {
                    this.m_asyncFindCompoundWordsDelegate.EndInvoke(asyncResult);
                }
                catch (Exception ex) {
                    EventLogUtilities.logException(EventLogSource.ServerService, ex);
                }
            }

            this.State = PronServerState.Complete;
        }


        /// <summary>
        /// Parses text to fill a word list, which is in turn used to create a correct
        /// word list and a misspelt word list, which is in turn checked against a
        /// pronunciation dictionary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doCheckPronunciation() {
            lock (this.m_workerLock) {
            // Initialize variables
            this.m_wordList.Clear();
            this.m_correctWordList.Clear();
            this.m_correctedWordList.Clear();
            this.m_correctlySpeltWordList.Clear();
            this.m_misspeltWordList.Clear();
            this.m_incorrectWordList.Clear();
            this.m_haveLookedForCompoundWords = false;

            // The correct-word table is loaded on the first run; if loading leaves it empty, it is
            // read again on every run.
            if (this.m_correctWordLookupTable.Count == 0)
                this.LoadCorrectWordList();

            // With documents, the words come from their text; with an empty document list the run
            // instead lists every correct word and every enabled or filtered dictionary entry.
            if (this.m_docsToCheck.Count > 0) {
                // 1. If we're checking against an actual document, read through all the words in the
                // specified documents, otherwise we have a partial add/update.
                if (!this.m_cancelRequested)
                    this.CreateWordList();

                // 2. All words in the correct word list or pending list are "correct". 
                // All others are "incorrect".
                if (!this.m_cancelRequested)
                    this.CreateWordListCorrectAndIncorrect();

                // Dictionary matching runs before CreateWordListComplete is signalled, so
                // listeners then find the correct and corrected lists filled; spell checking
                // follows in the same run.
                if (!this.m_cancelRequested) {
                    this.doProcessMisspeltWords();
                    this.State = PronServerState.CreateWordListComplete;
                }

                // 3. Check all incorrect words with Google's Spell-Checker
                if (!this.m_cancelRequested)
                    this.doSpellCheckWordList();
            }
            else { // We're just doing partial add/delete
                if (!this.m_cancelRequested)
                    this.CreateWordListCorrectCombineAndSort();
                if (!this.m_cancelRequested)
                    this.CheckCustomDictAndSort();
                // This branch sets Complete itself; the completion callback sets it again, which
                // raises no second event.
                this.State = PronServerState.Complete;
            }

            // A cancel requested during any step is reported as Cancelled here;
            // onCheckPronunciationComplete then sets Complete after it.
            if (this.m_cancelRequested)
                onCancelCheckPronunciationComplete();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void onCheckPronunciationComplete(IAsyncResult asyncResult) {
            lock (this) {
                try {
                    this.m_asyncCheckPronunciationDelegate.EndInvoke(asyncResult);
                }
                catch (Exception ex) {
                    EventLogUtilities.logException(EventLogSource.ServerService, ex);
                }
            }

            this.State = PronServerState.Complete;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void onCancelCheckPronunciationComplete() {
            this.m_cancelRequested = false;

            this.State = PronServerState.Cancelled;
        }


        // Parse docs into a word list, ignores case for now.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateWordList() {
            this.State = PronServerState.CreatingWordList;

            // Store word list, keep track of count in case a word is repeated.
            foreach (Text2GoDoc doc in this.m_docsToCheck) {
                bool bDocFreed = false;

                // Document text is loaded on demand and unloaded afterwards only when
                // deserializeData said so, leaving documents that were already loaded as they
                // were.
                if (doc.DoesDataNeedToBeLoaded)
                    bDocFreed = doc.deserializeData();

                // The text passes through the language's cleanup, with the voice name or null when
                // the document has no voice, before words are taken from it.
                this.parseTextIntoWordList(this.m_currentLanguage.PerformTextCleanup(doc.Voice != null ?  doc.Voice.Name : null, doc.LocationUrl, doc.Text, false));

                if (bDocFreed)
                    doc.unloadData();

                // Cancel is checked after each document; the parser also polls the flag, so a
                // large document stops partway.
                if (this.m_cancelRequested) return;
            }
        }

        // Parse text into a word list, ignoring single letters.
        // Words with capitals are dropped if a lower case version exists.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void parseTextIntoWordList(string text) {
            // Words are runs of letters, so digits and punctuation split words and never enter the
            // table.
            int i = 0;
            int n = text.Length;
            while (!this.m_cancelRequested) {
                // Skip any non-letters.
                while (i < n && !Char.IsLetter(text[i])) i++;

                if (i == n) break;  // We're at end already.

                // Found a letter, so it's a new word.
                int start = i;
                // An apostrophe joins the word only when a letter other than s follows and the
                // previous character is not another apostrophe: "don't" stays whole, "John's"
                // gives "John" and a lone "s", and a trailing apostrophe ends the word.
                while (i < n &&
                    (
                        Char.IsLetter(text[i]) ||

                        // A single quote is fair game if it is within the word
                        // But do NOT read "'s" as part of the word
                        (text[i] == '\'' && text[i - 1] != '\'' && i < n - 1 && Char.IsLetter(text[i + 1]) && Char.ToLower(text[i + 1]) != 's')
                        )
                    ) i++;

                int length = i - start;

                // One-letter words such as that "s" are dropped; the table counts by exact
                // spelling, so "The" and "the" are counted apart.
                if (length > 1) {
                    string str = text.Substring(start, length);
                    int count = 0;
                    m_wordList.TryGetValue(str, out count);
                    m_wordList[str] = count + 1;
                }
            }

            // Remove any words with capitals if a lower case version exists (ie HEXT vs HExT vs Hext)
            List<string> keysForWordsWithCapsToRemove = new List<string>();
            // A word with capitals is dropped only when its fully lower-case form was also seen:
            // with "Hext", "HEXT" and "hext" both capitalized forms go and their counts are not
            // added to "hext"; with only "Hext" and "HEXT", both stay.
            foreach (KeyValuePair<string, int> kvp in this.m_wordList) {
                string keyToCheck = kvp.Key.ToLower();

                if (keyToCheck != kvp.Key && this.m_wordList.ContainsKey(keyToCheck))
                    keysForWordsWithCapsToRemove.Add(kvp.Key);
            }

            // Removal waits until enumeration ends, since changing a Dictionary while enumerating
            // it throws.
            if (keysForWordsWithCapsToRemove.Count > 0) {
                foreach (string keyForWordsWithCapsToRemove in keysForWordsWithCapsToRemove)
                    this.m_wordList.Remove(keyForWordsWithCapsToRemove);
            }
        }

        // Go through word list and check each word's correctness
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateWordListCorrectAndIncorrect() {
            // Each word goes to exactly one list with its original case and count; the lookup
            // lower-cases it because the table's keys are lower case.
            this.m_correctWordList.Capacity = this.m_wordList.Count;
            this.m_incorrectWordList.Capacity = this.m_wordList.Count;
            string FoundCorrectWordVersion;
            foreach (KeyValuePair<string, int> kvp in this.m_wordList) {
                if (this.m_correctWordLookupTable.TryGetValue(kvp.Key.ToLower(), out FoundCorrectWordVersion))// Ignore case in lookup
                    this.m_correctWordList.Add(kvp);
                else // Not found, must be misspelt or a transformable word (like "1" for "one")
                    this.m_incorrectWordList.Add(kvp);
            }
        }


        // Add all correct words to correct word list
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateWordListCorrectCombineAndSort() {
            // Adds the lower-case table keys, not the entered spellings, each with count 0 since
            // no text was counted.
            this.m_correctWordList.Capacity = this.m_wordList.Count;
            foreach (KeyValuePair<string, string> kvp in this.m_correctWordLookupTable)
                this.m_correctWordList.Add(new KeyValuePair<string, int>(kvp.Key, 0));
        }


        // Words found in the pronunciation dictionary go to the corrected word list;
        // anything left over stays in the incorrect word list.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doProcessMisspeltWords() {
            // Matching uses the lower-cased word as key. An entry marked case-sensitive matches
            // only its exact OriginalWord: for a case-sensitive entry "NASA", the text word "nasa"
            // finds it but stays incorrect.
            this.m_correctedWordList.Capacity = this.m_incorrectWordList.Count;

            List<KeyValuePair<string, int>> toBeAdded = new List<KeyValuePair<string, int>>(this.m_incorrectWordList.Count);
            Dictionary<string, PronEntry> lookupTable = this.m_pronDictionaryLibrary.LookupTable;

            foreach (KeyValuePair<string, int> kvp in this.m_incorrectWordList) {
                String lookupKey = kvp.Key.ToLower();
                PronEntry entry;
                if (lookupTable.TryGetValue(lookupKey, out entry)) {
                    if (!entry.IsCaseSensitive || kvp.Key == entry.OriginalWord) {
                        // Corrected entries.
                        this.m_correctedWordList.Add(new KeyValuePair<PronEntry, int>(entry, kvp.Value));
                        
                        continue;
                    }
                }

                toBeAdded.Add(kvp);
            }

            // The incorrect list is replaced by the unmatched words, so only those reach the spell
            // checker.
            this.m_incorrectWordList = toBeAdded;
        }


        // Just add each pron entry as is as a "CorrectedWord"
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckCustomDictAndSort() {
            // A null or empty filter lists entries of all enabled collections; otherwise only the
            // collection whose Id equals the filter.
            bool filterForCurrentDict = !string.IsNullOrEmpty(this.m_dictionaryFilter);

            List<TextTransformCollection> collections = this.m_pronDictionaryLibrary.EnabledTransformCollections;

            foreach (PronDictionary dict in collections) {
                if (filterForCurrentDict && dict.Id != this.m_dictionaryFilter) continue;

                List<PronEntry> entries = dict.Entries;

                // Entries are added in collection order, each with count 0.
                foreach (PronEntry entry in entries)
                    this.m_correctedWordList.Add(new KeyValuePair<PronEntry, int>(entry, 0));
            }
        }


        // Send misspelt words to Google's spell checker
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doSpellCheckWordList() {
            this.State = PronServerState.SpellChecking;

            // Words go out in batches of 1000: 2500 incorrect words become calls for 0-999,
            // 1000-1999 and 2000-2499. A cancel stops between batches.
            int spellCheckCount = 1000;

            // Check spelling and capitalization with Google for the Misspelled and Incorrect List,
            for (int i = 0; i < this.m_incorrectWordList.Count && !this.m_cancelRequested; i += spellCheckCount)
                this.doCheckMisspeltWordsWithGoogle(i, Math.Min(spellCheckCount, this.m_incorrectWordList.Count - i)); // This word was considered misspelt, check spelling (includes capitalization)!

            // Clearing afterwards leaves each word only in the correctly spelt or misspelt list,
            // or in neither for batches skipped by a cancel.
            this.m_incorrectWordList.Clear();
        }


        // Spell check a range of the incorrect word list with Google. Words without a correction
        // are added to the correctly spelt word list, the others to the misspelt word list.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doCheckMisspeltWordsWithGoogle(int start, int count) {
            int stopIndex = start + count;

            GoogleSpell.SpellResult spellResult = null;
            StringBuilder wordsBuffer = new StringBuilder();
            for (int i = start; i < stopIndex; i++) {
                wordsBuffer.Append(this.m_incorrectWordList[i].Key);
                wordsBuffer.Append("\n");
            }
            string words = wordsBuffer.ToString();

            try {
                GoogleSpell.SpellRequest spellRequest = new GoogleSpell.SpellRequest(words, true, true, false);
                spellResult = GoogleSpell.SpellCheck.Check(spellRequest, this.m_currentLanguage.LanguageCultureInfo);
            }
            catch (WebException) {
                // On a network failure the whole batch is reported misspelt, all words sharing one
                // empty suggestion list.
                List<string> suggestions = new List<string>();

                for (int i = start; i < stopIndex; i++)
                    this.m_misspeltWordList.Add(new MisspeltWord(this.m_incorrectWordList[i].Key, this.m_incorrectWordList[i].Value, suggestions));

                return;
            }

            // Walks words and corrections together through the sent text, where each word takes
            // its length plus one newline. Words starting before the next correction offset are
            // correctly spelt; the word starting exactly at it is misspelt and takes that
            // correction's suggestions. Example: "colour" and "teh" start at 0 and 7; a correction
            // at 7 keeps "colour" and marks "teh".
            int offset = 0;
            int correctionsArrayIndex = 0;
            int wordIndex = start;

            while (wordIndex < stopIndex) {
                int nextOffset = -1;

                // With no result, a nonzero error or no corrections left, nextOffset stays -1 and
                // every remaining word counts as correctly spelt.
                if (spellResult != null && spellResult.Error == 0 && spellResult.Corrections != null && correctionsArrayIndex < spellResult.Corrections.Length)
                    nextOffset = spellResult.Corrections[correctionsArrayIndex].Offset;

                while (wordIndex < stopIndex && (nextOffset == -1 || offset < nextOffset)) {
                    this.m_correctlySpeltWordList.Add(this.m_incorrectWordList[wordIndex]);
                    offset += this.m_incorrectWordList[wordIndex].Key.Length + 1; // Use original text offset.
                    wordIndex++;
                }

                if (wordIndex < stopIndex && offset == nextOffset) {
                    this.m_misspeltWordList.Add(new MisspeltWord(this.m_incorrectWordList[wordIndex].Key, this.m_incorrectWordList[wordIndex].Value, spellResult.Corrections[correctionsArrayIndex++].Suggestions));
                    offset += this.m_incorrectWordList[wordIndex].Key.Length + 1; // Use original text offset.
                    wordIndex++;
                }
                else if (wordIndex < stopIndex && offset > nextOffset)
                    correctionsArrayIndex++;
            }
        }


        // word list helper methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadCorrectWordLookupTable(Dictionary<string, string> correctWordLookupTable, string pathname) {
            // A missing file adds nothing. Empty lines are skipped and each word is keyed by its
            // lower-case form, so of two spellings differing only in case the later one wins,
            // replacing any existing entry.
            if (File.Exists(pathname)) {
                using (StreamReader sr = new StreamReader(pathname)) {
                    string correctWord;
                    while ((correctWord = sr.ReadLine()) != null) {
                        if (!string.IsNullOrEmpty(correctWord))
                            correctWordLookupTable[correctWord.ToLower()] = correctWord;
                    }
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadCorrectWordChangeList(Dictionary<string, string> correctWordLookupTable, List<KeyValuePair<string, bool>> correctWordChangeList, string pathname, bool saveCorrectWordListOnChangeApply) {
            // The given change list is cleared and refilled with just the lines that changed the
            // table, in file order and original case.
            correctWordChangeList.Clear();

            try {
                if (!File.Exists(pathname)) return;

                bool foundDuplicates = false;

                using (StreamReader sr = new StreamReader(pathname)) {
                    string line;
                    while ((line = sr.ReadLine()) != null) {
                        line = line.Trim();

                        // Lines are trimmed and need a marker plus at least one more character;
                        // lines starting with any other character are ignored.
                        if (line.Length > 1) {
                            if (line[0] == '+') {
                                // Get the rest of the line as a word to be added, preserving letter case
                                string change = line.Substring(1);
                                string lookup = change.ToLower();

                                // A '+' for a word already present, or a '*' for one absent, is
                                // flagged as a duplicate and not recorded.
                                if (!correctWordLookupTable.ContainsKey(lookup)) {
                                    correctWordLookupTable[lookup] = change;
                                    correctWordChangeList.Add(new KeyValuePair<string, bool>(change, true));
                                }
                                else foundDuplicates = true;
                            }
                            else if (line[0] == '*') {
                                // Get the rest of the line as a word to be removed, preserving letter case
                                string change = line.Substring(1);
                                string lookup = change.ToLower();

                                if (correctWordLookupTable.ContainsKey(lookup)) {
                                    correctWordLookupTable.Remove(lookup);
                                    correctWordChangeList.Add(new KeyValuePair<string, bool>(change, false));
                                }
                                else foundDuplicates = true;
                            }
                        }
                    }
                }

                // Rewrite the change list with only the changes that were applied
                if (foundDuplicates) {
                    // Only when some lines were skipped, and only if asked, the file is rewritten
                    // with the applied changes alone, so later loads do not meet the skipped
                    // lines.
                    if (saveCorrectWordListOnChangeApply)
                        saveCorrectWordChangeList(correctWordChangeList, pathname);
                }
            }
            catch (Exception ex) {
                // Read failures are logged, not thrown, and leave the changes applied so far in
                // the table.
                EventLogUtilities.logException(EventLogSource.ServerService, ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveCorrectWordChangeList(List<KeyValuePair<string, bool>> correctWordChangeList, string pathname) {
            try {
                // An empty change list deletes the file rather than leaving an empty one, so a
                // missing file means nothing is pending.
                if (correctWordChangeList.Count > 0) {
                    using (StreamWriter sw = new StreamWriter(pathname)) {
                        foreach (KeyValuePair<string, bool> kvp in correctWordChangeList)
                            sw.WriteLine("{0}{1}", kvp.Value ? '+' : '*', kvp.Key); // Preserve letter case on words to add/remove
                    }
                }
                else if (File.Exists(pathname)) {
                    FileUtilities.deleteFile(pathname);
                }
            }
            catch (Exception ex) {
                EventLogUtilities.logException(EventLogSource.ServerService, ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveCorrectWordLookupTable(Dictionary<string, string> correctWordLookupTable, string pathname) {
            try {
                // Overwrites the file with the entered spellings, one per line, in Dictionary
                // enumeration order.
                using (StreamWriter sw = new StreamWriter(pathname)) {
                    foreach (KeyValuePair<string, string> kvp in correctWordLookupTable)
                        sw.WriteLine(kvp.Value); // Preserve letter case on correct words.
                }
            }
            catch (Exception ex) {
                EventLogUtilities.logException(EventLogSource.ServerService, ex);
            }
        }


        /// <summary>
        /// Changed only through the State setter, so every change raises the event.
        /// </summary>
        private PronServerState m_currentState;
        private List<Text2GoDoc> m_docsToCheck;

        private LanguageTransforms m_currentLanguage;
        private PronDictionaryLibrary m_pronDictionaryLibrary;

        private List<KeyValuePair<string, int>> m_correctWordList =
            new List<KeyValuePair<string, int>>();
        private List<KeyValuePair<PronEntry, int>> m_correctedWordList =
            new List<KeyValuePair<PronEntry, int>>();
        private List<KeyValuePair<string, int>> m_correctlySpeltWordList =
            new List<KeyValuePair<string, int>>();
        private List<MisspeltWord> m_misspeltWordList =
            new List<MisspeltWord>();

        private string m_dictionaryPathname;
        private CheckWorker m_asyncCheckPronunciationDelegate;
        private CompoundWordWorker m_asyncFindCompoundWordsDelegate;
        private bool m_haveLookedForCompoundWords;
        /// <summary>
        /// Set by cancel and polled by both workers between steps; reset at each start and after a
        /// reported cancel.
        /// </summary>
        private bool m_cancelRequested;
        private readonly object m_workerLock = new object();

        private List<KeyValuePair<string, int>> m_compoundWords =
            new List<KeyValuePair<string, int>>();

        // data structures for storing words to analyze
        private Dictionary<string, int> m_wordList = new Dictionary<string, int>();
        private Dictionary<string, string> m_correctWordLookupTable = new Dictionary<string, string>(); // Stores words that are considered correct as a Key to their correct representation (preserving case)
        /// <summary>
        /// Collection Id from the last checkPronunciation call.
        /// </summary>
        private string m_dictionaryFilter;
        /// <summary>
        /// Pending changes: true marks an added word and false a removed one. UpdateCorrectWordList
        /// keeps it sorted by key for its binary search, while loading refills it in file order.
        /// </summary>
        private List<KeyValuePair<string, bool>> m_correctWordChangeList = new List<KeyValuePair<string, bool>>();
        private List<KeyValuePair<string, int>> m_incorrectWordList = new List<KeyValuePair<string, int>>(); // Words that are not correct and aren't transformable (like "1" for "one")
    }
}
