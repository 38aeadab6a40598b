/*
 * Four skip actions share one command type. Each info class passes its own command id, HTTP
 * command, label and shared property to the base constructor. Its CreateCommand then builds a
 * SkipCommand fixed to the matching SkipDirection. When that command runs, it forwards the
 * direction to the server's Skip method and reads nothing from the request.
 */
using Text2GoLib;
using QuadaRen.Properties;

namespace QuadaRen.AppCommands
{
    public class SkipToNextSentenceCommandInfo : AppCommandInfo
    {
        public SkipToNextSentenceCommandInfo()
            : base(AppCommandId.SkipToNextSentence,
            HttpCommands.SkipToNextSentence,
            "Skip to next sentence",
            SharedProperties.NextSentence,
            true)
        {
        }

        /// <summary>
        /// Each call returns a new SkipCommand bound to the given server. The direction passed here
        /// is the only thing that differs in behaviour among the four info classes.
        /// </summary>
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new SkipCommand(this, server, SkipDirection.NextSentence);
        }
    }

    public class SkipToNextParagraphCommandInfo : AppCommandInfo
    {
        public SkipToNextParagraphCommandInfo()
            : base(AppCommandId.SkipToNextParagraph,
            HttpCommands.SkipToNextParagraph,
            Resources.SkipToNextParagraphCommandInfoLabel,
            SharedProperties.NextParagraph,
            true)
        {
        }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new SkipCommand(this, server, SkipDirection.NextParagraph);
        }
    }

    public class SkipToPrevSentenceCommandInfo : AppCommandInfo
    {
        public SkipToPrevSentenceCommandInfo()
            : base(AppCommandId.SkipToPrevSentence,
            HttpCommands.SkipToPrevSentence,
            Resources.SkipToPrevSentenceCommandInfoLabel,
            SharedProperties.PrevSentence,
            true)
        {
        }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new SkipCommand(this, server, SkipDirection.PrevSentence);
        }
    }

    public class SkipToPrevParagraphCommandInfo : AppCommandInfo
    {
        public SkipToPrevParagraphCommandInfo()
            : base(AppCommandId.SkipToPrevParagraph,
            HttpCommands.SkipToPrevParagraph,
            Resources.SkipToPrevParagraphCommandInfoLabel,
            SharedProperties.PrevParagraph,
            true)
        {
        }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new SkipCommand(this, server, SkipDirection.PrevParagraph);
        }
    }

    public class SkipCommand : HttpCommand
    {
        /// <summary>
        /// Set once in the constructor and never changed, so one instance always skips the same
        /// way.
        /// </summary>
        private SkipDirection skipDirection;

        public SkipCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server, SkipDirection direction)
            : base(cmdInfo, server)
        {
            this.skipDirection = direction;
        }

        /// <summary>
        /// This overrides the parameterless Execute, so no query values or text are read. The whole
        /// action is the single Skip call with the stored direction.
        /// </summary>
        public override void Execute()
        {
            Server.Skip(skipDirection);
        }
    }
}
