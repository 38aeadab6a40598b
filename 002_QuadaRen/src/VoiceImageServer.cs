/*
 * Maps voice names to flag image resources through a lazily created singleton. The constructor
 * fills a fixed table from voice name to resource name. getImageForVoice looks up the name and
 * loads the matching bitmap from the project resources, falling back to flag-wo for any voice not
 * in the table.
 */
using System;
using System.Collections.Generic;

namespace QuadaRen
{
    public class VoiceImageServer
    {
        static VoiceImageServer _Instance;
        public static VoiceImageServer Instance
        {
            get
            {
                if (_Instance == null) _Instance = new VoiceImageServer();

                return _Instance;
            }
        }

        Dictionary<String, String> m_VoiceToImageMapping = new Dictionary<string, string>();

        private VoiceImageServer()
        {
            // US 
            m_VoiceToImageMapping.Add("httpUS-ZIRA-22K", "flag-us"); 
            m_VoiceToImageMapping.Add("httpSARAH-22K", "flag-us"); 
            // UK
            m_VoiceToImageMapping.Add("httpUK_RFS", "flag-gb");
            // Spain
            m_VoiceToImageMapping.Add("httpES-LAURA-22K", "flag-es");
            // Germany
            m_VoiceToImageMapping.Add("httpGER_SBAHEMANN_RUS_PULS", "flag-de");
            m_VoiceToImageMapping.Add("httpGER_SBAHEMANN_RUS6", "flag-de");
        }

        public System.Drawing.Bitmap getImageForVoice(string voiceName)
        {
            String imageName;
            // The lookup is exact and case-sensitive, so a voice name that differs only in case
            // gets the fallback image.
            if (!m_VoiceToImageMapping.TryGetValue(voiceName, out imageName))
                imageName = "flag-wo";

            return (System.Drawing.Bitmap)(QuadaRen.Properties.Resources.ResourceManager.GetObject(imageName));
        }
    }
}
