/*
 * Forwards a fixed command to the browser helper. Each small subclass of SendExplorerCommandInfo
 * fixes an id, name, icon and ExplorerCommand value, with an empty description. CreateCommand
 * builds a SendExplorerCommand, whose Execute reads that value back from Info and passes it to the
 * server's SendExplorerCommand.
 */
using System.Windows.Forms;
using System.Drawing;

using QuadaRen.AppCommands;
using Text2GoLocalServerTypes;
using Text2GoLib;

namespace QuadaRen.AppCommands
{
    public class SendExplorerCommandInfo : AppCommandInfo
    { 
        /// <summary>
        /// Set once by the constructor and afterwards only read through Command.
        /// </summary>
        private ExplorerCommand command;

        /// <summary>
        /// The description passed to the base is always empty, and the last flag is always true for
        /// these commands.
        /// </summary>
        public SendExplorerCommandInfo(AppCommandId cmdId, string name, Image icon, ExplorerCommand command)
            : base(cmdId, name, string.Empty, icon, true)
        {
            this.command = command;
        }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new SendExplorerCommand(this, server);
        }

        public ExplorerCommand Command
        {
            get
            {
                return this.command;
            }
        }

    }

    /// <summary>
    /// The four subclasses differ only in id, name, image and ExplorerCommand value. A new one
    /// follows the same pattern with a parameterless constructor.
    /// </summary>
    public class SendAddTextCommandInfo : SendExplorerCommandInfo
    {
        public SendAddTextCommandInfo()
            : base(AppCommandId.SendAddText, "Add Text", SharedProperties.AddText, ExplorerCommand.AddText)
        {
        }
        
    }

    public class SendText2GoCommandInfo : SendExplorerCommandInfo
    {
        public SendText2GoCommandInfo()
            : base(AppCommandId.SendText2Go, "Text2Go", SharedProperties.Text2Go, ExplorerCommand.Text2Go)
        {

        }

    }
    public class SendCheckPronunciationCommandInfo : SendExplorerCommandInfo
    {
        public SendCheckPronunciationCommandInfo()
            : base(AppCommandId.SendCheckPronunciation, SharedProperties.CheckPronunciation, SharedProperties.CheckSelectedMenu, ExplorerCommand.CheckPronunciation)
        {

        }

    }

    public class SendSpeakSelectedCommandInfo : SendExplorerCommandInfo
    {
        public SendSpeakSelectedCommandInfo()
            : base(AppCommandId.SendSpeakSelected, SharedProperties.SpeakSelected, SharedProperties.StartOrResumeSpeech, ExplorerCommand.SpeakSelected)
        {

        }

    }



    public class SendExplorerCommand : AppCommand
    {
      
        /// <summary>
        /// Accepts only SendExplorerCommandInfo, the type Execute casts Info to.
        /// </summary>
        public SendExplorerCommand(SendExplorerCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {

            SendExplorerCommandInfo cmdInfo = Info as SendExplorerCommandInfo;
            
            Server.SendExplorerCommand(cmdInfo.Command);
        }
    }
}
