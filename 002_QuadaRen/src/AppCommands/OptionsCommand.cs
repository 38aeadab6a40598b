/*
 * Opens the options editor. The info class gives the command its id, name, text and menu image and
 * builds it for a server. Execute posts the server's editOptions method through BeginInvoke
 * instead of calling it directly, using the parameterless delegate type declared at the bottom of
 * the class.
 */
using System.Windows.Forms;
using QuadaRen.AppCommands;
using Text2GoLocalServerTypes;
using Text2GoLib;

namespace QuadaRen.AppCommands
{
    public class OptionsCommandInfo : AppCommandInfo
    {
           

        public OptionsCommandInfo()
            : base(AppCommandId.Options, SharedProperties.Options, "Text2Go Options", SharedProperties.OptionsMenu, true)
            {

            }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new OptionsCommand(this, server);
        }
    }
}

namespace QuadaRen.AppCommands
{
    public class OptionsCommand : HttpCommand
    {
        public OptionsCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {
            Server.BeginInvoke(new editOptionsDelegate(Server.editOptions));
        }

        delegate void editOptionsDelegate();
    }
}
