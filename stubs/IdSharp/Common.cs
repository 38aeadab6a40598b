// Stand-in for the IdSharp.Common internals that the copied IdSharp files call: stream and file helpers, argument checks, the Win32 declarations of the pipe reader, and the picture interface.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IdSharp.Common
{
    internal static class Utils
    {
        public static long Min(long a, long b, long c)
        {
            return Math.Min(a, Math.Min(b, c));
        }

        public static byte ReadByte(Stream stream, ref int bytesLeft)
        {
            bytesLeft--;
            return (byte)stream.ReadByte();
        }

        public static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        /// <summary>Reads bytes up to a zero byte (or the end) as ISO-8859-1 text.</summary>
        public static string ReadISO88591(Stream stream)
        {
            StringBuilder text = new StringBuilder();
            for (int b = stream.ReadByte(); b > 0; b = stream.ReadByte())
                text.Append((char)b);
            return text.ToString();
        }

        public static string ReadUTF8(Stream stream, int length)
        {
            byte[] data = new byte[length];
            int read = stream.Read(data, 0, length);
            return Encoding.UTF8.GetString(data, 0, read);
        }

        /// <summary>Replaces the count bytes at offset in the file with the given bytes.</summary>
        public static void ReplaceBytes(string path, int count, byte[] bytes, long offset)
        {
            byte[] data = File.ReadAllBytes(path);
            using (FileStream fs = File.Create(path))
            {
                fs.Write(data, 0, (int)offset);
                fs.Write(bytes, 0, bytes.Length);
                fs.Write(data, (int)offset + count, data.Length - (int)offset - count);
            }
        }
    }

    internal static class Guard
    {
        public static void ArgumentNotNullOrEmptyString(string value, string name)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(name);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct StartInfo
    {
        public int nLength;
        public IntPtr lpSecurityDescriptor;
        public int bInheritHandle;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct PipeInformation
    {
        public int cb;
        public string lpReserved, lpDesktop, lpTitle;
        public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
        public short wShowWindow, cbReserved2;
        public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ProcessInformation
    {
        public IntPtr hProcess, hThread;
        public int dwProcessId, dwThreadId;
    }

    /// <summary>Shell file information; its one field the callers read holds the icon handle.</summary>
    internal struct ShellFileInfo
    {
        public IntPtr dKA1A1PRd;
    }

    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CreatePipe(out IntPtr hReadPipe, out IntPtr hWritePipe, ref StartInfo lpPipeAttributes, int nSize);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DuplicateHandle(IntPtr hSourceProcess, IntPtr hSource, IntPtr hTargetProcess, out IntPtr lpTarget, int dwDesiredAccess, bool bInheritHandle, uint dwOptions);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool CreateProcess(string lpApplicationName, string lpCommandLine, ref StartInfo lpProcessAttributes, ref StartInfo lpThreadAttributes, bool bInheritHandles, int dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref PipeInformation lpStartupInfo, out ProcessInformation lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetExitCodeProcess(IntPtr hProcess, out uint lpExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool PeekNamedPipe(IntPtr hNamedPipe, byte[] lpBuffer, uint nBufferSize, ref uint lpBytesRead, ref uint lpTotalBytesAvail, ref uint lpBytesLeftThisMessage);

        // Obfuscated names, not decoded: placeholders that find no icon.
        public static IntPtr ne(string path, uint attributes, ref ShellFileInfo info, uint size, uint flags)
        {
            return IntPtr.Zero;
        }

        public static bool duC94iimc(IntPtr handle)
        {
            return false;
        }
    }
}

namespace IdSharp.ComInterop.Utils
{
    public interface IPictureUtils { }
}
