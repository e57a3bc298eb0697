/*
 * Holds native declarations for hosting the MSHTML browser: window message numbers, a dialog
 * window-data offset, structures marshalled to and from native code, and two COM interfaces. A
 * host implements IDocHostUIHandler and passes it to ICustomDoc.SetUIHandler on the document,
 * after which the browser calls it for context menus, keys, host information and window.external.
 * Nothing here executes; each member only describes a native value or layout to the runtime.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Native declarations: the MSHTML interfaces through which a host takes over the browser's
    /// UI (context menu, accelerators, window.external), their structures, and window message
    /// numbers. The numbers and layouts are those of the Windows headers and must not change.
    /// </summary>
    public static class Interop
    {
        #region Window messages

        /// <summary>
        /// Activation and focus messages come first, then non-client mouse, keyboard, command, idle
        /// and client mouse messages.
        /// </summary>
        public const int WM_ACTIVATE = 0x0006;
        public const int WM_SETFOCUS = 0x0007;
        public const int WM_CONTEXTMENU = 0x007B;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_NCLBUTTONUP = 0x00A2;
        public const int WM_NCLBUTTONDBLCLK = 0x00A3;
        public const int WM_NCRBUTTONDOWN = 0x00A4;
        public const int WM_NCRBUTTONUP = 0x00A5;
        public const int WM_NCRBUTTONDBLCLK = 0x00A6;
        public const int WM_NCMBUTTONDOWN = 0x00A7;
        public const int WM_NCMBUTTONUP = 0x00A8;
        public const int WM_NCMBUTTONDBLCLK = 0x00A9;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;
        public const int WM_COMMAND = 0x0111;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_ENTERIDLE = 0x0121;
        public const int WM_MOUSEMOVE = 0x0200;
        /// <summary>
        /// The client button messages 0x0201 to 0x0209 follow the same order as the non-client ones
        /// 0x00A1 to 0x00A9: left, right, middle, each as down, up and double-click.
        /// </summary>
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_RBUTTONDBLCLK = 0x0206;
        public const int WM_MBUTTONDOWN = 0x0207;
        public const int WM_MBUTTONUP = 0x0208;
        public const int WM_MBUTTONDBLCLK = 0x0209;
        public const int WM_MOUSEWHEEL = 0x020A;
        public const int WM_XBUTTONDOWN = 0x020B;
        public const int WM_XBUTTONUP = 0x020C;
        public const int WM_XBUTTONDBLCLK = 0x020D;

        /// <summary>
        /// Offset of a dialog's procedure in its window data: after DWLP_MSGRESULT, one LRESULT.
        /// </summary>
        public static readonly int DWLP_DLGPROC = IntPtr.Size;

        #endregion

        /// <summary>
        /// Sequential layout of two 32-bit ints, as Win32 POINT expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Holds edges, not width and height: a 100 by 50 rectangle at (10, 20) has right 110 and
        /// bottom 70.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// The handle and parameter fields are IntPtr, so the layout is right in both 32-bit and
        /// 64-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public POINT pt;
        }

        /// <summary>
        /// The browser passes this to GetHostInfo for the host to fill; the two strings are
        /// marshalled as wide-string pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DOCHOSTUIINFO
        {
            public uint cbSize;
            public uint dwFlags;
            public uint dwDoubleClick;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pchHostCss;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pchHostNS;
        }

        /// <summary>
        /// Lets a host customise the browser's UI. Methods return HRESULTs: S_OK (0) when the host
        /// handled the call, S_FALSE (1) to leave the browser's default behaviour.
        /// </summary>
        [ComImport, Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDocHostUIHandler
        {
            /// <summary>
            /// Methods are declared in vtable order, and COM calls by slot, so reordering them
            /// would call the wrong method. PreserveSig returns the HRESULT as an int, which lets a
            /// method return S_FALSE instead of throwing.
            /// </summary>
            [PreserveSig]
            int ShowContextMenu(uint dwID, ref POINT ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);

            [PreserveSig]
            int GetHostInfo(ref DOCHOSTUIINFO pInfo);

            [PreserveSig]
            int ShowUI(uint dwID, [MarshalAs(UnmanagedType.IUnknown)] object pActiveObject, [MarshalAs(UnmanagedType.IUnknown)] object pCommandTarget, [MarshalAs(UnmanagedType.IUnknown)] object pFrame, [MarshalAs(UnmanagedType.IUnknown)] object pDoc);

            [PreserveSig]
            int HideUI();

            [PreserveSig]
            int UpdateUI();

            [PreserveSig]
            int EnableModeless([MarshalAs(UnmanagedType.Bool)] bool fEnable);

            [PreserveSig]
            int OnDocWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

            [PreserveSig]
            int OnFrameWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

            [PreserveSig]
            int ResizeBorder(ref RECT prcBorder, [MarshalAs(UnmanagedType.IUnknown)] object pUIWindow, [MarshalAs(UnmanagedType.Bool)] bool fFrameWindow);

            /// <summary>
            /// Returning S_OK consumes the key message; S_FALSE lets the browser process it.
            /// </summary>
            [PreserveSig]
            int TranslateAccelerator(ref MSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID);

            [PreserveSig]
            int GetOptionKeyPath([MarshalAs(UnmanagedType.LPWStr)] out string pchKey, uint dw);

            [PreserveSig]
            int GetDropTarget([MarshalAs(UnmanagedType.IUnknown)] object pDropTarget, [MarshalAs(UnmanagedType.IUnknown)] out object ppDropTarget);

            /// <summary>
            /// The object returned here is what page script sees as window.external.
            /// </summary>
            [PreserveSig]
            int GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch);

            [PreserveSig]
            int TranslateUrl(uint dwTranslate, [MarshalAs(UnmanagedType.LPWStr)] string pchURLIn, [MarshalAs(UnmanagedType.LPWStr)] out string ppchURLOut);

            [PreserveSig]
            int FilterDataObject([MarshalAs(UnmanagedType.IUnknown)] object pDO, [MarshalAs(UnmanagedType.IUnknown)] out object ppDORet);
        }

        /// <summary>
        /// Implemented by the MSHTML document: installs (or, with null, removes) a host UI handler.
        /// </summary>
        [ComImport, Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ICustomDoc
        {
            /// <summary>
            /// Without PreserveSig, a failing HRESULT from this call is raised as a COMException.
            /// </summary>
            void SetUIHandler(IDocHostUIHandler pUIHandler);
        }
    }
}
