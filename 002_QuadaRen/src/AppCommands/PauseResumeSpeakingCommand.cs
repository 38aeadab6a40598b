/*
 * Defines the pause/resume command and its descriptor. The descriptor supplies the localized text,
 * tooltip and shared property, and builds a command bound to a given Text2GoLocalServer.
 */
namespace QuadaRen.AppCommands
{
    public class PauseResumeSpeakingCommandInfo : AppCommandInfo
    {
        public PauseResumeSpeakingCommandInfo()
            : base(AppCommandId.PauseResumeSpeaking
            , Properties.Resources.PauseResumeSpeakingControl_Info_Text
            , Properties.Resources.PauseResumeSpeakingControl_Info_ToolTip
            , SharedProperties.PauseSpeech
            , true)
        { }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new PauseResumeSpeakingCommand(this, server);
        }
    }

    public class PauseResumeSpeakingCommand : HttpCommand
    {
        public PauseResumeSpeakingCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        { }

        public override void Execute()
        {
            // Does nothing when no speech is running; otherwise it switches to the opposite of the
            // server's current paused state.
            if (Server.IsSpeaking)
            {
                if (Server.IsPaused)
                {
                    Server.ResumeSpeaking();
                }
                else
                {
                    Server.PauseSpeaking();
                }
            }
        }
    }
}
