/*
 * Connects the "/PauseSpeaking" HTTP path to the server's pause operation.
 * PauseSpeakingCommandInfo registers the command's id, name and path with AppCommandInfo, and
 * CreateCommand returns a PauseSpeakingCommand bound to the given server. That command overrides
 * the parameterless Execute and takes no request data. It calls Server.PauseSpeaking directly on
 * whatever thread runs the command, unlike the clipboard URL command, which goes through
 * BeginInvoke.
 */
using QuadaRen.AppCommands;

namespace QuadaRen.AppCommands
{
	/// <summary>
	/// This class implements a command which pause or unpauses the generating of speech 
	/// for the text in the text source.
	/// </summary>
	public class PauseSpeakingCommandInfo : AppCommandInfo
	{
		/// <summary>
		/// Constructs an instance of the class which describes the command that will 
		/// pause speech of the application.
		/// </summary>
		public PauseSpeakingCommandInfo() : base(AppCommandId.PauseSpeaking, "pause_speaking", "/PauseSpeaking", SharedProperties.PauseSpeech, true)
		{
		}

		/// <summary>
		/// Returns an instance of the command described by this class.
		/// </summary>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		/// <returns>An instance of the command described by this class.</returns>
		public override AppCommand CreateCommand(Text2GoLocalServer server)
		{
			// A new command object is made for each call, bound to the server passed in rather
			// than to any stored one.
			return new PauseSpeakingCommand(this, server);
		}
	}

	/// <summary>
	/// This class implements a command which pause or unpauses the generating of speech.
	/// </summary>
	public class PauseSpeakingCommand : HttpCommand
	{
		/// <summary>
		/// Constructs an instance of the command which is specified with
		/// the given command description and executing Text2GoLocalServer.
		/// </summary>
		/// <param name="cmdInfo">The HttpCommandInfo that specifies the pause speaking command.</param>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		public PauseSpeakingCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server) : base(cmdInfo, server)
		{
		}

		/// <summary>
		/// Pauses or unpauses the generating of speech.
		/// </summary>
		public override void Execute()
		{
			// Whether this pauses or resumes speech is decided inside Server.PauseSpeaking; the
			// command passes nothing to it.
			Server.PauseSpeaking();
		}
	}
}
