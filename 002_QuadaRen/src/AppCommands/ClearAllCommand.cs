/*
 * Defines a descriptor and an HttpCommand that clear all text held by the local server.
 */
namespace QuadaRen.AppCommands
{
    public class ClearAllCommandInfo : AppCommandInfo
    {
        public ClearAllCommandInfo()
            : base(AppCommandId.ClearAll
            , Properties.Resources.ClearAllControl_Load_InitToolTip
            , Properties.Resources.ClearAllControl_Load_InitText
            , SharedProperties.ClearAllMenu
            , true)
        { }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new ClearAllCommand(this, server);
        }
    }

    public class ClearAllCommand : HttpCommand
    {
        public ClearAllCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        { }

        public override void Execute()
        {
            // Delegates entirely to the server in one call, with no local state or checks.
            Server.clear();
        }
    }
}
