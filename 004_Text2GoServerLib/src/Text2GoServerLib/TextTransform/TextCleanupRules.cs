/*
 * Keeps an ordered list of cleanup rules and points each added or inserted rule's ParentCollection
 * back at the group. CreateRule only builds and labels a rule; it joins the list only after
 * AddRule or InsertRule. The option type is plain data, with a parameterless constructor for XML
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Text2GoServerLib.TextTransform
{
    /// <summary>
    /// Represents a group of Text Cleanup Rules and all there options.  
    /// </summary>
    public class TextCleanupRules : TextTransformCollection
    {
        private List<TextCleanupRule> _Rules = new List<TextCleanupRule>();

        public TextCleanupRules()
        {
        }

		/// <summary>
		///  Gets the TextCleanupRule objects that has already been loaded.
		/// </summary>
        public List<TextCleanupRule> Entries
        {
            get { return this._Rules; }
            // Assigning a new list leaves its rules' ParentCollection as it was; only AddRule and
            // InsertRule set it.
            set { this._Rules = value; }
        }

        /// <summary>
        /// The count comes from the list and has no setter, so it is kept out of XML.
        /// </summary>
        [XmlIgnore()]
        public override int EntryCount
        {
            get
            {
                return this._Rules.Count;
            }
        }

		/// <summary>
		/// Creates a new TextCleanupRule object and assigns a new unique identifier to the object.
		/// </summary>
        public TextCleanupRule CreateRule()
        {
            TextCleanupRule cleanupRule = new TextCleanupRule();
            // A fresh GUID string gives each rule a distinct id for FindTextCleanupRuleById to
            // match.
            cleanupRule.Id = Guid.NewGuid().ToString();
            cleanupRule.ParentCollection = this;
            cleanupRule.Version = Strings.PayloadLoader.LoadDecryptedString(90806);
            return cleanupRule;
        }

		/// <summary>
		/// Adds the TextCleanupRule to the collection.
		/// </summary>
        public void AddRule(TextCleanupRule rule)
        {
            rule.ParentCollection = this;
            this._Rules.Add(rule);
        }

		/// <summary>
		/// Insert the TextCleanupRule to the collection at a specific index.
		/// </summary>
        public void InsertRule(int index, TextCleanupRule rule)
        {
            rule.ParentCollection = this;
            // Valid indexes run from 0 through Count, and Count appends; any other index throws
            // after ParentCollection is already set.
            this._Rules.Insert(index, rule);
        }

		/// <summary>
		/// Removes the specified Text Cleanup Rule from the Text Cleanup Rules collection.
		/// </summary>
        public void RemoveRule(TextCleanupRule rule)
        {
            // A rule that is not in the list is ignored, and a removed rule keeps its
            // ParentCollection.
            this._Rules.Remove(rule);
        }

		/// <summary>
		/// Gets a single TextCleanupRule objects that has the id passed in.
		/// </summary>
		public TextCleanupRule FindTextCleanupRuleById(string id) {
			foreach (TextCleanupRule rule in this._Rules) {
				// This is an ordinal comparison; with duplicate ids the first rule in list order
				// wins, and null means no match.
				if (rule.Id == id)
					return rule;
			}
			return null;
		}

    }

    [Serializable]
    public class TextCleanupRuleOption
    {
        public string Name;
        public string Id;
        public TextCleanupRuleState State;

        public TextCleanupRuleOption()
        {
        }

        public TextCleanupRuleOption(string name, string id, TextCleanupRuleState state)
        {
            Name = name;
            Id = id;
            State = state;

        }

        /// <summary>
        /// A null argument throws NullReferenceException.
        /// </summary>
        public TextCleanupRuleOption(TextCleanupRuleOption other)
        {
            Name = other.Name;
            Id = other.Id;
            State = other.State;
        }
    }
}
