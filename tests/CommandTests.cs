/*
 * Tests the command layer, which runs on three shared singletons: AppCommandRegistry.Instance,
 * TextBuffer.Instance and ClipboardMonitor.Instance. The registry test resolves commands both by
 * lowercase HTTP path and by AppCommandId. BufferText builds the query parameters that the
 * "buffertext" HTTP command reads, and runs that command directly. Because the buffer is a
 * singleton, text buffered by one call is still there for the next call in the same test. The
 * clipboard test writes texts and pumps the Windows Forms message loop between writes, so the
 * monitor can see each change.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuadaRen;
using QuadaRen.AppCommands;
using Xunit;

namespace Tests
{
    public class CommandTests
    {
        /// <summary>
        /// Counts how often TextAvailable fires and keeps the buffer's text at that moment, so a
        /// test can check both how many runs happened and what text was complete at each.
        /// </summary>
        class CountingTextCommand : TextCommand
        {
            public int Runs;
            public string Text;
            public CountingTextCommand() : base(null, null) { }
            protected override void TextAvailable() { Runs++; Text = TextBuffer.Instance.Text; }
        }

        /// <summary>
        /// playImmediately is passed as "0" or "1". A null clear leaves the "clear" key out of the
        /// collection altogether rather than setting it to an empty value.
        /// </summary>
        static void BufferText(string text, string playImmediately, string clear)
        {
            NameValueCollection p = new NameValueCollection();
            p["text"] = text;
            p["playimmediately"] = playImmediately;
            p["app"] = "1";
            if (clear != null)
                p["clear"] = clear;
            ((HttpCommand)AppCommandRegistry.Instance.GetHttpCommand("buffertext").CreateCommand(null)).Execute(p, null);
        }

        [Fact]
        public void RegistryFindsCommandsByPathAndId()
        {
            AppCommandRegistry registry = AppCommandRegistry.Instance;
            Assert.IsType<AddTextCommand>(registry.GetHttpCommand("addtext").CreateCommand(null));
            Assert.IsType<PauseSpeakingCommandInfo>(registry.GetHttpCommand("pausespeaking"));
            Assert.IsType<AutoAddTextFromClipboardOffCommandInfo>(registry.GetCommand(AppCommandId.AutoAddTextFromClipboardOff));
            Assert.Null(registry.GetHttpCommand("nosuchcommand"));
            Assert.Null(registry.GetCommand(AppCommandId.ResetTrial));
            Assert.Null(registry.GetHttpCommand("resettrial"));
            // Counts the ids whose lowercased name is also an HTTP path that answers an info with
            // that same id. ResetTrial resolves to null above, so it is not counted. The 34 pins
            // how many commands keep this name-to-path match.
            Assert.Equal(34, Enum.GetValues(typeof(AppCommandId)).Cast<AppCommandId>().Count(
                id => registry.GetHttpCommand(id.ToString().ToLowerInvariant()) is AppCommandInfo info && info.Id == id));
        }

        [Fact]
        public void WaitingTextCommandRunsOnceWhenBufferTextCompletesIt()
        {
            CountingTextCommand command = new CountingTextCommand();
            command.WaitingForText = true;
            // Clears the buffer and does not play, so the waiting command must not run yet.
            BufferText("Hello ", "0", "true");
            Assert.Equal(0, command.Runs);
            // Appends to the buffer without clearing and asks to play. The waiting command then
            // runs once, on the joined text "Hello " + "world.".
            BufferText("world.", "1", null);
            Assert.Equal(1, command.Runs);
            Assert.Equal("Hello world.", command.Text);
            Assert.False(command.WaitingForText);
            // Once WaitingForText has been reset by the run, further buffered text no longer
            // reaches this command, so Runs stays at 1.
            BufferText("Again.", "1", "true");
            Assert.Equal(1, command.Runs);
        }

        [Fact]
        public void ClipboardMonitorRaisesOncePerNewText()
        {
            // The GUID suffixes make both texts differ from anything already on the clipboard, so
            // the first write is a real change.
            string first = "first " + Guid.NewGuid(), second = "second " + Guid.NewGuid();
            int changes = 0;
            ClipboardMonitor.Instance.ClipboardContentsChanged += delegate { changes++; };
            try
            {
                // The second write repeats the first text, so only two of the three writes should
                // raise the event.
                foreach (string text in new string[] { first, first, second })
                {
                    Clipboard.SetText(text);
                    DateTime end = DateTime.Now.AddSeconds(1.5);
                    while (DateTime.Now < end)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                }
            }
            finally
            {
                // Resets the shared monitor even if a clipboard call throws, so the counting
                // handler is not left attached to the instance later tests use.
                ClipboardMonitor.Instance = null;
            }
            Assert.Equal(2, changes);
        }
    }
}
