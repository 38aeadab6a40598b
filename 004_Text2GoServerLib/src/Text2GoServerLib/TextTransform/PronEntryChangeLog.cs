/*
 * Compares, copies and searches lists of TextCleanupRuleOption, and holds a list of
 * PronEntryChange records.
 */
using System;
namespace Text2GoServerLib.TextTransform   {
	public class TextCleanupRuleOptionHelper	{
		public static bool areTextCleanupRuleOptionsIdentical(
				System.Collections.Generic.List<TextCleanupRuleOption> oldOptions,
				System.Collections.Generic.List<TextCleanupRuleOption> newOptions)	{
			// Two null lists count as identical, while exactly one null list counts as different.
			if ((oldOptions == null) && (newOptions == null))   {
				return true;
			}
			if ((oldOptions == null) || (newOptions == null)) {
				return false;
			}
			// Lists of equal length are compared position by position on Id and State only, so the
			// same options in another order count as different.
			bool isDifferent = !(oldOptions.Count == newOptions.Count);
			if (!isDifferent)
			{
				for (int i = 0; i < oldOptions.Count; i++)	{
					if ((oldOptions[i].Id != newOptions[i].Id) || (oldOptions[i].State != newOptions[i].State)) {
						isDifferent = true;
						break;
					}
				}
			}
			return !isDifferent;
		}
        
        public static void duplicateTextCleanupRuleOptions(
				System.Collections.Generic.List<TextCleanupRuleOption> destOptions,
				System.Collections.Generic.List<TextCleanupRuleOption> srcOptions)	{
			// The destination is cleared first, so a null source leaves it empty, and each entry
			// is a new object built from the source option.
			destOptions.Clear();
			if (srcOptions == null) {
				return;
			}
			foreach (TextCleanupRuleOption op in srcOptions)   {
				destOptions.Add(new TextCleanupRuleOption(op));
			}
		}
        
        public static int getTextCleanupRuleOptionIndexById(
				System.Collections.Generic.List<TextCleanupRuleOption> options, string id)	{
			int i = 0;
			// Returns the position of the first option whose Id equals id, or -1 when none
			// matches; a null list throws.
			foreach (TextCleanupRuleOption op in options)	{
				if (op.Id == id) {
					return(i);
				}
				i++;
			}
			return(-1);
		}

		public TextCleanupRuleOptionHelper()	{
		}
	}

    public class PronEntryChangeLog
	{
		public PronEntryChangeLog()	{
		}
		public System.Collections.Generic.List<PronEntryChange> Entries {
			get { return(m_Entries); }
			set { m_Entries = value; }
		}
        /// <summary>
        /// Starts as an empty list, though the setter also accepts null.
        /// </summary>
        private System.Collections.Generic.List<PronEntryChange> m_Entries = new System.Collections.Generic.List<PronEntryChange>();
    }
}
