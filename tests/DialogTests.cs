/*
 * The dialogs through the running program: each opens from its tray menu item or command, shows
 * what the server holds, and one action in it changes the server's state. Modal dialogs are opened
 * without waiting on the form's thread, then found in Application.OpenForms and driven there.
 */
extern alias trayapp;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuadaRen;
using Text2GoServerLib;
using Text2GoServerLib.TextTransform;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every class in the "Program" collection shares one StartedProgram, and xUnit runs that
    /// collection's tests one after another. Settings changed by one test are therefore still in
    /// force in the next unless they are restored.
    /// </summary>
    [Collection("Program")]
    public class DialogTests
    {
        readonly StartedProgram program;

        /// <summary>
        /// xUnit creates a new instance for each test, so Settle runs before every test against the
        /// shared program.
        /// </summary>
        public DialogTests(StartedProgram program)
        {
            this.program = program;
            program.Settle();
        }

        Text2GoLocalServer Server { get { return program.Server; } }

        /// <summary>
        /// Climbs from the runtime type through its base types, because GetField on a derived type
        /// does not return private fields declared by a base class. The first class that declares
        /// the name supplies the value.
        /// </summary>
        static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); ; type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(target);
            }
        }

        /// <summary>
        /// Opens the tray menu, as a right-click does, and clicks the item without waiting, as it
        /// may open a modal dialog.
        /// </summary>
        void ClickMenu(string item)
        {
            // The menu is shown on the form thread at screen point 100,100. Items are polled until
            // enabled, with a limit of 10, because a disabled item ignores PerformClick.
            ContextMenuStrip menu = Field<ContextMenuStrip>(program.Form, "contextMenuStrip");
            program.OnForm(() => menu.Show(100, 100));
            StartedProgram.WaitUntil(() => program.OnForm(() => Field<ToolStripMenuItem>(program.Form, item).Enabled), item + " stayed disabled", 10);
            // BeginInvoke queues the click and returns at once. If the item opens a modal dialog,
            // PerformClick blocks inside the queued lambda until that dialog closes, and only then
            // does menu.Close run.
            program.Form.BeginInvoke((Action)(() => { Field<ToolStripMenuItem>(program.Form, item).PerformClick(); menu.Close(); }));
        }

        T Open<T>(string item) where T : Form
        {
            ClickMenu(item);
            // Waits for the dialog rather than the click, since the click was only queued.
            return WaitForForm<T>();
        }

        T WaitForForm<T>(Func<T, bool> which = null) where T : Form
        {
            T form = null;
            // Polls the open forms on the form thread and takes the first visible one of type T
            // that also passes the optional filter. The assignment inside the lambda keeps the
            // match for the return.
            StartedProgram.WaitUntil(() => (form = program.OnForm(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f))))) != null,
                typeof(T).Name + " did not open", 20);
            return form;
        }

        /// <summary>Presses the button without waiting, for a button that opens a modal dialog.</summary>
        void Press(Form form, string button)
        {
            // Queued on the program's form thread with BeginInvoke, so a modal dialog opened by
            // the button does not block the test.
            program.Form.BeginInvoke((Action)(() => Field<Button>(form, button).PerformClick()));
        }

        void Close(Form form)
        {
            // The IsDisposed check skips forms that their own buttons have already closed, since
            // Close on a disposed form throws. The wait then confirms the form has left
            // Application.OpenForms.
            program.OnForm(() => { if (!form.IsDisposed) form.Close(); });
            StartedProgram.WaitUntil(() => program.OnForm(() => !Application.OpenForms.Cast<Form>().Contains(form)), form.GetType().Name + " did not close", 10);
        }

        /// <summary>Adds the text as the current document and answers that document.</summary>
        Text2GoDoc AddText(string text)
        {
            // addText runs on the form thread. CurrentDoc is read afterwards, on the understanding
            // that the added text becomes the current document.
            program.OnForm(() => Server.addText(text, null, "Dialog test", false));
            return Server.CurrentDoc;
        }

        [Fact]
        public void StatusListsTheConvertedDocumentAndDeletesIt()
        {
            Text2GoDoc doc = AddText("A document for the status window. It is converted first.");
            program.OnForm(() => Server.convertCurrentDoc());
            // The document must be converted before the dialog opens, so that it appears under
            // completed documents.
            StartedProgram.WaitUntil(() => Server.CompletedDocuments.getItems().Contains(doc), "the document was not converted");

            Text2GoStatusDlg status = Open<Text2GoStatusDlg>("showTaskCommand");
            try
            {
                ListView completed = program.OnForm(() =>
                {
                    // Tab index 1 holds the completed-documents list. The tab is selected in the
                    // same call that reaches into the nested list view.
                    Field<TabControl>(status, "tabControl").SelectedIndex = 1;
                    return Field<ListView>(Field<Text2GoDocListView>(status, "completedTtsDocListView"), "listView1");
                });
                // Rows are matched by Tag identity. Single fails if the document is missing or
                // listed twice.
                ListViewItem row = program.OnForm(() => completed.Items.Cast<ListViewItem>().Single(i => i.Tag == doc));
                Assert.Equal(doc.Title, program.OnForm(() => row.Text));

                // Selection and Delete happen in one form-thread call. The server's list is
                // checked straight after the click, while removal of the row is waited for.
                program.OnForm(() => { row.Selected = true; Field<Button>(status, "btnDelete").PerformClick(); });
                Assert.DoesNotContain(doc, Server.CompletedDocuments.getItems());
                StartedProgram.WaitUntil(() => program.OnForm(() => !completed.Items.Contains(row)), "the row stayed", 10);
            }
            finally
            {
                Close(status);
            }
        }

        [Fact]
        public void CheckPronunciationSavesACorrectionToTheUserDictionary()
        {
            AddText("The quick brown fox met a Quizzlewort.");
            CheckPronunciationDlg check = Open<CheckPronunciationDlg>("optionsMenuCheckCurrentDocCommand");
            try
            {
                // The grid shows the misspelt word the server found.
                var entries = Field<Text2GoLib.Models.FilteredListModel<PronCheckEntry>>(check, "_fm");
                // The grid is filled after the dialog opens, so the test waits until at least one
                // entry has arrived.
                StartedProgram.WaitUntil(() => program.OnForm(() => entries.Count) > 0, "no word reached the grid", 20);
                PronCheckEntry entry = program.OnForm(() => entries.Cast<PronCheckEntry>().Single());
                Assert.Equal("Quizzlewort", entry.OriginalWord);
                Assert.Equal(PronCheckState.Misspelt, entry.State);

                // A right-click on the word, in the first row under the header, opens its menu;
                // Edit Pronunciation opens the correction cell's editor, where the correction is typed.
                PronunciationGrid grid = Field<PronunciationGrid>(check, "_grid");
                program.Form.BeginInvoke((Action)(() =>
                {
                    // A row is taken to be the font height plus 6. The point y = height + height /
                    // 2 lies halfway down row 1, just under the header row. For example,
                    // Font.Height 13 gives a height of 19 and y = 19 + 9 = 28, with x = 10 in the
                    // first column.
                    int height = grid.Font.Height + 6;
                    MouseEventArgs click = new MouseEventArgs(MouseButtons.Right, 1, 10, height + height / 2, 0);
                    // The protected mouse handlers are called by reflection, inside a queued call
                    // so that the test does not wait on the menu.
                    StartedProgram.Call(grid, "OnMouseDown", click);
                    StartedProgram.Call(grid, "OnMouseUp", click);
                }));
                // The word menu belongs to the OriginalWordMenu controller on cell (1, 0) and is
                // reached through its private m_wordMenu field.
                ContextMenuStrip wordMenu = program.OnForm(() => Field<ContextMenuStrip>(
                    Field<System.Collections.Generic.List<SourceGrid.Cells.Controllers.ControllerBase>>(grid.GetCell(1, 0), "Controllers").OfType<OriginalWordMenu>().Single(), "m_wordMenu"));
                StartedProgram.WaitUntil(() => program.OnForm(() => wordMenu.Visible), "the word menu did not open", 10);
                program.OnForm(() =>
                {
                    // Edit Pronunciation opens a ComboBox editor. Its text is set, and
                    // EndEdit(true), called by reflection, commits it to the entry.
                    wordMenu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Edit Pronunciation").PerformClick();
                    wordMenu.Close();
                    grid.Controls.OfType<ComboBox>().Single(c => c.Visible).Text = "quizzle wort";
                    StartedProgram.Call(grid, "EndEdit", true);
                });
                Assert.Equal(PronNewState.Incorrect, entry.NewState);

                // Unticking its Show box hides the edited word, and Apply still saves it.
                program.OnForm(() => Field<CheckBox>(check, "_chkbxPronMisspelt").Checked = false);
                // With the Misspelt filter unticked, the edited entry drops out of the filtered
                // model, which leaves zero entries.
                Assert.Equal(0, program.OnForm(() => entries.Count));

                // Apply first asks once whether corrections are shared.
                Press(check, "_btnApply");
                // The question is found by its type's name, since the type itself is not
                // referenced here.
                Form question = WaitForForm<Form>(f => f.GetType().Name == "MessageBoxForm");
                // Answering No records that the user was asked and leaves sharing off, as the two
                // asserts below check.
                program.OnForm(() => question.Controls.OfType<Button>().Single(b => b.Text == "No").PerformClick());
                // The entry reaches CorrectedPron even though the filter is hiding it.
                StartedProgram.WaitUntil(() => program.OnForm(() => entry.State) == PronCheckState.CorrectedPron, "the correction was not saved");
                Assert.True(Server.SettingsUpdater.HasUserBeenAskedToSharePronUpdates);
                Assert.False(Server.SettingsUpdater.SharePronUpdates);
                // The user dictionary is picked by its name. Single fails if no library has that
                // name or more than one does.
                PronDictionary user = Server.LanguageTransformsForCurrentVoice.PronDictionaryLibraries.TransformCollections.OfType<PronDictionary>().Single(d => d.Name == "User Dictionary");
                Assert.Contains(user.Entries, e => e.OriginalWord == "Quizzlewort" && e.NewWord == "quizzle wort");
            }
            finally
            {
                Close(check);
            }
        }

        [Fact]
        public void EditCorrectionsAddsACorrectionByHand()
        {
            // Edit Corrections opens the same dialog type with an empty grid.
            CheckPronunciationDlg check = Open<CheckPronunciationDlg>("optionsMenuEditCorrectionsCommand");
            try
            {
                // Add opens the word cell of a new first row; the correction is typed in the cell
                // beside it.
                PronunciationGrid grid = Field<PronunciationGrid>(check, "_grid");
                program.OnForm(() =>
                {
                    // Insert starts editing the word cell of the new row 1, column 0. After that
                    // value is committed, StartEdit opens the correction cell at (1, 1).
                    Field<Button>(check, "_btnInsert").PerformClick();
                    grid.Controls.OfType<TextBox>().Single(c => c.Visible).Text = "Zorblax";
                    StartedProgram.Call(grid, "EndEdit", true);
                    new SourceGrid.CellContext(grid, new SourceGrid.Position(1, 1)).StartEdit();
                    grid.Controls.OfType<TextBox>().Single(c => c.Visible).Text = "zorb lax";
                    StartedProgram.Call(grid, "EndEdit", true);
                });

                Press(check, "_btnApply");
                // The sharing question appears only if it has not been answered yet, and the
                // shared program may already hold an answer from an earlier test. Each poll
                // therefore answers No if the question is open, then checks the dictionary.
                StartedProgram.WaitUntil(() => program.OnForm(() =>
                {
                    Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (question != null)
                        question.Controls.OfType<Button>().Single(b => b.Text == "No").PerformClick();
                    return Server.LanguageTransformsForCurrentVoice.PronDictionaryLibraries.TransformCollections.OfType<PronDictionary>()
                        .Single(d => d.Name == "User Dictionary").Entries.Any(e => e.OriginalWord == "Zorblax" && e.NewWord == "zorb lax");
                }), "the correction was not saved");
            }
            finally
            {
                Close(check);
            }
        }

        [Fact]
        public void DictionariesAddAndDeleteADictionary()
        {
            TextTransformLibrary library = Server.LanguageTransformsForCurrentVoice.PronDictionaryLibraries;
            DictionariesDlg dictionaries = Open<DictionariesDlg>("optionsMenuDictionariesCommand");
            try
            {
                TextTransformCtrl control = Field<TextTransformCtrl>(dictionaries, "transformCtrl");
                CheckedListBox list = Field<CheckedListBox>(control, "checkListBoxCollections");
                // Names are captured before the add so that the count can be compared after the
                // delete. Both sides are sorted because the list's order need not match the
                // library's.
                string[] names = library.TransformCollections.Select(c => c.Name).ToArray();
                Assert.Equal(names.OrderBy(n => n), program.OnForm(() => list.Items.Cast<TextTransformCollection>().Select(c => c.Name).OrderBy(n => n).ToArray()));

                // Add is queued because it opens EditTransformCollectionDlg modally.
                program.Form.BeginInvoke((Action)(() => control.ButtonAdd.PerformClick()));
                EditTransformCollectionDlg details = WaitForForm<EditTransformCollectionDlg>();
                program.OnForm(() =>
                {
                    Field<TextBox>(details, "m_name").Text = "Place Names";
                    Field<Button>(details, "m_ok").PerformClick();
                });
                // The library already holds the new collection when OK's click returns, but the
                // list updates only after ShowDialog returns in the queued lambda.
                Assert.Single(library.TransformCollections, c => c.Name == "Place Names");
                // The new dictionary is listed and selected once the editor's ShowDialog returns.
                StartedProgram.WaitUntil(() => program.OnForm(() => ((TextTransformCollection)list.SelectedItem).Name) == "Place Names", "the new dictionary was not selected", 10);

                // Delete acts on the selected item, which is the new dictionary, so both the
                // library and the list return to their earlier size.
                program.OnForm(() => control.ButtonDelete.PerformClick());
                Assert.DoesNotContain(library.TransformCollections, c => c.Name == "Place Names");
                Assert.Equal(names.Length, program.OnForm(() => list.Items.Count));
            }
            finally
            {
                Close(dictionaries);
            }
        }

        [Fact]
        public void CleanupRuleIsTriedOnItsSampleSpokenAndSaved()
        {
            // Spoken output is detected as new files in the folder this variable names.
            string speaker = Environment.GetEnvironmentVariable("SPEECHLIB_SPEAKER_FOLDER");
            CleanupRulesDlg rules = Open<CleanupRulesDlg>("optionsMenuCleanupRulesCommand");
            try
            {
                Press(rules, "ButtonAdd");
                EditCleanupRuleDlg edit = WaitForForm<EditCleanupRuleDlg>();
                // The sample result follows the find and replace boxes as focus leaves them.
                program.OnForm(() =>
                {
                    Field<TextBox>(edit, "txtRuleName").Text = "Spell out Qzq";
                    // \b on both sides limits the match to the whole word, so "The Qzq is long."
                    // becomes "The queue is long.".
                    Field<TextBox>(edit, "txtMatch").Text = @"\bQzq\b";
                    Field<TextBox>(edit, "txtReplace").Text = "queue";
                    Field<TextBox>(edit, "txtSample").Text = "The Qzq is long.";
                    // Each move takes focus off the box before it, and leaving a box is when the
                    // result is recomputed. The last move also takes focus off the sample box.
                    Field<TextBox>(edit, "txtMatch").Focus();
                    Field<TextBox>(edit, "txtSample").Focus();
                    Field<TextBox>(edit, "txtRuleName").Focus();
                });
                Assert.Equal("The queue is long.", program.OnForm(() => Field<TextBox>(edit, "txtResult").Text));

                // Baseline file count, which is zero when the folder does not exist yet.
                int spoken = Directory.Exists(speaker) ? Directory.GetFiles(speaker).Length : 0;
                program.OnForm(() => Field<Button>(edit, "btnResultSpeak").PerformClick());
                StartedProgram.WaitUntil(() => Directory.Exists(speaker) && Directory.GetFiles(speaker).Length > spoken, "the result was not spoken", 20);
                // Speaking must end before the test goes on, so that later steps and tests do not
                // overlap the speech.
                StartedProgram.WaitUntil(() => !Server.IsSpeaking, "speaking did not end", 20);

                // With no folder chosen the rule cannot be saved, and the editor stays open.
                ComboBox folders = Field<ComboBox>(edit, "cbxBucketFolder");
                // Remembers the chosen folder so it can be put back after the refused save.
                int folder = program.OnForm(() => folders.SelectedIndex);
                program.OnForm(() => { folders.SelectedIndex = -1; Field<Button>(edit, "btnAccept").PerformClick(); });
                // A fixed half-second pause gives a wrongly accepted save time to close the editor
                // before visibility is checked.
                System.Threading.Thread.Sleep(500);
                Assert.True(program.OnForm(() => edit.Visible));
                program.OnForm(() => folders.SelectedIndex = folder);

                program.OnForm(() => Field<Button>(edit, "btnAccept").PerformClick());
                // The new rule is listed and selected once the editor's ShowDialog returns, with its
                // details and the edit button.
                CheckedListBox list = Field<CheckedListBox>(rules, "listBox");
                // Convert.ToString returns an empty string while nothing is selected, so the poll
                // keeps going rather than throwing.
                StartedProgram.WaitUntil(() => program.OnForm(() => Convert.ToString(list.SelectedItem)) == "Spell out Qzq", "the new rule was not selected", 10);
                // The rule is looked up by name across the entries of every cleanup collection.
                // Single also proves that the name was saved only once.
                TextCleanupRule rule = Server.LanguageTransformsForCurrentVoice.TextCleanupRuleLibraries.TransformCollections
                    .OfType<TextCleanupRules>().SelectMany(c => c.Entries).Single(r => r.Name == "Spell out Qzq");
                Assert.Equal("queue", rule.RegExReplace);

                Assert.Equal("None", program.OnForm(() => Field<Label>(rules, "regexOptions").Text));
                Assert.True(program.OnForm(() => Field<Button>(rules, "ButtonEdit").Enabled));
            }
            finally
            {
                Close(rules);
            }
        }

        [Fact]
        public void OptionsCommandAppliesCheckBeforeConvert()
        {
            // Options is requested through the program's Get call rather than the tray menu.
            program.Get("Options");
            Text2GoOptions options = WaitForForm<Text2GoOptions>();
            // The box is found by its caption across all tab pages. Single fails if the caption
            // changes or appears twice.
            CheckBox check = program.OnForm(() => options.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>()
                .SelectMany(p => p.Controls.OfType<CheckBox>()).Single(c => c.Text == "Check pronunciation before converting"));
            // The setting must start off, or the convert step below would prove nothing.
            Assert.False(program.OnForm(() => check.Checked));
            program.OnForm(() =>
            {
                check.Checked = true;
                options.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            try
            {
                Assert.True(Server.SettingsUpdater.CheckPronBeforeConvert);

                // Convert Text on Current Page now checks the pronunciation first.
                Text2GoDoc doc = AddText("Checked before it is converted.");
                // With the setting on, converting opens the check dialog first. The document stays
                // unconverted until that dialog closes.
                ClickMenu("pictureText2GoCommandMenuItem");
                CheckPronunciationDlg check2 = WaitForForm<CheckPronunciationDlg>();
                Assert.DoesNotContain(doc, Server.CompletedDocuments.getItems());
                Close(check2);
                StartedProgram.WaitUntil(() => Server.CompletedDocuments.getItems().Contains(doc), "the document was not converted");
            }
            finally
            {
                // Restored and applied in finally, so that later tests in the shared program
                // convert without the check.
                program.OnForm(() => { Server.SettingsUpdater.CheckPronBeforeConvert = false; Server.SettingsUpdater.apply(); });
            }
        }

        [Fact]
        public void AboutShowsTheConversionTotals()
        {
            Text2GoUi.AboutForm about = Open<Text2GoUi.AboutForm>("optionsMenuAboutCommand");
            try
            {
                // The expected line is built from the same static totals that the dialog reads,
                // since the program runs in this process.
                Assert.Contains(Text2GoLib.Text2GoStats.TotalConvertedTracks + " converted tracks totalling " + Text2GoLib.Text2GoStats.TotalTrackLength,
                    program.OnForm(() => Field<RichTextBox>(about, "HelpRichTextBox").Text));
            }
            finally
            {
                program.OnForm(() => Field<Button>(about, "CloseButton").PerformClick());
            }
        }

        [Fact]
        public void RegistrationRefusesAKey()
        {
            RegisterLicenseDlg register = Open<RegisterLicenseDlg>("optionsMenuRegisterCommand");
            try
            {
                program.OnForm(() =>
                {
                    Field<TextBox>(register, "Input").Text = "ABCD-EFGH-IJKL";
                    Field<Button>(register, "OkButton").PerformClick();
                });
                // A refused key rewrites the prompt and keeps the dialog open, and the licence
                // state stays unlicensed.
                Assert.Equal("The key was not accepted. Licence key:", program.OnForm(() => Field<Label>(register, "Prompt").Text));
                Assert.True(program.OnForm(() => register.Visible));
                Assert.False(Server.LicenseState.IsLicensed);
            }
            finally
            {
                Close(register);
            }
        }

        [Fact]
        public void ViewEditConvertsTheEditedText()
        {
            Text2GoDoc doc = AddText("Text as it was added.");
            EditDocumentDlg edit = Open<EditDocumentDlg>("viewEditCommand");
            try
            {
                // The only multiline TextBox is the document editor.
                TextBox text = program.OnForm(() => edit.Controls.OfType<TextBox>().Single(t => t.Multiline));
                Assert.Equal("Text as it was added.", program.OnForm(() => text.Text).Trim());
                program.OnForm(() =>
                {
                    text.Text = "Text as it was edited.";
                    edit.Controls.OfType<Button>().Single(b => b.Text == "Convert").PerformClick();
                });
            }
            finally
            {
                Close(edit);
            }
            // Conversion goes on after the dialog closes, so the test waits outside the finally.
            // The document's text is then the edited text.
            StartedProgram.WaitUntil(() => Server.CompletedDocuments.getItems().Contains(doc), "the document was not converted");
            Assert.Equal("Text as it was edited.", doc.Text.Trim());
        }

        [Fact]
        public void TrialPromptAtStartUpIsDeclined()
        {
            // The start-up's trial voice check, with a user who is interested in the trial voice.
            program.OnForm(() => { Server.SettingsUpdater.IsUserInterestedInTrialVoice = true; Server.SettingsUpdater.apply(); });
            Assert.True(Server.CanTrialVoiceBeDownloaded);
            // verifyTrialVoice is private and shows a modal prompt, so it is called by reflection
            // inside a queued call.
            program.Form.BeginInvoke((Action)(() => StartedProgram.Call(program.Form, "verifyTrialVoice")));
            trayapp::Text2GoDialogs.ResultDialog prompt = WaitForForm<trayapp::Text2GoDialogs.ResultDialog>();
            // RetryButton is the button that declines here: afterwards interest is cleared and the
            // trial voice can no longer be downloaded.
            program.OnForm(() => Field<Button>(prompt, "RetryButton").PerformClick());
            StartedProgram.WaitUntil(() => !Server.SettingsUpdater.IsUserInterestedInTrialVoice, "the trial voice was not declined", 10);
            Assert.False(Server.CanTrialVoiceBeDownloaded);
        }

        [Fact]
        public void HelpAndSupportLeaveTheProgramRunning()
        {
            // Mono's help viewer call does nothing, and its shell opens no mail address: the
            // failure is logged, and the program goes on.
            foreach (string item in new[] { "optionsMenuHelpCommand", "optionsMenuSupportCommand" })
                program.OnForm(() => Field<ToolStripMenuItem>(program.Form, item).PerformClick());
            Assert.False(program.OnForm(() => program.Form.IsDisposed));
            // A 200 answer for check.png shows the program still serves requests after both
            // failures.
            Assert.Equal(200, program.Get("check.png").Item1);
        }
    }
}
