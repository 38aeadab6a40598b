/*
 * The settings kept for one voice, saved in the user settings and with each document. The voice
 * is chosen by name; nothing else is kept for it yet, so every voice uses the engine's default
 * speed and volume and a stored entry is never needed.
 */
using System;

namespace Text2GoServerLib
{
    [Serializable]
    public class VoiceSettings
    {
        private string name = String.Empty;

        public VoiceSettings()
        {
        }

        public VoiceSettings(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// True when the settings hold nothing beyond the defaults.
        /// </summary>
        public bool IsDefault
        {
            get { return true; }
        }

        public bool isEqual(VoiceSettings other)
        {
            return other != null && name == other.name;
        }
    }
}
