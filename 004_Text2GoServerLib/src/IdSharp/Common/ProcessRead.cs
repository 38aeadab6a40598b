/*
 * Starts a hidden child process through Win32 calls and captures its output through an anonymous
 * pipe. The pipe's write end is handed to the child as standard error, and the parent reads
 * through a non-inheritable copy of the read end. Callers poll GetBytesAvailable and HasExited,
 * pull bytes with ReadOutput, and then call WaitForExit or TerminateProcess. Both of those run
 * Process_Exit, which records the exit code and closes the handles. ExitCode throws until one of
 * them has run.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace IdSharp.Common
{
    /// <summary>
    /// Represents a process
    /// </summary>
    public class ProcessRead
    {
        private const uint DuplicateSameAccess = 2;
        /// <summary>
        /// 257 is 0x100 (use standard handles) plus 0x1 (use wShowWindow), so CreateProcess reads
        /// both hStdError and wShowWindow from _startupInfo.
        /// </summary>
        private const int StartfUseStdHandlesAndShowWindow = 257;
        private const short SwHide = 0;

        private readonly PipeInformation _startupInfo;
        private readonly ProcessInformation _procInfo;
        private readonly IntPtr _hOutputReadTemp;
        private readonly IntPtr _hOutputRead;
        private readonly IntPtr _hErrorWrite;
        private readonly string _fileName;
        /// <summary>
        /// Stays null until Process_Exit stores a value, which is how ExitCode tells a finished
        /// process from a running one.
        /// </summary>
        private int? _exitCode = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessRead"/> class.
        /// </summary>
        /// <param name="fileName">The executable file.</param>
        /// <param name="arguments">The arguments to provide when running the executable.</param>
        public ProcessRead(string fileName, string arguments)
        {
            Guard.ArgumentNotNullOrEmptyString(fileName, "fileName");
            _fileName = fileName;

            StartInfo saAttr = new StartInfo();
            saAttr.nLength = Marshal.SizeOf(typeof(StartInfo));
            // Both pipe ends are created inheritable, so the child can receive the write end when
            // CreateProcess passes inherited handles.
            saAttr.bInheritHandle = 1;
            saAttr.lpSecurityDescriptor = IntPtr.Zero;

            // A buffer size of 0 lets the system pick the pipe's default size.
            if (!NativeMethods.CreatePipe(out _hOutputReadTemp, out _hErrorWrite, ref saAttr, 0))
            {
                throw new Exception("Error in CreatePipe.");
            }

            // The child inherits every inheritable handle, so the parent reads only through this
            // non-inheritable copy in _hOutputRead. The original _hOutputReadTemp stays open until
            // Process_Exit.
            if (!NativeMethods.DuplicateHandle(NativeMethods.GetCurrentProcess(), _hOutputReadTemp,
                NativeMethods.GetCurrentProcess(), out _hOutputRead, // Address of new handle.
                0, false, // Make it uninheritable.
                DuplicateSameAccess))
            {
                NativeMethods.CloseHandle(_hOutputReadTemp);
                NativeMethods.CloseHandle(_hErrorWrite);
                throw new Exception("Error in DuplicateHandle.");
            }

            _startupInfo.cb = Marshal.SizeOf(typeof(PipeInformation));
            // Only standard error goes into the pipe, so the child's error output is what
            // ReadOutput and GetBytesAvailable see.
            _startupInfo.hStdError = _hErrorWrite;
            _startupInfo.dwFlags = StartfUseStdHandlesAndShowWindow;
            _startupInfo.wShowWindow = SwHide;

            StartInfo psa = new StartInfo();
            psa.nLength = Marshal.SizeOf(typeof(StartInfo));

            StartInfo tsa = new StartInfo();
            tsa.nLength = Marshal.SizeOf(typeof(StartInfo));

            // The file name is quoted so a path with spaces stays one token, and the arguments
            // follow verbatim; for example, a b.exe with -x gives "a b.exe" -x.
            string commandLine = string.Format(CultureInfo.InvariantCulture, "\"{0}\" {1}", fileName, arguments);
            // With a null application name, the executable is taken from the command line. Passing
            // true for inheritance hands the child _hErrorWrite, while the null environment and
            // directory reuse the parent's.
            if (!NativeMethods.CreateProcess(null, commandLine, 
                ref psa, ref tsa, 
                true, 0, IntPtr.Zero,
                null, ref _startupInfo, out _procInfo))
            {
                NativeMethods.CloseHandle(_hOutputRead);
                NativeMethods.CloseHandle(_hOutputReadTemp);
                NativeMethods.CloseHandle(_hErrorWrite);
                throw new Exception("Error in CreateProcess for command: " + commandLine);
            }

            // Close pipe handles (do not continue to modify the parent).
            // You need to make sure that no handles to the write end of the
            // output pipe are maintained in this process or else the pipe will
            // not close when the child process exits and the ReadFile will hang.
            if (!NativeMethods.CloseHandle(_hErrorWrite))
                throw new Exception("Error in CloseHandle of error stream");
        }

        /// <summary>
        /// Gets the exit code of the process.
        /// </summary>
        public int ExitCode
        {
            get
            {
                if (_exitCode.HasValue == false) throw new InvalidOperationException("Process has not been terminated.");

                return _exitCode.Value;
            }
        }

        private void Process_Exit()
        {
            uint exitCode;
            NativeMethods.GetExitCodeProcess(_procInfo.hProcess, out exitCode);
            // Casting the unsigned code to int turns values above int.MaxValue negative;
            // 4294967295 becomes -1.
            _exitCode = (int)exitCode;

            // refresh display
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(10);

            // The handles are closed only after GetExitCodeProcess, which needs hProcess open.
            NativeMethods.CloseHandle(_procInfo.hProcess);
            NativeMethods.CloseHandle(_procInfo.hThread);
            NativeMethods.CloseHandle(_hOutputReadTemp);
            NativeMethods.CloseHandle(_hOutputRead);
        }

        /// <summary>
        /// Terminates the process.
        /// </summary>
        public void TerminateProcess()
        {
            // The killed process gets exit code 0, so ExitCode reports 0 after this call.
            NativeMethods.TerminateProcess(_procInfo.hProcess, 0);

            Process_Exit();
        }

        /// <summary>
        /// Reads the specified buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="bytesToRead">The bytes to read.</param>
        public int ReadOutput(byte[] buffer, int bytesToRead)
        {
            uint bytesRead;
            // ReadFile blocks until some data arrives. Once the child has exited and no write end
            // remains open, it returns with 0 bytes. bytesToRead must not exceed buffer.Length.
            NativeMethods.ReadFile(_hOutputRead, buffer, (uint)bytesToRead, out bytesRead, IntPtr.Zero);

            return unchecked((int) bytesRead);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has exited.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has exited; otherwise, <c>false</c>.
        /// </value>
        public bool HasExited
        {
            // A zero timeout polls without blocking. A result of 0 means the process handle is
            // signaled, that is, the process has ended.
            get { return NativeMethods.WaitForSingleObject(_procInfo.hProcess, 0) == 0; }
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Gets the bytes available to read from redirected output stream (StandardOutput).
        /// </summary>
        /// <returns></returns>
        public int GetBytesAvailable()
        {
            // The two dummies receive counts that are not needed here; only avail matters.
            uint avail = 0, dummy = 0, dummy2 = 0;

            // determine how many bytes are available in the output pipe
            if (NativeMethods.PeekNamedPipe(_hOutputRead, null, 0, ref dummy, ref avail, ref dummy2) == false)
            {
                avail = 0;
            }

            return unchecked((int) avail);
        }

        /// <summary>
        /// Blocks the calling thread until the associated task exits.
        /// </summary>
        public void WaitForExit()
        {
            // Waits up to int.MaxValue milliseconds, about 24.8 days, and then records the exit
            // code and closes the handles.
            NativeMethods.WaitForSingleObject(_procInfo.hProcess, int.MaxValue);

            Process_Exit();
        }
    }
}
