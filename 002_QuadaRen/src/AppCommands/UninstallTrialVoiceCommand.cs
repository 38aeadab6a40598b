/*
 * Defines a command reached through a local web request that removes the trial voices. The info
 * class supplies its id, name and text and creates the command for a given server. The command's
 * HTTP Execute calls the server's removal routine and replies with a fixed confirmation message.
 */
using System.Collections.Specialized;
using System.Net;
using Text2GoLib;
using QuadaRen.AppCommands;
using QuadaRen.HttpCmds;
using Text2GoLocalServerTypes;

namespace QuadaRen.AppCommands
{
    public class UninstallTrialVoiceCommandInfo : AppCommandInfo
    {
        public UninstallTrialVoiceCommandInfo()
            : base(AppCommandId.UninstallTrialVoice, SharedProperties.UninstallTrialVoice, "Uninstall TTS-Voice-Eng-DavidTTDT", null,false)
        {

        }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new UninstallTrialVoiceCommand(this, server);
        }
    }

    public class UninstallTrialVoiceCommand : HttpCommand
    {
        public UninstallTrialVoiceCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }
        public override void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            // Both flags are fixed literals here, and the reply below is written once this call
            // returns.
            Server.RemoveTrialVoicesOnCompletionOfTrialPeriod(true,false);
            string msg = "Uninstalled TTS-Voice-Eng-DavidTTDT";
            OutputString(context.Response, msg);

        }
    }

   
}
