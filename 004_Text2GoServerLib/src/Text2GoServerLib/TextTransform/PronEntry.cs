using System;
using Text2GoLib;

using System.Xml.Serialization;
using System.ComponentModel;

namespace Text2GoServerLib.TextTransform
{
    /// <summary>
    /// Table entry representing a pronunciation change
    /// </summary>
    [XmlType(TypeName="PE")]
    public class PronEntry : TextTransform
    {
        ///<value>The original word to be changed</value>
        [XmlElement(ElementName="O")]
        public string OriginalWord;

        ///<value>The new word that should be spoken</value>
        [XmlElement(ElementName="N")]
        public string NewWord;

        // optional parameters
        /// <summary>Specifies if the change will only occur for words that match case</summary>
        [DefaultValue(false)]
        public bool IsCaseSensitive;

        ///<value>Indicates how plurals are to be affected by this change</value>
        [DefaultValue(PluralForm.BasePlusS)]
        public PluralForm MatchPlurals;

        ///<value>Type of the pronunciation entry</value>
        [DefaultValue(PronEntryType.Normal)]
        public PronEntryType Type;

		///<value>Lookup key to Parent collection</value>
		[XmlIgnore]
		public PronDictionary ParentCollection;

        ///<value>Indicates if this entry was added on the fly for a plural form</value>
        [XmlIgnore]
        public bool IsPluralForm;

        // constructors
        public PronEntry()
        {
            this.MatchPlurals = PluralForm.BasePlusS;
            this.Type = PronEntryType.Normal;
        }

        public PronEntry(PronEntry other) : base(other)
        {
            this.OriginalWord = other.OriginalWord;
            this.NewWord = other.NewWord;
            this.IsCaseSensitive = other.IsCaseSensitive;
            this.MatchPlurals = other.MatchPlurals;
            this.Type = other.Type;
            this.ParentCollection = other.ParentCollection;
        }

        /// <summary>
        /// Examines the other PronEntry and returns what fields are different.
        /// </summary>
        /// <param name="other"></param>
        /// <param name="differences"></param>
        /// <returns>True if fields are different, false if he two fields are identical</returns>
        public bool GetFieldDifferences(PronEntry other, ref int differences)
        {
            bool isDifferent = false;

            if ((differences & (int)PronEntryDifferences.Voice) == 0)
            {
                if (this.Voice != other.Voice)
                {
                    differences |= (int)PronEntryDifferences.Voice;
                    isDifferent = true;
                }
            }

            if ((differences & (int)PronEntryDifferences.LanguageVariant) == 0)
            {
                if (this.LanguageVariant != other.LanguageVariant)
                {
                    differences |= (int)PronEntryDifferences.LanguageVariant;
                    isDifferent = true;
                }
            }

            if ((differences & (int)PronEntryDifferences.Vendor) == 0)
            {
                if (this.Vendor != other.Vendor)
                {
                    differences |= (int)PronEntryDifferences.Vendor;
                    isDifferent = true;
                }
            }

            if ((differences & (int)PronEntryDifferences.CaseSensitive) == 0)
            {
                if (this.IsCaseSensitive != other.IsCaseSensitive)
                {
                    differences |= (int)PronEntryDifferences.CaseSensitive;
                    isDifferent = true;
                }
            }

            if ((differences & (int)PronEntryDifferences.MatchPlurals) == 0)
            {
                if (this.MatchPlurals != other.MatchPlurals)
                {
                    differences |= (int)PronEntryDifferences.MatchPlurals;
                    isDifferent = true;
                }
            }

            if ((differences & (int)PronEntryDifferences.Type) == 0)
            {
                if (this.Type != other.Type)
                {
                    differences |= (int)PronEntryDifferences.Type;
                    isDifferent = true;
                }
            }

            if ((differences & (int)PronEntryDifferences.ParentCollection) == 0)
            {
                if (this.ParentCollection != other.ParentCollection)
                {
                    differences |= (int)PronEntryDifferences.ParentCollection;
                    isDifferent = true;
                }
            }

            return isDifferent;
        }

        /// <summary>
        /// Determines whether this PronEntry is considered to be a direct replacement (or nearly
        /// identical) to the other PronEntry.
        ///
        /// It differs from IsEquivalent in that it contains a subset of the tests and does
        /// not compare:
        /// -- NewWord
        /// -- MatchPlurals
        /// -- Type
        /// -- Description
        /// -- ParentCollection
        /// -- IsEditable
        /// </summary>
        public bool IsIdenticalMatch(PronEntry other)
        {
            return (this.OriginalWord == other.OriginalWord &&
                this.IsCaseSensitive == other.IsCaseSensitive &&
                StringUtilities.AreEquivalent(this.Voice, other.Voice) &&
                StringUtilities.AreEquivalent(this.Vendor, other.Vendor) &&
                StringUtilities.AreEquivalent(this.LanguageVariant, other.LanguageVariant));
        }


        [XmlIgnore]
        public bool IsEditable
        {
            get { return this.ParentCollection.IsEditable; }
        }

        public override bool IsEquivalent(TextTransform other)
        {
            PronEntry otherEntry = other as PronEntry;
            if (otherEntry == null) return false;

            if (!base.IsEquivalent(other)) return false;

            return (this.OriginalWord == otherEntry.OriginalWord) &&
                (this.NewWord == otherEntry.NewWord) &&
                (this.IsCaseSensitive == otherEntry.IsCaseSensitive) &&
                (this.MatchPlurals == otherEntry.MatchPlurals) &&
                (this.Type == otherEntry.Type) &&
                (this.ParentCollection == otherEntry.ParentCollection);
        }

        public override bool Equals(object obj)
        {
            return (obj is PronEntry && obj != null)
                ? IsEquivalent((PronEntry)obj)
                : false;
        }

        public override int GetHashCode()
        {
            return ((string.IsNullOrEmpty(OriginalWord) ? string.Empty : OriginalWord) +
                    (string.IsNullOrEmpty(NewWord) ? string.Empty : NewWord)).GetHashCode();
        }
    }
}
