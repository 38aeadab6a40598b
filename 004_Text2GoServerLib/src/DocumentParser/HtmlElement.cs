/*
 * An HTML element found in a document: its attributes by lower-case name.
 */
using System.Collections.Generic;

namespace DocumentParser
{
    class HtmlElement
    {
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        public Dictionary<string, string> Attributes
        {
            get { return attributes; }
        }
    }
}
