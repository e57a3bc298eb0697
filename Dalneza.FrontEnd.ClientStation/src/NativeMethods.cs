/*
 * Holds Win32 message ids and structures, plus the user32 calls the client station controls use
 * for input filtering, message forwarding, combo box parts, sounds and icons. The MessageBeep and
 * DestroyIcon wrappers catch a missing entry point and fall back, so they still run where user32
 * lacks these functions. GetSystemListSeparator reads the culture instead of calling native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Suppresses the runtime's unmanaged-code permission stack walk for every call declared in
    /// this class.
    /// </summary>
    [global::System.Security.SuppressUnmanagedCodeSecurity()]
    internal static class NativeMethods
    {

        #region Window Messages

        /// <summary>
        /// Win32 message ids, matched against Message.Msg or passed to SendMessage.
        /// </summary>
        public const int WM_DESTROY = 0x0002;
        public const int WM_SETFOCUS = 0x0007;
        public const int WM_KILLFOCUS = 0x0008;
        public const int WM_ACTIVATEAPP = 0x001C;
        public const int WM_NCACTIVATE = 0x0086;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_ACTIVATE = 0x0006;
        public const int WM_SETCURSOR = 0x0020;

        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_WINDOWPOSCHANGING = 0x0046;

        public const int WM_PARENTNOTIFY = 0x0210;

        //Mouse clicks
        public const int WM_NCLBUTTONUP = 0xA2;
        public const int WM_NCLBUTTONDBLCLK = 0xA3;
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int WM_NCRBUTTONUP = 0xA5;
        public const int WM_NCRBUTTONDBLCLK = 0xA6;
        public const int WM_NCRBUTTONDOWN = 0xA4;
        public const int WM_NCMBUTTONUP = 0xA8;
        public const int WM_NCMBUTTONDBLCLK = 0xA9;
        public const int WM_NCMBUTTONDOWN = 0xA7;
        public const int WM_LBUTTONDOWN = 0x201;
        public const int WM_LBUTTONUP = 0x202;
        public const int WM_LBUTTONDBLCLK = 0x203;
        public const int WM_RBUTTONDOWN = 0x204;
        public const int WM_RBUTTONUP = 0x205;
        public const int WM_RBUTTONDBLCLK = 0x206;
        public const int WM_MBUTTONDOWN = 0x207;
        public const int WM_MBUTTONUP = 0x208;
        public const int WM_MBUTTONDBLCLK = 0x209;
        public const int WM_XBUTTONDOWN = 0x20B;
        public const int WM_XBUTTONUP = 0x20C;
        public const int WM_XBUTTONDBLCLK = 0x20D;

        
        /// <summary>
        /// Virtual-key code that EnterRat compares with a key-down's wParam.
        /// </summary>
        public const int ENTER = 0xD;

        public const int MOUSEACTIVATE_NOACTIVATE = 3; // Do not activate, but do not discard the mouse message.

        /// <summary>
        /// Sets the grey hint text an empty edit control shows.
        /// </summary>
        public const int EM_SETCUEBANNER = 0x1501;

        /// <summary>
        /// The parts of a combo box; hwndItem is its edit control.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COMBOBOXINFO
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf(COMBOBOXINFO) before GetComboBoxInfo is called, or
            /// that call fails.
            /// </summary>
            public int cbSize;
            public RECT rcItem;
            public RECT rcButton;
            public int stateButton;
            public IntPtr hwndCombo;
            public IntPtr hwndItem;
            public IntPtr hwndList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Field order matches the Win32 RECT, so sequential layout marshals it unchanged.
            /// </summary>
            public int Left, Top, Right, Bottom;
        }

        #endregion

        #region External Methods

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// The string overloads marshal lParam as a pointer to a native string, the form
        /// EM_SETCUEBANNER takes. CharSet.Auto selects the wide SendMessageW on current Windows.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImportAttribute("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Message, IntPtr wParam, [MarshalAs(UnmanagedType.LPTStr)] string lParam);

        /// <summary>
        /// Returns the message's LRESULT. InputListener uses this overload to forward a message
        /// with its original wParam and lParam.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The HandleRef overloads keep the object that owns the handle alive until the call
        /// returns.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImportAttribute("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern int SendMessage(HandleRef hWnd, int Message, IntPtr wParam, [MarshalAs(UnmanagedType.LPTStr)] string lParam);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Fills pcbi with the combo box's parts and returns false on failure.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("user32.dll")]
        public static extern bool GetComboBoxInfo(IntPtr hWnd, ref COMBOBOXINFO pcbi);

        /// <summary>
        /// Returns the handle of the window the user is working in, which may belong to another
        /// process.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr GetForegroundWindow();

        #endregion

        #region Sounds, icons, regional settings

        /// <summary>
        /// The Win32 sound kinds MessageBeep plays (the MB_ICON* values).
        /// </summary>
        public enum MessageBeepType : uint
        {
            Default = 0xFFFFFFFF,
            Ok = 0x00000000,
            Error = 0x00000010,
            Question = 0x00000020,
            Warning = 0x00000030,
            Information = 0x00000040,
        }

        /// <summary>
        /// Private, so callers go through MessageBeep and its fallback.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MessageBeep", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool MessageBeepNative(MessageBeepType type);

        /// <summary>
        /// Plays the sound of <paramref name="type"/>. Where user32 has no MessageBeep (Mono), the
        /// system's beep plays instead.
        /// </summary>
        public static bool MessageBeep(MessageBeepType type)
        {
            try
            {
                return MessageBeepNative(type);
            }
            catch (EntryPointNotFoundException)
            {
                // The fallback ignores the requested type and reports success without checking
                // what Util did.
                Util.MessageBeep(global::Dalneza.FrontEnd.ClientStation.MessageBeepType.Default);
                return true;
            }
        }

        /// <summary>
        /// Private, so callers go through DestroyIcon and its fallback.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "DestroyIcon", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyIconNative(IntPtr handle);

        /// <summary>
        /// Frees an icon handle. Where user32 has no DestroyIcon (Mono), the handle stays with its
        /// Icon, which frees it when disposed.
        /// </summary>
        public static bool DestroyIcon(IntPtr handle)
        {
            try
            {
                return DestroyIconNative(handle);
            }
            catch (EntryPointNotFoundException)
            {
                // A missing entry point and a native failure both return false, so callers cannot
                // tell them apart.
                return false;
            }
        }

        /// <summary>
        /// The list separator of the user's regional settings (as exported CSV files use it).
        /// </summary>
        public static string GetSystemListSeparator()
        {
            // CurrentCulture is the current thread's culture, so a thread whose culture was
            // changed gets that culture's separator rather than the one from the regional
            // settings.
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        }

        #endregion
    }
}
