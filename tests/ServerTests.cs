/*
 * Runs the speech server in-process with the speaker's environment variable pointing into a
 * temporary folder for each test, so spoken audio lands as files that can be counted and measured
 * with ffprobe. Tests that need a server call StartServer, which waits out the voice announcement,
 * clears the current document, redirects MP3 output and saves the explorer and sound-effect flags.
 * Dispose restores those flags, but first waits for conversions to drain so that no document is
 * left for the next test's server. The remaining tests call the text-splitting, import-rule,
 * image-scaling and playlist code directly. Anything asynchronous is observed by polling through
 * WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Text2GoLib;
using Text2GoServerLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The speech server as the client uses it: started in-process, collecting text, reading it
    /// aloud through the speaker stand-in and converting it to MP3; and the rules those jobs rest on.
    /// </summary>
    [Collection("Text2GoServer")]
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "servertests-" + Guid.NewGuid().ToString("N"));
        readonly string speaker;
        Text2GoServer server;
        bool oldExplorer, oldSounds;

        public ServerTests()
        {
            speaker = Path.Combine(dir, "speaker");
            Directory.CreateDirectory(dir);
            // This is set before any server exists. The speaker then writes each played audio file
            // here, which is what SpeakAloud counts and measures.
            Environment.SetEnvironmentVariable("SPEECHLIB_SPEAKER_FOLDER", speaker);
        }

        Text2GoServer StartServer()
        {
            server = new Text2GoServer();
            // A new server first announces its voice. Waiting for that to end keeps the
            // announcement out of the speaker folder's counts and out of IsSpeaking checks.
            WaitUntil(() => !server.IsSpeaking, "the voice was still announced");
            server.clear();
            // The old flags are kept so Dispose can put them back; apply commits the changes made
            // through SettingsUpdater.
            oldExplorer = server.SettingsUpdater.DisplayMp3FilesInExplorer;
            oldSounds = server.SettingsUpdater.IsSoundEffectsEnabled;
            server.SettingsUpdater.MP3OutputFolder = Path.Combine(dir, "mp3");
            server.SettingsUpdater.DisplayMp3FilesInExplorer = false;
            server.SettingsUpdater.IsSoundEffectsEnabled = false;
            server.SettingsUpdater.apply();
            return server;
        }

        public void Dispose()
        {
            // The server is null for tests that never called StartServer.
            if (server != null)
            {
                // Nothing is left pending for the next server to take up.
                WaitUntil(() => !server.IsProcessing && server.PendingDocuments.Count == 0, "the server was still converting");
                server.cancelSpeaking();
                server.clear();
                server.SettingsUpdater.MP3OutputFolder = string.Empty;
                server.SettingsUpdater.DisplayMp3FilesInExplorer = oldExplorer;
                server.SettingsUpdater.IsSoundEffectsEnabled = oldSounds;
                server.SettingsUpdater.apply();
            }
            // The folder is deleted along with everything the speaker and the converter wrote into
            // it.
            Environment.SetEnvironmentVariable("SPEECHLIB_SPEAKER_FOLDER", null);
            Directory.Delete(dir, true);
        }

        static void WaitUntil(Func<bool> condition, string what)
        {
            // The condition is checked every 50 ms and is tested before the deadline, so a
            // condition that becomes true at the last check still passes.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Unlike QuickTimeTests.Run, this ignores the exit code; both streams are drained and
        /// callers parse the output themselves.
        /// </summary>
        static string Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        static double Seconds(string audioFile)
        {
            // ffprobe prints only the duration, such as "1.023000" plus a newline. Invariant
            // culture keeps the decimal point independent of locale, and double.Parse accepts the
            // trailing whitespace.
            return double.Parse(Run("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + audioFile + "\""),
                System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Speaks the text aloud, runs the action while it speaks, and answers the length of what
        /// the speaker played, in seconds.
        /// </summary>
        double SpeakAloud(string text, Action whileSpeaking)
        {
            // Counting files beforehand means a new file shows that this speech, and not an
            // earlier one, reached the speaker.
            int before = Directory.Exists(speaker) ? Directory.GetFiles(speaker).Length : 0;
            server.speakText(text, null);
            // speakText is expected to set IsSpeaking before it returns.
            Assert.True(server.IsSpeaking);
            WaitUntil(() => Directory.Exists(speaker) && Directory.GetFiles(speaker).Length > before, "nothing reached the speaker");
            // Playback gets under way before the action runs, so a pause, skip or cancel acts on
            // speech already in progress.
            Thread.Sleep(300);
            whileSpeaking();
            WaitUntil(() => !server.IsSpeaking, "speaking did not end");
            return Seconds(Played());
        }

        string Played()
        {
            string[] files = Directory.GetFiles(speaker);
            // Sorting by creation time puts the newest file last, and that is the one just played.
            Array.Sort(files, (a, b) => File.GetCreationTime(a).CompareTo(File.GetCreationTime(b)));
            return files[files.Length - 1];
        }

        /// <summary>
        /// Adds the text as a new current document, converts it and answers it once it is in the
        /// completed list.
        /// </summary>
        Text2GoDoc Convert(string text)
        {
            server.addText(text, null, "Server test");
            // The document is captured before converting, because convertCurrentDoc takes it out
            // of CurrentDoc.
            Text2GoDoc doc = server.CurrentDoc;
            server.convertCurrentDoc();
            WaitUntil(() => server.CompletedDocuments.getItems().Contains(doc), "the document was not converted");
            return doc;
        }

        [Fact]
        public void StartedServerFindsEspeakVoicesAndOffersSpeech()
        {
            StartServer();

            Assert.True(server.IsText2SpeechAvailable);
            Assert.Contains(server.CurrentVoiceName, server.VoiceNames);
            Assert.Contains("English (America)", server.FriendlyVoiceNames);
            VoiceAttributes english = server.getAttributesForVoice("English_(America)");
            Assert.Equal("en-US", english.VoiceCulture.Name);
            Assert.NotEqual(Text2GoState.Disabled, server.Status.State);

            // The current document is taken up again at the next start.
            server.addText("Text left for the next start.", null, "Server test");
            // A second server, built without StartServer, reads back the saved current document,
            // which is stored with a CRLF after the text.
            Assert.Equal("Text left for the next start.\r\n", new Text2GoServer().CurrentDocumentText);
        }

        [Fact]
        public void AddedTextCollectsIntoTheCurrentDocument()
        {
            StartServer();
            int changes = 0;
            server.CurrentDocChanged += delegate { Interlocked.Increment(ref changes); };

            Assert.True(server.addText("A Heading\nThe first part of the text.", null, "Example"));
            // Text identical to what was just added is rejected and not appended; accepted parts
            // are separated by a blank line.
            Assert.False(server.addText("A Heading\nThe first part of the text.", null, null));
            Assert.True(server.addText("And a second part.", null, null));

            // The import rules have punctuated the heading, so it is read with a pause.
            Assert.Equal("A Heading.\r\nThe first part of the text.\r\n\r\nAnd a second part.\r\n", server.CurrentDocumentText);
            Assert.Equal("And a second part.", server.CurrentDocumentLastTextAdded);
            Assert.Equal("Example", server.CurrentDoc.LocationName);

            // clearLastText removes only the last part and keeps the separator before it.
            server.clearLastText();
            Assert.Equal("A Heading.\r\nThe first part of the text.\r\n\r\n", server.CurrentDocumentText);
            server.clear();
            Assert.False(server.IsCurrentDocPresent);
            Assert.Equal(string.Empty, server.CurrentDocumentText);
            // The two accepted additions, clearLastText and clear make four changes. The check
            // polls, and >= allows further raises.
            WaitUntil(() => changes >= 4, "CurrentDocChanged was not raised for each change");

            // A long enough first sentence names the document, and a "By:" line its author.
            Assert.True(server.addText("A long first sentence names the story. It goes on from here.\nBy: Jane Doe", null, "Example"));
            // The title is the first sentence without its full stop.
            Assert.Equal("A long first sentence names the story", server.CurrentDoc.Title);
            Assert.Equal("Jane Doe", server.CurrentDoc.Author);
        }

        [Fact]
        public void SpokenTextIsPlayedAndCanBePausedSkippedAndCancelled()
        {
            StartServer();
            const string text = "This is the first sentence. Here comes the second one. And the third sentence ends it.";
            // The uninterrupted reading is the baseline the skipped and cancelled readings are
            // compared against.
            double whole = SpeakAloud(text, delegate { });

            double skipped = SpeakAloud(text, delegate
            {
                server.PauseSpeaking();
                Assert.True(server.IsPaused);
                Thread.Sleep(100);
                // While paused, the played file's size must not change over 400 ms, which shows
                // the speaker stopped receiving audio.
                long played = new FileInfo(Played()).Length;
                Thread.Sleep(400);
                Assert.Equal(played, new FileInfo(Played()).Length);
                server.ResumeSpeaking();
                Assert.False(server.IsPaused);
                // Skipping to the next sentence drops the rest of the current one, so the skipped
                // reading comes out shorter.
                server.Skip(SkipDirection.NextSentence);
            });
            double cancelled = SpeakAloud(text, delegate { server.cancelSpeaking(); });

            // Three sentences take more than 3 s. A skip must save at least a second but leave at
            // least 0.5 s, and cancelling must cut more than skipping.
            Assert.True(whole > 3, "whole text took " + whole);
            Assert.InRange(skipped, 0.5, whole - 1);
            Assert.True(cancelled < skipped, "cancelled " + cancelled + " skipped " + skipped);
        }

        [Fact]
        public void ConvertedDocumentBecomesAnMp3WhoseLengthFollowsTheText()
        {
            StartServer();
            // The counters use Interlocked because the events may be raised off the test thread.
            int begun = 0, completed = 0, exported = 0;
            server.Text2AudioBegin += delegate { Interlocked.Increment(ref begun); };
            server.Text2AudioComplete += delegate { Interlocked.Increment(ref completed); };
            server.TrackExportComplete += delegate { Interlocked.Increment(ref exported); };

            Text2GoDoc shortDoc = Convert("A short text to convert.");
            // Converting has taken the document away, so no document is current until the next
            // addText.
            Assert.Null(server.CurrentDoc);
            Text2GoDoc longDoc = Convert("A longer text to convert. It goes on for a few sentences, so that its audio " +
                "lasts much longer than the audio of the short text. That is all there is to it.");

            Assert.Equal(Text2GoDocState.ConvertedSuccessfully, longDoc.CurrentState);
            Assert.DoesNotContain(longDoc, server.PendingDocuments.getItems());
            Assert.NotEqual(shortDoc.AudioMp3Filename, longDoc.AudioMp3Filename);
            // The long text is roughly six times the short one's length, so its audio must last
            // more than twice as long.
            Assert.True(Seconds(longDoc.AudioMp3Filename) > 2 * Seconds(shortDoc.AudioMp3Filename));
            WaitUntil(() => begun >= 2 && completed >= 2 && exported >= 2, "the conversion events were not raised per document");
        }

        [Fact]
        public void CancelledConversionEndsInTheFailedList()
        {
            StartServer();
            SemaphoreSlim done = new SemaphoreSlim(0);
            server.Text2AudioComplete += delegate { done.Release(); };
            StringBuilder text = new StringBuilder();
            // Sixty repeats make a conversion long enough that cancel, called right after it
            // starts, lands while it runs.
            for (int i = 0; i < 60; i++)
                text.Append("This sentence is here to make the text long enough to cancel. ");
            server.addText(text.ToString(), null, "Server test");
            Text2GoDoc doc = server.CurrentDoc;

            server.convertCurrentDoc();
            server.cancel();

            // Text2AudioComplete is raised for a cancelled conversion too, and the document then
            // ends in the failed list.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "Text2AudioComplete was not raised");
            WaitUntil(() => server.FailedDocuments.getItems().Contains(doc), "the document did not reach the failed list");
            Assert.Equal(Text2GoDocState.ConversionCanceled, doc.CurrentState);
            Assert.False(server.IsProcessing);
        }

        [Fact]
        public void StatusReportsConversionProgressAndMessagesInOrder()
        {
            StartServer();
            server.addText("The status follows this document while it is converted.", null, "Server test");
            Text2GoDoc doc = server.CurrentDoc;

            server.convertCurrentDoc();
            // Status is read right after the conversion starts, while the state still shows the
            // conversion in progress.
            Text2GoStatus converting = server.Status;
            WaitUntil(() => server.CompletedDocuments.getItems().Contains(doc), "the document was not converted");

            Assert.Equal(Text2GoState.ConvertingText, converting.State);
            // The description reads "Converting text to speech, N% complete: " followed by the
            // document's title.
            Assert.Matches(@"^Converting text to speech, \d+% complete: ", converting.DetailedDescription);
            Assert.EndsWith(doc.Title, converting.DetailedDescription);
            Assert.Equal(Text2GoState.Idle, server.Status.State);

            int added = 0;
            server.StatusMessageAdded += delegate { Interlocked.Increment(ref added); };
            server.AddErrorStatusMessage("first");
            server.AddErrorStatusMessage("second");
            // StatusMessages[0] is the current message and messages are kept in the order added,
            // so removing "first" leaves "second" at the front.
            Assert.Equal("Error", server.StatusMessages[0].Title);
            server.RemoveCurrentStatusMessage();
            Assert.Equal("second", server.StatusMessages[0].Message);
            WaitUntil(() => added == 2, "StatusMessageAdded was not raised");
            // The last message is removed so none are left for later tests.
            server.RemoveCurrentStatusMessage();
        }

        [Fact]
        public void PhrasesFinishingOutOfOrderAreWrittenInTextOrder()
        {
            // Two voices speak side by side: the long first phrase finishes after the short second
            // one, a word and four seconds of silence, which must still come last.
            StringBuilder longPhrase = new StringBuilder();
            for (int i = 0; i < 50; i++)
                longPhrase.Append("Five words in a sentence. ");
            string text = longPhrase.ToString() + "End. <silence msec=\"4000\"/>";
            // 50 sentences of five words make 250 words, so a split at 250 leaves "End." and the
            // silence as a second phrase.
            Assert.Equal(2, StringUtilities.SplitChaptersByWordCount(text, 250, false).Count);
            string mp3 = Path.Combine(dir, "order.mp3");
            Text2AudioFile converter = new Text2AudioFile();
            SemaphoreSlim done = new SemaphoreSlim(0);
            converter.Text2AudioComplete += delegate { done.Release(); };

            converter.speak(new VoiceSettings("English_(America)"), new List<string> { text }, mp3, false);

            Assert.True(done.Wait(TimeSpan.FromSeconds(120)), "conversion did not complete");
            Assert.True(converter.ConversionResult);
            // silencedetect with d=3 reports silences of at least 3 s. ffmpeg writes that report
            // to standard error, which the shell redirects so Run captures it.
            string silences = Run("sh", "-c \"ffmpeg -nostats -i '" + mp3 + "' -af silencedetect=d=3 -f null - 2>&1\"");
            double duration = Seconds(mp3);
            Match start = Regex.Match(silences, @"silence_start: ([\d.]+)");
            Assert.True(start.Success, silences);
            // The 4 s silence must start 3 to 5 s before the end; for a 20 s file, somewhere
            // between 15 and 17 s. This shows the short phrase was written last.
            Assert.InRange(double.Parse(start.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), duration - 5, duration - 3);
        }

        [Fact]
        public void PhrasesKeepTheWholeTextEndAfterSentencesAndNeverCutMarkup()
        {
            string text = "One two three. Four <silence msec=\"500\"/> five six seven eight nine ten eleven.";

            List<string> phrases = StringUtilities.SplitChaptersByWordCount(text, 5, false);

            // Joining the phrases gives back the whole text, so splitting drops no characters.
            Assert.Equal(text, string.Join("", phrases));
            // The first phrase stops at the sentence end after three words instead of running on
            // to five.
            Assert.Equal("One two three.", phrases[0]);
            Assert.Equal(" Four <silence msec=\"500\"/> five six seven ", phrases[1]);
            // The second phrase splits by spaces into "Four", "<silence", "msec=\"500\"/>",
            // "five", "six" and "seven", six tokens, because the silence tag is kept whole; hence
            // the limit of six rather than five.
            Assert.All(phrases, p => Assert.True(p.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length <= 6));
            Assert.Single(StringUtilities.SplitChaptersByWordCount(text, 5, true).FindAll(p => p.StartsWith(" Four")));
            // The text is cut before each match, and each newline stays with the part before it.
            Assert.Equal(new[] { "Intro\n", "CHAPTER 1 A\n", "CHAPTER 2 B" },
                StringUtilities.SplitChaptersByRegEx("Intro\nCHAPTER 1 A\nCHAPTER 2 B", new Regex("CHAPTER \\d")).ToArray());
        }

        [Fact]
        public void ParagraphSkipsCountTheSentencesBetweenParagraphs()
        {
            const string text = "One. Two.\nThree. Four. Five.\nSix.";
            int four = text.IndexOf("Four");

            // From "Four", the sentences "Four" and "Five" come before the next paragraph; from
            // "Six" there is no next paragraph, and the answer is 0.
            Assert.Equal(2, StringUtilities.FindNextParagraph(text, four));
            Assert.Equal(0, StringUtilities.FindNextParagraph(text, text.IndexOf("Six")));
            // Going back one paragraph counts one sentence back to "Three"; going back two counts
            // "Three", "Two" and "One", answered as -3.
            Assert.Equal(-1, StringUtilities.FindPreviousParagraph(text, four, 1));
            Assert.Equal(-3, StringUtilities.FindPreviousParagraph(text, four, 2));
        }

        [Fact]
        public void ImportRulesMarkUpTextBeforeConversion()
        {
            // Underscores around a word become emphasis, underscores inside a word stay, and a
            // one-second silence is appended.
            Assert.Equal("Read <emph>this</emph> now, not snake_case_words.<silence msec=\"1000\"/>",
                TextImportRuleManager.Instance.processPreConvertRules("Read _this_ now, not snake_case_words."));
        }

        [Fact]
        public void ImagesAreScaledToFitTheirBoxKeepingTheirShape()
        {
            // For 400x100 in a 500x50 box, height limits the scale to 0.5, giving 200x50; for
            // 800x600 in 300x300, width limits it to 0.375, giving 300x225.
            using (System.Drawing.Bitmap wide = new System.Drawing.Bitmap(400, 100))
            using (System.Drawing.Bitmap scaled = ImageGrabber.ScaleImage(wide, 500, 50))
                Assert.Equal(new System.Drawing.Size(200, 50), scaled.Size);
            using (System.Drawing.Bitmap page = new System.Drawing.Bitmap(800, 600))
            using (System.Drawing.Bitmap scaled = ImageGrabber.ScaleImage(page, 300, 300))
                Assert.Equal(new System.Drawing.Size(300, 225), scaled.Size);
        }

        [Fact]
        public void PlayListsAreEqualByNameAndKindAndSortByName()
        {
            PlayList news = new PlayList("News", PlayListType.StandardPlayList);
            List<PlayList> lists = new List<PlayList> { new PlayList("zeta", PlayListType.StandardPlayList), news, new PlayList("Alpha", PlayListType.StandardPlayList) };

            // Equality, both the == operator and the Equals that Contains uses, compares name and
            // kind, not the instance.
            Assert.True(new PlayList("News", PlayListType.StandardPlayList) == news);
            Assert.False(new PlayList("News", PlayListType.iTunesPlayList) == news);
            Assert.Contains(new PlayList("News", PlayListType.StandardPlayList), lists);
            // Sort orders by name; "Alpha", "News", "zeta" is the same order under both ordinal
            // and culture comparison.
            lists.Sort();
            Assert.Equal(new[] { "Alpha", "News", "zeta" }, lists.ConvertAll(p => p.Name).ToArray());
            Assert.True(new PlayList().IsEmpty);
        }
    }
}
