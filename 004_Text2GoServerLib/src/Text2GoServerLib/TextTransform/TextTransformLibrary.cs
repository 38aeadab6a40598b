/*
 * Keeps a directory-backed library of text-transform rule collections for one language, exposed
 * over .NET Remoting with no lease expiry. Load reads every file with the configured extension
 * through the subclass loader. It fills in a missing name from the file name and a missing Id by
 * generating one and saving the file back. The finished list then goes to
 * ProcessLoadedTransformCollections. A separate list of TextTransformOptions, matched by Id,
 * decides which collections are enabled and the order sortTransformCollections puts them in.
 * setCurrentFilter turns a voice name and page URL into lowercase voice, culture, language code,
 * vendor and host values. It then hands them to the subclass filter, which
 * filterTextTransformsByCurrentVoice repeats later with the cached values.
 */
using System;
using System.Collections.Generic;
using Text2GoLib;
using System.IO;
using System.Globalization;


namespace Text2GoServerLib.TextTransform
{
    public abstract class TextTransformLibrary : MarshalByRefObject
    {
        private LanguageTransforms _language;
        /// <summary>
        /// Load clears this list and then replaces it with a new one; each collection gets a
        /// back-reference to this library through Library.
        /// </summary>
        private List<TextTransformCollection> _transformCollections = new List<TextTransformCollection>();
        /// <summary>
        /// Desired order and enablement of collections, matched to them by Id.
        /// </summary>
        private List<TextTransformOptions> _transformCollectionOrder = new List<TextTransformOptions>();
        /// <summary>
        /// Cached filter values, all lowercase; voice name and host name also serve as the change
        /// check in setCurrentFilter.
        /// </summary>
        private string _currentVoiceName = string.Empty;
        private string _currentCultureName = string.Empty;
        private string _currentHostName = string.Empty;
        private string _currentVendor = string.Empty;
        private string _currentLangCode = string.Empty;
        private string _currentNarrator = string.Empty;
        /// <summary>
        /// Directory holding one file per collection; the constructor creates it if absent.
        /// </summary>
        private string _loadPathname;
        private string _extension;
        private string _changeLogFilename;
        private string _unusedPathname;
        private TextConverter _TextConverter;

        public abstract string SingularName { get; }
        public abstract string PluralName { get; }

        public TextTransformLibrary(LanguageTransforms languageTransforms,
                                    string loadPathname,
                                    string extension,
                                    string changeLogFilename,
                                    TextConverter textConverter)
        {
            _language = languageTransforms;
            _loadPathname = loadPathname;
            _extension = extension;
            _changeLogFilename = changeLogFilename;
            _TextConverter = textConverter;

            // Creating the directory up front gives later file listing and saving a directory to
            // work in.
            if (!Directory.Exists(_loadPathname))
                Directory.CreateDirectory(_loadPathname);
                
        }

        public int TotalEntryCount
        {
            get
            {
                int count = 0;
                // Counts entries in every loaded collection, enabled or not.
                foreach (TextTransformCollection collection in _transformCollections)
                    count += collection.EntryCount;
                return count;
            }
        }

        public LanguageTransforms Language
        {
            get
            {
                return _language;
            }
        }

        public List<TextTransformCollection> TransformCollections
        {
            get
            {
                // Returns the live list, so callers' changes act on the library directly. Because
                // Load clears this list before swapping in a new one, a reference taken before
                // Load ends up empty.
                return _transformCollections;
            }
        }

        public List<TextTransformCollection> EnabledTransformCollections
        {
            get
            {
                // Picking and ordering the enabled collections is left to the helper, using the
                // stored order list.
                return TextTransformOptionsHelper.getEnabledCollections(_transformCollections,
                                                                        _transformCollectionOrder);
            }
        }

        public List<TextTransformCollection> GetTransformCollectionsByAuthor(bool isSystem)
        {
            List<TextTransformCollection> list = new List<TextTransformCollection>(_transformCollections.Count);
            // True returns system collections and false user ones, keeping the current list order.
            foreach (TextTransformCollection collection in _transformCollections)
                if (collection.IsSystemCollection == isSystem)
                    list.Add(collection);
            return list;
        }

        public void setTransformCollectionOrder(List<TextTransformOptions> transformCollectionOrder)
        {
            // When the option lists are identical nothing changes; otherwise the helper brings the
            // stored order in line with the new one. Collections are not re-sorted here.
            if (TextTransformOptionsHelper.areTextTransformOptionsIdentical(_transformCollectionOrder,
                                                                            transformCollectionOrder))
                return;

            TextTransformOptionsHelper.duplicateTextTransformOptions(_transformCollectionOrder,
                                                                     transformCollectionOrder);
        }

