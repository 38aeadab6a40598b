/*
 * Names that the file helpers and the server controller share: the company folder under the
 * common data folder, the process names looked for (without ".exe"), and the program, verb and
 * parameter formats of the protected copy and delete that run through the shell.
 */
namespace Text2GoLib
{
    public static class Text2GoGlobals
    {
        public const string COMPANY_NAME = "MelteVio";
        public const string TEXT2GO_EXE_FILENAME = "Text2Go";
        public const string AV_EXE_FILENAME = "Text2GoServer";
        public const string INTERNET_EXPLORER_EXE_FILENAME = "iexplore";
        public const string RUN_ACTION = "runas";
        public const string EXE_TYPE = "cmd.exe";
        public const string COPY_PARMS_FORMAT = "/c copy /y \"{0}\" \"{1}\"";
        public const string DELETE_PARMS_FORMAT = "/c del /f /q \"{0}\"";
    }
}
