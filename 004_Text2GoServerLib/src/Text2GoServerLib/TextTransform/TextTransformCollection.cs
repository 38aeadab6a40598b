/*
 * Describes a named, versioned set of text transform rules whose metadata is saved by XML
 * serialization, while the [XmlIgnore] properties derive edit rights from the author and name and
 * track unsaved changes and the owning library. IsSystemCollection and IsSharedCollection combine
 * with the static TextTransform.CanEditSystemTransforms to produce IsEditable and CanAddTo.
 * PronEntryChange records copies of a pronunciation entry from before and after an edit, and
 * classifies the change by which side is present.
 */
using System;
using System.Xml.Serialization;

namespace Text2GoServerLib.TextTransform
{
    public abstract class TextTransformCollection : MarshalByRefObject
    {
        private string name;
        private string description;
        private string domain;
        private string language;
        private string author;
        private string id;
        private string version;
        private DateTime lastUpdate;

        protected TextTransformCollection()
        {
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }
        public string Language
        {
            get { return language; }
            set { language = value; }
        }
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public DateTime LastUpdate
        {
            get { return lastUpdate; }
            set { lastUpdate = value; }
        }
        [XmlIgnore]
        public bool IsSystemCollection
        {
            // The match against StringLib.SYSTEM ignores case, and a null Author compares unequal,
            // so the result is false.
            get { return String.Compare(this.Author, StringLib.SYSTEM, true) == 0; }
        }
        [XmlIgnore]
        public bool IsSharedCollection
        {
            get {
                return ((String.Compare(this.Name, StringLib.SRV, true) == 0) ||
                      (String.Compare(this.Name, StringLib.EXTENDED_SRV, true) == 0));
            }
        }
        [XmlIgnore]
        public bool IsEditable
        {
            get
            {
                // A system collection is locked while system edits are off, except for the shared
                // collections, which stay editable; every other collection is always editable.
                if (this.IsSystemCollection && !TextTransform.CanEditSystemTransforms)
                    return (this.IsSharedCollection);
                return true;
            }
        }
        [XmlIgnore]
        public bool CanAddTo
        {
            get
            {
                if (IsEditable)
                {
                    // Shared collections gain new entries only when system edits are allowed, so
                    // with edits off a shared system collection is editable but CanAddTo is false.
                    if (IsSharedCollection)
                        return (TextTransform.CanEditSystemTransforms);
                    else
                        return true;
                }
                else
                    return false;
            }
        }
        [XmlIgnore]
        public bool IsModified
        {
            get { return isModified; }
            set { isModified = value; }
        }
        [XmlIgnore]
        public abstract int EntryCount
        {
            get;
        }
        [XmlIgnore]
        public TextTransformLibrary Library
        {
            get { return this.library; }
            set { this.library = value; }
        }

        /// <summary>
        /// Returning null gives the remoted object an unlimited lease, so it is not reclaimed while
        /// clients still hold proxies to it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public override string ToString()
        {
            return name;
        }

        public void IncrementVersion()
        {
            // A null or empty version starts from 1.0, and only major and minor are kept: "1.9"
            // becomes "1.10" and "2.3.4" becomes "2.4". A string that Version cannot parse throws.
            Version ver = new Version(string.IsNullOrEmpty(version) ? "1.0" : version);
            Version newVer = new Version(ver.Major, ver.Minor + 1);
            version = newVer.ToString();
        }

        #region Fields
        private bool isModified = false;
        private TextTransformLibrary library = null;
        #endregion
    }

    public class PronEntryChange
    {
        PronEntryChangeType						changeType;
        PronEntry								oldEntry;
        PronEntry								newEntry;

        public PronEntryChange()
        {
        }

        public PronEntryChange(PronEntry oldEntry, PronEntry newEntry)
        {
            // Each side is stored as a new PronEntry built from the argument, so the record does
            // not hold the caller's instances.
            this.oldEntry = (oldEntry != null) ? new PronEntry(oldEntry) : null;
            this.newEntry = (newEntry != null) ? new PronEntry(newEntry) : null;

            // When both entries are present the type is Change. Otherwise the enum value is 0 when
            // there is no old entry, which includes the case where both are null, and 1 when only
            // the old entry exists.
            if (this.oldEntry != null && this.newEntry != null)
                this.changeType = PronEntryChangeType.Change;
            else
                this.changeType = (PronEntryChangeType)((this.oldEntry == null) ? 0 : 1);
        }

        public PronEntryChangeType ChangeType
        {
            get { return this.changeType; }
            set { this.changeType = value; }
        }
        public PronEntry OldEntry
        {
            get { return this.oldEntry; }
            set { this.oldEntry = value; }
        }
        public PronEntry NewEntry
        {
            get { return this.newEntry; }
            set { this.newEntry = value; }
        }
    }
}
