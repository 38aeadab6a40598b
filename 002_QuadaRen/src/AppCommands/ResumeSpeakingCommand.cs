/*
 * Resumes speech from a menu or hotkey. The info class gives the command its id, name, text and
 * the start-or-resume image and creates it for a server. Execute calls the server's ResumeSpeaking
 * directly, without the BeginInvoke used by the status and options commands.
 */
using System.Windows.Forms;
using QuadaRen.AppCommands;
using Text2GoLocalServerTypes;
using Text2GoLib;

namespace QuadaRen.AppCommands
{
    public class ResumeSpeakingCommandInfo : AppCommandInfo
    {
        public ResumeSpeakingCommandInfo()
            : base(AppCommandId.ResumeSpeaking, SharedProperties.ResumeSpeaking, "Resume Speaking Text", SharedProperties.StartOrResumeSpeech,true)
            {

            }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new ResumeSpeakingCommand(this, server);
        }
    }
}

namespace QuadaRen.AppCommands
{
    public class ResumeSpeakingCommand : HttpCommand
    {
        public ResumeSpeakingCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {
            Server.ResumeSpeaking();
        }
    }
}
