/*
 * Keeps the ids of the cleanup rules the user changed since the last upload, in the same way
 * PronEntryChangeLog keeps the changed dictionary entries. It reads its file when created and
 * writes it after every change; an empty log leaves no file.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Text2GoLib;

namespace Text2GoServerLib.TextTransform
{
    public class TextCleanupRuleChangeLog
    {
        private string m_pathname;
        private List<string> m_ChangedRuleList = new List<string>();

        public TextCleanupRuleChangeLog(string pathname)
        {
            m_pathname = pathname;
            if (File.Exists(pathname))
            {
                XmlTextReader reader = new XmlTextReader(pathname);
                try
                {
                    reader.XmlResolver = null;
                    m_ChangedRuleList = (List<string>)new XmlSerializer(typeof(List<string>)).Deserialize(reader);
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        public List<string> ChangedRuleList
        {
            get { return m_ChangedRuleList; }
        }

        public void AddChangedRule(string ruleId)
        {
            if (!m_ChangedRuleList.Contains(ruleId))
                m_ChangedRuleList.Add(ruleId);
            Save();
        }

        public void RemoveChangedRule(string ruleId)
        {
            m_ChangedRuleList.Remove(ruleId);
            Save();
        }

        public void Clear()
        {
            m_ChangedRuleList.Clear();
            Save();
        }

        private void Save()
        {
            if (m_ChangedRuleList.Count == 0)
            {
                FileUtilities.deleteFile(m_pathname);
                return;
            }
            using (TextWriter writer = new StreamWriter(m_pathname))
                new XmlSerializer(typeof(List<string>)).Serialize(writer, m_ChangedRuleList);
        }
    }
}
