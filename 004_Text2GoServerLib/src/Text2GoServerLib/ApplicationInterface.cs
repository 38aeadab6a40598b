/*
 * Names of the values in the program's machine registry key that the server reads: the folders
 * that hold the pronunciation dictionaries and the cleanup-rule lists, when they are not the
 * default ones under the common data folder.
 */
namespace Text2GoServerLib
{
    public static class ApplicationInterface
    {
        public const string PRON_UPDATE_WEB_SERVER_KEY = "PronUpdateWebServer";
        public const string PRON_UPDATE_WEB_PATH_KEY = "PronUpdateWebPath";
    }
}
