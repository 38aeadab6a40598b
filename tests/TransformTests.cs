/*
 * Drives LanguageTransforms end to end: pronunciation dictionaries and text cleanup rules applied
 * to text, collections saved, renamed, reloaded and deleted, spell checking run by the
 * pronunciation server, and contributions shared between two instances. The Transforms helper
 * roots every instance in a temp folder owned by the test, and two instances built with the same
 * name read the same files, which is how the reload checks work. The server and the download
 * manager finish their work while the test polls them through WaitFor. The sharing test also
 * changes process-wide state: the folder variable, which Dispose clears, and PATH, which it
 * restores itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Text2GoServerLib;
using Text2GoServerLib.TextTransform;
using Text2GoServerLib.TextTransform.Sharing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test works in a temp folder of its own: the dictionaries, rule lists and the folder
    /// the FTP stand-in serves all live there.
    /// </summary>
    public class TransformTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a new folder.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "t2g-transform-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This list is shared by every test, and it is passed for the three lists of
        /// UpdatePronEntries that these tests leave empty, so nothing may add to it.
        /// </summary>
        static readonly List<PronEntry> None = new List<PronEntry>();

        public void Dispose()
        {
            // Clears the folder that the sharing test pointed uploads and downloads at, so it does
            // not leak into later tests.
            Environment.SetEnvironmentVariable(FTP.FTPclient.FolderVariable, null);
            // DirectoryNotFoundException derives from IOException, so a test that never created
            // the folder is ignored here too.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        // As Text2GoServer.GetLanguageTransformsForVoice joins them, with the folders set here.
        LanguageTransforms Transforms(string name, Text2GoSettingsUpdater updater = null)
        {
            // The name picks a subfolder, and building a second instance with the same name
            // reloads what the first one saved.
            return new LanguageTransforms(updater ?? new Text2GoSettingsUpdater(), Path.Combine(root, name, "dict"),
                Path.Combine(root, name, "rules"), "en", new Text2AudioFile());
        }

        static PronEntry Entry(PronDictionary dict, string word, string newWord, PluralForm plural = PluralForm.BasePlusS, bool caseSensitive = false)
        {
            return new PronEntry { OriginalWord = word, NewWord = newWord, MatchPlurals = plural, IsCaseSensitive = caseSensitive, ParentCollection = dict };
        }

        static void WaitFor(Func<bool> done)
        {
            // Polls for up to 600 × 50 ms, which is 30 seconds, then asserts once more so that a
            // timeout fails the test.
            for (int i = 0; i < 600 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void PronEntriesChangeCleanedTextWithPluralAndCaseRules()
        {
            LanguageTransforms lt = Transforms("a");
            PronDictionary dict = (PronDictionary)lt.PronDictionaryLibraries.AddNewCollection();
            dict.Name = "Mine";
            lt.PronunciationServer.UpdatePronEntries(new List<PronEntry> {
                Entry(dict, "colonel", "kernel"),
                Entry(dict, "US", "United States", PluralForm.None, true),
                Entry(dict, "city", "sitty", PluralForm.BaseMinusYPlusIES),
                Entry(dict, "box", "bocks", PluralForm.BasePlusES) }, None, None, None);

            string text = "The Colonel and two colonels left the US for us, cities and boxes.";
            // "Colonel" matches without regard to case, "colonels" takes BasePlusS, and "US" is
            // case-sensitive, so "us" stays. "city" minus y plus ies gives "sitties", and "box"
            // plus es gives "bockses".
            Assert.Equal("The kernel and two kernels left the United States for us, sitties and bockses.",
                lt.PerformTextCleanup(null, null, text, true));
            // With the last argument false, the dictionary entries are not applied.
            Assert.Equal(text, lt.PerformTextCleanup(null, null, text, false));
            // UpdatePronEntries also saves the dictionary to a file named after it.
            Assert.True(File.Exists(Path.Combine(root, "a", "dict", "Mine.DictionaryEntry")));

            // A dictionary switched off in the settings no longer applies.
            lt.PronDictionarySettings.PronDictionaryOptions = new List<TextTransformOptions> { new TextTransformOptions(dict.Id, false) };
            // The options are keyed by the dictionary's Id, and ConfigureDictionaries is the step
            // that applies them.
            lt.ConfigureDictionaries();
            Assert.Equal(text, lt.PerformTextCleanup(null, null, text, true));
        }

        [Fact]
        public void CleanupRulesRunInOrderAndADisabledRuleDoesNot()
        {
            LanguageTransforms lt = Transforms("a");
            TextCleanupRules rules = (TextCleanupRules)lt.TextCleanupRuleLibraries.AddNewCollection();
            rules.Name = "Abbreviations";
            // The order matters, because the second rule rewrites the "Doctor" that the first one
            // produced. The third rule uses the $1 group, so "5%" becomes "5 percent".
            foreach (string[] r in new[] { new[] { @"\bDr\.", "Doctor" }, new[] { @"\bDoctor\b", "Doc" }, new[] { @"(\d+)%", "$1 percent" } })
            {
                TextCleanupRule rule = rules.CreateRule();
                rule.Name = r[0];
                rule.RegExMatch = r[0];
                rule.RegExReplace = r[1];
                rules.AddRule(rule);
            }
            lt.SaveTransformCollection(rules);
            // Reloading makes the rules that are applied the ones read back from the saved file.
            lt.TextCleanupRuleLibraries.Load();
            Assert.Equal("Doc Smith gives 5 percent", lt.PerformTextCleanup(null, null, "Dr. Smith gives 5%", false));

            TextCleanupRule second = rules.Entries[1];
            // The option names the rule "\bDoctor\b" by its Name and Id and turns it off.
            lt.TextRuleLibrarySettings.IndividualTextCleanupRuleOption = new List<TextCleanupRuleOption> { new TextCleanupRuleOption(second.Name, second.Id, TextCleanupRuleState.Disabled) };
            lt.ConfigureTextCleanupRules();
            Assert.Equal("Doctor Smith gives 5 percent", lt.PerformTextCleanup(null, null, "Dr. Smith gives 5%", false));

            // The settings saved and read again keep the rule off.
            lt.SaveSettings();
            // A new instance on the same folder picks up the saved option.
            Assert.Equal("Doctor Smith gives 5 percent", Transforms("a").PerformTextCleanup(null, null, "Dr. Smith gives 5%", false));
        }

        [Fact]
        public void CleanupRuleForAVoiceStillAppliesAfterTheRulesAreProcessedAgain()
        {
            LanguageTransforms lt = Transforms("a");
            TextCleanupRules rules = (TextCleanupRules)lt.TextCleanupRuleLibraries.AddNewCollection();
            rules.Name = "Voice";
            TextCleanupRule rule = rules.CreateRule();
            rule.Name = "Dr";
            rule.RegExMatch = @"\bDr\.";
            rule.RegExReplace = "Doctor";
            // The rule editor stores the voice's friendly name.
            rule.Voice = "English (America)";
            rules.AddRule(rule);
            lt.SaveTransformCollection(rules);
            lt.TextCleanupRuleLibraries.Load();
            Assert.Equal("Doctor Who", lt.PerformTextCleanup("English_(America)", null, "Dr. Who", false));
            // Processing the loaded collections a second time must keep the rule tied to its
            // voice.
            lt.TextCleanupRuleLibraries.ProcessLoadedTransformCollections();
            Assert.Equal("Doctor Who", lt.PerformTextCleanup("English_(America)", null, "Dr. Who", false));
        }

        [Fact]
        public void CollectionsSaveRenameLoadAndDelete()
        {
            LanguageTransforms lt = Transforms("a");
            PronDictionaryLibrary library = lt.PronDictionaryLibraries;
            PronDictionary dict = (PronDictionary)library.AddNewCollection();
            dict.Name = "Names";
            dict.Entries.Add(Entry(dict, "Siobhan", "Shivawn", PluralForm.None));
            dict.Entries[0].Type = PronEntryType.Spell;
            lt.SaveTransformCollection(dict);
            PronDictionary other = (PronDictionary)library.AddNewCollection();
            other.Name = "Places";
            lt.SaveTransformCollection(other);

            // "Places" is already taken by the other collection, so the rename is refused and the
            // name is left as it was.
            Assert.False(lt.RenameTransformCollection(dict, "Places"));
            Assert.Equal("Names", dict.Name);
            Assert.True(lt.RenameTransformCollection(dict, "People"));
            lt.SaveTransformCollection(dict);
            // Saving under the new name leaves no file under the old one.
            Assert.False(File.Exists(Path.Combine(root, "a", "dict", "Names.DictionaryEntry")));

            PronDictionaryLibrary loaded = Transforms("a").PronDictionaryLibraries;
            // The lookup goes by Id, because the rename changed the name.
            PronDictionary people = (PronDictionary)loaded.TransformCollections[loaded.getTransformCollectionIndexById(dict.Id)];
            Assert.Equal("People", people.Name);
            Assert.Equal("1.0.0", people.Version);
            PronEntry entry = people.Entries.Single();
            Assert.Equal(new object[] { "Siobhan", "Shivawn", PluralForm.None, PronEntryType.Spell },
                new object[] { entry.OriginalWord, entry.NewWord, entry.MatchPlurals, entry.Type });
            // The reloaded entry points back at the reloaded dictionary, not at the one it was
            // saved from.
            Assert.Same(people, entry.ParentCollection);

            loaded.DeleteCollection(people);
            // Deleting through the second library removes the file, so reloading the first one
            // finds only "Places".
            library.Load();
            Assert.Equal(new[] { "Places" }, library.TransformCollections.Select(c => c.Name));
        }

        [Fact]
        public void CheckPronunciationSortsWordsAndRemembersCorrectWords()
        {
            LanguageTransforms lt = Transforms("a");
            PronDictionary dict = (PronDictionary)lt.PronDictionaryLibraries.AddNewCollection();
            dict.Name = "Names";
            lt.PronunciationServer.UpdatePronEntries(new List<PronEntry> { Entry(dict, "Siobhan", "Shivawn") }, None, None, None);
            PronServer server = lt.PronunciationServer;
            List<PronServerState> states = new List<PronServerState>();
            // The lock guards the list, because the check runs while the test thread waits and
            // later reads it.
            server.PronServerStateChanged += (s, e) => { lock (states) states.Add(server.State); };
            Text2GoDoc doc = new Text2GoDoc();
            doc.Text = "Siobhan saw the quick brown fox jump over the lazy dgo.";

            lt.CheckPronunciation(new List<Text2GoDoc> { doc }, null, null);
            WaitFor(() => server.State == PronServerState.Complete);
            // "Siobhan" has a dictionary entry, so it counts as a corrected word, and "dgo" is the
            // only word left misspelt.
            MisspeltWord misspelt = server.MisspeltWordList.Single();
            Assert.Equal("dgo", misspelt.OriginalWord);
            Assert.Contains("dog", misspelt.Suggestions);
            // Correctly spelt words are counted: "the" appears twice.
            Assert.Contains(new KeyValuePair<string, int>("the", 2), server.CorrectlySpeltWordList);
            Assert.Equal("Siobhan", server.CorrectedWordList.Single().Key.OriginalWord);
            lock (states)
                Assert.Equal(states.OrderBy(s => s), states);

            server.UpdateCorrectWordList(new List<string> { "dgo" }, new List<string>());
            lt.CheckPronunciation(new List<Text2GoDoc> { doc }, null, null);
            WaitFor(() => server.State == PronServerState.Complete);
            Assert.Empty(server.MisspeltWordList);
            Assert.Contains(new KeyValuePair<string, int>("dgo", 1), server.CorrectWordList);
            // The added word is also logged as "+dgo" in the change list file.
            Assert.Equal(new[] { "+dgo" }, File.ReadAllLines(server.GetCorrectWordChangeListPathname()));

            // The compound word search ends on a very long word, and is not run again once done.
            doc.Text = "The " + string.Concat(Enumerable.Repeat("abcdefg", 8)) + " ends.";
            lt.CheckPronunciation(new List<Text2GoDoc> { doc }, null, null);
            WaitFor(() => server.State == PronServerState.Complete);
            server.FindCompoundWords();
            WaitFor(() => server.State == PronServerState.Complete);
            Assert.True(server.HaveLookedForCompoundWords);
        }

        [Fact]
        public void UploadedContributionIsDownloadedAndMerged()
        {
            string ftp = Path.Combine(root, "ftp");
            // The user instance sees only the uploads folder, while the admin instance is later
            // pointed at the whole ftp folder.
            string uploads = Path.Combine(ftp, "passolo90", "upload");
            Directory.CreateDirectory(uploads);

            // The user's machine: switching sharing on after the change starts the timed update.
            Text2GoSettings settings = new Text2GoSettings();
            // Sharing starts off, so that the edits below happen before it is switched on.
            settings.ReceivePronUpdates = false;
            settings.SharePronUpdates = false;
            settings.PronUpdateId = "tester";
            Text2GoSettingsUpdater updater = new Text2GoSettingsUpdater();
            // SetSettings is not public, so it is invoked through reflection to install these
            // settings in the updater.
            typeof(Text2GoSettingsUpdater).GetMethod("SetSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(updater, new object[] { settings });
            Environment.SetEnvironmentVariable(FTP.FTPclient.FolderVariable, uploads);
            LanguageTransforms user = Transforms("user", updater);
            PronDictionary dict = (PronDictionary)user.PronDictionaryLibraries.AddNewCollection();
            dict.Name = "Names";
            user.PronunciationServer.UpdatePronEntries(new List<PronEntry> { Entry(dict, "Zaphod", "Zafod") }, None, None, None);
            user.PronunciationServer.UpdateCorrectWordList(new List<string> { "frood" }, new List<string>());
            TextCleanupRules rules = (TextCleanupRules)user.TextCleanupRuleLibraries.AddNewCollection();
            rules.Name = "Mine";
            TextCleanupRule rule = rules.CreateRule();
            rule.Name = "Towel day";
            rule.RegExMatch = @"\bTD\b";
            rule.RegExReplace = "Towel day";
            rules.AddRule(rule);
            // As the rule editor saves a rule.
            user.SaveTransformCollection(rules);
            // Marks the rule as changed, so it is picked up for sharing.
            user.TextCleanupRuleLibraries.AddChangedRule(rule.Id);
            user.TextCleanupRuleLibraries.ProcessLoadedTransformCollections();
            updater.SharePronUpdates = true;
            // The expected file sits in the "en" folder, with a name built around the PronUpdateId
            // "tester".
            string upload = Path.Combine(uploads, "en", "unconfirmed_tester_1.pronupdate");
            // The wait also requires the manager to be back at Idle, so the upload has finished
            // before anything is checked.
            WaitFor(() => File.Exists(upload) && user.DownloadManager.State == PronUpdateManagerState.Idle);
            Assert.Null(user.DownloadManager.LastError);
            // The local change log is gone once its changes have been uploaded.
            Assert.False(File.Exists(user.PronDictionaryLibraries.GetChangeLogPathname()));

            // The administrator's machine, whose login sees the whole server. The contributor is
            // trusted already; an unknown one's files, and every cleanup rule file, are opened in
            // Notepad for review: its stand-in is put on the PATH, as the start command does.
            Environment.SetEnvironmentVariable(FTP.FTPclient.FolderVariable, ftp);
            LanguageTransforms admin = Transforms("admin");
            string shared = Path.Combine(admin.PronDictionaryLibraries.GetLoadPathname(), "Shared", "Contributors.xml");
            Contributors contributors = new Contributors();
            // The Id matches the upload file's name, so the merge attributes the upload to this
            // contributor.
            contributors.ContributorList.Add(new Contributor { Id = "unconfirmed_tester_1", Status = ContributorStatus.Trusted });
            contributors.Save(shared);
            // Before the merge, the admin instance has no entry for "Zaphod".
            Assert.Equal("Zaphod waves", admin.PerformTextCleanup(null, null, "Zaphod waves", true));

            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Notepad")) + ":" + path);
            try { admin.PronunciationServer.DownloadAndMergeContributions(); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            // After the merge, the entry, the correct word "frood" and the cleanup rule, with its
            // Id and name, all reach the admin instance, and the uploaded file is removed.
            Assert.Equal("Zafod waves", admin.PerformTextCleanup(null, null, "Zaphod waves", true));
            Assert.Contains("frood", File.ReadAllLines(admin.PronunciationServer.GetSharedCorrectWordListPathname()));
            Assert.Contains(admin.TextCleanupRuleLibraries.TransformCollections.OfType<TextCleanupRules>().SelectMany(c => c.Entries), r => r.Id == rule.Id && r.Name == "Towel day");
            Assert.False(File.Exists(upload));
            // One dictionary entry was uploaded, so the contributor's count is 1.
            Assert.Equal(1, Contributors.Load(shared).GetContributorById("unconfirmed_tester_1").PronEntryCount);

            // The administrator's own change log: a changed system dictionary entry is kept beside
            // an added one.
            PronDictionary system = (PronDictionary)admin.PronDictionaryLibraries.AddNewCollection();
            system.Name = "System";
            // This Author value makes the dictionary a system one.
            system.Author = StringLib.SYSTEM;
            system.Entries.Add(Entry(system, "Arthur", "Arther"));
            admin.SaveTransformCollection(system);
            PronEntryChangeLog log = new PronEntryChangeLog();
            // A change holds the old and the new entry: this one replaces "Arther" with "Arfur",
            // and a null old entry marks "Ford" as added.
            log.Entries.Add(new PronEntryChange(Entry(system, "Arthur", "Arther"), Entry(system, "Arthur", "Arfur")));
            log.Entries.Add(new PronEntryChange(null, Entry(system, "Ford", "Forde")));
            string logPath = Path.Combine(root, "admin.log");
            using (StreamWriter writer = new StreamWriter(logPath))
                new System.Xml.Serialization.XmlSerializer(typeof(PronEntryChangeLog)).Serialize(writer, log);
            admin.PronunciationServer.MergeLocalContributions(logPath);
            // Both the changed entry and the added entry are applied.
            Assert.Equal("Arfur and Forde", admin.PerformTextCleanup(null, null, "Arthur and Ford", true));
        }
    }
}
