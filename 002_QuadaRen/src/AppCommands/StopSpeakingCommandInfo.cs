/*
 * Defines the Stop Speaking application command. StopSpeakingCommandInfo carries its id, title,
 * description and menu text. CreateCommand binds a new StopSpeakingCommand to the given local
 * server, and that command's Execute asks the server to cancel speaking.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using QuadaRen.Properties;

namespace QuadaRen.AppCommands
{
  public class StopSpeakingCommandInfo : AppCommandInfo
  {
    public StopSpeakingCommandInfo()
      : base(AppCommandId.StopSpeaking, "Stop Speaking",
      "Stops an ongoing speech synthesis.", SharedProperties.StopSpeakingMenu, true)
    {
    }

    public override AppCommand CreateCommand(Text2GoLocalServer server)
    {
      return new StopSpeakingCommand(this, server);
    }
  }

  public class StopSpeakingCommand : HttpCommand
  {
    public StopSpeakingCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
      : base(cmdInfo, server)
    {
    }

    public override void Execute()
    {
      Server.cancelSpeaking();
    }
  }
}
