/*
 * Commands that act on a block of text. The text comes with the request, or, when it is too long
 * for one request, through /BufferText in pieces: the command then waits, and the TextBuffer runs
 * its TextAvailable once, when a piece arrives marked to play immediately (the last one). The
 * buffer is shared by every request; /BufferText with clear=true and GetMenu start it afresh.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace QuadaRen.AppCommands
{
    public abstract class TextCommand : HttpCommand
    {
        private bool waitingForText;

        protected TextCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        /// <summary>
        /// Setting it puts this command on the buffer's waiting list, clearing it takes it off.
        /// </summary>
        public bool WaitingForText
        {
            get { return waitingForText; }
            set
            {
                if (waitingForText == value)
                    return;
                waitingForText = value;
                if (value)
                    TextBuffer.Instance.AddWaitingCommand(this);
                else
                    TextBuffer.Instance.RemoveWaitingCommand(this);
            }
        }

        protected string GetTextParameter(NameValueCollection parameters)
        {
            return parameters["text"];
        }

        /// <summary>
        /// Runs once the buffered text is complete; TextBuffer.Instance.Text then holds it.
        /// </summary>
        protected virtual void TextAvailable()
        {
        }

        internal void OnTextComplete()
        {
            waitingForText = false;
            TextAvailable();
        }
    }

    public class TextBuffer
    {
        private static readonly TextBuffer instance = new TextBuffer();

        private StringBuilder text = new StringBuilder();
        private List<TextCommand> waitingCommands = new List<TextCommand>();

        public static TextBuffer Instance { get { return instance; } }

        public string Text
        {
            get
            {
                lock (this)
                    return text.ToString();
            }
        }

        public void Clear()
        {
            lock (this)
                text.Length = 0;
        }

        /// <summary>
        /// Appends a piece as it is. A nonzero playImmediately marks the text complete and runs
        /// every waiting command, each once. app names the sending application; nothing reads it.
        /// </summary>
        public void Add(string text, int playImmediately, int app)
        {
            List<TextCommand> ready = null;
            lock (this)
            {
                this.text.Append(text);
                if (playImmediately != 0)
                {
                    ready = new List<TextCommand>(waitingCommands);
                    waitingCommands.Clear();
                }
            }
            if (ready != null)
                foreach (TextCommand command in ready)
                    command.OnTextComplete();
        }

        internal void AddWaitingCommand(TextCommand command)
        {
            lock (this)
                waitingCommands.Add(command);
        }

        internal void RemoveWaitingCommand(TextCommand command)
        {
            lock (this)
                waitingCommands.Remove(command);
        }
    }
}
