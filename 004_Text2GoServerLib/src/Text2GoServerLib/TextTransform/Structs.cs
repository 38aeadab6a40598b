/*
 * Defines text cleanup rules. TextTransform holds the optional Voice, LanguageVariant, Vendor and
 * Website conditions that limit where a rule applies, and it scores them. TextCleanupRule adds the
 * regular expression and its replacement, descriptive fields, a version and a link to its owning
 * collection. Public fields and the Version and LastUpdate properties are serialized, while
 * XmlIgnore members are computed or assigned at run time. Both types are MarshalByRefObject with
 * an unlimited lease, so remote callers work on the server's instances.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using Text2GoLib;

namespace Text2GoServerLib.TextTransform
{
	public class TextTransform : MarshalByRefObject
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static TextTransform()
		{
			// Read once, when the type is first used, so a later change to
			// RegistryUtilities.IsSuperUser is not seen.
			_canEditSystemTransforms = RegistryUtilities.IsSuperUser;
		}

		private static bool _canEditSystemTransforms;

		/// <summary>
		/// Returns true if this user is allowed to edit the shared resources, i.e. whether they're the superuser.
		/// </summary>
		public static bool CanEditSystemTransforms
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _canEditSystemTransforms; }
		}

		#region serialized members
		/// <summary>
		/// A null or empty value means the rule does not restrict voice; XmlSerializer leaves the
		/// element out when it equals the empty default.
		/// </summary>
		[DefaultValue("")]
		public string Voice;

		[DefaultValue("")]
		public string LanguageVariant;

		[DefaultValue("")]
		public string Vendor;

		[DefaultValue("")]
		public string Website;
		#endregion

		#region properties

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TextTransform()
		{
		}

		// Copy constructor
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TextTransform(TextTransform other)
		{
			// Copies only the four conditions; the derived copy constructor copies the rest.
			Voice = other.Voice;
			LanguageVariant = other.LanguageVariant;
			Vendor = other.Vendor;
			Website = other.Website;
		}

		/// <summary>
		/// Returns true if this entry only applies to a subset of voices for the language it's intended for.
		/// </summary>
		[XmlIgnore]
		public bool IsConditionalEntry
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{
				// True when any one condition is set; with all four null or empty, the rule
				// applies to every voice of its language.
				return !string.IsNullOrEmpty(Voice) || !string.IsNullOrEmpty(LanguageVariant) || !string.IsNullOrEmpty(Vendor) || !string.IsNullOrEmpty(Website);
			}
		}

		/// <summary>
		/// Numerical output indicating how "important" this rule is. Higher numbers are more important.
		/// - If Voice is specified, this is unconditionally the most important.
		/// - Otherwise, we use the following (fairly arbitrary) weighting to determine what matters most:
		///   * Vendor, 4 points
		///   * Language Variant, 2 points
		///   * Website, 1 point
		/// </summary>
		[XmlIgnore]
		public int ConditionalPriority
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Voice alone scores 10, above the 7 reached by the other three combined; for
				// example, Vendor plus Website gives 4 + 1 = 5, and Vendor plus LanguageVariant
				// gives 6.
				if (!string.IsNullOrEmpty(Voice))
					return 10;

				int score = 0;

				if (!string.IsNullOrEmpty(Vendor))
					score += 4;

				if (!string.IsNullOrEmpty(LanguageVariant))
					score += 2;

				if (!string.IsNullOrEmpty(Website))
					score += 1;

				return score;
			}
		}

		/// <summary>
		/// Checks to see if the two entries are _identical_ in every way. Doesn't do a pure equivalency
		/// comparison.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool IsEquivalent(TextTransform other)
		{
			// Uses plain string ==, so null and empty count as different values here.
			return this.Voice == other.Voice &&
				this.LanguageVariant == other.LanguageVariant &&
				this.Vendor == other.Vendor &&
				this.Website == other.Website;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object InitializeLifetimeService()
		{
			// A null lease keeps the remoted object alive until the process ends instead of
			// expiring after the default lease time.
			return null;
		}
		#endregion
	}

	public class TextCleanupRule : TextTransform
	{
		#region serialized members
		public string Name;
		public string Id;
		public string Description;
		public string Author;
		public string RegExMatch;
		public string RegExReplace;
		public System.Text.RegularExpressions.RegexOptions RegExOptions;
		public string SampleText;
		/// <summary>
		/// Private, so these are serialized only through the public Version and LastUpdate
		/// properties below.
		/// </summary>
		string _Version;
		DateTime _LastUpdate;
        #endregion

        #region transient members
		[XmlIgnore]
		public Regex Expression;

		[XmlIgnore]
		public TextCleanupRules ParentCollection;
		#endregion

		#region properties
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TextCleanupRule()
        {
        }

		// Copy constructor
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TextCleanupRule(TextCleanupRule other) : base(other)
        {
            Name = other.Name;
            Id = other.Id;
            Description = other.Description;
            Author = other.Author;
            RegExMatch = other.RegExMatch;
            RegExReplace = other.RegExReplace;
            RegExOptions = other.RegExOptions;
            SampleText = other.SampleText;
            // The copy shares the same Regex instance rather than compiling a new one.
            Expression = other.Expression;
            Version = other.Version;
            LastUpdate = other.LastUpdate;
        }

		public string Version
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _Version; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _Version = value; }
		}

		public DateTime LastUpdate
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _LastUpdate; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _LastUpdate = value; }
		}

		/// <summary>
		/// The author to display in the UI for this template. Setting this will disassociate the rule from the shared author
		/// if it's the same as the rule's author.
		/// </summary>
		[XmlIgnore]
		public string DisplayedAuthor
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{
				// An empty Author means the rule takes its collection's author; with no collection
				// attached, Author is returned as it is, possibly empty.
				if (string.IsNullOrEmpty(Author) && ParentCollection != null)
					return ParentCollection.Author;
				else
					return Author;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Storing an empty Author when the value equals the collection's author keeps the
				// rule following later changes to the collection author; any other value is stored
				// on the rule itself.
				if (ParentCollection != null && ParentCollection.Author == value)
				{
					Author = string.Empty;
				}
				else
				{
					Author = value;
				}
			}
		}

		/// <summary>
        /// Returns the entry's name via the public Name attribute.
        /// </summary>
        /// <returns>The entry's name.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override string ToString()
        {
            // Returns null when Name has not been set.
            return Name;
		}

		/// <summary>
		/// Compares two entries and returns true if the two entries are the exact same pattern, excluding the replace expression,
		/// with the same voice, vendor and language.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsIdenticalMatch(TextCleanupRule other)
		{
			// RegExMatch is compared exactly; Website and RegExReplace are not compared, so two
			// rules that differ only in those count as identical matches.
			return this.RegExMatch == other.RegExMatch &&
				StringUtilities.AreEquivalent(this.Voice, other.Voice) &&
				StringUtilities.AreEquivalent(this.Vendor, other.Vendor) &&
				StringUtilities.AreEquivalent(this.LanguageVariant, other.LanguageVariant);
		}

		/// <summary>
		/// Increments the minor version of the entry.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void IncrementVersion()
		{
			// An unset version counts as 1.0, so the first increment gives 1.1, and 2.3 becomes
			// 2.4. Build and revision parts are dropped, so 1.2.5 becomes 1.3. A value that
			// Version cannot parse, such as a single number, throws.
			Version currentVersion = new Version(string.IsNullOrEmpty(_Version) ? "1.0" : _Version);
			Version newVersion = new Version(currentVersion.Major, currentVersion.Minor + 1);
			_Version = newVersion.ToString();
		}

		#endregion
	}
}