        public void Load()
        {
            _transformCollections.Clear();
            _transformCollections = LoadCollections();
            // Subclass processing runs only after every file has been read and given a name, an Id
            // and a library reference.
            ProcessLoadedTransformCollections();
        }

        /**
         * Set the specific filter conditions to be used to override the tags defined by 
         * the transform collection. Used to hide UI options when certain voices are not
         * in use and to apply the rules by language instead of voice as well.
         */
        public void setCurrentFilter(string currentVoiceName, string locationUrl)
        {
            // Unfortunately, we can identifiy engines by language, name, and vendor without a clue
            // about the version of the engine in use. To that end if we restrict searches by
            // the language but not the name/vendor/URL then the transforms will be too broadly applied.
            // Making the name public and fixed is probably the best solution but that's unclear in the
            // near time.

            string lcTargetVoiceName = string.IsNullOrEmpty(currentVoiceName) ? string.Empty
                                                                              : currentVoiceName.ToLower();
            // Voice and host are both lowercased so the change check and the filters compare them
            // without regard to case.
            string hostNameFromURL = StringUtilities.GetHostNameFromURL(locationUrl).ToLower();

            // An early return keeps the culture, vendor and language code from the previous call,
            // since they derive from the same voice.
            if (_currentVoiceName == lcTargetVoiceName && _currentHostName == hostNameFromURL)
                return;


            _currentVoiceName = lcTargetVoiceName;
            // Derived values are reset first, so a voice with no attributes filters with empty
            // culture, vendor and language code.
            _currentCultureName = string.Empty;
            _currentVendor = string.Empty;
            _currentLangCode = string.Empty;
            _currentHostName = hostNameFromURL;

            // Starts as the lowercased name passed in and becomes the voice's lowercased
            // FriendlyName when attributes are found. It is cached for later re-filtering.
            string narrator = _currentVoiceName;
            VoiceAttributes textToSpeechVoice = null;
            if (!string.IsNullOrEmpty(currentVoiceName))
                textToSpeechVoice = _TextConverter.getAttributesForVoice(currentVoiceName);
            if (null != textToSpeechVoice)
            {
                narrator = textToSpeechVoice.FriendlyName.ToLower();
                string cultureName = string.Empty;
                CultureInfo culture = textToSpeechVoice.VoiceCulture;
                if (null != culture)
                    cultureName = culture.Name.ToLower();

                string voiceVendor = string.Empty;
                if (!string.IsNullOrEmpty(textToSpeechVoice.Vendor))
                {
                    voiceVendor = textToSpeechVoice.Vendor.ToLower();
                    // A vendor string containing one of two known names is collapsed to that bare
                    // name, so longer vendor descriptions match filters written for the short
                    // name. Any other vendor stays as its full lowercased string.
                    if (voiceVendor.Contains("microsoft"))
                        voiceVendor = "microsoft";
                    else
                        if (voiceVendor.Contains("loquendo"))
                            voiceVendor = "loquendo";
                }

                _currentCultureName = cultureName;
                _currentVendor = voiceVendor;
                // The language code stays empty when the voice supplies none.
                if (!string.IsNullOrEmpty(textToSpeechVoice.LangCode))
                    _currentLangCode = textToSpeechVoice.LangCode.ToLower();
            }

            _currentNarrator = narrator;
            filterTextTransformsByVoice(narrator, _currentCultureName, _currentLangCode, _currentVendor, _currentHostName);
        }

        public string GetTransformCollectionPathname(TextTransformCollection transformCollection)
        {
            // Path.ChangeExtension replaces any dotted suffix in the name. For example, with
            // extension ".tt", the name "Rules" maps to Rules.tt and "v1.2" maps to v1.tt under
            // the load directory.
            return Path.Combine(_loadPathname,
                                Path.ChangeExtension(transformCollection.Name, _extension));
        }

        public string GetChangeLogPathname()
        {
            return Path.Combine(_loadPathname,
                                _changeLogFilename);
        }

        public string GetLoadPathname()
        {
            return _loadPathname;
        }

