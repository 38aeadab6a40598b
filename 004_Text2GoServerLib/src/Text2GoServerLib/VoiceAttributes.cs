/*
 * Holds the descriptive attributes of one installed speech voice as plain strings and derives a
 * culture from the language field. The parameterless constructor and settable properties let a
 * serializer rebuild an instance. The name constructor fills both the name and the friendly name.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;

namespace Text2GoServerLib
{
    [Serializable]
    public class VoiceAttributes
    {
        string name;
        string friendlyName;
        string languageId;
        string langCode;
        string languageName;
        string vendor;
        string age;
        string gender;
        string frequency;

        public VoiceAttributes()
        {
        }

        public VoiceAttributes(string name)
        {
            this.name = name;
            this.friendlyName = name;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string FriendlyName
        {
            get { return this.friendlyName; }
            set { this.friendlyName = value; }

        }

        public string LanguageId
        {
            get { return this.languageId; }
            set { this.languageId = value; }

        }

        public string LangCode
        {
            get { return this.langCode; }
            set { this.langCode = value; }

        }

        public string LanguageName
        {
            get { return this.languageName; }
            set { this.languageName = value; }

        }

        public string Vendor
        {
            get { return this.vendor; }
            set { this.vendor = value; }

        }

        public string Age
        {
            get { return this.age; }
            set { this.age = value; }

        }

        public string Gender
        {
            get { return this.gender; }
            set { this.gender = value; }
        }

        public string Frequency
        {
            get { return this.frequency; }
            set { this.frequency = value; }
        }

        /// <summary>
        /// Returns null when the language field is empty or its first entry cannot be turned into a
        /// culture, because any parse or culture error is swallowed.
        /// </summary>
        public CultureInfo VoiceCulture
        {
            get 
            {
                if (!string.IsNullOrEmpty(this.languageId))
                {
                    try
                    {
                        // Only the first semicolon-separated entry is used, read as a hexadecimal
                        // locale ID: "409;9" gives 0x409, which is 1033, the en-US culture.
                        string[] ids = this.languageId.Split(';');
                        if (ids.Length >= 1)
                            return new CultureInfo(Int32.Parse(ids[0], NumberStyles.HexNumber));
                    }
                    catch (System.Exception)
                    {
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Moves from a specific culture up to its neutral parent, so en-US becomes en. A culture
        /// that is already neutral, a null, or a culture whose parent is not neutral comes back
        /// unchanged.
        /// </summary>
        public CultureInfo NeutralVoiceCulture
        {
            get
            {
                CultureInfo c = this.VoiceCulture;
                if (c != null && !c.IsNeutralCulture && c.Parent.IsNeutralCulture)
                    return c.Parent;

                return c;
            }
        }
    }
}
