/*
 * Holds one form field name and its value as a pair for building a web post. Both strings are
 * stored exactly as given, with no encoding, trimming or null check, so any escaping has to happen
 * wherever the pairs are written out.
 */
namespace IdSharp.Common.HttpUtils
{
    /// <summary>
    /// Represents post data.
    /// </summary>
    public class PostData
    {
        private string _field;
        private string _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="PostData"/> class.
        /// </summary>
        /// <param name="field">The field name.</param>
        /// <param name="value">The value.</param>
        public PostData(string field, string value)
        {
            // Null or empty strings are accepted here and by the setters alike.
            _field = field;
            _value = value;
        }

        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        public string Field
        {
            get { return _field; }
            set { _field = value; }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
