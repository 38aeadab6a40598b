/*
 * Text helpers shared by the server and its clients: comparing optional strings, punctuating and
 * tidying lines, cutting text into phrases of a word count or into chapters at the matches of a
 * regular expression, shortening text for titles and tooltips, and counting sentences between
 * paragraphs for skipping while reading aloud. A sentence ends at ., ! or ? (closing quotes and
 * brackets may follow) before white space, or at a line break; every line starts a paragraph.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Text2GoLib
{
    public static class StringUtilities
    {
        private const string SentenceEnds = ".!?";
        private const string Closers = "\"')]\u201D\u2019";
        private const string Punctuation = ".!?;:,\u2026";

        /// <summary>
        /// Null and empty count as the same value.
        /// </summary>
        public static bool AreEquivalent(string a, string b)
        {
            if (String.IsNullOrEmpty(a))
                return String.IsNullOrEmpty(b);
            return a == b;
        }

        public static bool isEmptyLine(string line)
        {
            return String.IsNullOrEmpty(line) || line.Trim().Length == 0;
        }

        /// <summary>
        /// True when the last character that is not white space, a quote or a bracket is a
        /// punctuation mark.
        /// </summary>
        public static bool isSentencePunctuated(string line)
        {
            if (line == null)
                return false;
            int i = line.Length - 1;
            while (i >= 0 && (Char.IsWhiteSpace(line[i]) || Closers.IndexOf(line[i]) != -1))
                i--;
            return i >= 0 && Punctuation.IndexOf(line[i]) != -1;
        }

        /// <summary>
        /// Puts the mark after the last character that is not white space, so a trailing "\r"
        /// stays at the end.
        /// </summary>
        public static string addPunctuationToSentence(string line, char punctuation)
        {
            int i = line.Length;
            while (i > 0 && Char.IsWhiteSpace(line[i - 1]))
                i--;
            return line.Insert(i, punctuation.ToString());
        }

        public static string removeLinefeedsAndExtraWhitespace(string text)
        {
            if (text == null)
                return String.Empty;
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        /// <summary>
        /// The text cut to at most maxLength characters without breaking a word; a first word
        /// longer than that is cut.
        /// </summary>
        public static string getWholeWordString(string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
                return text;
            int cut = maxLength;
            while (cut > 0 && !Char.IsWhiteSpace(text[cut]))
                cut--;
            return (cut > 0 ? text.Substring(0, cut) : text.Substring(0, maxLength)).TrimEnd();
        }

        /// <summary>
        /// Text for a tooltip: the whole text when it fits in maxLength characters, else its
        /// beginning and its end joined by an ellipsis.
        /// </summary>
        public static string getStartAndEndOfTextBlock(string text, int maxLength)
        {
            text = removeLinefeedsAndExtraWhitespace(text);
            if (text.Length <= maxLength)
                return text;
            int half = (maxLength - 5) / 2;
            return text.Substring(0, half).TrimEnd() + " ... " + text.Substring(text.Length - half).TrimStart();
        }

        /// <summary>
        /// The host of a URL, or an empty string when there is none.
        /// </summary>
        public static string GetHostNameFromURL(string url)
        {
            Uri uri;
            if (String.IsNullOrEmpty(url) || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri))
                return String.Empty;
            return uri.Host;
        }

        /// <summary>
        /// Cuts the text into phrases of at most maxWords words (a markup tag is part of the word
        /// it touches and is never cut). A phrase ends after the last sentence that fits; a sentence
        /// longer than maxWords is cut at the word limit, unless keepSentencesWhole is set. The
        /// phrases joined together give the text back; an empty text is one empty phrase.
        /// </summary>
        public static List<string> SplitChaptersByWordCount(string text, int maxWords, bool keepSentencesWhole)
        {
            List<string> phrases = new List<string>();
            if (text == null)
                text = String.Empty;

            int start = 0, words = 0, lastSentenceEnd = -1;
            bool inWord = false, inTag = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '<') inTag = true;
                else if (c == '>') inTag = false;
                bool space = !inTag && Char.IsWhiteSpace(c);
                if (!space && !inWord)
                {
                    // A new word begins at i: cut before it when the phrase is full.
                    if (words >= maxWords)
                    {
                        int cut = lastSentenceEnd > start ? lastSentenceEnd : (keepSentencesWhole ? -1 : i);
                        if (cut != -1)
                        {
                            phrases.Add(text.Substring(start, cut - start));
                            start = cut;
                            words = countWords(text, start, i);
                            lastSentenceEnd = -1;
                        }
                    }
                    words++;
                }
                else if (space && (inWord ? isSentenceEnd(text, i) : text[i] == '\n'))
                    lastSentenceEnd = i;
                inWord = !space;
            }
            phrases.Add(text.Substring(start));
            return phrases;
        }

        /// <summary>
        /// Cuts the text before each match of the expression. Text before the first match is a
        /// chapter of its own unless it is only white space; no match gives the whole text.
        /// </summary>
        public static List<string> SplitChaptersByRegEx(string text, Regex regex)
        {
            List<string> chapters = new List<string>();
            int start = 0;
            foreach (Match m in regex.Matches(text))
            {
                if (m.Index > start && !isEmptyLine(text.Substring(start, m.Index - start)))
                    chapters.Add(text.Substring(start, m.Index - start));
                start = Math.Max(start, m.Index);
            }
            if (start < text.Length)
                chapters.Add(text.Substring(start));
            return chapters;
        }

        /// <summary>
        /// The number of sentences to skip forward from the sentence that starts at position to
        /// reach the first sentence of the next paragraph; 0 when there is no next paragraph.
        /// </summary>
        public static int FindNextParagraph(string text, int position)
        {
            List<int> paragraphs;
            List<int> sentences = findSentenceStarts(text, out paragraphs);
            int next = paragraphs.FindIndex(delegate(int p) { return p > position; });
            if (next == -1)
                return 0;
            return sentences.FindAll(delegate(int s) { return s > position && s <= paragraphs[next]; }).Count;
        }

        /// <summary>
        /// The number of sentences to skip (zero or negative) from the sentence that starts at
        /// position back to the start of its paragraph (count 1), of the paragraph before (2), and
        /// so on; the first paragraph when there are fewer.
        /// </summary>
        public static int FindPreviousParagraph(string text, int position, int count)
        {
            List<int> paragraphs;
            List<int> sentences = findSentenceStarts(text, out paragraphs);
            List<int> before = paragraphs.FindAll(delegate(int p) { return p <= position; });
            if (before.Count == 0)
                return 0;
            int target = before[Math.Max(0, before.Count - count)];
            return -sentences.FindAll(delegate(int s) { return s >= target && s < position; }).Count;
        }

        private static int countWords(string text, int from, int to)
        {
            int words = 0;
            bool inWord = false, inTag = false;
            for (int i = from; i < to; i++)
            {
                if (text[i] == '<') inTag = true;
                else if (text[i] == '>') inTag = false;
                bool space = !inTag && Char.IsWhiteSpace(text[i]);
                if (!space && !inWord)
                    words++;
                inWord = !space;
            }
            return words;
        }

        /// <summary>
        /// True when the white space at position i closes a sentence.
        /// </summary>
        private static bool isSentenceEnd(string text, int i)
        {
            if (text[i] == '\n' || text[i] == '\r')
                return true;
            int j = i - 1;
            while (j >= 0 && Closers.IndexOf(text[j]) != -1)
                j--;
            return j >= 0 && SentenceEnds.IndexOf(text[j]) != -1;
        }

        private static List<int> findSentenceStarts(string text, out List<int> paragraphStarts)
        {
            List<int> starts = new List<int>();
            paragraphStarts = new List<int>();
            bool atStart = true, newParagraph = true;
            for (int i = 0; i < text.Length; i++)
            {
                if (Char.IsWhiteSpace(text[i]))
                {
                    if (text[i] == '\n')
                        atStart = newParagraph = true;
                    else if (!atStart && isSentenceEnd(text, i))
                        atStart = true;
                }
                else if (atStart)
                {
                    starts.Add(i);
                    if (newParagraph)
                        paragraphStarts.Add(i);
                    atStart = newParagraph = false;
                }
            }
            return starts;
        }
    }
}
