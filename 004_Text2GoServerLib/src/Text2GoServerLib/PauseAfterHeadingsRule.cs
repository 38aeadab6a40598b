/*
 * A preprocessing rule adds a full stop to unpunctuated lines that close a block of text, so
 * speech pauses after headings. It splits the document's most recently added text on '\n' and
 * walks blocks of non-empty lines separated by empty lines. It punctuates the last line of each
 * block and the final non-empty line. When the document holds only one text, it also punctuates up
 * to two leading lines of the first block. If anything changed, the lines are rejoined with CRLF
 * and replace the last entry of the document's text list.
 */
using System;
using System.Text;
using Text2GoLib;

namespace Text2GoServerLib {
    public class PauseAfterHeadingsRule : ITextImportRule {
        public string Name { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Strings.PayloadLoader.LoadDecryptedString(30768); } }
        public string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Strings.PayloadLoader.LoadDecryptedString(30840); } }
        public RuleStage Stage { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return RuleStage.PLAIN_TEXT_CONVERSION; } }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void process(Text2GoDoc doc) {
            bool bModified = false;
            String announcedText = doc.LastTextAdded;
            String[] lines = announcedText.Split('\n');
            // 2 only when this is the document's first text. The value is never reset upward, so
            // only the first block gets its leading lines punctuated.
            int postLinelFeedSearchDepth = doc.TextListCount == 1 ? 2 : 0;
            int linesLength = lines.GetLength(0);
            int i = 0;
            while (i < linesLength) {
                while (i < linesLength && StringUtilities.isEmptyLine(lines[i])) i++; //find next content line
                // Given "Title", "Subtitle", "Body", "", both Title and Subtitle get a full stop.
                // An empty line right after Title sets the depth to 0, so only Title is marked.
                while (postLinelFeedSearchDepth > 0 && i < linesLength) {
                    if (!StringUtilities.isSentencePunctuated(lines[i])) {
                        lines[i] = StringUtilities.addPunctuationToSentence(lines[i], '.');  bModified = true;
                    }
                    postLinelFeedSearchDepth--;
                    i++;
                    if (i == linesLength) break;
                    if (StringUtilities.isEmptyLine(lines[i])) postLinelFeedSearchDepth = 0;
                }
                while (i < linesLength && !StringUtilities.isEmptyLine(lines[i])) i++; //Consume all unblank lines
                // If the text ends without an empty line, the last block is handled by the
                // trailing pass below.
                if (i == linesLength) break;
                // i points at the empty line that ends the block, so i - 1 is always the block's
                // last content line and is never negative here.
                if (!StringUtilities.isSentencePunctuated(lines[i - 1])) {
                    lines[i - 1] = StringUtilities.addPunctuationToSentence(lines[i - 1], '.');  bModified = true;
                }
                i++;
            }
            // Catches a final block that has no empty line after it and was skipped by the break
            // above.
            if (linesLength > 0) {
                int j = linesLength - 1;
                while (j >= 0 && StringUtilities.isEmptyLine(lines[j])) j--;
                if (j >= 0) {
                    if (!StringUtilities.isSentencePunctuated(lines[j])) {
                        lines[j] = StringUtilities.addPunctuationToSentence(lines[j], '.');  bModified = true;
                    }
                }
            }
            if (bModified) {
                StringBuilder outputString = new StringBuilder();
                foreach (String outputLine in lines) {
                    outputString.Append(outputLine);
                    // '\r' is added only when the line does not already end with one, so both LF
                    // and CRLF input come out as CRLF.
                    if (outputLine.Length < 1 || outputLine[outputLine.Length - 1] != '\r') outputString.Append('\r');
                    outputString.Append('\n');
                }
                doc.replaceText(doc.TextListCount - 1, outputString.ToString());
            }
        } //process
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String process(String text) { return text; }
    }
}
