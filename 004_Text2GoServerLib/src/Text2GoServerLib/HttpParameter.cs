/*
 * Names of the parameters that the local HTTP commands take, and the values they understand.
 */
namespace Text2GoServerLib
{
    public static class HttpParameter
    {
        /// <summary>
        /// Whether a command plays its sound; absent means yes.
        /// </summary>
        public const string Sound = "sound";

        public static class SoundValues
        {
            public const string TrueValue = "true";
        }
    }
}
