/*
 * Records errors for the user and for support: every entry goes, with its source and time, to a
 * log file in the user's application data folder, and to the system event log where there is
 * one. The methods never throw, since they are called from catch blocks. SendSupportEmail opens
 * a mail to support that names the log file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Text2GoLib
{
    public static class EventLogUtilities
    {
        private static readonly object logLock = new object();

        public static String LogFilename
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Text2GoGlobals.COMPANY_NAME), "Text2Go.log");
            }
        }

        public static void logException(EventLogSource source, Exception ex)
        {
            write(source, EventLogEntryType.Error, ex == null ? "" : ex.ToString());
        }

        public static void logError(EventLogSource source, String message)
        {
            write(source, EventLogEntryType.Error, message);
        }

        public static void SendSupportEmail()
        {
            try
            {
                Process.Start("mailto:" + Text2GoUrls.SupportEmail + "?subject=Text2Go%20support&body="
                    + Uri.EscapeDataString("Log file: " + LogFilename));
            }
            catch (Exception ex)
            {
                logException(EventLogSource.Text2Go, ex);
            }
        }

        private static void write(EventLogSource source, EventLogEntryType type, String message)
        {
            String entry = String.Format("{0:u} {1} {2}: {3}{4}", DateTime.Now, source, type, message, Environment.NewLine);
            try
            {
                lock (logLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilename));
                    File.AppendAllText(LogFilename, entry);
                }
            }
            catch (Exception)
            {
                Trace.Write(entry);
            }
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    EventLog.WriteEntry(source.ToString(), message, type);
                }
            }
            catch (Exception)
            {
                // No event log source for this program: the log file keeps the entry.
            }
        }
    }
}
