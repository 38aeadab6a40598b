/*
 * Adds the current clipboard text through the server's addText. The info class supplies the id,
 * labels and image and creates the command. Execute reads TextSource.Text, which is trimmed and
 * empty when the clipboard has no text, and passes it with empty strings for the next two
 * arguments and true.
 */
using System;
using System.Windows.Forms;
using QuadaRen.AppCommands;
using Text2GoLocalServerTypes;
using Text2GoLib;

namespace QuadaRen.AppCommands
{
    public class AddFromClipboardCommandInfo : AppCommandInfo
    {
        public AddFromClipboardCommandInfo()
            : base(AppCommandId.AddFromClipboard, "Add From Clipboard", "Add to Windows Navigator (Ctrl + Shift + Y)", SharedProperties.AddFromClipboard, true)
        {

        }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new AddFromClipboardCommand(this, server);
        }
    }
}

namespace QuadaRen.AppCommands
{
    public class AddFromClipboardCommand : HttpCommand
    {
        public AddFromClipboardCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {
            Server.addText(TextSource.Text, String.Empty, String.Empty, true);
        }
    }
}
