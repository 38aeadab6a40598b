/*
 * The commands through the running program: its HTTP command server, the tray menu items that
 * Text2GoCommonController wires, and a hot key handed to MainForm's window procedure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuadaRen;
using QuadaRen.AppCommands;
using Text2GoLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Classes in the "Program" collection get the same running program through the constructor and
    /// run one at a time. Each test therefore has to leave the program as it found it.
    /// </summary>
    [Collection("Program")]
    public class ProgramCommandTests
    {
        readonly StartedProgram program;

        public ProgramCommandTests(StartedProgram program)
        {
            this.program = program;
            // xUnit builds a new class instance for each test, so Settle runs before every test.
            program.Settle();
        }

        Text2GoLocalServer Server { get { return program.Server; } }

        /// <summary>
        /// Reads a field by name and casts it; a field of another type throws InvalidCastException.
        /// </summary>
        T Field<T>(object target, string name) { return (T)StartedProgram.Field(target, name); }

        ToolStripMenuItem Item(string name) { return Field<ToolStripMenuItem>(program.Form, name); }

        /// <summary>
        /// Opens the tray menu, as a right-click does, and clicks the item once it is enabled; an
        /// item that opens a dialog is clicked without waiting for the dialog to close.
        /// </summary>
        void Click(string item, bool wait = true)
        {
            // Showing the menu first lets the items update their Enabled state, as they do when
            // opened by a right-click.
            ContextMenuStrip menu = Field<ContextMenuStrip>(program.Form, "contextMenuStrip");
            program.OnForm(() => menu.Show(100, 100));
            // The item is polled on the form's thread until it is enabled; the message names the
            // item when it stays disabled.
            StartedProgram.WaitUntil(() => program.OnForm(() => Item(item).Enabled), item + " stayed disabled", 10);
            // The click and the menu close run as one action on the form's thread.
            Action click = () => { Item(item).PerformClick(); menu.Close(); };
            if (wait) program.OnForm(click);
            else program.Form.BeginInvoke(click);
        }

        /// <summary>Opens a submenu of the tray menu and answers its items.</summary>
        ToolStripMenuItem[] SubMenu(string name)
        {
            // Showing the menu, opening the drop-down and reading its items all happen in one call
            // on the form's thread. OfType drops separators and other non-menu items.
            return program.OnForm(() =>
            {
                Field<ContextMenuStrip>(program.Form, "contextMenuStrip").Show(100, 100);
                Item(name).ShowDropDown();
                return Item(name).DropDownItems.OfType<ToolStripMenuItem>().ToArray();
            });
        }

        T WaitForForm<T>() where T : Form
        {
            T form = null;
            // The assignment inside the lambda keeps the found form. Application.OpenForms is read
            // on the form's thread for each poll, for up to 20.
            StartedProgram.WaitUntil(() => (form = program.OnForm(() => Application.OpenForms.OfType<T>().FirstOrDefault())) != null, typeof(T).Name + " did not open", 20);
            return form;
        }

        void SetClipboard(string text)
        {
            // The clipboard is set through the form's thread, because Windows Forms clipboard
            // calls need an STA thread.
            program.OnForm(() => Clipboard.SetText(text));
        }

        static string Query(string text)
        {
            // Percent-encodes spaces and punctuation so the text survives as a single query value.
            return Uri.EscapeDataString(text);
        }

        [Fact]
        public void TextIsAddedBufferedAndCleared()
        {
            program.Get("AddText?sound=false&text=" + Query("First piece."));
            program.Get("AddText?sound=false&text=" + Query("Second piece."));
            // LastTextAdded holds only the most recent piece, while CurrentDocumentText holds the
            // whole document.
            Assert.Equal("Second piece.", Server.CurrentDocumentLastTextAdded);
            program.Get("ClearLast");
            // ClearLast removes only the second piece. Trim allows for whitespace kept around the
            // remaining text.
            Assert.Equal("First piece.", Server.CurrentDocumentText.Trim());

            // Text too long for one request comes in pieces; the waiting AddText adds it once the
            // last piece arrives.
            program.Get("BufferText?clear=true&playimmediately=0&app=1&text=" + Query("Buffered one. "));
            program.Get("AddText?sound=false");
            // The document is unchanged here, so the AddText without text has not added anything
            // yet.
            Assert.Equal("First piece.", Server.CurrentDocumentText.Trim());
            program.Get("BufferText?playimmediately=1&app=1&text=" + Query("Buffered two."));
            // The two pieces are joined exactly as sent: "Buffered one. " plus "Buffered two."
            // gives the expected string.
            Assert.Equal("Buffered one. Buffered two.", Server.CurrentDocumentLastTextAdded);

            // The clipboard's text, from the tray item and over HTTP, whose thread is not the form's.
            SetClipboard("From the clipboard.");
            // The tray item runs on the form's thread, while the HTTP command below arrives on
            // another thread; both must read the clipboard.
            Click("addClipboardCommand");
            Assert.Equal("From the clipboard.", Server.CurrentDocumentLastTextAdded);
            SetClipboard("Again from the clipboard.");
            program.Get("AddFromClipboard");
            Assert.Equal("Again from the clipboard.", Server.CurrentDocumentLastTextAdded);

            Click("clearAllCommand");
            // Compared without Trim: clearing all leaves an empty string.
            Assert.Equal("", Server.CurrentDocumentText);
        }

        [Fact]
        public void SpeechPausesResumesSkipsAndStops()
        {
            // A long first sentence keeps speech busy, so a skip can be measured against the short
            // final one.
            program.Get("AddText?sound=false&text=" + Query("This first sentence is a long one, which goes on and on for quite a while, "
                + "so that the speaker stays busy with it for many seconds before it ever reaches its end. Short end."));
            Click("speakAllCommand");
            // IsSpeaking is polled because speaking starts asynchronously after the click.
            StartedProgram.WaitUntil(() => Server.IsSpeaking, "speaking did not start", 10);
            program.Get("PauseSpeaking");
            Assert.True(Server.IsPaused);
            program.Get("ResumeSpeaking");
            Assert.False(Server.IsPaused);
            program.Get("PauseResumeSpeaking");
            Assert.True(Server.IsPaused);
            // While paused, the speak-all item resumes speaking instead of starting over.
            Click("speakAllCommand");
            Assert.False(Server.IsPaused);

            // Skipping the long sentence leaves only the short one to speak.
            System.Threading.Thread.Sleep(500);
            // The half-second sleep above lets speech get into the long sentence; timing starts
            // just before the skip.
            DateTime skipped = DateTime.Now;
            program.Get("SkipToNextSentence");
            StartedProgram.WaitUntil(() => !Server.IsSpeaking, "speaking did not end");
            // If speech ends within 6 s of the skip, the long sentence was cut short and only
            // "Short end." was spoken.
            Assert.True(DateTime.Now - skipped < TimeSpan.FromSeconds(6), "the long sentence was not skipped");

            SetClipboard("Words on the clipboard, enough of them to keep the speaker talking for many more seconds than a stop takes.");
            program.Get("SpeakFromClipboard");
            StartedProgram.WaitUntil(() => Server.IsSpeaking, "the clipboard was not spoken", 10);
            Click("stopCurrentCommand");
            // A stop has to end speech within 3, well short of how long the clipboard text would
            // take to speak.
            StartedProgram.WaitUntil(() => !Server.IsSpeaking, "speaking did not stop", 3);
        }

        [Fact]
        public void AutomaticAddAndSpeakFollowTheClipboard()
        {
            // MainForm's clipboard helpers follow the server's flags once its change event arrives.
            object autoAdd = StartedProgram.Field(program.Form, "autoAddFromClipboard");
            // Both helpers are fetched once by reflection. active reads IsActive on the form's
            // thread each time it is called.
            object autoSpeak = StartedProgram.Field(program.Form, "autoSpeakFromClipboard");
            Func<object, bool> active = helper => program.OnForm(() => ((AutoClipboardMonitor)helper).IsActive);
            try
            {
                program.Get("AutoAddTextFromClipboardOn");
                Assert.True(Server.IsAutoAddFromClipboardEnabled);
                // Turning auto-add on leaves auto-speak off.
                Assert.False(Server.IsAutoSpeakFromClipboardEnabled);
                StartedProgram.WaitUntil(() => active(autoAdd), "auto-add did not start", 10);
                SetClipboard("Copied while adding " + Guid.NewGuid());
                // A Guid makes each copied text new, so the helper sees a clipboard change.
                StartedProgram.WaitUntil(() => Server.CurrentDocumentText.Contains("Copied while adding"), "the copied text was not added", 10);
                Click("autoAddMenu");
                // The tray item toggles auto-add off.
                Assert.False(Server.IsAutoAddFromClipboardEnabled);

                Click("autoSpeakCommand");
                Assert.True(Server.IsAutoSpeakFromClipboardEnabled);
                // Enabling auto-speak leaves the auto-add helper inactive, so only one helper
                // follows the clipboard.
                StartedProgram.WaitUntil(() => active(autoSpeak) && !active(autoAdd), "auto-speak did not start", 10);
                SetClipboard("Copied while speaking " + Guid.NewGuid());
                StartedProgram.WaitUntil(() => Server.IsSpeaking, "the copied text was not spoken", 10);
                // Text copied while auto-speaking is spoken but not added to the document.
                Assert.DoesNotContain("Copied while speaking", Server.CurrentDocumentText);
                program.Get("MotorMouthOn");
                // MotorMouthOn sets auto-speak on rather than toggling it, so it stays enabled.
                Assert.True(Server.IsAutoSpeakFromClipboardEnabled);
            }
            finally
            {
                // Both are switched off even if an assertion failed, leaving the shared program
                // with clipboard following off.
                program.Get("MotorMouthOff");
                program.Get("AutoAddTextFromClipboardOff");
            }
            Assert.False(Server.IsAutoSpeakFromClipboardEnabled);
            // The helper stops asynchronously after the flag changes, so its state is polled.
            StartedProgram.WaitUntil(() => !active(autoSpeak), "auto-speak did not stop", 10);
        }

        [Fact]
        public void ConversionEndsAsFileInTheChosenPlaylist()
        {
            // Playlist... > Create New Playlist asks for the name and chooses the new list.
            ToolStripMenuItem create = SubMenu("playListCommand").First(i => i.Text == "Create New Playlist");
            // The dialog is modal, so the click is only posted; waiting for it would block until
            // the dialog closed.
            program.Form.BeginInvoke((Action)(() => create.PerformClick()));
            NewPlayListDlg dialog = WaitForForm<NewPlayListDlg>();
            program.OnForm(() =>
            {
                // The name is typed and confirmed on the form's thread, which owns the dialog's
                // controls.
                Field<TextBox>(dialog, "Input").Text = "Lectures";
                Field<Button>(dialog, "OkButton").PerformClick();
            });
            StartedProgram.WaitUntil(() => Server.CurrentPlayListName.Name == "Lectures", "the new playlist was not chosen");
            try
            {
                // A count taken beforehand lets the wait detect this conversion, not ones already
                // completed.
                int completed = Server.CompletedDocuments.Count;
                program.Get("Text2Go?text=" + Query("Words for the lecture playlist."));
                StartedProgram.WaitUntil(() => Server.CompletedDocuments.Count > completed, "the conversion did not complete");
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "Text2Go", "Lectures");
                // Exactly one MP3 whose name starts with the text must exist in My
                // Music/Text2Go/Lectures. More than 1000 bytes rules out an empty file.
                string mp3 = Directory.GetFiles(folder, "Words for the lecture playlist*.mp3").Single();
                Assert.True(new FileInfo(mp3).Length > 1000);
            }
            finally
            {
                // Choosing the default list again from the submenu.
                ToolStripMenuItem all = SubMenu("playListCommand").First(i => i.Text == "All Text2Go");
                // The default list is chosen again even after a failure, so later tests convert
                // into it.
                program.OnForm(() => all.PerformClick());
            }
            Assert.Equal("All Text2Go", Server.CurrentPlayListName.Name);
            // Single demands exactly one checked entry, and its text must become "All Text2Go".
            StartedProgram.WaitUntil(() => program.OnForm(() => Item("playListCommand").DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Checked).Text) == "All Text2Go",
                "the menu did not check the chosen playlist", 10);

            // The submenu keeps its items, and choosing the chosen list again keeps its check.
            ToolStripMenuItem again = SubMenu("playListCommand").First(i => i.Text == "All Text2Go");
            program.OnForm(() => again.PerformClick());
            // Assert.Same shows that a second SubMenu call returns the same item objects, not
            // rebuilt ones, and that the re-clicked list is still the only one checked.
            Assert.Same(again, SubMenu("playListCommand").Single(i => i.Checked));
        }

        [Fact]
        public void ConvertingAnimatesTheIconAndCancelStopsIt()
        {
            object animator = StartedProgram.Field(program.Form, "flashNotifyIcon");
            NotifyIcon icon = Field<NotifyIcon>(program.Form, "notifyIcon");
            // 150 generated sentences make the conversion long enough to observe and cancel.
            program.Get("AddText?sound=false&text=" + Query(string.Join(" ", Enumerable.Range(1, 150).Select(i => "Sentence " + i + " makes the conversion take a while."))));
            // A cancelled conversion is counted among failed documents, so the count is taken as a
            // baseline first.
            int failed = Server.FailedDocuments.Count;
            Click("pictureText2GoCommandMenuItem");
            StartedProgram.WaitUntil(() => Server.Status.State == Text2GoState.ConvertingText, "the conversion did not start");
            // A non-null "bitmap" field on the animator marks the animation as running, alongside
            // the converting tooltip.
            StartedProgram.WaitUntil(() => program.OnForm(() => StartedProgram.Field(animator, "bitmap") != null && icon.Text.StartsWith("Text2Go - Converting")), "the icon did not show the conversion");

            Click("cancelScheduledCommand");
            StartedProgram.WaitUntil(() => Server.FailedDocuments.Count > failed, "the conversion was not cancelled");
            // Right after the cancelled document is counted as failed, nothing is processing.
            Assert.False(Server.IsProcessing);
            // At rest the animator's bitmap is cleared and the tooltip returns to exactly "Text2Go
            // - Ready".
            StartedProgram.WaitUntil(() => program.OnForm(() => StartedProgram.Field(animator, "bitmap") == null && icon.Text == "Text2Go - Ready"), "the icon did not come to rest");
        }

        [Fact]
        public void VoiceMenuChoosesTheVoice()
        {
            string before = Server.CurrentVoiceName;
            ToolStripMenuItem[] voices = SubMenu("voicesMenu");
            // Exactly one voice item is checked, and it names the current voice.
            Assert.Equal(before, voices.Single(v => v.Checked).Text);
            // First throws unless at least two voices are installed.
            ToolStripMenuItem other = voices.First(v => v.Text != before);
            program.OnForm(() => other.PerformClick());
            Assert.Equal(other.Text, Server.CurrentVoiceName);
            // The check mark moves asynchronously, so it is polled until only the chosen item is
            // checked.
            StartedProgram.WaitUntil(() => program.OnForm(() => voices.Where(v => v.Checked).SequenceEqual(new[] { other })), "the menu did not check the chosen voice", 10);
            // The original voice is chosen again, so the shared program keeps its voice.
            program.OnForm(() => voices.First(v => v.Text == before).PerformClick());
            Assert.Equal(before, Server.CurrentVoiceName);
        }

        [Fact]
        public void BrowserHelperPagesAndRefusedKeys()
        {
            // The selection context and a DocLang of book.pdf shape the returned menu XML.
            string menu = program.GetText("GetMenu?context=" + Query("Selected words") + "&DocLang=book.pdf");
            Assert.Contains("<menuItem href=\"/text2go\">Text2Go this book.pdf document</menuItem>", menu);
            Assert.DoesNotContain("<!--<staticText>Disabled</staticText><menuItem href=\"/text2go\">Text2Go selected", menu);
            // The clear-last entry appears inside the comment marked Disabled, while the Text2Go
            // entry for the selection does not.
            Assert.Contains("<!--<staticText>Disabled</staticText><menuItem href=\"/clearlast\">", menu);
            Assert.Contains("<title>Text2Go usage</title>", program.GetText("PreviewUsage"));

            // The licence check stays in force: no key is registered.
            Assert.Contains("The licence key ABCD-1234 could not be registered.", program.GetText("Register?license=ABCD-1234"));
            Assert.Contains("The voice licence key VOICE-1 could not be registered.", program.GetText("RegisterIvonaVoice?license=VOICE-1"));
            // The whole response must equal this exact string.
            Assert.Equal("Uninstalled TTS-Voice-Eng-DavidTTDT", program.GetText("UninstallTrialVoice"));
        }

        [Fact]
        public void HotKeyRunsItsCommandAndSendsTheExplorerCommand()
        {
            // RegisterHotKey needs Windows; the binding the manager keeps for a registered key is
            // set here, and the WM_HOTKEY message goes through MainForm's window procedure.
            object hotKeys = StartedProgram.Field(program.Form, "hotKeyManager");
            // Binding id 9001 is put straight into the manager's table and removed in finally, so
            // other tests never see it.
            Dictionary<int, AppCommand> bindings = Field<Dictionary<int, AppCommand>>(hotKeys, "idToCommandDictionary");
            bindings[9001] = AppCommandRegistry.Instance.GetCommand(AppCommandId.SendAddText).CreateCommand(Server);
            List<ExplorerCommand> sent = new List<ExplorerCommand>();
            ExplorerCommandHandler handler = (sender, e) => sent.Add(e.Command);
            // Subscribing, unsubscribing and reading sent all happen on the form's thread, so the
            // list is never touched from two threads.
            program.OnForm(() => Server.ExecuteExplorerCommand += handler);
            try
            {
                // WM_HOTKEY carries the binding id as wParam. WndProc is called by reflection with
                // a message built for the form's handle.
                program.OnForm(() => StartedProgram.Call(program.Form, "WndProc", Message.Create(program.Form.Handle, HotKeyManager.WM_HOTKEY, (IntPtr)9001, IntPtr.Zero)));
                StartedProgram.WaitUntil(() => program.OnForm(() => sent.Count) > 0, "the explorer command was not raised", 10);
                // Exactly one AddText explorer command is raised for the hot key.
                Assert.Equal(new[] { ExplorerCommand.AddText }, program.OnForm(() => sent.ToArray()));
            }
            finally
            {
                program.OnForm(() => Server.ExecuteExplorerCommand -= handler);
                bindings.Remove(9001);
            }

            // While only modifiers are held, the options dialog names them whole.
            Assert.Equal("Ctrl+Shift", new Text2GoServerLib.AppCommandHotKey("", false, true, true, false, Keys.None).Description);
        }

        [Fact]
        public void OpenedFilesArePreviewedAndABrokenOneShowsItsErrorAsBalloon()
        {
            // Open URL... loads the file the user names and previews it before conversion.
            string book = Path.Combine(Path.GetTempPath(), "book-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(book, "A small book. It has two sentences.");
            // The URL dialog is modal, so the click is posted without waiting.
            Click("openUrlMenuItem", false);
            OpenURLDlg prompt = WaitForForm<OpenURLDlg>();
            program.OnForm(() => { prompt.Url = book; Field<Button>(prompt, "OkButton").PerformClick(); });
            EditDocumentDlg preview = WaitForForm<EditDocumentDlg>();
            // The e-book's title is the file name without its extension.
            Assert.Equal(Path.GetFileNameWithoutExtension(book), Server.CurrentEBookDoc.Title);
            // Setting DialogResult on a modal dialog closes it; the cancelled preview then clears
            // CurrentEBookDoc.
            program.OnForm(() => preview.DialogResult = DialogResult.Cancel);
            StartedProgram.WaitUntil(() => Server.CurrentEBookDoc == null, "the preview was not cancelled");

            // A file that can't be read as the e-book its name promises: its error shows as a
            // balloon tip (Mono's balloon window keeps the title and text it shows).
            string broken = Path.Combine(Path.GetTempPath(), "broken-" + Guid.NewGuid().ToString("N") + ".70460");
            // The content is not a zip archive, so the file cannot be read as the e-book its name
            // suggests.
            File.WriteAllText(broken, "not a zip archive");
            SetClipboard(broken);
            program.Get("OpenUrlInClipboard");
            Form balloon = null;
            // Open forms are searched on the form's thread for a visible BalloonWindow whose
            // "text" field mentions the broken file.
            StartedProgram.WaitUntil(() => (balloon = program.OnForm(() => Application.OpenForms.Cast<Form>().FirstOrDefault(
                f => f.GetType().Name == "BalloonWindow" && f.Visible && ((string)StartedProgram.Field(f, "text")).Contains(Path.GetFileName(broken))))) != null,
                "no balloon tip showed the error", 20);
            Assert.Equal("Error", StartedProgram.Field(balloon, "title"));
            // The error appears only as the balloon, titled "Error", and adds no status message.
            Assert.Empty(Server.StatusMessages);
        }
    }
}
