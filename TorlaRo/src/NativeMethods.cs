/*
 * Declares user32 and shell32 imports with the flag and message constants passed to them.
 * GetWindowLongPtr chooses the native entry point by process bitness, so callers use one signature
 * on both 32 and 64 bit.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Win32 functions the shell calls: taskbar flashing, the elevation shield, window data and
    /// the process's window manager object count.
    /// </summary>
    internal static class NativeMethods
    {
        public const int FLASHW_STOP = 0;
        public const int FLASHW_ALL = 3;
        /// <summary>
        /// Keeps flashing until the window comes to the foreground, and can be OR-ed with
        /// FLASHW_ALL.
        /// </summary>
        public const int FLASHW_TIMERNOFG = 12;
        public const int BCM_SETSHIELD = 0x160C;
        public const int GR_USEROBJECTS = 1;

        [StructLayout(LayoutKind.Sequential)]
        public struct FLASHWINFO
        {
            /// <summary>
            /// FlashWindowEx requires this to hold the structure's marshaled size, in bytes.
            /// </summary>
            public int cbSize;
            public IntPtr hwnd;
            public int dwFlags;
            public int uCount;
            public int dwTimeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        [DllImport("shell32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsUserAnAdmin();

        /// <summary>
        /// HandleRef keeps the wrapped object alive until the native call returns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The 32 bit user32 has no GetWindowLongPtr; GetWindowLong returns the same there.
        /// </summary>
        public static IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex)
        {
            // IntPtr.Size is 8 only in a 64-bit process, the only case where the GetWindowLongPtr
            // export exists.
            return IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, nIndex) : new IntPtr(GetWindowLong32(hWnd, nIndex));
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Passing GR_USEROBJECTS as uiFlags returns the USER object count for hProcess.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetGuiResources(IntPtr hProcess, int uiFlags);
    }
}
