// The program is referenced under an alias: its namespace Text2GoServer would hide the server
// class of that name from the other tests.
extern alias trayapp;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using trayapp::TrayApp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's start: MainForm started as Program.Main starts it connects to its server, and
    /// the first connection-state change runs the one-time start-up with its HTTP server.
    /// </summary>
    [Collection("Text2GoServer")]
    public class TrayAppTests : IClassFixture<TrayAppTests.StartedProgram>
    {
        /// <summary>
        /// One program for the class, as its server's fixed IPC port name allows one at a time.
        /// Settings and user data go to a folder of its own, where the server's settings name a
        /// free port for the HTTP server.
        /// </summary>
        public class StartedProgram : IDisposable
        {
            readonly string dir = Path.Combine(Path.GetTempPath(), "trayapptests-" + Guid.NewGuid().ToString("N"));
            readonly string[] variables = { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "SPEECHLIB_SPEAKER_FOLDER" };
            readonly string[] oldValues = new string[3];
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
                // runner's: it is told the tests' folder, so the domains made here find the assemblies.
                AppDomain first = (AppDomain)typeof(AppDomain).GetProperty("DefaultDomain", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                first.AppendPrivatePath(AppDomain.CurrentDomain.BaseDirectory);
                WriteServerSettings();

                // As Program.Main does, on this thread, which runs every test: the form is shown and
                // its messages handled until the start-up has run.
                Form = new MainForm();
                Form.Show();
                WaitUntil(() => { Application.DoEvents(); return Listener != null; }, "the start-up did not start the HTTP server");
            }

            /// <summary>
            /// The server reads its settings in the AppDomain MainForm creates; a domain of the same
            /// name finds the file, which then names the port, declines the trial voice offer and
            /// turns the sound effects off.
            /// </summary>
            void WriteServerSettings()
            {
                AppDomain probe = AppDomain.CreateDomain("Text2GoHttpServerDomain");
                probe.DoCallBack(SaveSettings);
                AppDomain.Unload(probe);
                string file = Directory.GetFiles(dir, "user.config", SearchOption.AllDirectories)[0];
                string settings = "";
                foreach (string[] s in new[] { new[] { "HttpServerAddress", Address }, new[] { "PerformSettingsUpgrade", "False" },
                    new[] { "IsUserInterestedInTrialVoice", "False" }, new[] { "IsSoundEffectsEnabled", "False" } })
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

            public void Dispose()
            {
                // What Application.Exit raises, without ending this thread's message handling.
                if (Form != null)
                {
                    Call(Form, "onClosing", null, new FormClosingEventArgs(CloseReason.ApplicationExitCall, false));
                    Form.Dispose();
                    AppDomain.Unload((AppDomain)Field(Form, "httpServerDomain"));
                }
                for (int i = 0; i < variables.Length; i++)
                    Environment.SetEnvironmentVariable(variables[i], oldValues[i]);
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        readonly StartedProgram program;

        public TrayAppTests(StartedProgram program)
        {
            this.program = program;
        }

        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        static void Call(object target, string name, params object[] arguments)
        {
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
        }

        static void WaitUntil(Func<bool> condition, string what)
        {
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, what);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Answers the status, content type and body of a GET of the path on the program's HTTP
        /// server.
        /// </summary>
        Tuple<int, string, byte[]> Get(string path)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(program.Address + path);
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

        [Fact]
        public void StartUpServesImagesAndTheFavicon()
        {
            Tuple<int, string, byte[]> image = Get("check.png");
            Assert.Equal(200, image.Item1);
            Assert.Equal("image/png", image.Item2);
            Assert.Equal(0x89, image.Item3[0]);
            Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(image.Item3, 1, 3));

            // A -disabled name answers a greyed copy of the image; an unknown image is not found.
            Tuple<int, string, byte[]> disabled = Get("check-disabled.gif");
            Assert.Equal(200, disabled.Item1);
            Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(disabled.Item3, 0, 4));
            Assert.Equal(404, Get("nosuchimage.png").Item1);

            // The favicon is the panel bitmap as GIF bytes, and nothing follows it.
            Tuple<int, string, byte[]> icon = Get("favicon.ico");
            Assert.Equal(200, icon.Item1);
            Assert.Equal("image/x-icon", icon.Item2);
            Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(icon.Item3, 0, 4));
            Assert.Equal(0x3B, icon.Item3[icon.Item3.Length - 1]);
        }

        [Fact]
        public void UnknownPathGetsTheNotFoundPage()
        {
            Tuple<int, string, byte[]> page = Get("no/such/command?a=1&b=2");
            string text = System.Text.Encoding.UTF8.GetString(page.Item3);
            Assert.Equal("text/html; charset=UTF-8", page.Item2);
            Assert.Contains("Not Found", text);
            Assert.Contains("/no/such/command?a=1&amp;b=2", text);
        }

        [Fact]
        public void LaterConnectionChangeDoesNotStartAgain()
        {
            object listener = program.Listener;
            object hotKeys = Field(program.Form, "hotKeyManager");
            Assert.NotNull(hotKeys);

            // A second start-up would meet the running HTTP server and show its error: the timer
            // closes that, so the test ends either way.
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 3000 })
            {
                closer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        if (form != program.Form) form.Close();
                };
                closer.Start();
                Call(program.Form, "onRemoteServerConnectionStateChanged", null, EventArgs.Empty);
            }

            Assert.Same(listener, program.Listener);
            Assert.Same(hotKeys, Field(program.Form, "hotKeyManager"));
            Assert.Equal(200, Get("check.png").Item1);
        }
    }
}
