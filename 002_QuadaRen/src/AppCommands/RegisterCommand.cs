/*
 * Reads the license parameter of a local request and asks the server to register it. It then
 * writes back an HTML page built from a resource template, filling its placeholders according to
 * whether registration succeeded.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace QuadaRen.AppCommands
{
    public class RegisterCommand : HttpCommand
    {
        public RegisterCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server) : base(cmdInfo, server)
        {
        }

        public override void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            string newLicenseKey = parameters["license"];
            // The result chooses both the template and which placeholders are replaced; a missing
            // license parameter reaches the server as null.
            bool ok = Server.RegisterLicense(newLicenseKey);
            string str = ok ? QuadaRen.Properties.Resources.RegisterCommand_RegistrationSucess
                : QuadaRen.Properties.Resources.RegisterCommand_Failure;
            // On failure only the rejected key is inserted, HTML-encoded because it comes straight
            // from the request.
            if (ok)
            {
                // This runs only after a successful registration; a true result inserts the
                // disabled-voices note, otherwise the placeholder is blanked so it never shows
                // raw.
                if (Server.RemoveTrialVoicesOnCompletionOfTrialPeriod(false, false))
                    str = str.Replace("$DisabledVoicesInfo$", "Disabled voices are made available "
                        + "for use first accessing Text2Go in a supported "
                        + "application, e.g. Microsoft Office, SAPI reader, etc.");
                else
                    str = str.Replace("$DisabledVoicesInfo$", "");
                str = str.Replace("$HelpPageHref$", "Text2GoBrowserPages/help.htm");
            }
            else
                str = str.Replace("$LicenseKeyInUse$", WebUtility.HtmlEncode(newLicenseKey));
            OutputString(context.Response, str);
        }
    }
}
