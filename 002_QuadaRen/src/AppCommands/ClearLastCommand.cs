/*
 * Defines a descriptor and an HttpCommand that remove the most recently added text from the local
 * server.
 */
namespace QuadaRen.AppCommands
{
    public class ClearLastCommandInfo : AppCommandInfo
    {
        public ClearLastCommandInfo()
            : base(AppCommandId.ClearLast
            , Properties.Resources.ClearLastControl_Load_InitToolTip
            , Properties.Resources.ClearLastControl_Load_InitText
            , SharedProperties.ClearLastMenu
            , true)
        { }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new ClearLastCommand(this, server);
        }
    }

    public class ClearLastCommand : HttpCommand
    {
        public ClearLastCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        { }

        public override void Execute()
        {
            // Delegates entirely to the server, which decides what counts as the last text.
            Server.clearLastText();
        }
    }
}
