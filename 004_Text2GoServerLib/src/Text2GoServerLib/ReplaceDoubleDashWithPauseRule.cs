/*
 * An import rule that rewrites the text most recently added to a document. Each dash that is
 * followed, within a run of characters from a loaded set, by another dash becomes a pause. The
 * text before the dash is kept, a comma is added unless that text counts as punctuated, and then a
 * space. The run itself is dropped. The document is changed only if at least one replacement
 * happens. The string overload returns its input unchanged.
 */
using System;
using System.Text;
using Text2GoLib;

namespace Text2GoServerLib
{
    public class ReplaceDoubleDashWithPauseRule : ITextImportRule
    {
        public string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Strings.PayloadLoader.LoadDecryptedString(64408); }
        }

        public string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Strings.PayloadLoader.LoadDecryptedString(64496); }
        }

        public RuleStage Stage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return RuleStage.PLAIN_TEXT_CONVERSION; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void process(Text2GoDoc doc)
        {
            string remainder = doc.LastTextAdded;
            int dashIndex = remainder.IndexOf('-');
            string pauseChars = Strings.PayloadLoader.LoadDecryptedString(64774);
            // sb stays null until the first replacement, and that is the signal to leave the
            // document untouched.
            StringBuilder sb = null;

            // A dash in the last position has nothing after it, so it ends the scan.
            while (dashIndex != -1 && dashIndex < remainder.Length - 1)
            {
                int runEnd = dashIndex + 1;
                char c = remainder[runEnd];
                bool hasSecondDash = false;

                // The loop walks the run of characters that belong to the loaded set. hasSecondDash records
                // whether another dash appears within that run.
                while (pauseChars.IndexOf(c) != -1)
                {
                    if (c == '-')
                        hasSecondDash = true;

                    runEnd++;

                    // Stops at the end of the string, so a run that reaches the end does not index
                    // past it.
                    if (runEnd == remainder.Length)
                        break;

                    c = remainder[runEnd];
                }

                if (hasSecondDash)
                {
                    if (sb == null)
                        sb = new StringBuilder();

                    // textBeforeDash is the text before the dash in the current remainder. After the first
                    // replacement, that remainder begins just after the previous run.
                    string textBeforeDash = remainder.Substring(0, dashIndex);
                    sb.Append(textBeforeDash);

                    // If the loaded set contains the dash, "Wait--then" becomes "Wait, then":
                    // "Wait" is not punctuated, so it gets a comma.
                    if (!StringUtilities.isSentencePunctuated(textBeforeDash))
                        sb.Append(',');

                    sb.Append(' ');

                    // If the run reaches the end of the string, nothing is left to append.
                    if (runEnd == remainder.Length)
                    {
                        remainder = string.Empty;
                        break;
                    }

                    // The remainder restarts just after the run, so the next search begins from
                    // its start.
                    remainder = remainder.Substring(runEnd);
                    dashIndex = remainder.IndexOf('-');
                }
                else
                    dashIndex = remainder.IndexOf('-', dashIndex + 1);
            }

            if (sb != null)
            {
                sb.Append(remainder);

                // Replaces the last entry in the document's text list, which is where the rule
                // expects LastTextAdded to come from.
                doc.replaceText(doc.TextListCount - 1, sb.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string process(string text)
        { return text; }
    }
}
