/*
 * Carries a balloon notification's title, text and icon. The fields are fixed at construction,
 * read-only afterwards and serializable.
 */
using System;
using System.Windows.Forms;

namespace Text2GoServerLib
{
    [Serializable]
    public class StatusMessage
    {
        private string _title;
        private string _message;
        private ToolTipIcon _icon;

        /// <summary>
        /// Leaves the title and message null and the icon at ToolTipIcon.None.
        /// </summary>
        public StatusMessage()
        {

        }

        public StatusMessage(string title, string message, ToolTipIcon icon)
        {
            _title = title;
            _message = message;
            _icon = icon;
        }

        public string Title
        {
            get { return _title; }
        }

        public string Message
        {
            get { return _message; }
        }

        public ToolTipIcon Icon
        {
            get { return _icon; }
        }
    }
}
