/*
 * Converts text on request. From a menu or hotkey it converts the server's current document; from
 * a local web request it converts text sent with the request. The HTTP path saves the source and
 * title parameters first, then converts the request's text at once if there is any. Otherwise it
 * flags that it is waiting, and TextAvailable later converts whatever TextBuffer then holds, with
 * the same saved source.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using Text2GoLib;
using QuadaRen.AppCommands;
using QuadaRen.HttpCmds;
using Text2GoLocalServerTypes;

namespace QuadaRen.AppCommands
{
    public class Text2GoCommandInfo : AppCommandInfo
    {
           

        public Text2GoCommandInfo() 
            : base(AppCommandId.Text2Go, "Text2Go", "Convert To ... (Ctrl + Shift + T)",SharedProperties.Text2Go,true)
            {

            }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new Text2GoCommand(this, server);
        }
    }

    public class Text2GoCommand : TextCommand
    {
        public Text2GoCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {
            Server.convertCurrentDoc();
        }

        public override void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            // Runs before either conversion call reads Source.
            SaveSourceParameter(parameters);
            SaveTitleParameter(parameters);
            string text = GetTextParameter(parameters);
            if (!String.IsNullOrEmpty(text))
            {
                // The Object[] carries the two arguments in the order convertTextDelegate expects,
                // text first and then source.
                Server.BeginInvoke(new convertTextDelegate(Server.convertText), new Object[] { text, Source });
            }
            else
            {
                WaitingForText = true;
            }
        }

        protected override void TextAvailable()
        {
            Server.BeginInvoke(new convertTextDelegate(Server.convertText), new Object[] { TextBuffer.Instance.Text, Source });
        }

        delegate void convertTextDelegate(string text, string source);
    }
}
