using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's start: MainForm started as Program.Main starts it connects to its server, and
    /// the first connection-state change runs the one-time start-up with its HTTP server.
    /// </summary>
    [Collection("Program")]
    public class TrayAppTests
    {
        readonly StartedProgram program;

        public TrayAppTests(StartedProgram program)
        {
            this.program = program;
        }

        static object Field(object target, string name) { return StartedProgram.Field(target, name); }

        Tuple<int, string, byte[]> Get(string path) { return program.Get(path); }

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
            program.OnForm(() =>
            {
                using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 3000 })
                {
                    closer.Tick += delegate
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                            if (form != program.Form) form.Close();
                    };
                    closer.Start();
                    StartedProgram.Call(program.Form, "onRemoteServerConnectionStateChanged", null, EventArgs.Empty);
                }
            });

            Assert.Same(listener, program.Listener);
            Assert.Same(hotKeys, Field(program.Form, "hotKeyManager"));
            Assert.Equal(200, Get("check.png").Item1);
        }
    }
}
