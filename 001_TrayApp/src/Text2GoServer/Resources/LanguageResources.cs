/*
 * The texts of the local HTTP command server: the warnings when the system has no HttpListener
 * or the server cannot start ({0}: the error), and the page for an unknown path ({0}: the
 * HTML-encoded request URL).
 */
namespace Text2GoServer.Resources
{
    internal static class LanguageResources
    {
        internal const string HttpServer_NotSupportWarning =
            "The local HTTP command server is not supported on this version of Windows, so browser commands are not available.";
        internal const string HttpServer_EventLog_NotSupportWarning =
            "The local HTTP command server is not supported on this system; it was not started.";
        internal const string HttpServer_StartErrorWarning =
            "The local HTTP command server could not be started: {0}";
        internal const string HttpServer_NotFound =
            "<html><head><title>Not Found</title></head><body><h1>Not Found</h1><p>{0} was not found on this server.</p></body></html>";
    }
}
