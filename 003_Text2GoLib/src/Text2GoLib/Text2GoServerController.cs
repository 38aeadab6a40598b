/*
 * Stops, starts and detects the reader's background process by process name, logging to the event
 * log under QuadaRen. Starting reads the executable path from the "PathName" registry
 * value. Detection also treats a process named by AV_EXE_FILENAME as the reader running.
 */
using System;
using System.Diagnostics;

namespace Text2GoLib
{
    public class Text2GoServerController
    {

        /// <summary>
        /// Asks each matching process to close its main window and waits up to 5 seconds for it to
        /// exit. A process still running is killed and given another 5 seconds, so the call can
        /// block about 10 seconds per process. Exceptions are caught per process, so the remaining
        /// processes are still handled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void stopText2GoServer()
        {
            Process[] processes = Process.GetProcessesByName(Text2GoGlobals.TEXT2GO_EXE_FILENAME);
            foreach (Process process in processes)
            {
                try
                {
                    EventLogUtilities.logError(EventLogSource.QuadaRen
                                              , "Stopping T2G...");
                    process.CloseMainWindow();
                    if (!process.WaitForExit(5000))
                    {
                        EventLogUtilities.logError(EventLogSource.QuadaRen
                                                  , "Failed to close T2G! Attempting to kill...");
                        process.Kill();
                        process.WaitForExit(5000);
                    }

                }
                catch (Exception e)
                {
                    EventLogUtilities.logException(EventLogSource.QuadaRen, e);
                }
            }
        }

        /// <summary>
        /// True when either the main process or the AV_EXE_FILENAME process exists. Whether that
        /// process responds is not checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isText2GoServerRunning()
        {
            Process[] processes = Process.GetProcessesByName(Text2GoGlobals.TEXT2GO_EXE_FILENAME);
            if (processes.Length > 0)
            {
                return true;
            }

            processes = Process.GetProcessesByName(Text2GoGlobals.AV_EXE_FILENAME);
            if (processes.Length > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when a new process was started and reports Responding right away. A
        /// missing registry value, a null from Process.Start (no new process), an unresponsive
        /// process or an exception is logged and returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool startText2GoServer()
        {
            try
            {
                String text2Go_exePath = RegistryUtilities.getText2GoLocalMachineRegistryString("PathName");
                if (String.IsNullOrEmpty(text2Go_exePath))
                {
                    EventLogUtilities.logError(EventLogSource.QuadaRen
                                              ,"text2go installation could NOT be found in registry!!");
                    return false;
                }

                Process text2Go = Process.Start(text2Go_exePath);
                if (text2Go != null && text2Go.Responding)
                {
                    return true;
                }
                else
                {
                    EventLogUtilities.logError(EventLogSource.QuadaRen
                                              ,"Unable to start text2Go.  Maybe an AntiVirus is blocking the processcreation?");
                }
            }
            catch (Exception e)
            {
                EventLogUtilities.logException(EventLogSource.QuadaRen, e);
            }
            return false;
        }


        /// <summary>
        /// True if any process named by INTERNET_EXPLORER_EXE_FILENAME exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsInternetExplorerRunning()
        {
            Process[] processes = Process.GetProcessesByName(Text2GoGlobals.INTERNET_EXPLORER_EXE_FILENAME);
            return (processes.Length > 0);
        }

    }

}
