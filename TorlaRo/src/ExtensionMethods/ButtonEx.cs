/*
 * Marks a Windows Forms button with the UAC shield icon, but only on Windows NT 6.0 or later and
 * only when the user is not an administrator; it does this by sending the button the Win32
 * BCM_SETSHIELD message.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.ExtensionMethods
{
    public static class ButtonEx
    {
        private static readonly Version s_vista = new Version(6, 0, 0, 0);

        private static bool SystemSupportsUserAccountControl()
        {
            // The version is Windows' own only on Windows NT; elsewhere it is the kernel's.
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= s_vista;
        }

        public static void ElevationRequired(this Button button)
        {
            if (SystemSupportsUserAccountControl() && !NativeMethods.IsUserAnAdmin())
            {
                // Reading button.Handle creates the native window if it does not exist yet.
                // HandleRef keeps the button alive until the native call returns. A non-zero
                // lParam turns the shield on.
                NativeMethods.SendMessage(new HandleRef(button, button.Handle), NativeMethods.BCM_SETSHIELD, IntPtr.Zero, new IntPtr(-1));
            }
        }
    }
}
