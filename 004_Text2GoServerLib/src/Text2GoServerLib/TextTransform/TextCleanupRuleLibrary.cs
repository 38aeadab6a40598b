/*
 * Loads substitution-rule collections from XML, compiles each rule's regular expression, picks the
 * rules that fit the current voice, site, language and vendor, and applies those rules in order to
 * text. ProcessLoadedTransformCollections rebuilds the state: it clears the three rule lists,
 * sorts the collections, and runs each enabled collection through processTransformCollection,
 * which fills allTextCleanupRules. It then filters by the current voice, which splits that list
 * into internalTextCleanupRules, the ones performTransform applies, and
 * temporaryFilteredTextCleanupRules. individualRuleOptions is shared state: it decides which rules
 * are skipped at load, and it gains a Disabled entry for each rule whose expression fails to
 * compile. Load and save failures are reported in a message box rather than thrown, and return
 * null or false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace Text2GoServerLib.TextTransform
{
    /// <summary>
    /// Library of substitution lists whose entries are TextCleanupRule objects. Each rule is a
    /// regex match paired with a replacement string.
    /// </summary>
    public class TextCleanupRuleLibrary : TextTransformLibrary
    {
        /// <summary>
        /// Per-rule options matched to rules by Id; a rule whose option is Disabled is left out
        /// when collections are processed.
        /// </summary>
        private List<TextCleanupRuleOption> individualRuleOptions = new List<TextCleanupRuleOption>();
        /// <summary>
        /// Created on first use through the RuleChangeLog property; read it only through that
        /// property.
        /// </summary>
        private TextCleanupRuleChangeLog ruleChangeLog;
        /// <summary>
        /// Every rule that loaded, was not disabled and compiled, in the order the collections were
        /// processed; refilled by processTransformCollection.
        /// </summary>
        private List<TextCleanupRule> allTextCleanupRules = new List<TextCleanupRule>();
        /// <summary>
        /// Rules that passed the last voice filter; performTransform applies only these.
        /// </summary>
        private List<TextCleanupRule> internalTextCleanupRules = new List<TextCleanupRule>();
        /// <summary>
        /// Rules excluded by the last voice filter; kept apart so they can be told from the active
        /// ones.
        /// </summary>
        private List<TextCleanupRule> temporaryFilteredTextCleanupRules = new List<TextCleanupRule>();

        public TextCleanupRuleLibrary(LanguageTransforms languageTransforms, string loadPathname, 
            TextConverter textConverter) :
            base(languageTransforms, loadPathname, 
            "Substitution List Set", 
            "Substitution List Sets",
                textConverter)
        {
        }

        public List<TextCleanupRuleOption> IndividualRuleOptions
        {
            get { return individualRuleOptions; }
            // The setter never replaces the list reference. When the helper reports the two lists
            // differ, both are passed to duplicateTextCleanupRuleOptions, so anyone holding the
            // old list object keeps the same object.
            set
            {
                if (TextCleanupRuleOptionHelper.areTextCleanupRuleOptionsIdentical(individualRuleOptions, value) == false)
                {
                    TextCleanupRuleOptionHelper.duplicateTextCleanupRuleOptions(
                        individualRuleOptions, value);
                }
            }
        }

        /// <summary>
        /// The Singular form of the name that describes the type of Text Transforms managed by
        /// this library ("pronunciation list", "substitution list", etc.)
        /// </summary>
        override public string SingularName
        {
            get { return "substitution list"; }
        }
        /// <summary>
        /// The Plural form of the name that describes the type of Text Transforms managed by
        /// this library ("pronunciation lists", "substitution lists", etc.)
        /// </summary>
        override public string PluralName
        {
            get { return "substitution lists"; }
        }

        /// <summary>
        /// Looks up the collection by Id first, then by the fixed name. It creates and saves a new
        /// collection only if both lookups fail. A save failure is ignored here, and the new
        /// collection is still returned.
        /// </summary>
        override public TextTransformCollection EnsureDefaultUserCollectionExists(string id)
        {
            // try by Id first
            int index = getTransformCollectionIndexById(id);
            if (index != -1) return TransformCollections[index];

            // try by name
            index = getTransformCollectionIndexByName("Basic Substitution List");
            // A collection with the default name is reused even though its Id did not match the
            // one requested.
            if (index != -1) return TransformCollections[index];

            TextTransformCollection textTransformCollection = AddNewCollection();
            textTransformCollection.Name = "Basic Substitution List";
           textTransformCollection.Description = "Default user-defined list.  For both PCs and macs.";
           saveTransformCollection(textTransformCollection, GetTransformCollectionPathname(textTransformCollection));
            return textTransformCollection;
        }

        /// <summary>
        /// Same lookup order as EnsureDefaultUserCollectionExists, but for the shared list; a newly
        /// created shared list also gets the product name as its author.
        /// </summary>
        override public TextTransformCollection EnsureSharedUserCollectionExists(string id)
        {
            // try by Id first
            int index = getTransformCollectionIndexById(id);
            if (index != -1) return TransformCollections[index];

            // try by name
            index = getTransformCollectionIndexByName("Shared Substitution List");
            if (index != -1) return TransformCollections[index];

            TextTransformCollection textTransformCollection = AddNewCollection();
            textTransformCollection.Name = "Shared Substitution List";
            textTransformCollection.Description = "Default user-defined list.  For both PCs and macs.";
           textTransformCollection.Author = Locale.ProductName;
            saveTransformCollection(textTransformCollection, GetTransformCollectionPathname(textTransformCollection));
            return textTransformCollection;
        }

        /// <summary>
        /// Writes the collection as TextCleanupRules XML. The return value is true only if the
        /// whole write succeeded. Any exception is shown to the user and turned into false.
        /// </summary>
        public override bool saveTransformCollection(
             TextTransformCollection transformCollection, string pathname)
        {
            try
            {
                // LastUpdate and the version are changed before the write, so they stay changed in
                // memory even if the write then fails.
                transformCollection.LastUpdate = DateTime.Now;
                if (transformCollection.IsSystemCollection && TextTransform.CanEditSystemTransforms)
                {
                    // Only system collections get a version bump, and only while system transforms
                    // are editable.
                    transformCollection.IncrementVersion();
                }

                // Creates the target folder first, so a first save into a new location does not
                // fail.
                if (Directory.Exists(Path.GetDirectoryName(pathname)) == false)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(pathname));
                }

                XmlSerializer serializer
                    = new XmlSerializer(typeof(TextCleanupRules));
                TextWriter tw = new StreamWriter(pathname);
                try
                {
                    serializer.Serialize(tw, transformCollection);
                }
                finally
                {
                    // Closed in finally so the file handle is released even when serialization
                    // throws.
                    tw.Close();
                }

                // Reached only after a successful write, so a failed save leaves the collection
                // marked as modified.
                transformCollection.IsModified = false;
            }
            catch (Exception expn)
            {
                string msg = string.Format(
                    "Could not write the file \n{0}.\n" +
                    "Be sure it is not currently open in another application.\n\n" +
                    "Problem detail:\n{1}", pathname, expn.Message);

                MessageBox.Show(msg, "Save List" + "...",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reloads all collections from disk. It then drops each user rule that repeats a system
        /// rule, as judged by IsIdenticalMatch, and saves only the user collections that changed.
        /// System collections are never edited.
        /// </summary>
        public override void RemoveDuplicateUserEntries()
        {
            // find all other entries in the collection that match the new entry
            List<TextTransformCollection> transformCollections = LoadCollections();

            // prepare dup list to hold user collections
            List<TextCleanupRules> userTransformCollections = new List<TextCleanupRules>(transformCollections.Count);

            // only remove duplicates from user transforms   (preventing the user from temporarily editting the builtin ones)
            Dictionary<string, List<TextCleanupRule>> systemTransformDict = new Dictionary<string,List<TextCleanupRule>>();
            // Maps each RegExMatch string to every system rule with that pattern, so a user rule
            // is compared only against system rules with the same pattern.
            List<TextCleanupRule> regExRuleList;
            
            foreach (TextCleanupRules transformCollection in transformCollections)
            {
                if (transformCollection.IsSystemCollection == false)
                {
                    userTransformCollections.Add(transformCollection);
                    continue;
                }

                // add system entries to our regex to rule list dictionary
                foreach (TextCleanupRule rule in transformCollection.Entries)
                {
                    // Several system collections can hold the same pattern, so rules for one
                    // pattern build up in a single list.
                    if (systemTransformDict.TryGetValue(rule.RegExMatch, out regExRuleList))
                    {
                        regExRuleList.Add(rule);
                    }
                    else
                    {
                        regExRuleList = new List<TextCleanupRule>();
                        regExRuleList.Add(rule);
                        systemTransformDict[rule.RegExMatch] = regExRuleList;
                    }
                }
            }

            // iterate through the user collections, removing as dups from the system string to rule dictionary
            foreach (TextCleanupRules userCollection in userTransformCollections)
            {
                List<TextCleanupRule> systemRuleList;
                bool saveDupListIfModified = false;

                for (int i = 0; i < userCollection.Entries.Count; i++)
                {
                    TextCleanupRule userRule = userCollection.Entries[i];

                    if (systemTransformDict.TryGetValue(userRule.RegExMatch, out systemRuleList))
                    {
                        // iterate through the similar rules
                        foreach (TextCleanupRule systemRule in systemRuleList)
                        {
                            // remove user rule if matched
                            if (userRule.IsIdenticalMatch(systemRule))
                            {
                                saveDupListIfModified = true;

                                // remove it
                                userCollection.Entries.RemoveAt(i);         // user rule
                                // Removing at i shifts the next entry into slot i. Stepping back
                                // makes the loop look at it next. For example, removing entry 2 of
                                // 5 moves entry 3 to slot 2, and i becomes 1, then 2 again.
                                i--;
                                // The user rule is already gone, so it is not compared with the
                                // remaining system rules.
                                break;
                            }
                        }
                    }
                }

                // only save if changed
                if (saveDupListIfModified)
                {
                    // Saved to the collection's normal path, but only when at least one entry was
                    // removed.
                    this.saveTransformCollection(userCollection,
                        this.GetTransformCollectionPathname(userCollection));
                }
            }
        }


        #region Changed Rule Methods
        /// <summary>
        /// These three methods pass straight through to the change log, which is created on first
        /// use.
        /// </summary>
        public void AddChangedRule(string ruleId)
        {
            RuleChangeLog.AddChangedRule(ruleId);
        }

        public void RemoveChangedRule(string ruleId)
        {
            RuleChangeLog.RemoveChangedRule(ruleId);
        }

        public void ClearRuleChangeLog()
        {
            RuleChangeLog.Clear();
        }

        /// <summary>
        /// Saves the modified rules to a temp file and returns its path
        /// </summary>
        /// <returns>path to file with modified rules</returns>
        public string SaveChangedRulesToFile()
        {
            // Returns null when nothing has changed, so the caller can tell that no file was
            // written.
            if (RuleChangeLog.ChangedRuleList.Count == 0)
            {
                return null;
            }

            // AddNewCollection only serves to get an empty TextCleanupRules here. DeleteCollection
            // takes it back out of the library's set right away.
            TextCleanupRules changedRules = AddNewCollection() as TextCleanupRules;
            DeleteCollection(changedRules);         // temporary, remove it from the langTransform set

            changedRules.Name = "Temp";
            // Only rules in allTextCleanupRules can be written. A changed Id whose rule was
            // disabled or failed to compile is left out of the file.
            foreach (TextCleanupRule rule in allTextCleanupRules)
            {
                if (RuleChangeLog.ChangedRuleList.Contains(rule.Id))
                {
                    changedRules.Entries.Add(rule);
                }
            }

            // Takes the file name the collection would normally get, but puts the file in the
            // system temp folder.
            string tempPathname = Path.Combine(Path.GetTempPath(), Path.GetFileName(GetTransformCollectionPathname(changedRules)));
            bool isSaved = saveTransformCollection(changedRules, tempPathname);

            // clean up and return
            changedRules.Entries.Clear();
            // Returns null if the save failed, just as when there were no changes.
            return isSaved ? tempPathname : null;
        }


        #endregion


        /// <summary>
        /// The order matters. The lists are cleared first because processTransformCollection only
        /// appends to them. Filtering comes last because it reads the fully built
        /// allTextCleanupRules.
        /// </summary>
        public override void ProcessLoadedTransformCollections()
        {
            initializeForTransformCollections();
            sortTransformCollections();

            List<TextTransformCollection> transformCollections =
                EnabledTransformCollections;

            foreach (TextCleanupRules transformCollection in transformCollections)
            {
                processTransformCollection(transformCollection);
            }

            filterTextTransformsByCurrentVoice();
        }

        /// <summary>
        /// Deserializes one collection file. On any error it shows a message and returns null. If
        /// deserialization itself yields null, the foreach below throws, and that is caught the
        /// same way.
        /// </summary>
        override public TextTransformCollection loadTransformCollection(string transformCollectionPathname)
        {
            TextCleanupRules textCleanupRuleList = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TextCleanupRules));
                XmlTextReader reader = new XmlTextReader(transformCollectionPathname);
                try
                {
                    // With no resolver, the reader does not fetch external DTDs or entities named
                    // in the file.
                    reader.XmlResolver = null;
                    textCleanupRuleList = serializer.Deserialize(reader) as TextCleanupRules;
                }
                finally
                {
                    reader.Close();
                }

                // update the entry parent references
                foreach (TextCleanupRule entry in textCleanupRuleList.Entries)
                {
                    // Points each loaded entry back at its list straight after loading.
                    entry.ParentCollection = textCleanupRuleList;
                }
            }
            catch (Exception e)
            {
                string msg = string.Format(
                    "Could not load the list settings file: \"{0}\" due to the following error: {1}",
                    transformCollectionPathname, e.Message);
                MessageBox.Show(msg, Locale.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return textCleanupRuleList;
        }

        override protected TextTransformCollection CreateNewCollection()
        {
            return new TextCleanupRules();
        }

        /// <summary>
        /// Sorts each rule into the active or the excluded list. The first test that fails decides,
        /// and an empty rule field never excludes a rule. The rule's values are lowercased but the
        /// arguments are used as given. So a rule with Voice "Samantha" matches the name "samantha"
        /// but not "Samantha".
        /// </summary>
        override protected void filterTextTransformsByVoice(
	        string name, string language, string langCode, string vendor, string locationUrl)
        {
            this.temporaryFilteredTextCleanupRules.Clear();
            this.internalTextCleanupRules.Clear();

            foreach (TextCleanupRule rule in this.allTextCleanupRules)
            {
                // A website filter applies only when both the rule and the call supply a site. For
                // example, a rule for "news.example" is excluded when locationUrl is "blog".
                if (string.IsNullOrEmpty(rule.Website) == false &&
                    string.IsNullOrEmpty(locationUrl) == false &&
                    rule.Website.ToLower().Contains(locationUrl) == false)
                {
                    this.temporaryFilteredTextCleanupRules.Add(rule);
                } 
                else if (string.IsNullOrEmpty(rule.Voice) == false &&
                    rule.Voice.ToLower().Contains(name) == false)
                {
                    this.temporaryFilteredTextCleanupRules.Add(rule);
                }
                else if (string.IsNullOrEmpty(rule.LanguageVariant) == false &&
                    language != rule.LanguageVariant.ToLower() &&
                    langCode != rule.LanguageVariant.ToLower())
                {
                    this.temporaryFilteredTextCleanupRules.Add(rule);
                }
                else if (string.IsNullOrEmpty(rule.Vendor) == false &&
                    vendor.Contains(rule.Vendor.ToLower()) == false)
                {
                    this.temporaryFilteredTextCleanupRules.Add(rule);
                }
                else
                {
                    this.internalTextCleanupRules.Add(rule);
                }
            }
        }

        /// <summary>
        /// Applies the active rules in list order, each to the output of the one before. So rules
        /// "colour"→"color" then "color"→"hue" turn "colour" into "hue". With no active rules, the
        /// input string itself is returned.
        /// </summary>
        override public string performTransform(string originalText)
        {
            if (this.internalTextCleanupRules.Count == 0) return originalText;
            string transformedText = originalText;

            for (int i = 0; i < this.internalTextCleanupRules.Count; i++)
            {
                Regex expression = this.internalTextCleanupRules[i].Expression;
                // A rule with no compiled expression is skipped instead of failing.
                if (expression != null)
                {
                    transformedText = expression.Replace(transformedText,
                        this.internalTextCleanupRules[i].RegExReplace);
                }
            }

            return transformedText;
        }

        /// <summary>
        /// Gives missing Ids to rules and skips rules marked disabled. It compiles or reuses each
        /// remaining rule's regex and adds it to allTextCleanupRules. Bad patterns are disabled
        /// through individualRuleOptions and reported together in one message box.
        /// </summary>
        private void processTransformCollection(TextCleanupRules textTransforms)
        {
            StringBuilder sb = new StringBuilder();
            List<TextCleanupRule> removeList = new List<TextCleanupRule>();

            // make sure each rule has an Id
            bool saveListIfChanged = false;
            foreach (TextCleanupRule rule in textTransforms.Entries)
            {
                if (string.IsNullOrEmpty(rule.Id))
                {
                    // Ids are given before the disabled check, so even skipped rules get a
                    // persistent Id.
                    rule.Id = Guid.NewGuid().ToString();
                    saveListIfChanged = true;
                }

                TextCleanupRuleOption foundRule = individualRuleOptions.Find(
                    new FindTextCleanupRuleOptionByGuid(rule.Id).MatchByGuid);

                if (foundRule != null && foundRule.State == TextCleanupRuleState.Disabled)
                {
                    continue;
                }

                // Regex.ToString returns the pattern, so the rule is recompiled only if it has no
                // regex yet or its RegExMatch text has changed.
                if (rule.Expression == null || rule.Expression.ToString() != rule.RegExMatch)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(rule.RegExMatch))
                        {
                            // An empty pattern is turned into an ArgumentException on purpose.
                            // That way it takes the same report-and-disable path as a pattern
                            // Regex rejects.
                            throw new ArgumentException(
                                "Match should not be empty, use RegEx set to An Expression and \\b in front of and after to achieve identical results");
                        }

                        rule.Expression =new
                            Regex(rule.RegExMatch, rule.RegExOptions | RegexOptions.Compiled);
                    }
                    catch (ArgumentException expn)
                    {
                        sb.Append(string.Format(
                            "\nFilename: {0}\nMatch Expression: {1}\nProblem: {2}\n", rule.Name, rule.RegExMatch, expn.Message));
                        removeList.Add(rule);
                        continue;
                    }
                }

                // Only rules that are enabled and compiled reach the shared list used by filtering
                // and performTransform.
                this.allTextCleanupRules.Add(rule);
            }

            // save text entry (for the Id) if changed above
            if (saveListIfChanged)
            {
                // Saved once per collection, after all the new Ids are in place.
                this.saveTransformCollection(textTransforms,
                    this.GetTransformCollectionPathname(textTransforms));
            }

            // disable the entries with invalid expressions
            if (removeList.Count > 0)
            {
                for (int i = 0; i < removeList.Count; i++)
                {
                    TextCleanupRule rule = removeList[i];
                    TextCleanupRuleOption foundRule = individualRuleOptions.Find(
                        new FindTextCleanupRuleOptionByGuid(rule.Id).MatchByGuid);

                    // Any existing option for the rule is replaced, so each Id ends up with
                    // exactly one Disabled option. Later loads then skip the rule without trying
                    // to compile it again. The rule itself stays in the collection's entries.
                    if (foundRule != null) individualRuleOptions.Remove(foundRule);
                    individualRuleOptions.Add(new TextCleanupRuleOption(rule.Name, rule.Id, TextCleanupRuleState.Disabled));
                }

                // alert user of problems
                MessageBox.Show(string.Format(
                    "There are programmatic problems with the following regular expressions and they have been disabled until the next time you load your Substitution list options panel:\n{0}", sb.ToString()), Locale.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Empties all three rule lists so a reload starts fresh instead of adding to the last run.
        /// </summary>
        private void initializeForTransformCollections()
        {
            this.allTextCleanupRules.Clear();
            this.internalTextCleanupRules.Clear();
            this.temporaryFilteredTextCleanupRules.Clear();
        }

        #region FindTextCleanupRuleOption Class
        /// <summary>
        /// Holds an Id so that MatchByGuid can be passed to List.Find as a predicate.
        /// </summary>
        public class FindTextCleanupRuleOptionByGuid
        {
            private string guid;

            public FindTextCleanupRuleOptionByGuid(string guid)
            {
                this.guid = guid;
            }

            public bool MatchByGuid(TextCleanupRuleOption option)
            {
                return (option.Id == this.guid);
            }
        }
        #endregion

        #region ChangeLog Properties
        /// <summary>
        /// Creates the change log on first access from GetChangeLogPathname and reuses it
        /// afterwards.
        /// </summary>
        private TextCleanupRuleChangeLog RuleChangeLog
        {
            get
            {
                if (ruleChangeLog == null)
                {
                    ruleChangeLog = new TextCleanupRuleChangeLog(GetChangeLogPathname());
                }

                return ruleChangeLog;
            }
        }
        #endregion
    }
}
