/*
 * Entry point that configures WinForms rendering, fills in missing registry values under the
 * program's key in HKEY_LOCAL_MACHINE, builds the main form and runs the message loop on it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Text2GoLib;
using TrayApp;

namespace Startup {
    static class Program {

        /// エントリー ポイント
        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        static void Main(string[] args) {
            //アプリケーションの初期設定
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // What an installer would have written, when missing: the program's path, its help folder
            // and the folder of the sound effects shipped beside it.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\MelteVio\Text To Go")) {
                // Each value is written only when absent, so paths already stored are kept.
                if (key.GetValue("PathName") == null) key.SetValue("PathName", Application.ExecutablePath);
                if (key.GetValue("HelpPath") == null) key.SetValue("HelpPath", Application.StartupPath);
                if (key.GetValue("SoundEffectsPath") == null) key.SetValue("SoundEffectsPath", System.IO.Path.Combine(Application.StartupPath, "SoundEffects"));
            }

            MainForm form = null;
            try {
                form = new MainForm();
            } catch (Exception e) {
                // 何らかの初期化エラーの場合はすぐに終了する
                if (!(e.InnerException is System.Runtime.Remoting.RemotingException)) EventLogUtilities.logException(EventLogSource.SV, e);
            }

            if (form != null) {
                try {
                    // メインループに入る
                    Application.Run(form);
                } catch (Exception e) {
                    // Exceptions escaping the message loop are logged and Main then returns,
                    // ending the process.
                    EventLogUtilities.logException(EventLogSource.SV, e);
                }
            }
        }
    }
}
