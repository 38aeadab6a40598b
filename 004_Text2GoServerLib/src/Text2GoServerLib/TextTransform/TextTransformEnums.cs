/*
 * The enumerations of the text-transform area: the state of one cleanup rule, the kind of a logged
 * dictionary change, the plural forms and kinds of a pronunciation entry, the fields in which two
 * entries differ, and the steps of the pronunciation checker, which are declared in the order the
 * checker passes through them because callers compare them with < and >.
 */
using System;

namespace Text2GoServerLib.TextTransform
{
    public enum TextCleanupRuleState
    {
        Enabled,
        Disabled,
        Ignore
    }

    /// <summary>
    /// PronEntryChange casts 0 to Add and 1 to Remove.
    /// </summary>
    public enum PronEntryChangeType
    {
        Add = 0,
        Remove = 1,
        Change
    }

    /// <summary>
    /// The dialogs list these in declaration order and use the list index as the value.
    /// </summary>
    public enum PluralForm
    {
        None,
        BasePlusS,
        BasePlusES,
        BaseMinusYPlusIES
    }

    public enum PronEntryType
    {
        Normal,
        Spell
    }

    /// <summary>
    /// Bits set by PronEntry.GetFieldDifferences. PronServer treats a difference of 256 alone as
    /// an entry moved to another collection, so ParentCollection has that value.
    /// </summary>
    [Flags]
    public enum PronEntryDifferences
    {
        Voice = 1,
        LanguageVariant = 2,
        Vendor = 4,
        CaseSensitive = 8,
        MatchPlurals = 16,
        Type = 32,
        ParentCollection = 256
    }

    /// <summary>
    /// The dialogs name some steps otherwise: the dictionary lists are ready at
    /// HaveUserPronDictionary, the spell check runs at HaveMisspelWordList and they close their
    /// progress display at Ready, when a run has ended.
    /// </summary>
    public enum PronServerState
    {
        Idle,
        CreatingWordList,
        CreateWordListComplete,
        SpellChecking,
        FindingCompoundWords,
        Complete,
        Cancelled,
        Speaking,
        HaveUserPronDictionary = CreateWordListComplete,
        HaveMisspelWordList = SpellChecking,
        Ready = Complete
    }
}
