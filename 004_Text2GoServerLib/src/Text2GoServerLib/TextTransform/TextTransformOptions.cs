/*
 * Holds whether one transform collection, found by its id, is enabled. Lists of these give the
 * order and enabled state of a library's collections and are saved with the settings.
 */
using System;

namespace Text2GoServerLib.TextTransform
{
    [Serializable]
    public class TextTransformOptions
    {
        public string Id;
        public bool IsEnabled;

        public TextTransformOptions()
        {
        }

        public TextTransformOptions(string id, bool isEnabled)
        {
            Id = id;
            IsEnabled = isEnabled;
        }

        public TextTransformOptions(TextTransformOptions other)
        {
            Id = other.Id;
            IsEnabled = other.IsEnabled;
        }
    }
}
