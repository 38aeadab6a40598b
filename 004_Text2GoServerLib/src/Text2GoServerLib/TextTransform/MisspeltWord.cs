/*
 * A serializable record of one misspelt word, how many times it occurred and the corrections
 * suggested for it. The constructor copies the suggestions into a new list, so later changes to
 * the caller's sequence have no effect. A null sequence becomes an empty list, which means the
 * constructors never leave Suggestions null. The parameterless constructor gives an empty word
 * with count 0.
 */
using System;
using System.Collections.Generic;

namespace Text2GoServerLib.TextTransform
{
    [Serializable()]
    public  class MisspeltWord
    {
        private string originalWord;

        private int count;

        private List<string> suggestions;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MisspeltWord() :
            this(string.Empty, 0, null)
        { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MisspeltWord(string originalWord, int count, IEnumerable<string> suggestions)
        {
            this.originalWord = originalWord;
            this.count = count;
            this.suggestions = suggestions != null ? new List<string>(suggestions) : new List<string>();
        }

        public string OriginalWord
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return originalWord; }
        }

        public int Count
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return count; }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so callers can add or remove suggestions in
        /// place.
        /// </summary>
        public List<string> Suggestions
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return suggestions; }
        }
    }
}
