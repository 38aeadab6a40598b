/*
 * Execute stores the request's source and reads its text parameter. When text is present, it hands
 * the text and source to the server's checkPronunciation through BeginInvoke. When text is empty,
 * it sets WaitingForText, and TextAvailable later makes the same call with the shared TextBuffer
 * text.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace QuadaRen.AppCommands
{
    public class CheckPronunciationCommandInfo : AppCommandInfo
    {
        public CheckPronunciationCommandInfo()
            : base(AppCommandId.CheckPronunciation,
            HttpCommands.CheckPronunciation,
            "Check pronunciation",
            SharedProperties.CheckExistingMenu,
            false)
        {
        }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new CheckPronunciationCommand(this, server);
        }
    }

    public class CheckPronunciationCommand : TextCommand
    {
        /// <summary>
        /// A concrete delegate type is needed because BeginInvoke takes a Delegate, and a method
        /// group cannot convert to Delegate without one.
        /// </summary>
        private delegate void CheckPronunciationHandler(string text, string source);

        public CheckPronunciationCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            // Source is saved before the text check so that it is still set for the deferred
            // TextAvailable call.
            SaveSourceParameter(parameters);

            string text = GetTextParameter(parameters);

            if (!String.IsNullOrEmpty(text))
            {
                Server.BeginInvoke(new CheckPronunciationHandler(Server.checkPronunciation), text, Source);
            }
            else
            {
                WaitingForText = true;
            }
        }

        protected override void TextAvailable()
        {
            Server.BeginInvoke(new CheckPronunciationHandler(Server.checkPronunciation), TextBuffer.Instance.Text, Source);
        }
    }
}
