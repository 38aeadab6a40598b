/*
 * An HTML element found in a document: its tag name and its attributes by lower-case name.
 */
using System.Collections.Generic;

namespace DocumentParser
{
    class HtmlElement
    {
        private string name;
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        public HtmlElement(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public Dictionary<string, string> Attributes
        {
            get { return attributes; }
        }
    }
}
