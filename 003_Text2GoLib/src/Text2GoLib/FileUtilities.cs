/*
 * Finds the reader's install, help and data folders, and wraps common file operations so that
 * failures come back as false or an empty array instead of an exception, usually after an
 * event-log entry. Install and help locations come from the local-machine registry values
 * "PathName" and "HelpPath". Protected copies and deletes run in a separate process started
 * through the shell when the OS major version is 6 or higher, and are confirmed by polling the
 * file system; older systems use the plain helpers here. Naming helpers build unique or numbered
 * file names and strip characters Windows forbids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using ShellLib;
using System.Security.Principal;
using System.Threading;
using System.Security;

namespace Text2GoLib
{
    public class FileUtilities
    {
        public static String UserAppDataPath
        {
            // Application.UserAppDataPath ends in a version folder, so taking its directory leaves
            // the per-product folder shared by every version.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Path.GetDirectoryName(Application.UserAppDataPath); }  
        }

        public static String CommonAppDataPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Removing the version segment of Application.CommonAppDataPath leaves the
                // company\product folder. The two further GetDirectoryName calls climb to the
                // common data root, and COMPANY_NAME is then appended to it.
                String dataDir = Path.GetDirectoryName(Application.CommonAppDataPath);
                String parentDir = Path.GetDirectoryName(Path.GetDirectoryName(dataDir));
                return Path.Combine(parentDir, Text2GoGlobals.COMPANY_NAME);
            }
        }

        public static String Text2GoDirectory
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // "PathName" holds the full path of the reader's executable, which
                // startText2GoServer launches directly, so its directory is the install folder.
                return Path.GetDirectoryName(RegistryUtilities.getText2GoLocalMachineRegistryString("PathName"));
            }
        }

        public static String Text2GoHelpDirectory
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return RegistryUtilities.getText2GoLocalMachineRegistryString("HelpPath");
            }
        }

        public static String Text2GoHelpFilename
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Path.Combine throws ArgumentNullException if the help folder comes back null.
                return Path.Combine(Text2GoHelpDirectory, "help_content.chm");
            }
        }

        public static String Text2GoQuickStartFilename
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return "index.html";
            }
        }

        public static String Text2GoShortcutFilename
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return "Text2Go.lnk"; }
        }

        public static String Text2GoShortcutPathname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // A super user gets the common startup folder recorded in the registry. Everyone
                // else gets the install folder next to the executable.
                String folderPath = null;
                if (RegistryUtilities.IsSuperUser)
                {
                    folderPath = RegistryUtilities.getText2GoLocalMachineRegistryString("CommonStartupFolderPath");
                }
                else
                {
                    folderPath = Text2GoDirectory;
                }
                return Path.Combine(folderPath, Text2GoShortcutFilename);
            }
        }


        /// <summary>
        /// File.Delete raises no error for a file that is already gone, so a missing file whose
        /// folder exists counts as success. Any other failure is logged and returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool deleteFile(String pathname)
        {
            try
            {
                File.Delete(pathname);
                return true;
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true only if every delete succeeded, and an empty list also gives true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool deleteFiles(List<String> pathnames)
        {
            bool result = true;
            foreach (String pathname in pathnames)
            {
                // Don't short circuit this test!!
                if (!deleteFile(pathname))
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends only the files that currently exist, in one shell operation, and skips missing
        /// paths silently. False means either that none of the paths existed or that the shell call
        /// threw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool moveFilesToRecycleBin(List<String> pathnames)
        {
            List<String> existingPathnames = new List<string>(pathnames.Count);
            foreach (String pathname in pathnames)
            {
                if (File.Exists(pathname))
                {
                    existingPathnames.Add(pathname);
                }
            }

            if (existingPathnames.Count == 0)
            {
                return false;
            }

            try
            {
                ShellFileOperation fo = new ShellFileOperation();
                fo.SourceFiles = existingPathnames.ToArray();
                fo.Operation = ShellFileOperation.FileOperations.FO_DELETE;
                // FOF_ALLOWUNDO sends the deleted files to the Recycle Bin instead of erasing
                // them. FOF_NOCONFIRMATION stops the shell from asking the user first.
                fo.OperationFlags = ShellFileOperation.ShellFileOperationFlags.FOF_NOCONFIRMATION | ShellFileOperation.ShellFileOperationFlags.FOF_ALLOWUNDO;
                fo.DoOperation();
                return true;
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return false;
            }
        }

        /// <summary>
        /// Without the recursive flag, Directory.Delete removes only an empty folder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool deleteDirectory(String pathname)
        {
            try
            {
                Directory.Delete(pathname);
                return true;
            }
            catch (IOException)
            {
                // A folder that still holds entries, or is in use, raises IOException. That case
                // returns false without logging, while every other error is logged.
                return false;
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the full paths of matching files in the folder itself only. When the folder is
        /// missing or unreadable it returns an empty array, never null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] getFilesInDirectory(String path, String searchPattern)
        {
            try
            {
                return Directory.GetFiles(path, searchPattern);
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return new String[0];
            }
        }

        /// <summary>
        /// Works like getFilesInDirectory, but lists subfolders instead of files.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] GetDirectoriesInDirectory(String path, String searchPattern)
        {
            try
            {
                return Directory.GetDirectories(path, searchPattern);
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return new String[0];
            }
        }

        /// <summary>
        /// Fetches the invalid-character set on every call and scans it linearly. For example, ':'
        /// and '?' are rejected, while letters, digits, spaces and '.' pass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsFilenameCharValid(char value)
        {
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (char invalidFileNameChar in invalidFileNameChars)
            {
                if (value == invalidFileNameChar)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A free path is returned unchanged. Otherwise the method adds " (2)", " (3)" and so on
        /// before the extension until no file of that name exists. For example, with report.txt and
        /// report (2).txt present, C:\docs\report.txt becomes C:\docs\report (3).txt. Only files
        /// are checked, so a folder with the same name does not count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String GetUniqueFilename(String pathname)
        {
            int number = 2;
            String directory = Path.GetDirectoryName(pathname);
            String rootname = Path.GetFileNameWithoutExtension(pathname);
            String extension = Path.GetExtension(pathname);
            String numberedFilename;
            while (File.Exists(pathname))
            {
                numberedFilename = String.Format("{0} ({1}){2}", rootname, number++, extension);
                pathname = Path.Combine(directory, numberedFilename);
            }
            return pathname;
        }

        /// <summary>
        /// Left-pads number with spaces to the digit count of maxCount, then inserts it after an
        /// underscore. With maxCount 120 and number 7, C:\out\book.mp3 becomes "C:\out\book_
        /// 7.mp3". A number longer than maxCount is kept in full.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String GetNumberedFilename(String pathname, int number, int maxCount)
        {
            int maxCountDigitCount = Convert.ToString(maxCount).Length;

            String numberAsString = Convert.ToString(number);
            while (numberAsString.Length < maxCountDigitCount)
            {
                numberAsString = " " + numberAsString;
            }

            return String.Format("{0}_{1}{2}", Path.Combine(Path.GetDirectoryName(pathname), Path.GetFileNameWithoutExtension(pathname)), numberAsString, Path.GetExtension(pathname));
        }

        /// <summary>
        /// Keeps the characters IsFilenameCharValid accepts, in their original order, so "a:b?.txt"
        /// becomes "ab.txt". Null or empty input gives an empty string, and so does a name made
        /// only of invalid characters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String RemoveIllegalCharsFromFilename(String filename)
        {
            StringBuilder result = new StringBuilder();
            if (!String.IsNullOrEmpty(filename))
            {
                foreach (char c in filename)
                {
                    if (IsFilenameCharValid(c))
                    {
                        result.Append(c);
                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// The existing destination is set aside first, and removed once the move succeeds, because
        /// File.Move on this framework refuses to replace a file. Any failure is logged and returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool moveFile(String sourceFilename, String destFilename)
        {
            String backupFilename = null;
            try
            {
                if (File.Exists(destFilename))
                {
                    String uniqueFilename = GetUniqueFilename(destFilename);
                    File.Move(destFilename, uniqueFilename);
                    backupFilename = uniqueFilename;
                }
                File.Move(sourceFilename, destFilename);
                if (backupFilename != null)
                {
                    deleteFile(backupFilename);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (backupFilename != null && !File.Exists(destFilename))
                {
                    try
                    {
                        File.Move(backupFilename, destFilename);
                    }
                    catch (Exception restoreEx)
                    {
                        EventLogUtilities.logException(EventLogSource.Text2Go, restoreEx);
                    }
                }
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return false;
            }
        }

        /// <summary>
        /// Passing true lets the copy replace an existing destination. Errors are logged and return
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool copyFile(String sourceFilename, String destFilename)
        {
            try
            {
                File.Copy(sourceFilename, destFilename, true);
                return true;
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return false;
            }
        }

        /// <summary>
        /// Below OS major version 6 this is a plain copyFile. Otherwise the copy runs in a process
        /// started through the shell, owned by the given window and built from Text2GoGlobals'
        /// action, program and argument format, and that process's result is not visible here. The
        /// method instead checks for the destination five times, 300 ms apart, then once more. It
        /// returns true as soon as the file exists and false after about 1.5 seconds. A destination
        /// that existed before the call counts as success at the first check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CopyProtectedFile(IntPtr parentWndHandle, String sourceFilename, String destFilename)
        {
            if (Environment.OSVersion.Version.Major < 6) // XP or less
            {
                return FileUtilities.copyFile(sourceFilename, destFilename);
            }

            // Copy the file to program files     
            String exeParams = String.Format(Text2GoGlobals.COPY_PARMS_FORMAT, sourceFilename, destFilename);
            ShellApi.ShellExecute(parentWndHandle, Text2GoGlobals.RUN_ACTION, Text2GoGlobals.EXE_TYPE, exeParams, null, 0);

            // Wait for the file to be created
            int retryCount = 5;
            while (retryCount-- > 0)
            {
                Thread.Sleep(300);
                if (File.Exists(destFilename))
                {
                    return true;
                }
            }
            return File.Exists(destFilename);
        }

        /// <summary>
        /// Mirrors CopyProtectedFile: a plain deleteFile below major version 6, otherwise a
        /// shell-started process using DELETE_PARMS_FORMAT. After that it makes up to five 300 ms
        /// checks until the file is gone. A path that never existed returns true after the first
        /// wait.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool DeleteProtectedFile(IntPtr parentWndHandle, String pathname)
        {
            if (Environment.OSVersion.Version.Major < 6) // XP or less
            {
                return FileUtilities.deleteFile(pathname);
            }

            // Delete the file
            String exeParams = String.Format(Text2GoGlobals.DELETE_PARMS_FORMAT, pathname);
            ShellApi.ShellExecute(parentWndHandle, Text2GoGlobals.RUN_ACTION, Text2GoGlobals.EXE_TYPE, exeParams, null, 0);

            // Wait for the file to be deleted
            int retryCount = 5;
            while (retryCount-- > 0)
            {
                Thread.Sleep(300);
                if (!File.Exists(pathname))
                {
                    return true;
                }
            }
            return !File.Exists(pathname);
        }



        /// <summary>
        /// Covers matching files in the folder itself, not its subfolders. The first failure ends
        /// the loop, leaves the files already deleted gone, is logged and returns false. A missing
        /// folder also returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool deleteFilesInDirectory(String pathname, String searchPattern)
        {
            try
            {
                String[] files = Directory.GetFiles(pathname, searchPattern, SearchOption.TopDirectoryOnly);
                if (files.Length > 0)
                {
                    foreach (String file in files)
                    {
                        File.Delete(file);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return false;
            }
        }
        

        /// <summary>
        /// Starts cacls.exe from the system folder in a hidden window on every entry under the
        /// folder. /T recurses into subfolders, /E edits the existing access list instead of
        /// replacing it, and /G Users:F grants the Users group full control. The process is not
        /// awaited, so true only means it started, and its changes may land after the method
        /// returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GrantAllUsersFullControlOfFilesInDirectory(String pathname)
        {
            try
            {
                String cacls = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.System), "cacls.exe");
                String switches = "/T /E /G Users:F";
                String parms = String.Format("\"{0}\\*\" {1}", pathname, switches);
                ProcessStartInfo processInfo = new ProcessStartInfo(cacls, parms);
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process.Start(processInfo);
                return true;
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                return false;
            }
        }
    }

}
