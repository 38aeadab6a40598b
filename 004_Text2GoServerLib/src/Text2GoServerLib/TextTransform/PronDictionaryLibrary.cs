/*
 * Turns loaded pronunciation dictionaries into a lookup table keyed by lowercase word, then
 * rewrites text by replacing each matching word with its substitute. Unconditional entries, and
 * plural variants generated from them, go straight into the table. Conditional entries are held
 * aside, and filterTextTransformsByVoice merges in only those that match the current voice,
 * language, vendor and site. It also remembers the base entries they displace so it can restore
 * them on the next change. ProcessLoadedTransformCollections rebuilds all of this state.
 * Dictionaries and a log of changed entries are stored as XML files, and errors are reported in
 * message boxes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Management;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;

using Text2GoLib;
using System.Runtime.CompilerServices;

namespace Text2GoServerLib.TextTransform
{
#region pronunciation dictionary library class

public class PronDictionaryLibrary : TextTransformLibrary
{
    /// <summary>
    /// Loaded from disk on the first LogChangedEntries call; it stays null until then.
    /// </summary>
    private PronEntryChangeLog      entriesChangeLog = null;
    /// <summary>
    /// Keys are always lowercased original words, and each value is the single entry currently in
    /// effect for that word, whether base or conditional.
    /// </summary>
    private Dictionary<string, PronEntry> lookupTable = new Dictionary<string, PronEntry>();
    /// <summary>
    /// Every conditional entry loaded, active or not; these reach lookupTable only through
    /// filterTextTransformsByVoice.
    /// </summary>
    private List<PronEntry>         conditionalEntries = new List<PronEntry>();
    /// <summary>
    /// Conditional entries that passed the last voice filter, in filter order; they are compared by
    /// reference to detect whether anything changed.
    /// </summary>
    private List<PronEntry>         activeConditionalEntries = new List<PronEntry>();
    /// <summary>
    /// Base entries displaced from lookupTable by active conditional entries; they are put back
    /// when the filter result next changes.
    /// </summary>
    private List<PronEntry>         overriddenBaseEntries = new List<PronEntry>();

#region initialization

[MethodImpl(MethodImplOptions.NoInlining)]
public PronDictionaryLibrary(LanguageTransforms languageTransforms, string loadPathname, TextConverter textConverter)
    : base(languageTransforms, loadPathname, "DictionaryEntry", "Dictionaries", textConverter)
{
}

#endregion

#region public properties

/// <summary>
/// Counts only table keys, so a library whose entries are all inactive conditional entries reports
/// empty.
/// </summary>
public bool IsEmpty
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    get { return lookupTable.Count == 0; }
}

public Dictionary<string, PronEntry> LookupTable
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    get { return lookupTable; }
}

public override string SingularName
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    get { return "dictionary"; }
}

public override string PluralName
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    get { return "dictionaries"; }
}

#endregion

#region public methods

[MethodImpl(MethodImplOptions.NoInlining)]
public override string performTransform(string originalText)
{
    // Capacity allows 10% growth for replacements. Text is scanned word by word, and unmatched
    // stretches are copied lazily: only when a later match forces them out, or at the end.
    var newText = new StringBuilder(originalText.Length * 110 / 100);
    int textLen = originalText.Length;
    
    int pos = 0;
    
    int tokenStart, tokenLen;
    int unmatchedTextStart = 0; // accumulate unmatched text until next match
    
    while (true) {
        // skip over non-letters
        while (pos < textLen && !Char.IsLetter(originalText[pos])) {
            pos++;
        }
        if (pos == textLen) {
            break;
        }
        
        // read next word
        tokenStart = pos;
        // A word is a run of letters plus single apostrophes between letters, unless the
        // apostrophe is followed by s. So "don't" stays one word, while "Tom's" yields "Tom" and
        // then "s". Reading originalText[pos - 1] is in range because a token always starts with a
        // letter.
        while (pos < textLen  &&
                (Char.IsLetter(originalText[pos]) ||
                (originalText[pos] == '\'' &&
                    originalText[pos - 1] != '\'' &&
                    pos < textLen - 1 &&
                    Char.IsLetter(originalText[pos + 1]) &&
                    Char.ToLower(originalText[pos + 1]) != 's'))) {
            pos++;
        }
        tokenLen = pos - tokenStart;
        
        PronEntry entry;
        string origWord = originalText.Substring(tokenStart, tokenLen);
        string lwrOrigWord = origWord.ToLower();
        
        // Lookup uses the lowercase word. A case-sensitive entry whose stored spelling differs
        // counts as no match, and the word stays in the pending unmatched text.
        if (lookupTable.TryGetValue(lwrOrigWord, out entry)) {
            // found a match, check for case sensitivity
            if (entry.IsCaseSensitive) {
                // match only exactly equal strings
                if (origWord != entry.OriginalWord) {
                    continue;
                }
            }
            
            // append any unmatched text preceding current word
            int matchStart = tokenStart - unmatchedTextStart;
            if (matchStart > 0)
                newText.Append(originalText.Substring(unmatchedTextStart, matchStart));
            
            // Spell entries get a space on each side of the substitute, so the spelled form never
            // runs into the characters around it.
            if (entry.Type == PronEntryType.Spell) {
                newText.Append(" ");
                newText.Append(entry.NewWord);
                newText.Append(" ");
            } else {
                newText.Append(entry.NewWord);
            }
            
            // unmatched text resumes after this word
            unmatchedTextStart = pos;
        }
    }

    // An empty builder means nothing matched, so the original string is returned as is; otherwise
    // the tail after the last match is appended.
    if (newText.Length > 0) {
        if (unmatchedTextStart < textLen) {
            // append any unmatched text at end
            newText.Append(originalText.Substring(unmatchedTextStart, textLen - unmatchedTextStart));
        }
        return newText.ToString();
    } else {
        return originalText;
    }
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override TextTransformCollection EnsureDefaultUserCollectionExists(string id)
{
    // Looks up the user dictionary by id and then by its fixed name. Only when both fail is a new
    // one created, named and written to disk at once, so the file exists even with no entries.
    int index = getTransformCollectionIndexById(id);
    if (index != -1) {
        return TransformCollections[index];
    }
    
    // maybe it exists but not tagged with id
    index = getTransformCollectionIndexByName("User Dictionary");
    if (index != -1) {
        return TransformCollections[index];
    }
    
    TextTransformCollection transformCollection = AddNewCollection();
    transformCollection.Name = "User Dictionary";
    transformCollection.Description = "Custom dictionary for user substitutions";
    
    string pathname = GetTransformCollectionPathname(transformCollection);
    saveTransformCollection(transformCollection, pathname);
    return transformCollection;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override TextTransformCollection EnsureSharedUserCollectionExists(string id)
{
    // Follows the same search-then-create sequence as the default user dictionary, with its own
    // fixed name and a fixed author value.
    int index = getTransformCollectionIndexById(id);
    if (index != -1) {
        return TransformCollections[index];
    }
    
    // maybe it exists but not tagged with id
    index = getTransformCollectionIndexByName("User Shared Dictionary");
    if (index != -1) {
        return TransformCollections[index];
    }
    
    TextTransformCollection transformCollection = AddNewCollection();
    transformCollection.Name = "User Shared Dictionary";
    transformCollection.Description = "Custom dictionary for shared user substitutions";
    transformCollection.Author = "User Name";
    
    string pathname = GetTransformCollectionPathname(transformCollection);
    saveTransformCollection(transformCollection, pathname);
    return transformCollection;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override bool saveTransformCollection(TextTransformCollection transformCollection, string pathname)
{
    try {
        // LastUpdate is stamped before writing. System collections get a version bump only while
        // editing system transforms is allowed.
        transformCollection.LastUpdate = DateTime.Now;
        
        if (transformCollection.IsSystemCollection  &&  TextTransform.CanEditSystemTransforms) {
            transformCollection.IncrementVersion();
        }
        
        // Missing directories are created so that the first save of a new collection can succeed.
        if (!Directory.Exists(Path.GetDirectoryName(pathname))) {
            Directory.CreateDirectory(Path.GetDirectoryName(pathname));
        }
        
        var serializer = new XmlSerializer(typeof(PronDictionary));
        using (TextWriter writer = new StreamWriter(pathname))
        {
            serializer.Serialize(writer, transformCollection);
            writer.Close();
        }
        
        // IsModified is cleared only after a successful write. Any failure shows a message box and
        // returns false, leaving the flag as it was.
        transformCollection.IsModified = false;
        return true;
        
    } catch (Exception ex) {
        string msg = String.Format("Error creating XML file {0} to save transform collection: {1}", pathname, ex.Message);
            
        MessageBox.Show(msg, "Save Transform Collection", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    return false;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void AddEntriesToLookupTable(List<PronEntry> entries)
{
    // Entries lacking either word are skipped. Each accepted entry may also add a generated plural
    // entry, filed by the same rules: conditional ones wait in conditionalEntries, and base ones
    // overwrite whatever the table holds for that lowercase key.
    foreach (PronEntry entry in entries) {
        if (!String.IsNullOrEmpty(entry.OriginalWord) && !String.IsNullOrEmpty(entry.NewWord)) {
            addPronunciationEntryToLookup(entry);
            
            // if plural form then make copy of entry
            PronEntry pluralEntry = makePluralCopyOfPronunciationEntry(entry);
            if (pluralEntry != null) {
                addPronunciationEntryToLookup(pluralEntry);
            }
        }
    }
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void RemoveEntriesFromLookupTable(List<PronEntry> entries)
{
    // Removal is by lowercase key, so whichever entry currently holds that word is dropped, along
    // with its generated plural key.
    foreach (PronEntry entry in entries) {
        if (!String.IsNullOrEmpty(entry.OriginalWord)) {
            lookupTable.Remove(entry.OriginalWord.ToLower());
            
            if (entry.IsConditionalEntry) {
                conditionalEntries.Remove(entry);
            }
            
            // if plural form then remove it as well
            string pluralForm, pluralNewWord;
            if (makePluralFormPronEntry(entry, out pluralForm, out pluralNewWord)) {
                lookupTable.Remove(pluralForm.ToLower());
            }
        }
    }
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void LogChangedEntries(List<PronEntryChange> changeEntries)
{
    // The change log is read from disk on first use, so changes already logged are kept; the new
    // ones are appended and then the whole log is rewritten.
    if (entriesChangeLog == null) {
        loadOrCreateChangeLog();
    }
    
    entriesChangeLog.Entries.AddRange(changeEntries);
    storeChangeLogToDisk();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void ClearChangedEntries()
{
    // Unlike LogChangedEntries, this never reads the file; the emptied log makes
    // storeChangeLogToDisk delete any existing file.
    if (entriesChangeLog == null) {
        entriesChangeLog = new PronEntryChangeLog();
    }
    
    entriesChangeLog.Entries.Clear();
    storeChangeLogToDisk();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public PronEntryChangeLog LoadEntryChangeLog(string changeLogPathname)
{
    // Returns null when the file is missing or cannot be parsed, and a parse failure also shows an
    // error box. Clearing XmlResolver keeps the reader from fetching external DTDs or entities.
    PronEntryChangeLog changeLog = null;
    
    if (File.Exists(changeLogPathname)) {
        try {
            var serializer = new XmlSerializer(typeof(PronEntryChangeLog));
            using (var reader = new XmlTextReader(changeLogPathname)) {
                reader.XmlResolver = null;
                changeLog = serializer.Deserialize(reader) as PronEntryChangeLog;
                reader.Close();
            }
            
        } catch (Exception ex) {
            string msg = String.Format("Error reading pronunciation change log XML file {0}: {1}", changeLogPathname, ex.Message);
            
            MessageBox.Show(msg, "Change Log", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
    return changeLog;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override void ProcessLoadedTransformCollections()
{
    // Everything is rebuilt from scratch: all tables and lists are cleared before entries are
    // re-added, and then the voice filter merges in conditional entries.
    TotalClearAndReset();
    
    sortTransformCollections();
    
    var transformCollections = EnabledTransformCollections;
    
    // Collections are added from last to first. Because later additions overwrite the same
    // lowercase key, the collection at index 0 after sorting wins any duplicate word.
    for (int i = transformCollections.Count - 1; i >= 0; i--) {
        var pronDict = transformCollections[i] as PronDictionary;
        AddCollection(pronDict);
    }
    
    // apply filtering based on current voice selection
    filterTextTransformsByCurrentVoice();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override TextTransformCollection loadTransformCollection(string transformCollectionPathname)
{
    PronDictionary transformCollection = null;
    
    // On a read failure a message box is shown and null is returned.
    try {
        var serializer = new XmlSerializer(typeof(PronDictionary));
        
        using (var reader = new XmlTextReader(transformCollectionPathname)) {
            reader.XmlResolver = null;
            transformCollection = serializer.Deserialize(reader) as PronDictionary;
            reader.Close();
        }
        
        // Entries read from XML are linked back to the dictionary that contains them.
        foreach (PronEntry entry in transformCollection.Entries) {
            entry.ParentCollection = transformCollection;
        }
        
    } catch (Exception ex) {
        string msg = String.Format("Error reading transform XML file {0}: {1}", transformCollectionPathname, ex.Message);
        MessageBox.Show(msg, "Dictionary Reader", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    return transformCollection;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override void RemoveDuplicateUserEntries()
{
    var collections = LoadCollections();
    
    // separate collections into user vs system
    var userCollections = new List<PronDictionary>(collections.Count);
    
    // System entries are indexed by lowercase word, and every entry is kept for each word because
    // several system collections may define the same word.
    var systemUniqueWords = new Dictionary<string, List<PronEntry>>();
    
    foreach (PronDictionary collection in collections) {
        if (!collection.IsSystemCollection) {
            userCollections.Add(collection);
            continue;
        }
        
        // store all of the system collection entries in a dictionary
        // organized by original word (in lower case since this is a case-insensitive test).
        
        foreach (PronEntry entry in collection.Entries) {
            string key = entry.OriginalWord.ToLower();
            
            List<PronEntry> entryList;
            if (systemUniqueWords.TryGetValue(key, out entryList)) {
                entryList.Add(entry);
            } else {
                entryList = new List<PronEntry>();
                entryList.Add(entry);
                
                systemUniqueWords[key] = entryList;
            }
        }
    }
    
    // now remove duplicate entries from user lists
    foreach (PronDictionary collection in userCollections) {   
        bool entryWasRemoved = false;
        
        // A user entry is removed only when IsIdenticalMatch holds against one of the system
        // entries for its word. After RemoveAt, i is decremented so the entry that shifted into
        // slot i is also checked.
        for (int i = 0; i < collection.Entries.Count; i++) {
            PronEntry entry = collection.Entries[i];
            
            string key = entry.OriginalWord.ToLower();
            List<PronEntry> entryList;
            
            if (systemUniqueWords.TryGetValue(key, out entryList)) {
                foreach (PronEntry scanEntry in entryList) {
                    if (entry.IsIdenticalMatch(scanEntry)) {
                        // found a perfect duplicate
                        entryWasRemoved = true;
                        
                        // remove the user's duplicate
                        collection.Entries.RemoveAt(i);
                        i--; // do this loop again with new entry at this index
                        break;
                    }
                }
            }
        }  
        
        // save user collection back to the disk
        if (entryWasRemoved) {
            // Only collections that lost entries are written back.
            saveTransformCollection(collection, GetTransformCollectionPathname(collection));
        }
    }
}
#endregion

#region protected methods

[MethodImpl(MethodImplOptions.NoInlining)]
protected override TextTransformCollection CreateNewCollection()
{
    // Supplies PronDictionary as the collection type, which is the same type this class serializes
    // and deserializes.
    return new PronDictionary();
}

[MethodImpl(MethodImplOptions.NoInlining)]
protected override void filterTextTransformsByVoice(string name, string language, string langCode, string vendor, string locationUrl)
{
    // Picks the conditional entries valid for the given voice and site, and swaps them into
    // lookupTable only if the selection differs from the active one.
    var filteredConditionalEntries = new List<PronEntry>(conditionalEntries.Count);
    
    foreach (PronEntry entry in conditionalEntries) {
        // The site test passes when either the entry or the current location has no site, or when
        // the lowercased site contains locationUrl. The voice, language and vendor tests below
        // apply only when a voice name is given.
        if (String.IsNullOrEmpty(entry.Website)  ||  String.IsNullOrEmpty(locationUrl)  ||
             entry.Website.ToLower().Contains(locationUrl)) {
            
            // check if name is in wildcard string: otherwise skip over it
            if (!String.IsNullOrEmpty(name)) {
                // if it has a voice, setting then it must match
                if (!String.IsNullOrEmpty(entry.Voice)  &&  !entry.Voice.ToLower().Contains(name)) {
                    continue;
                }
                
                // if it has a language variant setting than it must match at least the name
                // or the language ISO code
                if (!String.IsNullOrEmpty(entry.LanguageVariant)) {
                    // Each field is matched differently: the entry's voice must contain name, the
                    // vendor argument must contain the entry's vendor, and the language variant
                    // must equal language or langCode exactly. In every case the entry's value is
                    // lowercased first.
                    string lwr = entry.LanguageVariant.ToLower();
                    
                    if (language != lwr  &&  langCode != lwr) {
                        continue;
                    }
                }
                
                // if given qualified then voice vendor must be identical
                if (!String.IsNullOrEmpty(entry.Vendor) && vendor.Contains(entry.Vendor.ToLower()) == false) {
                    continue;
                }
            }
            
            // entry passes all filters
            filteredConditionalEntries.Add(entry);
        }
    }
    
    // compare every entry in both lists to see if anything has changed
    bool isUnchanged = (filteredConditionalEntries.Count == activeConditionalEntries.Count);
    // Lists are compared by position and by reference, so the same entries in a different order
    // count as a change.
    if (isUnchanged) {
        for (int i = 0; i < filteredConditionalEntries.Count; i++) {
            if (filteredConditionalEntries[i] != activeConditionalEntries[i]) {
                isUnchanged = false;
                break;
            }
        }
    }
    
    // if lists are identical then nothing to do
    if (isUnchanged) {
        return;
    }
    
    // remove all the conditional entries we have previously added to the lookup
    // table since we are about to discard them.
    foreach (PronEntry entry in activeConditionalEntries) {
        // Previous conditional words are removed before base entries are restored. In the reverse
        // order, the removal would delete restored base entries that share those keys.
        this.lookupTable.Remove(entry.OriginalWord.ToLower());
    }
    
    // now re-introduce any base entries that may have been overridden
    // by our conditional entries and prepare for new entries.
    foreach (PronEntry entry in overriddenBaseEntries) {
        this.lookupTable[entry.OriginalWord.ToLower()] = entry;
    }
    overriddenBaseEntries.Clear();
    
    // remember current conditional entries
    activeConditionalEntries = filteredConditionalEntries;
    
    // add filtered entries to lookup table
    foreach (PronEntry entry in activeConditionalEntries) {
        // check if the existing lookup table entry is a base entry
        // or is a more specific conditional entry: if so remember
        // it so we can restore it later since our new entry has a
        // higher priority.
        PronEntry existingEntry;
        // An existing conditional entry is kept only if its ConditionalPriority is strictly
        // higher: an existing 3 beats a new 2, but a new 3 replaces it. An existing base entry is
        // always replaced and saved in overriddenBaseEntries.
        if (this.lookupTable.TryGetValue(entry.OriginalWord.ToLower(), out existingEntry)) {
            if (!existingEntry.IsConditionalEntry) {
                overriddenBaseEntries.Add(existingEntry);
                
            } else if (existingEntry.ConditionalPriority > entry.ConditionalPriority) {
                // remember only the most-specific entry
                continue;
            }
        }
        
        // store the entry in the lookup table
        this.lookupTable[entry.OriginalWord.ToLower()] = entry;
    }
}

#endregion

#region private methods

[MethodImpl(MethodImplOptions.NoInlining)]
private void TotalClearAndReset()
{
    // Clears all four structures so a reload starts with no stale active or overridden entries.
    lookupTable.Clear();
    conditionalEntries.Clear();
    activeConditionalEntries.Clear();
    overriddenBaseEntries.Clear();
}

[MethodImpl(MethodImplOptions.NoInlining)]
private void AddCollection(PronDictionary pronDict)
{
    AddEntriesToLookupTable(pronDict.Entries);
}

[MethodImpl(MethodImplOptions.NoInlining)]
private void addPronunciationEntryToLookup(PronEntry entry)
{
    // Conditional entries are only listed here; they enter the table when the voice filter selects
    // them.
    if (entry.IsConditionalEntry) {
        conditionalEntries.Add(entry);
    } else {
        this.lookupTable[entry.OriginalWord.ToLower()] = entry;
    }
}

[MethodImpl(MethodImplOptions.NoInlining)]
private PronEntry makePluralCopyOfPronunciationEntry(PronEntry entry)
{
    // Returns null when plurals are not requested or the plural form cannot be built. Otherwise it
    // returns a copy with both words pluralized and IsPluralForm set.
    if (entry.MatchPlurals == PluralForm.None) {
        return null;
    }
    
    // copy basic entry values
    var pluralEntry = new PronEntry(entry);
    pluralEntry.IsPluralForm = true;
    
    // make plural form of words
    string pluralOrigWord, pluralNewWord;
    
    if (!makePluralFormPronEntry(entry, out pluralOrigWord, out pluralNewWord)) {
        return null;
    }
    
    pluralEntry.OriginalWord = pluralOrigWord;
    pluralEntry.NewWord      = pluralNewWord;
    return pluralEntry;
}

[MethodImpl(MethodImplOptions.NoInlining)]
private bool makePluralFormPronEntry(PronEntry entry, out string pluralOrigWord, out string pluralNewWord)
{
    // Both words get the same ending: BasePlusS turns "cat"/"kat" into "cats"/"kats", and
    // BasePlusES adds "es". BaseMinusYPlusIES turns "city" into "cities", but only when both words
    // end in y, in either case. The out values stay empty when false is returned.
    pluralOrigWord = String.Empty;
    pluralNewWord  = String.Empty;
    
    switch (entry.MatchPlurals) {
        case PluralForm.BasePlusS:
            pluralOrigWord = entry.OriginalWord + "s";
            pluralNewWord  = entry.NewWord + "s";
            break;
            
        case PluralForm.BasePlusES:
            pluralOrigWord = entry.OriginalWord + "es";
            pluralNewWord  = entry.NewWord + "es";
            break;
            
        case PluralForm.BaseMinusYPlusIES:
            string origWord = entry.OriginalWord;
            string newWord  = entry.NewWord;
            
            char lastOrigChar = Char.ToLower(origWord[origWord.Length - 1]);
            char lastNewChar  = Char.ToLower(newWord[newWord.Length - 1]);
            
            if (lastOrigChar == 'y'  &&  lastNewChar == 'y') {
                pluralOrigWord = origWord.Substring(0, origWord.Length - 1) + "ies";
                pluralNewWord  = newWord.Substring(0, newWord.Length - 1) + "ies";
            } else {
                // plural form must end in 'y' so can't do it: error!
                return false;
            }
            break;
            
        default:
            return false;
    }
    
    return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
private void loadOrCreateChangeLog()
{
    // A missing or unreadable log file yields a fresh empty log, so entriesChangeLog is never null
    // afterwards.
    string changeLogPathname = GetChangeLogPathname();
    
    entriesChangeLog = LoadEntryChangeLog(changeLogPathname);
    
    if (entriesChangeLog == null) {
        entriesChangeLog = new PronEntryChangeLog();
    }
}

[MethodImpl(MethodImplOptions.NoInlining)]
private void storeChangeLogToDisk()
{
    // Callers must set entriesChangeLog first. A non-empty log overwrites the file, creating its
    // directory if needed; an empty log deletes the file instead, so no empty log file is left
    // behind.
    string changeLogPathname = GetChangeLogPathname();
    
    try {
        if (entriesChangeLog.Entries.Count > 0) {
            if (!Directory.Exists(Path.GetDirectoryName(changeLogPathname))) {
                Directory.CreateDirectory(Path.GetDirectoryName(changeLogPathname));
            }
            
            var serializer = new XmlSerializer(typeof(PronEntryChangeLog));
            using (TextWriter writer = new StreamWriter(changeLogPathname))
            {
                serializer.Serialize(writer, entriesChangeLog);
                writer.Close();
            }
            
        } else if (File.Exists(changeLogPathname)) {
            FileUtilities.deleteFile(changeLogPathname);
        }
        
    } catch (Exception ex) {
        string msg = String.Format("Error creating change log XML file {0}: {1}", changeLogPathname, ex.Message);
            
        MessageBox.Show(msg, "Change Log", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    
}
#endregion
}

#endregion
}
