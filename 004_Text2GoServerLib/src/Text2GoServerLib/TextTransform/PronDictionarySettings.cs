/*
 * Holds pronunciation dictionary settings: per-dictionary enable options, the ids of a default and
 * a shared user dictionary, and a last-update time. It also tracks whether these changed. Setters
 * compare before assigning and set IsModified only on a real change, and clearing the flag is left
 * to the caller. The object is remoted with a lease that never expires.
 */
using System;
using System.Windows.Forms;
using SpeechLib;
using EBook;
using Text2GoLib;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Security.Principal;
using Text2GoLib.LanguageCodes;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using Text2GoLib.Rules;

namespace Text2GoServerLib.TextTransform
{
    public class PronDictionarySettings : MarshalByRefObject
    {
        public const string FileName = "PronDictionarySettings.xml";

        #region Private Member Variables
        /// <summary>
        /// Created once and never replaced. The setter copies new entries into this same list, but
        /// edits made through the list returned by the getter do not set IsModified.
        /// </summary>
        private List<TextTransformOptions> _PronDictionaryOptions = new List<TextTransformOptions>();
        private string _DefaultUserDictionary;
        private string _SharedUserDictionary;
        private DateTime _LastUpdate;
        private bool _IsModified;
        #endregion

        #region Constructor
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public PronDictionarySettings()
        {
        }
        #endregion

        #region Properties
        public List<TextTransformOptions> PronDictionaryOptions
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return _PronDictionaryOptions;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                // Lists with equal ids and enabled flags in the same order are ignored. Assigning
                // null counts as a change, leaves the list empty and marks the settings modified.
                if (TextTransformOptionsHelper.areTextTransformOptionsIdentical(_PronDictionaryOptions, value))
                    return;
                TextTransformOptionsHelper.duplicateTextTransformOptions(_PronDictionaryOptions, value);
                this._IsModified = true;
            }
        }

        public string DefaultUserDictionaryId
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return _DefaultUserDictionary;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                // String inequality compares values, so assigning an equal id leaves IsModified
                // alone. An id that differs only in case counts as a change.
                if (_DefaultUserDictionary != value)
                {
                    _DefaultUserDictionary = value;
                    _IsModified = true;
                }
            }
        }

        public string SharedUserDictionaryId
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return _SharedUserDictionary;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                if (_SharedUserDictionary != value)
                {
                    _SharedUserDictionary = value;
                    _IsModified = true;
                }
            }
        }

        public DateTime LastUpdate
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return _LastUpdate;}
            // Unlike the other setters, this one does not set IsModified.
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
			set { _LastUpdate = value;}
        }

        /// <summary>
        /// Not written to or read from XML, so the flag is not stored with the settings.
        /// </summary>
        [XmlIgnore]
        public bool IsModified
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return _IsModified; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { _IsModified = value; }
        }
        #endregion

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        {
            //Return null so the object lives throughout the appdomain
            return null;
        }
    }
}
