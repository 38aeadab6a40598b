/*
 * Defines a descriptor with no tooltip (null) and a command that asks the local server to open a
 * file. Unlike the other commands here, it derives from AppCommand directly rather than
 * HttpCommand.
 */
namespace QuadaRen.AppCommands
{
    public class OpenFileWithPromptCommandInfo : AppCommandInfo
    {
        public OpenFileWithPromptCommandInfo()
            : base(AppCommandId.OpenFileWithPrompt
            , Properties.Resources.OpenFileControl_Load_InitLabelText
            , null
            , SharedProperties.OpenFileMenu
            , true)
        { }
        
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new OpenFileWithPromptCommand(this, server);
        }
    }

    public class OpenFileWithPromptCommand : AppCommand
    {
        public OpenFileWithPromptCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        { }

        public override void Execute()
        {
            Server.OpenFile();
        }
    }
}