        /**
         * Adds a new TextTransformCollection to the collection of available collections.
         */
        public TextTransformCollection AddNewCollection()
        {
            // The collection gets a fresh GUID Id, the library's language and version "1.0.0". No
            // file is written here, so it exists only in memory until saved.
            TextTransformCollection newCollection = CreateNewCollection();

            newCollection.Id = System.Guid.NewGuid().ToString();
            newCollection.Library = this;
            newCollection.Language = Language.LanguageId;
            newCollection.Version = "1.0.0";
            _transformCollections.Add(newCollection);

            return newCollection;
        }

        public void DeleteCollection(TextTransformCollection collection)
        {
            // The collection is removed from memory first. The file is moved to the recycle bin
            // only when there is a name, because its path is built from the name.
            _transformCollections.Remove(collection);

            if (!string.IsNullOrEmpty(collection.Name))
            {
                List<string> files = new List<string>();
                files.Add(GetTransformCollectionPathname(collection));
                FileUtilities.moveFilesToRecycleBin(files);
            }
        }

        public void filterTextTransformsByCurrentVoice()
        {
            // Reruns the subclass filter with the cached values, for example after collections
            // have changed.
            filterTextTransformsByVoice(_currentNarrator, _currentCultureName, _currentLangCode, _currentVendor, _currentHostName);
        }

        public int getTransformCollectionIndexById(string id)
        {
            return TextTransformOptionsHelper.getTransformCollectionIndexById(_transformCollections, id);
        }

        public override object InitializeLifetimeService()
        {
            // A null lifetime lease keeps the remoted object from expiring.
            return null;
        }

        protected void sortTransformCollections()
        {
            // Walks the order list and moves each matched collection into the next front slot i.
            // Unmatched Ids do not advance i, and collections not in the order keep their relative
            // order after the ordered ones. Example: [A,B,C] with order [C,X,A]: C moves from 2 to
            // 0 giving [C,A,B] and i=1; X is skipped; A is already at 1, so the result is [C,A,B].
            int i = 0;
            int srcIndex;
            TextTransformCollection srcCollection;
            foreach (TextTransformOptions option in _transformCollectionOrder)
            {
                // The index is looked up again on each pass because earlier moves shift positions.
                srcIndex = getTransformCollectionIndexById(option.Id);
                if (srcIndex != -1)
                {
                    if (srcIndex != i)
                    {
                        srcCollection = _transformCollections[srcIndex];
                        _transformCollections.RemoveAt(srcIndex);
                        _transformCollections.Insert(i, srcCollection);
                    }
                    ++i;
                }
            }
        }

        public abstract string performTransform(string originalText);

        public abstract TextTransformCollection EnsureDefaultUserCollectionExists(string id);
        public abstract TextTransformCollection EnsureSharedUserCollectionExists(string id);

        public abstract bool saveTransformCollection(TextTransformCollection transformCollection, string pathname);
        /// <summary>
        /// Called by Load once the new list is in place.
        /// </summary>
        public abstract void ProcessLoadedTransformCollections();
        public abstract TextTransformCollection loadTransformCollection(string transformCollectionPathname);
        public abstract void RemoveDuplicateUserEntries();

        protected int getTransformCollectionIndexByName(string name)
        {
            return TextTransformOptionsHelper.getTransformCollectionIndexByName(_transformCollections, name);
        }

        protected abstract TextTransformCollection CreateNewCollection();

        protected List<TextTransformCollection> LoadCollections()
        {
            List<TextTransformCollection> collections = new List<TextTransformCollection>();
            // Files for which the loader returns null are skipped silently.
            string[] files = FileUtilities.getFilesInDirectory(_loadPathname,
                                                               "*" + _extension);
            TextTransformCollection transformCollection;
            foreach (string filePath in files)
            {
                transformCollection = loadTransformCollection(filePath);
                if (null != transformCollection)
                {
                    if (string.IsNullOrEmpty(transformCollection.Name))
                        transformCollection.Name = Path.GetFileNameWithoutExtension(filePath);
                    if (string.IsNullOrEmpty(transformCollection.Id))
                    {
                        transformCollection.Id = System.Guid.NewGuid().ToString();
                        // Saving right away makes the generated Id persist, so the collection
                        // keeps the same Id on the next load.
                        saveTransformCollection(transformCollection, filePath);
                    }
                    transformCollection.Library = this;
                    collections.Add(transformCollection);
                }
            }
            return collections;
        }

        /// <summary>
        /// Both callers pass the host name taken from the URL, not the full URL, in the parameter
        /// named locationUrl.
        /// </summary>
        protected abstract void filterTextTransformsByVoice(string name, string language, string langCode, string vendor, string locationUrl);
    }
}
