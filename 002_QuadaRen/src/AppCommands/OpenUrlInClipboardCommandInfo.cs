/*
 * Lets a local HTTP request open whatever URL is in the clipboard. OpenUrlInClipboardCommandInfo
 * registers the id, name and "/OpenUrlInClipboard" path with AppCommandInfo and builds an
 * OpenUrlInClipboardCommand for a given server. The command's Execute does not call
 * Server.OpenUrlInClipboard itself. Instead it wraps that method in the nested parameterless
 * delegate type and passes it to Server.BeginInvoke, so the work runs on the UI thread rather than
 * on the thread handling the request.
 */
using System;
using QuadaRen.AppCommands;

namespace QuadaRen.AppCommands
{
	/// <summary>
	/// This class describes the command that will open the URL currently in the
	/// clipboard.
	/// </summary>
	public class OpenUrlInClipboardCommandInfo : AppCommandInfo
	{
		/// <summary>
		/// Constructs an instance of the class which describes the command that opens the
		/// URL which is currently in the system clipboard.
		/// </summary>
		public OpenUrlInClipboardCommandInfo() : base(AppCommandId.OpenUrlInClipboard, "open_url_in_clipboard", "/OpenUrlInClipboard", SharedProperties.OpenClipboardUrlMenu, true)
		{
		}

		/// <summary>
		/// Returns an instance of the command described by this class.
		/// </summary>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		/// <returns>An instance of the command described by this class.</returns>
		public override AppCommand CreateCommand(Text2GoLocalServer server)
		{
			// Each request gets its own command instance, and the info object carries no state
			// from one request to the next.
			return new OpenUrlInClipboardCommand(this, server);
		}
	}

	/// <summary>
	/// This class implements the command that will open the the URL which
	/// is currently in the system clipboard.
	/// </summary>
	public class OpenUrlInClipboardCommand : HttpCommand
	{
		/// <summary>
		/// Delegate used to run the operation on the UI thread.
		/// </summary>
		delegate void redirectMethodInvoker();

		/// <summary>
		/// Constructs an instance of the command this is specified with
		/// the given command description and executing Text2GoLocalServer.
		/// </summary>
		/// <param name="cmdInfo">The HttpCommandInfo that specifies the open URL command.</param>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		public OpenUrlInClipboardCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server) : base(cmdInfo, server)
		{
		}

		/// <summary>
		/// Opens the URL currently in the clipboard.
		/// </summary>
		public override void Execute()
		{
			// invoke the operation entirely inside the UI thread
			Server.BeginInvoke(new redirectMethodInvoker(Server.OpenUrlInClipboard));
		}
	}
}
