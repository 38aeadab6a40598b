/*
 * Two descriptors share one command class to switch automatic adding of clipboard text. The On
 * descriptor builds the command with true and the Off descriptor with false, each with its own
 * text, tooltip and shared property. Executing the command writes that fixed flag to the server.
 * So the On command leaves the feature enabled even if it was already on, instead of toggling it.
 */
namespace QuadaRen.AppCommands
{
    public class AutoAddTextFromClipboardOnCommandInfo : AppCommandInfo
    {
        public AutoAddTextFromClipboardOnCommandInfo()
            : base(AppCommandId.AutoAddTextFromClipboardOn
            , Properties.Resources.AutoAddTextFromClipboardControl_Info_Text
            , Properties.Resources.AutoAddTextFromClipboardControl_Info_ToolTip
            , SharedProperties.AutoAddFromClipboard
            , true)
        { }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new AutoAddTextFromClipboardCommand(this, server, true);
        }
    }

    public class AutoAddTextFromClipboardOffCommandInfo : AppCommandInfo
    {
        public AutoAddTextFromClipboardOffCommandInfo()
            : base(AppCommandId.AutoAddTextFromClipboardOff
            , Properties.Resources.AutoAddTextFromClipboardControl_Info_Text2
            , Properties.Resources.AutoAddTextFromClipboardControl_Info_ToolTip2
            , SharedProperties.AutoAddFromClipboardDisabled
            , true)
        { }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new AutoAddTextFromClipboardCommand(this, server, false);
        }
    }
    public class AutoAddTextFromClipboardCommand : HttpCommand
    {
        /// <summary>
        /// Set once at construction; it is the value Execute always assigns and is never changed.
        /// </summary>
        bool m_fEnable;
        
        public AutoAddTextFromClipboardCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server
                                            , bool isEnabled)
            : base(cmdInfo, server)
        {
            this.m_fEnable = isEnabled;
        }

        public override void Execute()
        {
            Server.IsAutoAddFromClipboardEnabled = m_fEnable;
        }
    }
}
