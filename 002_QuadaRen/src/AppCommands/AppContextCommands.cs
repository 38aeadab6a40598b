/*
 * Defines commands that hot keys can trigger (a no-op placeholder, and a pair that switches
 * automatic speaking of copied text on or off) and binds Windows global hot keys to them for one
 * window. Each CommandInfo describes a command and builds an instance for a server. HotKeyManager
 * registers key combinations, maps each issued id to its command, and runs that command when the
 * owning window passes a WM_HOTKEY message to DispatchHotKeyMessage. RegisterCommands drops all
 * earlier bindings, so it must be rerun with the full list whenever that list changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Text2GoServerLib;
using Text2GoServerLib.Audio;

namespace QuadaRen.AppCommands
{
    //
    // No-Operation NOP command
    //
    public class NOPCommandInfo : AppCommandInfo
    {
        public NOPCommandInfo()
            : base(AppCommandId.NOP, "No Operation", "No Operation", null, false)
        {
        }
        /// <summary>
        /// IsHotKeyRegistered builds this command with a null server, and that works because
        /// Execute never touches the server.
        /// </summary>
        public override AppCommand CreateCommand(Text2GoLocalServer server) 
        { 
            return new NOPCommand(this, server); 
        }
    }
        
    public class NOPCommand : HttpCommand
    {
        public NOPCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }

        public override void Execute()
        {
        }
    }

    //
    // MotorMouth On
    //
    public class MotorMouthOnCommandInfo : AppCommandInfo
    {
        public MotorMouthOnCommandInfo()
            : base(AppCommandId.MotorMouthOn, "Turn MotorMouth On", "Turn MotorMouth On", SharedProperties.AutoSpeakFromClipboard, true)
        {
        }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new MotorMouthCommand(this, server, true);
        }
    }

    public class MotorMouthOffCommandInfo : AppCommandInfo
    {
        public MotorMouthOffCommandInfo()
            : base(AppCommandId.MotorMouthOff, "Turn MotorMouth Off", "Turn MotorMouth Off", SharedProperties.AutoSpeakFromClipboardDisabled, true)
        {
        }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new MotorMouthCommand(this, server, false);
        }
    }

    public class MotorMouthCommand : HttpCommand
    {
        private bool isEnabled;

        /// <summary>
        /// One class serves both directions. The flag fixed here is the value Execute writes, so
        /// running the same command again changes nothing further.
        /// </summary>
        public MotorMouthCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server, bool isEnabled)
            : base(cmdInfo, server)
        {
            this.isEnabled = isEnabled;
        }

        public override void Execute()
        {
            Server.IsAutoSpeakFromClipboardEnabled = isEnabled;
        }
    }

    //
    // HotKeyManager
    //
    public class HotKeyManager
    {
        [DllImport("user32", EntryPoint = "RegisterHotKey")]
        public static extern int RegisterHotKey(IntPtr hwnd, int id, int fsModifiers, int vk);

        [DllImport("user32", EntryPoint = "UnregisterHotKey")]
        static extern bool UnRegisterHotKey(IntPtr hWnd, int id);
          
        /// <summary>
        /// A window receives this message when a registered hot key is pressed; its WParam holds
        /// the id that was passed to RegisterHotKey.
        /// </summary>
        public const int WM_HOTKEY = 0x0312;

        private IntPtr targetHWnd;  // window to accept hot keys
      
        /// <summary>
        /// The field is static, so ids are unique across every manager in the process. It grows by
        /// one on each successful registration and is never reset or reused.
        /// </summary>
        private static int hotKeyIdBase = 100;
        private Dictionary<int, AppCommand> idToCommandDictionary = new Dictionary<int,AppCommand>();

        public HotKeyManager(IntPtr targetHWnd)
        {
            this.targetHWnd = targetHWnd;
        }

        public static bool IsHotKeyRegistered(IntPtr targetHWnd, AppCommandHotKey hotkey)
        {
            HotKeyManager hotKeyManager = new HotKeyManager(targetHWnd);
            return hotKeyManager.IsHotKeyRegistered(hotkey);
        }

        /// <summary>
        /// Clears this manager's earlier bindings, then handles each key in order and returns the
        /// keys it could not handle. A key fails when its CommandId names no AppCommandId, when the
        /// registry has no such command, or when the command does not accept hot keys. With
        /// isDisabled set, nothing is bound, and a key is reported only if another registration
        /// already holds it. Otherwise, a key is reported when its registration fails.
        /// </summary>
        public List<AppCommandHotKey> RegisterCommands(Text2GoLocalServer server, List<AppCommandHotKey> hotKeyList, bool isDisabled)
        {
            List<AppCommandHotKey> errorList = new List<AppCommandHotKey>();
            this.UnregisterAllHandlers();

            if (hotKeyList != null)
            {
                foreach (AppCommandHotKey hotKey in hotKeyList)
                {
                    try
                    {
                        // Enum.Parse throws ArgumentException, including ArgumentNullException,
                        // for a null or unknown name, and the catch below turns that into an error
                        // entry.
                        AppCommandId cmdId = (AppCommandId)System.Enum.Parse(typeof(AppCommandId), hotKey.CommandId);
                        AppCommandInfo cmdInfo = AppCommandRegistry.Instance.GetCommand(cmdId);
                        if ((cmdInfo != null) && (cmdInfo.CanHaveHotKey))
                        {
                            if (isDisabled)
                            {
                                if (!this.IsHotKeyRegistered(hotKey)) 
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (this.RegisterHotKeyHandler(hotKey, cmdInfo.CreateCommand(server)) > 0)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    catch (ArgumentException )
                    {
                    }

                    errorList.Add(hotKey);
                }
            }

            return errorList;
        }

        public bool IsHotKeyRegistered(AppCommandHotKey hotkey)
        {
            // Probes by registering the key with a placeholder command. A zero result is read as
            // the key already being held. On success, the registration and its map entry are
            // undone at once, although the id counter has still advanced.
            int hotKeyId = this.RegisterHotKeyHandler(hotkey, AppCommandRegistry.Instance.GetCommand(AppCommandId.NOP).CreateCommand(null));
            if (hotKeyId == 0)
                return true;
            HotKeyManager.UnRegisterHotKey(targetHWnd, hotKeyId);
            this.idToCommandDictionary.Remove(hotKeyId);
            return false;
        }

        public int RegisterHotKeyHandler(AppCommandHotKey hotkey, AppCommand cmd)
        {
            // The id is read before the call, and the counter advances only on success, so a
            // failed attempt leaves the same id for next time. Because ids start at 100, 0 is free
            // to signal failure.
            int hotKeyId = HotKeyManager.hotKeyIdBase;
            if (HotKeyManager.RegisterHotKey(this.targetHWnd, HotKeyManager.hotKeyIdBase, hotkey.Win32Modifiers, (int)hotkey.Key) == 0)
                return 0;

            HotKeyManager.hotKeyIdBase++;
            this.idToCommandDictionary.Add(hotKeyId, cmd);
            return hotKeyId;
        }

        public void UnregisterAllHandlers()
        {
            foreach (KeyValuePair<int, AppCommand> kvp in this.idToCommandDictionary)
                HotKeyManager.UnRegisterHotKey(this.targetHWnd, kvp.Key);

            this.idToCommandDictionary.Clear();
        }

        /// <summary>
        /// Call this from the window procedure for WM_HOTKEY messages. Ids this manager did not
        /// issue are ignored, and the command runs on the calling thread.
        /// </summary>
        public void DispatchHotKeyMessage(ref Message m)
        {
            AppCommand cmd;
            if (this.idToCommandDictionary.TryGetValue(m.WParam.ToInt32(), out cmd))
                cmd.Execute();
        }

    }
}
