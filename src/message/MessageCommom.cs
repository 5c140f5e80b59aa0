/*
 * Declares the Win32 structures passed to CreateProcess through platform invoke, laid out in
 * native field order so the marshaller maps each field to its native counterpart.
 */
using System;
using System.Runtime.InteropServices;

namespace AVGTOOL.message
{
    /// <summary>
    /// CreateProcess 所需的 Win32 结构。
    /// </summary>
    public static class MessageCommom
    {
        /// <summary>
        /// Sequential layout keeps the fields in declaration order; reordering or removing any
        /// field would shift every later field in native memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct STARTUPINFO
        {
            /// <summary>
            /// By Win32 convention cb holds the structure's size in bytes, for example from
            /// Marshal.SizeOf, before the call.
            /// </summary>
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            /// <summary>
            /// Filled in by CreateProcess with handles to the new process and its main thread, and
            /// their ids.
            /// </summary>
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        /// <summary>
        /// Declared as a class rather than a struct, so it is passed to native code by reference
        /// and may be null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }
    }
}
