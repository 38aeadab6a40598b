/*
 * Two import rules that mark up text for the speech engine just before conversion, in the SAPI
 * XML that the engine reads: a word or phrase written between underscores, as plain-text mail
 * does, is spoken with emphasis, and every track ends with a short silence. Neither changes the
 * document's own text.
 */
using System.Text.RegularExpressions;
using Text2GoServerLib;

namespace Text2GoLib.Rules
{
    public class ReplaceUnderscoreWithEmphasisRule : ITextImportRule
    {
        private static readonly Regex Underlined = new Regex(@"(?<![\w_])_([^_\s][^_\r\n]*?)_(?![\w_])");

        public RuleStage Stage { get { return RuleStage.PLAIN_TEXT_CONVERSION; } }

        public void process(Text2GoDoc doc)
        {
        }

        public string process(string text)
        {
            return Underlined.Replace(text, "<emph>$1</emph>");
        }
    }

    public class PauseAtEndOfTrackRule : ITextImportRule
    {
        public const int PauseMilliseconds = 1000;

        public RuleStage Stage { get { return RuleStage.PLAIN_TEXT_CONVERSION; } }

        public void process(Text2GoDoc doc)
        {
        }

        public string process(string text)
        {
            return text + string.Format("<silence msec=\"{0}\"/>", PauseMilliseconds);
        }
    }
}
