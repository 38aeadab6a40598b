/*
 * Describes the Register application command with its resource texts and creates a RegisterCommand
 * bound to a server.
 */
namespace QuadaRen.AppCommands
{
	public class RegisterCommandInfo : AppCommandInfo
	{
		public RegisterCommandInfo() : base(AppCommandId.Register, AppRes.TextActionRegister, AppRes.TextActionRegisterToolTip, null, false) { }

		public override AppCommand CreateCommand(Text2GoLocalServer server)
		{
			return new RegisterCommand(this, server);
		}
	}
}
