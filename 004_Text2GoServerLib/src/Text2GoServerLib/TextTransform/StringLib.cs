/*
 * Names the transform collections share: the author that marks a system collection, the names of
 * the two shared user collections, which stay editable, and the product name shown to the user.
 */
namespace Text2GoServerLib.TextTransform
{
    public static class StringLib
    {
        public const string SYSTEM = Locale.ProductName;
        public const string SRV = "User Shared Dictionary";
        public const string EXTENDED_SRV = "Shared Substitution List";
    }

    public static class Locale
    {
        public const string ProductName = "Text2Go";
    }
}
