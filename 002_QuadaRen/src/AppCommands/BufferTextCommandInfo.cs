/*
 * Lets a local HTTP request append text to the shared TextBuffer singleton, optionally clearing
 * the buffer first. BufferTextCommandInfo registers the "/BufferText" path and creates a
 * BufferTextCommand. That command's Execute reads the request parameters and calls
 * TextBuffer.Instance directly.
 */
using System;
using System.Net;
using System.Collections.Specialized;
using QuadaRen.AppCommands;

namespace QuadaRen.AppCommands
{
	/// <summary>
	/// This class describes the command for appending text to the text buffer.
	/// </summary>
	public class BufferTextCommandInfo : AppCommandInfo
	{
		/// <summary>
		/// Constructs an instance of the class which describes the command that appends
		/// text to the text buffer.
		/// </summary>
		public BufferTextCommandInfo() : base(AppCommandId.BufferText, "buffer_text", "/BufferText", null, false)
		{
		}

		/// <summary>
		/// Returns an instance of the command described by this class.
		/// </summary>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		/// <returns>An instance of the command described by this class.</returns>
		public override AppCommand CreateCommand(Text2GoLocalServer server)
		{
			return new BufferTextCommand(this, server);
		}
	}

	/// <summary>
	/// This class implements the command for appending text to the text buffer.
	/// </summary>
	public class BufferTextCommand : HttpCommand
	{
		/// <summary>
		/// Constructs an instance of the command this is specified with
		/// the given command description and executing Text2GoLocalServer.
		/// </summary>
		/// <param name="cmdInfo">The HttpCommandInfo that specifies the buffer command.</param>
		/// <param name="server">The Text2GoLocalServer that will execute the command.</param>
		public BufferTextCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server) : base(cmdInfo, server)
		{
		}

		public override void Execute(NameValueCollection parameters, HttpListenerContext context)
		{
			int playImmediately;
			int app;
			// Both playimmediately and app must parse as Int32, or the method returns with nothing
			// buffered. A missing key gives null, which TryParse rejects. For example,
			// text=hi&playimmediately=1&app=2 adds "hi" with 1 and 2.
			if (!Int32.TryParse(parameters["playimmediately"], out playImmediately) || !Int32.TryParse(parameters["app"], out app))
				return;
			String clear = parameters["clear"];
			// Only the value true, in any letter case, clears the buffer first; values such as "1"
			// or "yes" leave it as it is.
			if (!String.IsNullOrEmpty(clear) && clear.ToLower() == "true")
				TextBuffer.Instance.Clear();
			// text is passed on as given, including null when the key is absent.
			TextBuffer.Instance.Add(parameters["text"], playImmediately, app);
		}
	}
}
