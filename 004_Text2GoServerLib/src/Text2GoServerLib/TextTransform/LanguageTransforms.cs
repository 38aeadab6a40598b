/*
 * Builds, for one language, the pronunciation-dictionary and text-cleanup-rule libraries together
 * with the settings that order and tune them, and serves them to callers as one remote object. The
 * constructor works out per-language folders, loads each settings file, hands its order to the
 * matching library and only then loads that library. The pronunciation checker and the download
 * manager are given this same instance. Text passes through the cleanup rules first and then, if
 * asked, through the dictionaries, each filtered by voice and location. Settings are written back
 * only when marked modified, and renaming a collection moves its file on disk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Text2GoLib;

namespace Text2GoServerLib.TextTransform
{
	/// <summary>
	/// Derives from MarshalByRefObject, so callers in another application domain get a proxy to
	/// this instance rather than a copy of it.
	/// </summary>
	public class LanguageTransforms : MarshalByRefObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LanguageTransforms(Text2GoSettingsUpdater settingsUpdater, string dictionariesPath, string textRuleLibraryPath, string languageId, TextConverter textConverter)
		{
			m_languageId = languageId;
			m_dictionariesPath = dictionariesPath;
			// Only English, the neutral id "en" the server passes, uses the base folder itself; any
			// other language gets a subfolder named by its id, e.g. "fr" gives dictionariesPath\fr.
			if (!IsEnglish) {
				m_dictionariesPath = Path.Combine(m_dictionariesPath, m_languageId);
			}
			m_pronDictionaryLibrary = new PronDictionaryLibrary(this, m_dictionariesPath, textConverter);
			// The saved order must be read and passed to the library by ConfigureDictionaries
			// before Load runs; without it the library would not have the saved order when it
			// loads.
			LoadPronDictionarySettings();
			ConfigureDictionaries();
			m_pronDictionaryLibrary.Load();
			
			// The pronunciation checker shares this instance and the same language-specific
			// dictionary folder.
			m_pronServer = new PronServer(this, m_dictionariesPath);

			m_textRuleLibraryPath = textRuleLibraryPath;
			if (!IsEnglish) {
				m_textRuleLibraryPath = Path.Combine(m_textRuleLibraryPath, m_languageId);
			}
			m_textRuleLibrary = new TextCleanupRuleLibrary(this, m_textRuleLibraryPath, textConverter);
			// Same sequence as for the dictionaries: read the settings, apply order and per-rule
			// options, then load.
			LoadTextCleanupRuleSettings();
			ConfigureTextCleanupRules();
			m_textRuleLibrary.Load();

			m_downloadManager = new Sharing.DownloadManager(settingsUpdater, this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTransformOptionsPathname()
		{
			return Path.Combine(m_dictionariesPath, PronDictionarySettings.FileName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadPronDictionarySettings()
		{
			// If the file is missing and the language is English, the older app-wide settings act
			// as the source of the dictionary order; for other languages the default empty
			// settings stay.
			if (File.Exists(GetTransformOptionsPathname()))
			{
				//  We were unable to load the options file correctly, so we'll just leave the 
				//  settings in their default (empty) state.
				try
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(PronDictionarySettings));
					XmlTextReader reader = new XmlTextReader(GetTransformOptionsPathname());
					// A null resolver stops the reader from fetching external DTDs or entities
					// named in the file.
					reader.XmlResolver = null;
					try
					{
						m_pronDictionarySettings = xmlSerializer.Deserialize(reader) as PronDictionarySettings;
					}
					finally
					{
						reader.Close();
					}
					// Settings just read match the file, so they are not dirty and SaveSettings
					// will not rewrite them.
					m_pronDictionarySettings.IsModified = false;
				}
				catch (Exception ex)
				{
					string message = string.Format("An error prevented Text2Go from loading the dictionary options file: {0} The error received was: {1}", GetTransformOptionsPathname(), ex.Message);
					MessageBox.Show(message, "Load Unsuccessful", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				// Legacy transform ordering for base language dictionaries

				if (IsEnglish)
				{
					// Legacy options are used only when nothing is set yet, and are placed in a
					// new list so edits here do not change the app-wide list object.
					if (m_pronDictionarySettings.PronDictionaryOptions == null)
					{
						List<TextTransformOptions> legacyPronDictionaryOptions = AppConfig.SettingsProvider.GetInstance().GetSettings().PronDictionaryOptions;
						if (legacyPronDictionaryOptions != null && legacyPronDictionaryOptions.Count > 0)
						{
							m_pronDictionarySettings.PronDictionaryOptions = new List<TextTransformOptions>(legacyPronDictionaryOptions);
						}
					}
					// Still marked unmodified after importing the legacy order, so no file is
					// written for it until some other change sets IsModified.
					m_pronDictionarySettings.IsModified = false;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SavePronDictionarySettings()
		{
			try
			{
				// Creates the language subfolder on first save, for example when a non-English
				// language has never had settings saved.
				if (!Directory.Exists(Path.GetDirectoryName(GetTransformOptionsPathname())))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(GetTransformOptionsPathname()));
				}

				XmlSerializer xml_serializer = new XmlSerializer(typeof(PronDictionarySettings));
				// StreamWriter replaces any existing file at this path.
				using (TextWriter writer = new StreamWriter(GetTransformOptionsPathname()))
				{
					xml_serializer.Serialize(writer, m_pronDictionarySettings);
					writer.Close();
				}

				// Cleared only after a successful write; if writing throws, the flag stays set and
				// a later SaveSettings tries again.
				m_pronDictionarySettings.IsModified = false;
			}
			catch (Exception ex)
			{
				string message = string.Format("An error prevented Text2Go from saving the dictionary options file: {0} The error received was: {1}", GetTransformOptionsPathname(), ex.Message);
				MessageBox.Show(message, "Save Unsuccessful", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTextCleanupRuleSettingsPathname()
		{
			return Path.Combine(m_textRuleLibraryPath, TextCleanupRuleSettings.FileName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadTextCleanupRuleSettings()
		{
			// Same load pattern as the dictionary settings, but the English fallback imports two
			// lists, each checked and copied on its own.
			if (File.Exists(GetTextCleanupRuleSettingsPathname()))
			{
				//  We were unable to load the options file correctly, so we'll just leave the 
				//  settings in their default (empty) state.
				try
				{
					XmlSerializer xml_serializer = new XmlSerializer(typeof(TextCleanupRuleSettings));
					XmlTextReader reader = new XmlTextReader(GetTextCleanupRuleSettingsPathname());
					reader.XmlResolver = null;
					try
					{
						m_textCleanupRuleSettings = xml_serializer.Deserialize(reader) as TextCleanupRuleSettings;
					}
					finally
					{
						reader.Close();
					}
					m_textCleanupRuleSettings.IsModified = false;
				}
				catch (Exception ex)
				{
					string message = string.Format("An error prevented Text2Go from loading the cleanup rule options file: {0} The error received was: {1}", GetTextCleanupRuleSettingsPathname(), ex.Message);
					MessageBox.Show(message, "Load Unsuccessful", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				// Legacy transform ordering for base language rules

				if (IsEnglish)
				{
					if (m_textCleanupRuleSettings.IndividualTextCleanupRuleOption == null)
					{
						List<TextCleanupRuleOption> legacyTextCleanupRuleIndividualOptions = AppConfig.SettingsProvider.GetInstance().GetSettings().IndividualTextCleanupRuleOption;
						if (legacyTextCleanupRuleIndividualOptions != null && legacyTextCleanupRuleIndividualOptions.Count > 0)
						{
							m_textCleanupRuleSettings.IndividualTextCleanupRuleOption = new List<TextCleanupRuleOption>(legacyTextCleanupRuleIndividualOptions);
						}
					}
					if (m_textCleanupRuleSettings.TextCleanupRulesOptions == null)
					{
						List<TextTransformOptions> legacyTextCleanupRuleOptions = AppConfig.SettingsProvider.GetInstance().GetSettings().TextCleanupRuleOptions;
						if (legacyTextCleanupRuleOptions != null && legacyTextCleanupRuleOptions.Count > 0)
						{
							m_textCleanupRuleSettings.TextCleanupRulesOptions = new List<TextTransformOptions>(legacyTextCleanupRuleOptions);
						}
					}
					m_textCleanupRuleSettings.IsModified = false;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveTextCleanupRuleSettings()
		{
			try
			{
				if (!Directory.Exists(Path.GetDirectoryName(GetTextCleanupRuleSettingsPathname())))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(GetTextCleanupRuleSettingsPathname()));
				}

				XmlSerializer xml_serializer = new XmlSerializer(typeof(TextCleanupRuleSettings));
				using (TextWriter writer = new StreamWriter(GetTextCleanupRuleSettingsPathname()))
				{
					xml_serializer.Serialize(writer, m_textCleanupRuleSettings);
					writer.Close();
				}

				m_textCleanupRuleSettings.IsModified = false;
			}
			catch (Exception ex)
			{
				string message = string.Format("An error prevented Text2Go from saving the cleanup rule options file: {0} The error received was: {1}", GetTextCleanupRuleSettingsPathname(), ex.Message);
				MessageBox.Show(message, "Save Unsuccessful", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public string LanguageId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_languageId; }
		}

		public bool IsEnglish
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_languageId == "en"; }
		}

		public string LanguageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanguageCultureInfo.EnglishName; }
		}

		public CultureInfo LanguageCultureInfo
		{
			// Builds a new CultureInfo on every call; an id the framework does not know makes this
			// getter throw.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return new CultureInfo(m_languageId); }
		}

		public PronDictionaryLibrary PronDictionaryLibraries
		{
			// Synchronized getters lock on this instance, so they wait while another synchronized
			// member of it runs.
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			get { return m_pronDictionaryLibrary; }
		}

		public PronDictionarySettings PronDictionarySettings
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			get { return m_pronDictionarySettings; }
		}

		public TextCleanupRuleLibrary TextCleanupRuleLibraries
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			get { return m_textRuleLibrary; }
		}

		public TextCleanupRuleSettings TextRuleLibrarySettings
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			get { return m_textCleanupRuleSettings; }
		}

		public PronServer PronunciationServer
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_pronServer; }
        }

		public Text2GoServerLib.TextTransform.Sharing.DownloadManager DownloadManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_downloadManager; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string PerformTextCleanup(string currentVoiceName, string locationUrl, string originalText, bool includeDictionary)
		{
			// The filter state lives in each library, so it is set just before that library
			// transforms the text.
			m_textRuleLibrary.setCurrentFilter(currentVoiceName, locationUrl);
			string cleanupText = m_textRuleLibrary.performTransform(originalText);

			if (!includeDictionary)
			{
				return cleanupText;
			}

			// Dictionaries run on the already cleaned text, never on the original.
			m_pronDictionaryLibrary.setCurrentFilter(currentVoiceName, locationUrl);
			return m_pronDictionaryLibrary.performTransform(cleanupText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CheckPronunciation(List<Text2GoDoc> documents, string currentVoiceName, string dictionaryFilter)
		{
			// The location comes from the first document only; with an empty list both filters get
			// a null location.
			string locationUrl = null;
			if (documents.Count > 0)
			{
				locationUrl = documents[0].LocationUrl;
			}

			m_textRuleLibrary.setCurrentFilter(currentVoiceName, locationUrl);
			m_pronDictionaryLibrary.setCurrentFilter(currentVoiceName, locationUrl);
			m_pronServer.checkPronunciation(documents, dictionaryFilter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveSettings()
		{
			// Each file is written only if its settings are marked modified, so calling this with
			// no changes touches no file.
			if (m_pronDictionarySettings.IsModified)
			{
				SavePronDictionarySettings();
			}

			if (m_textCleanupRuleSettings.IsModified)
			{
				SaveTextCleanupRuleSettings();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveTransformCollection(TextTransformCollection transformCollection)
		{
			TextTransformLibrary library = transformCollection.Library;
			// The library that owns the collection derives the target path from the collection
			// itself.
			library.saveTransformCollection(transformCollection, library.GetTransformCollectionPathname(transformCollection));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RenameTransformCollection(TextTransformCollection transformCollection, string newName)
		{
			TextTransformLibrary library = transformCollection.Library;
			string originalName = transformCollection.Name;
			// An unnamed collection has no existing file, so the old path stays empty and no move
			// is attempted.
			string dictionaryPathname = string.Empty;
			if (!string.IsNullOrEmpty(originalName))
			{
				dictionaryPathname = library.GetTransformCollectionPathname(transformCollection);
			}
			// The name is set first because GetTransformCollectionPathname derives the path from
			// it.
			transformCollection.Name = newName;
			string newDictionaryPathname = library.GetTransformCollectionPathname(transformCollection);
			// Short-circuit order: the file is moved only when nothing exists at the new path.
			// Example: renaming "Names" to "People" when People's file already exists restores
			// "Names" and returns false, leaving both files as they were.
			if (File.Exists(newDictionaryPathname) ||
				(!string.IsNullOrEmpty(originalName) ? !FileUtilities.moveFile(dictionaryPathname, newDictionaryPathname) : false))
			{
				transformCollection.Name = originalName;
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateImmediately()
		{
			m_downloadManager.UpdateImmediately();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConfigureDictionaries()
		{
			if (m_pronDictionaryLibrary != null)
			{
				// Null settings or a null list are passed on as a null order;
				// ProcessLoadedTransformCollections then reapplies the order to collections
				// already loaded, so this can be called again after the settings change.
				List<TextTransformOptions> transformOrderList = (m_pronDictionarySettings != null) ? m_pronDictionarySettings.PronDictionaryOptions : null;
				m_pronDictionaryLibrary.setTransformCollectionOrder(transformOrderList);
				m_pronDictionaryLibrary.ProcessLoadedTransformCollections();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConfigureTextCleanupRules()
		{
			if (m_textRuleLibrary != null)
			{
				List<TextTransformOptions> transformOrderList = (m_textCleanupRuleSettings != null) ? m_textCleanupRuleSettings.TextCleanupRulesOptions : null;
				List<TextCleanupRuleOption> ruleSettingList = (m_textCleanupRuleSettings != null) ? m_textCleanupRuleSettings.IndividualTextCleanupRuleOption : null;
				m_textRuleLibrary.setTransformCollectionOrder(transformOrderList);
				// Per-rule options are set alongside the collection order before the loaded
				// collections are processed again.
				m_textRuleLibrary.IndividualRuleOptions = ruleSettingList;
				m_textRuleLibrary.ProcessLoadedTransformCollections();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
		public override Object InitializeLifetimeService()
		{
			return null;
		}

		string m_languageId;
		PronServer m_pronServer;
		Text2GoServerLib.TextTransform.Sharing.DownloadManager m_downloadManager;
		string m_dictionariesPath;
		PronDictionaryLibrary m_pronDictionaryLibrary;
		PronDictionarySettings m_pronDictionarySettings = new PronDictionarySettings();
		TextCleanupRuleLibrary m_textRuleLibrary;
		TextCleanupRuleSettings m_textCleanupRuleSettings = new TextCleanupRuleSettings();
		string m_textRuleLibraryPath;
	}
}
