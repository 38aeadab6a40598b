// Stand-in for GoogleSpell, the client of Google's spell-check web service, which no longer exists:
// each word of a request is looked up in the system word list (Debian's wamerican,
// /usr/share/dict/words); unknown words are reported with their offsets and with the listed words
// one edit away as suggestions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace GoogleSpell
{
    public class SpellRequest
    {
        public string Text;
        public bool IgnoreDuplicates;
        public bool IgnoreDigits;
        public bool IgnoreAllCaps;

        public SpellRequest(string text, bool ignoreDuplicates, bool ignoreDigits, bool ignoreAllCaps)
        {
            Text = text;
            IgnoreDuplicates = ignoreDuplicates;
            IgnoreDigits = ignoreDigits;
            IgnoreAllCaps = ignoreAllCaps;
        }
    }

    public class SpellCorrection
    {
        public int Offset;
        public string[] Suggestions;
    }

    public class SpellResult
    {
        public int Error;
        public SpellCorrection[] Corrections;
    }

    public static class SpellCheck
    {
        public static string WordListPathname = "/usr/share/dict/words";
        static HashSet<string> s_words;

        /// <summary>
        /// The word list is English only, whatever the culture. Without it the service counts as
        /// unreachable and a WebException is thrown.
        /// </summary>
        public static SpellResult Check(SpellRequest request, CultureInfo culture)
        {
            HashSet<string> words = LoadWords();
            List<SpellCorrection> corrections = new List<SpellCorrection>();
            string previous = null;
            foreach (Match m in Regex.Matches(request.Text, @"\S+"))
            {
                string word = m.Value;
                bool skip = (request.IgnoreDuplicates && word == previous)
                    || (request.IgnoreDigits && Regex.IsMatch(word, @"\d"))
                    || (request.IgnoreAllCaps && word.Length > 1 && word == word.ToUpper(culture));
                previous = word;
                if (skip || IsKnown(words, word))
                    continue;
                corrections.Add(new SpellCorrection { Offset = m.Index, Suggestions = Suggest(words, word.ToLower()) });
            }
            return new SpellResult { Error = 0, Corrections = corrections.ToArray() };
        }

        static bool IsKnown(HashSet<string> words, string word)
        {
            string lower = word.ToLower();
            return words.Contains(word) || words.Contains(lower) || words.Contains(char.ToUpper(lower[0]) + lower.Substring(1));
        }

        static string[] Suggest(HashSet<string> words, string word)
        {
            List<string> found = new List<string>();
            List<string> edits = new List<string>();
            for (int i = 0; i <= word.Length; i++)
            {
                if (i < word.Length)
                    edits.Add(word.Remove(i, 1));
                if (i < word.Length - 1)
                    edits.Add(word.Substring(0, i) + word[i + 1] + word[i] + word.Substring(i + 2));
                for (char c = 'a'; c <= 'z'; c++)
                {
                    if (i < word.Length)
                        edits.Add(word.Substring(0, i) + c + word.Substring(i + 1));
                    edits.Add(word.Insert(i, c.ToString()));
                }
            }
            foreach (string edit in edits)
                if (edit != word && words.Contains(edit) && !found.Contains(edit))
                    found.Add(edit);
            return found.ToArray();
        }

        static HashSet<string> LoadWords()
        {
            lock (typeof(SpellCheck))
            {
                if (s_words == null)
                {
                    if (!File.Exists(WordListPathname))
                        throw new WebException("The word list " + WordListPathname + " is missing", WebExceptionStatus.ConnectFailure);
                    s_words = new HashSet<string>(File.ReadAllLines(WordListPathname));
                }
                return s_words;
            }
        }
    }
}
