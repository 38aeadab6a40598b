/*
 * Holds the cleanup-rule settings of one language, in the same way PronDictionarySettings holds
 * the dictionary settings: the order and enabled state of the rule lists, the options of single
 * rules, and the ids of the default and the shared user list. Setters mark the settings modified
 * only on a real change; clearing the flag is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Text2GoServerLib.TextTransform
{
    public class TextCleanupRuleSettings : MarshalByRefObject
    {
        public const string FileName = "TextCleanupRuleSettings.xml";

        private List<TextTransformOptions> _TextCleanupRulesOptions = new List<TextTransformOptions>();
        private List<TextCleanupRuleOption> _IndividualTextCleanupRuleOption = new List<TextCleanupRuleOption>();
        private string _DefaultUserRuleLibraryId;
        private string _SharedUserRuleId;
        private bool _IsModified;

        public List<TextTransformOptions> TextCleanupRulesOptions
        {
            get { return _TextCleanupRulesOptions; }
            set
            {
                if (TextTransformOptionsHelper.areTextTransformOptionsIdentical(_TextCleanupRulesOptions, value))
                    return;
                TextTransformOptionsHelper.duplicateTextTransformOptions(_TextCleanupRulesOptions, value);
                _IsModified = true;
            }
        }

        public List<TextCleanupRuleOption> IndividualTextCleanupRuleOption
        {
            get { return _IndividualTextCleanupRuleOption; }
            set
            {
                if (TextCleanupRuleOptionHelper.areTextCleanupRuleOptionsIdentical(_IndividualTextCleanupRuleOption, value))
                    return;
                TextCleanupRuleOptionHelper.duplicateTextCleanupRuleOptions(_IndividualTextCleanupRuleOption, value);
                _IsModified = true;
            }
        }

        public string DefaultUserRuleLibraryId
        {
            get { return _DefaultUserRuleLibraryId; }
            set
            {
                if (_DefaultUserRuleLibraryId != value)
                {
                    _DefaultUserRuleLibraryId = value;
                    _IsModified = true;
                }
            }
        }

        public string SharedUserRuleId
        {
            get { return _SharedUserRuleId; }
            set
            {
                if (_SharedUserRuleId != value)
                {
                    _SharedUserRuleId = value;
                    _IsModified = true;
                }
            }
        }

        [XmlIgnore]
        public bool IsModified
        {
            get { return _IsModified; }
            set { _IsModified = value; }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
