/*
 * Queues text to be spoken. Execute saves the source, title and sound flag from the request, then
 * calls the server's addText directly with the text. If the text is missing, it sets
 * WaitingForText, and TextAvailable later passes the TextBuffer text with the same saved values.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace QuadaRen.AppCommands
{
    public class AddTextCommandInfo : AppCommandInfo
    {
        public AddTextCommandInfo()
            : base(AppCommandId.AddText,
            HttpCommands.AddText,
            "Say",
            SharedProperties.AddText,
            false)
        {
        }

        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new AddTextCommand(this, server);
        }
    }

    public class AddTextCommand : TextCommand
    {
        private bool isSoundRequired;

        public AddTextCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        protected bool IsSoundRequired
        {
            get
            {
                return this.isSoundRequired;
            }
        }

        protected void SaveSoundParameter(NameValueCollection parameters)
        {
            string sound = parameters[Text2GoServerLib.HttpParameter.Sound];
            // An absent or empty sound parameter means true. Otherwise only a value equal to
            // TrueValue after lowercasing turns sound on, and any other value turns it off.
            isSoundRequired = String.IsNullOrEmpty(sound) || sound.ToLower() == Text2GoServerLib.HttpParameter.SoundValues.TrueValue;
        }

        public override void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            // All three values are saved before the text check because the deferred TextAvailable
            // path reuses them.
            SaveSourceParameter(parameters);
            SaveTitleParameter(parameters);
            SaveSoundParameter(parameters);

            string text = GetTextParameter(parameters);

            if (!String.IsNullOrEmpty(text))
            {
                Server.addText(text, Source, Title, IsSoundRequired);
            }
            else
            {
                WaitingForText = true;
            }
        }

        protected override void TextAvailable()
        {
            Server.addText(TextBuffer.Instance.Text, Source, Title, IsSoundRequired);
        }
    }
}
