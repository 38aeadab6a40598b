/*
 * Pairs a command descriptor with the command it creates for registering an add-on voice licence.
 * Execute reads the license parameter and asks the server to register it as a voice licence. It
 * writes a resource template back as the response, linking to the registered voices list on
 * success or showing the HTML-encoded rejected key on failure.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace QuadaRen.AppCommands
{
    public class RegisterIvonaVoiceCommandInfo : AppCommandInfo
    {
        public RegisterIvonaVoiceCommandInfo()
            : base(AppCommandId.RegisterIvonaVoice, 
                "register ivona voice", "register ivona voice", null, false)
        {
        }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            // Each call builds a new command bound to this descriptor and the given server.
            return new RegisterIvonaVoiceCommand(this, server);
        }
    }

    public class RegisterIvonaVoiceCommand : HttpCommand
    {
        public RegisterIvonaVoiceCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            string newLicenseKey = parameters["license"];
            bool ok = Server.RegisterIvonaVoiceLicense(newLicenseKey);
            string str = ok ? QuadaRen.Properties.Resources.RegisterIvonaVoiceCommand_RegistrationSucess
                : QuadaRen.Properties.Resources.RegisterIvonaVoiceCommand_Failure;
            if (ok)
                str = str.Replace("$IvonaVoicesPageHref$", "Text2goBrowserPages/ivonaVoice.htm#RegisteredVoicesList");
            else
                str = str.Replace("$LicenseKeyInUse$", WebUtility.HtmlEncode(newLicenseKey));
            OutputString(context.Response, str);
        }
    }
}
