// Stand-in for the Windows shell calls (SHFileOperation, ShellExecute) behind ShellLib: the same
// work done in managed code, since there is no Windows shell here.
using System;
using System.Diagnostics;
using System.IO;

namespace ShellLib
{
    public class ShellFileOperation
    {
        public enum FileOperations { FO_DELETE = 3 }

        [Flags]
        public enum ShellFileOperationFlags { FOF_NOCONFIRMATION = 0x10, FOF_ALLOWUNDO = 0x40 }

        public string[] SourceFiles;
        public FileOperations Operation;
        public ShellFileOperationFlags OperationFlags;

        /// <summary>Deletes each source file; there is no recycle bin to send them to.</summary>
        public bool DoOperation()
        {
            if (Operation != FileOperations.FO_DELETE)
            {
                throw new NotSupportedException(Operation.ToString());
            }
            foreach (string file in SourceFiles)
            {
                File.Delete(file);
            }
            return true;
        }
    }

    public static class ShellApi
    {
        /// <summary>Starts the program with its parameters; the verb and window are not used.</summary>
        public static void ShellExecute(IntPtr hwnd, string verb, string file, string parameters, string directory, int showCommand)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, parameters ?? "");
            info.UseShellExecute = false;
            info.WorkingDirectory = directory ?? "";
            Process.Start(info);
        }
    }
}
