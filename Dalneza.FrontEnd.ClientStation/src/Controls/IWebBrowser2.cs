using global::System;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Reflection;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Security;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [ComImport, SuppressUnmanagedCodeSecurity, DefaultMember("Name"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    public interface IWebBrowser2
    {
        //  IWebBrowser members 

        // Navigates to the previous item in the history list.
        [DispId(100), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GoBack();

        // Navigates to the next item in the history list.
        [DispId(101), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GoForward();

        // Navigates to the default Home page.
        [DispId(102), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GoHome();

        // Navigates to the current default Search page.
        [DispId(103), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GoSearch();

        // Navigates to a resource identified by a URL.
        [DispId(104), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Navigate([In, MarshalAs(UnmanagedType.BStr)] string url, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object flags, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object targetFrameName, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object postData, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object headers);

        // Reloads the current page.
        [DispId(-550), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Refresh();

        // Reloads the current page using the specified refresh method.
        [DispId(105), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Refresh2([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object level);

        // Cancels any pending navigation and stops any dynamic page elements, such as background sounds and animations.
        [DispId(106), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop();

        // Retrieves the Application object of the object specified.
        [DispId(200)]
        object Application { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(200), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Indicates the object's parent object.
        [DispId(0xc9)]
        object Parent { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0xc9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Indicates the hosting object of the specified application.
        [DispId(0xca)]
        object Container { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0xca), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Contains the HTML document object associated with the object if the associated document actually contains HTML.
        [DispId(0xcb)]
        object Document { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0xcb), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Indicates whether the Internet Explorer application object is at the top level. Read-only.
        [DispId(0xcc)]
        bool TopLevelContainer { [DispId(0xcc), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Indicates the type of the object (read-only). 
        [DispId(0xcd)]
        string Type { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0xcd), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Sets or retrieves the left coordinate of the object relative to the whole document.
        [DispId(0xce)]
        int Left { [DispId(0xce), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0xce), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves the top coordinate of the object relative to the whole document.
        [DispId(0xcf)]
        int Top { [DispId(0xcf), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0xcf), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves the width of the object.
        [DispId(0xd0)]
        int Width { [DispId(0xd0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0xd0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves the height of the object.
        [DispId(0xd1)]
        int Height { [DispId(0xd1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0xd1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Retrieves the short (frame) name of the resource displayed in the object. (read-only) 
        [DispId(210)]
        string LocationName { [return: MarshalAs(UnmanagedType.BStr)] [DispId(210), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Retrieves the full URL of the resource displayed in the object. (read-only) 
        [DispId(0xd3)]
        string LocationURL { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0xd3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Indicates whether the document is still loading.
        [DispId(0xd4)]
        bool Busy { [DispId(0xd4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        //  IWebBrowserApp members 

        // Closes Microsoft Internet Explorer.
        [DispId(300), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Quit();

        // Translates the specified width and height based on the client-to-window ratio of the particular HTML component. 
        [DispId(0x12d), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClientToWindow([In, Out] ref int pcx, [In, Out] ref int pcy);

        // Allows the host application to store a specified value in a specified IWebBrowser2 property name.
        [DispId(0x12e), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PutProperty([In, MarshalAs(UnmanagedType.BStr)] string property, [In, MarshalAs(UnmanagedType.Struct)] object vtValue);

        // Allows the host application to retrieve a specified value associated with a specified IWebBrowser2 property name.
        [DispId(0x12f), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetProperty([In, MarshalAs(UnmanagedType.BStr)] string property);

        // Retrieves the name of the object.
        [DispId(0)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Retrieves the instance handle of the parent window.
        [DispId(-515)]
        int HWND { [DispId(-515), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Retrieves the fully qualified name of the executable program associated with the object.
        [DispId(400)]
        string FullName { [return: MarshalAs(UnmanagedType.BStr)] [DispId(400), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Retrieves the complete path to the executable program associated with the object, excluding the name of the executable itself.
        [DispId(0x191)]
        string Path { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x191), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Sets or retrieves whether the object is visible.
        [DispId(0x192)]
        bool Visible { [DispId(0x192), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x192), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves whether the status bar is visible.
        [DispId(0x193)]
        bool StatusBar { [DispId(0x193), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x193), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves the text in the status bar.
        [DispId(0x194)]
        string StatusText { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x194), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x194), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        // Sets or retrieves whether the toolbar is visible.
        [DispId(0x195)]
        int ToolBar { [DispId(0x195), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x195), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves whether the menu bar is visible.
        [DispId(0x196)]
        bool MenuBar { [DispId(0x196), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x196), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves whether the object is in full-screen mode. 
        [DispId(0x197)]
        bool FullScreen { [DispId(0x197), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x197), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Navigates to a resource identified by a URL or to a Microsoft Pluggable Protocol moniker.
        [DispId(500), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Navigate2([In, MarshalAs(UnmanagedType.Struct)]  ref object url, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object flags, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object targetFrameName, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object postData, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object headers);

        // Retrieves the status of an OLECMDID value.
        [DispId(0x1f5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        OLECMDF QueryStatusWB([In] OLECMDID cmdID);

        // Executes a command.
        [DispId(0x1f6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ExecWB([In] OLECMDID cmdID, [In] OLECMDEXECOPT cmdexecopt, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvaIn, [In, Out, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvaOut);

        // Displays a browser bar or clears all browser bars.
        [DispId(0x1f7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShowBrowserBar([In, MarshalAs(UnmanagedType.Struct)] ref object pvaClsid, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvarShow, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvarSize);

        // Indicates the current readiness state of the object. (read-only)
        [DispId(-525)]
        tagREADYSTATE ReadyState { [TypeLibFunc(TypeLibFuncFlags.FBindable), DispId(-525), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        // Sets or retrieves a value that indicates whether the document is read offline.
        [DispId(550)]
        bool Offline { [DispId(550), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(550), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves a value that indicates whether the document is suppressed for showing dialog boxes.
        [DispId(0x227)]
        bool Silent { [DispId(0x227), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x227), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves a value that indicates whether the document is registered as a browser.
        [DispId(0x228)]
        bool RegisterAsBrowser { [DispId(0x228), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x228), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves a value that indicates whether the document is registered as a drop target.
        [DispId(0x229)]
        bool RegisterAsDropTarget { [DispId(0x229), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x229), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves a value that indicates whether the browser is in theater mode.
        [DispId(0x22a)]
        bool TheaterMode { [DispId(0x22a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x22a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves a value that indicates whether the address bar is visible.
        [DispId(0x22b)]
        bool AddressBar { [DispId(0x22b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x22b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }

        // Sets or retrieves a value that indicates whether the Microsoft Internet Explorer window is resizable. 
        [DispId(0x22c)]
        bool Resizable { [DispId(0x22c), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(0x22c), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }
    }
}
