/*
 * Keeps a fixed, ordered list of text import rules and runs the ones that belong to a requested
 * stage. Rules run either against a document or, for the pre-convert stage, against a plain string
 * handed from one rule to the next. The list is built once, when the single instance is first
 * created on access.
 */
using System.Windows.Forms;
using SpeechLib;
using EBook;
using Text2GoLib;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Security.Principal;
using Text2GoLib.LanguageCodes;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using Text2GoLib.Rules;

namespace Text2GoServerLib
{
    public class TextImportRuleManager
    {
        #region Static Member Variables
        private static TextImportRuleManager _Instance;
        #endregion

        #region Static Properties
        public static TextImportRuleManager Instance
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            get
            {
                if (_Instance == null)
                    _Instance = new TextImportRuleManager();
                return _Instance;
            }
        }
        #endregion

        #region Private Member Variables
        private List<ITextImportRule> _Rules = new List<ITextImportRule>();
        #endregion

        #region Constructor
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private TextImportRuleManager()
        {
            // Within a stage, rules run in the order they are added here, so reordering these
            // lines changes the output.
            _Rules.Add(new PauseAfterHeadingsRule());
            _Rules.Add(new ReplaceDoubleDashWithPauseRule());
            _Rules.Add(new ReplaceUnderscoreWithEmphasisRule());
            _Rules.Add(new PauseAtEndOfTrackRule());
        }
        #endregion

        #region Public Methods
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void processRules(RuleStage stage, Text2GoDoc doc)
        {
            // Rules for other stages are skipped. An exception from a rule is not caught, so it
            // stops the rules after it.
            foreach (ITextImportRule rule in _Rules)
                if (rule.Stage==stage)
                    rule.process(doc);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string processPreConvertRules(string text)
        {
            // Each pre-convert rule receives the previous rule's output, so with rules R1 then R2
            // the result is R2(R1(text)). If no rule is in this stage, the input comes back
            // unchanged.
            foreach (ITextImportRule rule in _Rules)
                if (rule.Stage==RuleStage.PLAIN_TEXT_CONVERSION)
                    text = rule.process(text);
            return text;
        }
        #endregion
    }
}
