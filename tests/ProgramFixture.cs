/*
 * The running program for the tests of the collection "Program": MainForm started once per test
 * run, as Program.Main starts it, with its own message loop, settings and HTTP port.
 */
// The program is referenced under an alias: its namespace Text2GoServer would hide the server
// class of that name from the other tests.
extern alias trayapp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using trayapp::TrayApp;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Tests.ProgramCollection", "Tests")]

namespace Tests
{
    /// <summary>
    /// The started program registers the server's remoting client type in this AppDomain for good:
    /// a server that a test creates afterwards would be a proxy to the program's, gone once the
    /// collection ends. So the collection "Program" runs last, the others by name before it.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<StartedProgram>, ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName == "Program").ThenBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// One program for the test run, as its server's fixed IPC port name allows one at a time. It
    /// runs on a thread of its own in Application.Run, as in Program.Main; OnForm runs code there.
    /// Settings and user data go to a folder of its own, where the server's settings name a free
    /// port for the HTTP server.
    /// </summary>
    public class StartedProgram : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "trayapptests-" + Guid.NewGuid().ToString("N"));
        readonly string link = "/tmp/trayapptests-bin-" + Guid.NewGuid().ToString("N");
        readonly string[] variables = { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "SPEECHLIB_SPEAKER_FOLDER" };
        readonly string[] oldValues = new string[3];
        readonly Thread thread;
        // The server keeps dictionaries and cleanup rules in the machine's common data folder
        // (Mono: /usr/share/MelteVio): its files are put back as they were when the run ends.
        readonly string sharedData = Text2GoLib.FileUtilities.CommonAppDataPath;
        readonly Dictionary<string, byte[]> sharedFiles;
        public readonly string Address;
        public MainForm Form;

        public StartedProgram()
        {
            for (int i = 0; i < variables.Length; i++)
            {
                oldValues[i] = Environment.GetEnvironmentVariable(variables[i]);
                Environment.SetEnvironmentVariable(variables[i], Path.Combine(dir, variables[i]));
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // Mono sets up a new AppDomain like the process's first one, which is the test
            // runner's, and drops a private path that holds a dot outside that one's base: it is
            // told a link to the tests' folder in /tmp, so the domains made here find the
            // assemblies whatever the folder's path.
            symlink(AppDomain.CurrentDomain.BaseDirectory, link);
            AppDomain first = (AppDomain)typeof(AppDomain).GetProperty("DefaultDomain", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            first.AppendPrivatePath(link);
            WriteServerSettings();
            sharedFiles = SharedDataFiles().ToDictionary(f => f, File.ReadAllBytes);

            Exception failure = null;
            thread = new Thread(() =>
            {
                try { Form = new MainForm(); }
                catch (Exception e) { failure = e; return; }
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            WaitUntil(() => { if (failure != null) throw failure; return Form != null && Listener != null; },
                "the start-up did not start the HTTP server");
        }

        /// <summary>
        /// The server reads its settings in the AppDomain MainForm creates; a domain of the same
        /// name finds the file, which then names the port, declines the trial voice offer, turns
        /// the sound effects, the voice announcement and web page captures (a second Windows Forms
        /// thread, which Mono's X11 driver lets steal the events a dialog waits for) off, fetches no
        /// dictionary updates (the first fetch reloads the dictionaries and rules under a running
        /// test) and shows no folder after a conversion.
        /// </summary>
        void WriteServerSettings()
        {
            AppDomain probe = AppDomain.CreateDomain("Text2GoHttpServerDomain");
            probe.DoCallBack(SaveSettings);
            AppDomain.Unload(probe);
            string file = Directory.GetFiles(dir, "user.config", SearchOption.AllDirectories)[0];
            string settings = "";
            foreach (string[] s in new[] { new[] { "HttpServerAddress", Address }, new[] { "PerformSettingsUpgrade", "False" },
                new[] { "IsUserInterestedInTrialVoice", "False" }, new[] { "IsSoundEffectsEnabled", "False" },
                new[] { "DisplayMp3FilesInExplorer", "False" }, new[] { "IsSpeakOnVoiceChangeEnabled", "False" },
                new[] { "UseWebPageImage", "False" }, new[] { "ReceivePronUpdates", "False" } })
                settings += "<setting name=\"" + s[0] + "\" serializeAs=\"String\"><value>" + s[1] + "</value></setting>";
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>"
                + "<sectionGroup name=\"userSettings\" type=\"System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\">"
                + "<section name=\"Text2GoServerLib.Text2GoSettings\" type=\"System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\" />"
                + "</sectionGroup></configSections><userSettings><Text2GoServerLib.Text2GoSettings>" + settings
                + "</Text2GoServerLib.Text2GoSettings></userSettings></configuration>");
        }

        static void SaveSettings()
        {
            Text2GoServerLib.Text2GoSettings settings = new Text2GoServerLib.Text2GoSettings();
            settings.PerformSettingsUpgrade = false;
            settings.Save();
        }

        public object HttpServer { get { return Field(Form, "httpCommandServer"); } }
        public object Listener { get { return Field(HttpServer, "listener"); } }
        /// <summary>The form's connection to the speech server (MainForm.theServer).</summary>
        public QuadaRen.Text2GoLocalServer Server { get { return (QuadaRen.Text2GoLocalServer)Field(Form, "theServer"); } }

        /// <summary>
        /// Brings the server to quiet with no current text, and waits until the last dialog's
        /// ShowDialog has returned: until then the next dialog only brings that one to the front.
        /// </summary>
        public void Settle()
        {
            Server.cancelSpeaking();
            Server.clear();
            WaitUntil(() => !Server.IsSpeaking && !Server.IsProcessing && Server.CurrentDocumentText == "", "the server did not settle");
            WaitUntil(() => OnForm(() => Field(Server, "mTextGoDialog") == null), "the last dialog did not end", 10);
        }

        /// <summary>Runs the code on the form's thread and answers its result.</summary>
        public T OnForm<T>(Func<T> code)
        {
            return (T)Form.Invoke(code);
        }

        public void OnForm(Action code)
        {
            Form.Invoke(code);
        }

        /// <summary>
        /// Answers the status, content type and body of a GET of the path on the program's HTTP
        /// server.
        /// </summary>
        public Tuple<int, string, byte[]> Get(string path)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Address + path);
            request.Timeout = 30000;
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (MemoryStream body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                return Tuple.Create((int)response.StatusCode, response.ContentType, body.ToArray());
            }
        }

        /// <summary>The body of a GET of the path as text.</summary>
        public string GetText(string path)
        {
            return System.Text.Encoding.UTF8.GetString(Get(path).Item3);
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string name, params object[] arguments)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
        }

        public static void WaitUntil(Func<bool> condition, string what, int seconds = 60)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, what);
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // What Application.Exit raises, then the end of the form's message loop.
            try
            {
                if (Form != null)
                {
                    OnForm(() =>
                    {
                        Call(Form, "onClosing", null, new FormClosingEventArgs(CloseReason.ApplicationExitCall, false));
                        Form.Dispose();
                        Application.ExitThread();
                    });
                    thread.Join(10000);
                    AppDomain.Unload((AppDomain)Field(Form, "httpServerDomain"));
                }
            }
            finally
            {
                for (int i = 0; i < variables.Length; i++)
                    Environment.SetEnvironmentVariable(variables[i], oldValues[i]);
                unlink(link);
                try { Directory.Delete(dir, true); } catch (IOException) { }
                foreach (string file in SharedDataFiles().Where(f => !sharedFiles.ContainsKey(f)))
                    File.Delete(file);
                foreach (KeyValuePair<string, byte[]> file in sharedFiles)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file.Key));
                    File.WriteAllBytes(file.Key, file.Value);
                }
            }
        }

        [DllImport("libc")]
        static extern int symlink(string target, string linkPath);

        [DllImport("libc")]
        static extern int unlink(string path);

        string[] SharedDataFiles()
        {
            return Directory.Exists(sharedData) ? Directory.GetFiles(sharedData, "*", SearchOption.AllDirectories) : new string[0];
        }
    }
}
