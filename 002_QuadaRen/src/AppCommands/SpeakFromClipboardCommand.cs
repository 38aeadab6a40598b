/*
 * Speaks whatever text the clipboard holds. The info class supplies the id and labels, reuses the
 * add-from-clipboard image, and creates the command. Execute passes TextSource.Text, trimmed or
 * empty when there is no text, to the server's speakText with an empty second argument.
 */
using System;
using System.Windows.Forms;
using QuadaRen.AppCommands;
using Text2GoLocalServerTypes;
using Text2GoLib;

namespace QuadaRen.AppCommands
{
    public class SpeakFromClipboardCommandInfo : AppCommandInfo
    {
        public SpeakFromClipboardCommandInfo()
            : base(AppCommandId.SpeakFromClipboard, SharedProperties.SpeakFromClipboard, "Speak Clipboard Text", SharedProperties.AddFromClipboard,true)
            {

            }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new SpeakFromClipboardCommand(this, server);
        }
    }
}

namespace QuadaRen.AppCommands
{
    public class SpeakFromClipboardCommand : HttpCommand
    {
        public SpeakFromClipboardCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {
            Server.speakText(TextSource.Text,String.Empty );
        }
    }
}
