/*
 * Opens the status window on demand. The info class describes the command with its menu text and
 * image and creates it for a server. Execute does not open the window itself: it posts the
 * server's viewStatus call through BeginInvoke and asks for the General tab.
 */
using System.Windows.Forms;
using QuadaRen.AppCommands;
using Text2GoLocalServerTypes;
using Text2GoLib;

namespace QuadaRen.AppCommands
{
    public class StatusCommandInfo : AppCommandInfo
    {
        public StatusCommandInfo()
            : base(AppCommandId.Status, SharedProperties.Status, "Show Status Window", SharedProperties.ShowStatusMenu, true)
            {

        }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new StatusCommand(this, server);
        }
    }
}


namespace QuadaRen.AppCommands
{
    public class StatusCommand : HttpCommand
    {
        public StatusCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {
            Server.BeginInvoke(new viewStatusDelegate(Server.viewStatus), StatusTabPage.General);
        }

        delegate void viewStatusDelegate(StatusTabPage page);
    }
}
