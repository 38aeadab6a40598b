/*
 * Names of the folders the program creates under the user's own folders: the MP3 output under
 * My Music and the downloaded e-books under My Documents.
 */
namespace Text2GoLib
{
    public static class Text2GoConstants
    {
        public const string Mp3OutputFolderName = "Text2Go";
        public const string EBookOutputFolderName = "Text2Go eBooks";
    }
}
