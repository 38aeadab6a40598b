/*
 * Holds one descriptor for every application command. Hot keys find a command by its id; the local
 * HTTP server finds it by the request's path, which is the id's name in any letter case
 * ("/addtext" is AddText). Ids without a command class (ResetTrial among them) find nothing.
 */
using System;
using System.Collections.Generic;

namespace QuadaRen.AppCommands
{
    public class AppCommandRegistry
    {
        private static AppCommandRegistry instance;
        private static readonly object instanceLock = new object();

        private Dictionary<AppCommandId, AppCommandInfo> commandsById = new Dictionary<AppCommandId, AppCommandInfo>();
        private Dictionary<string, AppCommandInfo> commandsByPath = new Dictionary<string, AppCommandInfo>(StringComparer.OrdinalIgnoreCase);

        private AppCommandRegistry()
        {
            AppCommandInfo[] infos = new AppCommandInfo[]
            {
                new NOPCommandInfo(),
                new AddTextCommandInfo(),
                new Text2GoCommandInfo(),
                new ClearLastCommandInfo(),
                new ClearAllCommandInfo(),
                new AddFromClipboardCommandInfo(),
                new BufferTextCommandInfo(),
                new CheckPronunciationCommandInfo(),
                new GetMenuCommandInfo(),
                new OpenFileWithPromptCommandInfo(),
                new OpenUrlInClipboardCommandInfo(),
                new OptionsCommandInfo(),
                new PauseSpeakingCommandInfo(),
                new RegisterCommandInfo(),
                new ResumeSpeakingCommandInfo(),
                new StatusCommandInfo(),
                new StopSpeakingCommandInfo(),
                new UninstallTrialVoiceCommandInfo(),
                new PreviewUsageCommandInfo(),
                new MotorMouthOnCommandInfo(),
                new MotorMouthOffCommandInfo(),
                new AutoAddTextFromClipboardOnCommandInfo(),
                new AutoAddTextFromClipboardOffCommandInfo(),
                new PauseResumeSpeakingCommandInfo(),
                new SpeakFromClipboardCommandInfo(),
                new SkipToNextSentenceCommandInfo(),
                new SkipToNextParagraphCommandInfo(),
                new SkipToPrevSentenceCommandInfo(),
                new SkipToPrevParagraphCommandInfo(),
                new SendAddTextCommandInfo(),
                new SendText2GoCommandInfo(),
                new SendCheckPronunciationCommandInfo(),
                new SendSpeakSelectedCommandInfo(),
                new RegisterIvonaVoiceCommandInfo()
            };
            foreach (AppCommandInfo info in infos)
            {
                commandsById.Add(info.Id, info);
                commandsByPath.Add(info.Id.ToString(), info);
            }
        }

        public static AppCommandRegistry Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new AppCommandRegistry();
                    return instance;
                }
            }
        }

        public AppCommandInfo GetCommand(AppCommandId id)
        {
            AppCommandInfo info;
            return commandsById.TryGetValue(id, out info) ? info : null;
        }

        /// <summary>
        /// path is the request's path without its slashes or query, such as "addtext".
        /// </summary>
        public AppCommandInfo GetHttpCommand(string path)
        {
            AppCommandInfo info;
            return (path != null && commandsByPath.TryGetValue(path, out info)) ? info : null;
        }
    }

    /// <summary>
    /// The names under which the text and skip commands describe themselves: their ids' names,
    /// which are also their HTTP paths.
    /// </summary>
    public static class HttpCommands
    {
        public const string AddText = "AddText";
        public const string CheckPronunciation = "CheckPronunciation";
        public const string SkipToNextSentence = "SkipToNextSentence";
        public const string SkipToNextParagraph = "SkipToNextParagraph";
        public const string SkipToPrevSentence = "SkipToPrevSentence";
        public const string SkipToPrevParagraph = "SkipToPrevParagraph";
    }
}
