using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// WebBrowser that also raises the browser's NavigateError and NewWindow3 events, gives access
    /// to the browser's Application object and RegisterAsBrowser flag, and can set the optical
    /// zoom.
    /// </summary>
    public class WebBrowserEx : WebBrowser
    {
        private const int InternetOptionEndBrowserSession = 42;

        private AxHost.ConnectionPointCookie _cookie;
        private bool _registerAsBrowser;

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        public event WebBrowserNewWindow3EventHandler NewWindow3;

        /// <summary>
        /// The browser's automation object, handed to a new window request so the page opens in
        /// another WebBrowserEx.
        /// </summary>
        [Browsable(false)]
        public object Application
        {
            get { return Browser == null ? null : Browser.Application; }
        }

        /// <summary>
        /// Whether the browser takes part in window name resolution (targets of window.open). Kept
        /// until the browser exists.
        /// </summary>
        [DefaultValue(false)]
        public bool RegisterAsBrowser
        {
            get { return _registerAsBrowser; }
            set
            {
                _registerAsBrowser = value;
                if (Browser != null)
                {
                    Browser.RegisterAsBrowser = value;
                }
            }
        }

        private IWebBrowser2 Browser
        {
            get
            {
                try
                {
                    return ActiveXInstance as IWebBrowser2;
                }
                catch (NotSupportedException)
                {
                    // Mono's WebBrowser is no ActiveX control: there is no IWebBrowser2 to reach.
                    return null;
                }
            }
        }

        /// <summary>
        /// Zooms the page to the given percentage (100 is the original size).
        /// </summary>
        public void SetZoomFactor(int percent)
        {
            if (Browser == null)
            {
                return;
            }
            object zoom = percent;
            object unused = null;
            Browser.ExecWB(OLECMDID.OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref zoom, ref unused);
        }

        /// <summary>
        /// Ends the browser session of this process, dropping its session cookies.
        /// </summary>
        public static void EndSession()
        {
            InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
        }

        protected override void AttachInterfaces(object nativeActiveXObject)
        {
            base.AttachInterfaces(nativeActiveXObject);
            Browser.RegisterAsBrowser = _registerAsBrowser;
        }

        protected override void CreateSink()
        {
            base.CreateSink();
            _cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, new BrowserEvents(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (_cookie != null)
            {
                _cookie.Disconnect();
                _cookie = null;
            }
            base.DetachSink();
        }

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            WebBrowserNavigateErrorEventHandler handler = NavigateError;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnNewWindow3(WebBrowserNewWindow3EventArgs e)
        {
            WebBrowserNewWindow3EventHandler handler = NewWindow3;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// The browser's event interface; only the events this control raises are declared.
        /// </summary>
        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
        private interface DWebBrowserEvents2
        {
            [DispId(271)]
            void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object url, [In] ref object frame, [In] ref object statusCode, [In, Out] ref bool cancel);

            [DispId(273)]
            void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel, [In] uint dwFlags, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrlContext, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);
        }

        [ClassInterface(ClassInterfaceType.None)]
        private class BrowserEvents : DWebBrowserEvents2
        {
            private readonly WebBrowserEx _browser;

            public BrowserEvents(WebBrowserEx browser)
            {
                _browser = browser;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                WebBrowserNavigateErrorEventArgs args = new WebBrowserNavigateErrorEventArgs(
                    url as string, frame as string, statusCode == null ? 0 : Convert.ToInt32(statusCode), cancel);
                _browser.OnNavigateError(args);
                cancel = args.Cancel;
            }

            public void NewWindow3(ref object ppDisp, ref bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
            {
                Uri urlContext;
                Uri url;
                Uri.TryCreate(bstrUrlContext, UriKind.RelativeOrAbsolute, out urlContext);
                Uri.TryCreate(bstrUrl, UriKind.RelativeOrAbsolute, out url);
                WebBrowserNewWindow3EventArgs args = new WebBrowserNewWindow3EventArgs(ppDisp, cancel, (int)dwFlags, urlContext, url);
                _browser.OnNewWindow3(args);
                ppDisp = args.PpDisp;
                cancel = args.Cancel;
            }
        }
    }
}
