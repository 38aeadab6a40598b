/*
 * The base types of the application commands. An AppCommandInfo describes one command (its id
 * and whether a hot key may run it) and builds a fresh command for a server each time one is
 * needed. An AppCommand runs once through Execute. An HttpCommand is also
 * reached from the local HTTP server: by default its request form runs the plain Execute, and it
 * keeps the request's source and title and writes text back to the caller.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Text;

namespace QuadaRen.AppCommands
{
    public abstract class AppCommandInfo
    {
        private AppCommandId id;
        private bool canHaveHotKey;

        protected AppCommandInfo(AppCommandId id, string name, string description, Image image, bool canHaveHotKey)
        {
            this.id = id;
            this.canHaveHotKey = canHaveHotKey;
        }

        public AppCommandId Id { get { return id; } }
        public bool CanHaveHotKey { get { return canHaveHotKey; } }

        public abstract AppCommand CreateCommand(Text2GoLocalServer server);
    }

    public abstract class AppCommand
    {
        private AppCommandInfo info;
        private Text2GoLocalServer server;

        protected AppCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
        {
            this.info = cmdInfo;
            this.server = server;
        }

        public AppCommandInfo Info { get { return info; } }
        public Text2GoLocalServer Server { get { return server; } }

        /// <summary>
        /// Commands that are only reached over HTTP override the request form instead and leave
        /// this doing nothing.
        /// </summary>
        public virtual void Execute()
        {
        }
    }

    public abstract class HttpCommand : AppCommand
    {
        private string source = String.Empty;
        private string title = String.Empty;

        protected HttpCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        /// <summary>
        /// The address of the page the request came from; empty when the request named none.
        /// </summary>
        protected string Source { get { return source; } }
        protected string Title { get { return title; } }

        /// <summary>
        /// The local HTTP server calls this for every request; commands that read nothing from the
        /// request run their plain Execute.
        /// </summary>
        public virtual void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            Execute();
        }

        protected void SaveSourceParameter(NameValueCollection parameters)
        {
            source = parameters["source"] ?? String.Empty;
        }

        protected void SaveTitleParameter(NameValueCollection parameters)
        {
            title = parameters["title"] ?? String.Empty;
        }

        /// <summary>
        /// Writes the text as UTF-8; the HTTP server closes the stream after the command returns.
        /// </summary>
        protected void OutputString(HttpListenerResponse response, string text)
        {
            byte[] output = Encoding.UTF8.GetBytes(text ?? String.Empty);
            response.ContentLength64 = output.Length;
            response.OutputStream.Write(output, 0, output.Length);
        }
    }
}
