/*
 * Serves a fixed usage page over the local HTTP interface. PreviewUsageCommandInfo passes its id,
 * name and "/PreviewUsage" path to AppCommandInfo. Its CreateCommand builds a
 * TextFileResourceCommand for the given server, holding the HTML_preview_usage resource text. That
 * command stores the string and writes it unchanged to the response on every Execute.
 */
using System.Net;
using System.Collections.Specialized;
using QuadaRen.AppCommands;

namespace QuadaRen.AppCommands
{
	/// <summary>
	/// This class describes the Preview Usage command which returns a text file
	/// containing the full syntax of all the available URLs to allow 3rd party
	/// applications to communicate with this application.
	/// </summary>
	public class PreviewUsageCommandInfo : AppCommandInfo
	{
		/// <summary>
		/// Constructs an instance of the class which describes the command
		/// for displaying the file with all valid URL syntax.
		/// </summary>
		public PreviewUsageCommandInfo() : base(AppCommandId.PreviewUsage, "preview_usage", "/PreviewUsage", null, false)
		{
		}

		/// <summary>
		/// Returns an instance of the command described by this class.
		/// </summary>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		/// <returns>An instance of the command described by this class.</returns>
		public override AppCommand CreateCommand(Text2GoLocalServer server)
		{
			// The resource string is read here and handed in, so TextFileResourceCommand is tied
			// to no particular resource and can serve any text it is given.
			return new TextFileResourceCommand(this, server, Properties.Resources.HTML_preview_usage);
		}
	}

	/// <summary>
	/// This class implements a command which returns the contents of a text
	/// resource as the HTTP response.
	/// </summary>
	public class TextFileResourceCommand : HttpCommand
	{
		/// <summary>
		/// This is set only by the constructor, so every Execute of one instance sends identical
		/// text.
		/// </summary>
		private string fileContents;

		/// <summary>
		/// Constructs an instance of the command which is specified with
		/// the given command description and executing Text2GoLocalServer.
		/// </summary>
		/// <param name="cmdInfo">The HttpCommandInfo that specifies the command.</param>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		/// <param name="resourceString">The content to send as the HTTP response.</param>
		public TextFileResourceCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server, string resourceString) : base(cmdInfo, server)
		{
			this.fileContents = resourceString;
		}

		/// <summary>
		/// Outputs the resource contents to the client application.
		/// </summary>
		/// <param name="parameters">Not used because no parameters are expected with this command.</param>
		/// <param name="context">The context whose response receives the contents to send to the client application.</param>
		public override void Execute(NameValueCollection parameters, HttpListenerContext context)
		{
			// The base class's OutputString receives the response and the stored text. The
			// parameters are never read, so any query string yields the same page.
			OutputString(context.Response, fileContents);
		}
	}
}
