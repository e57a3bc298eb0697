/*
 * Carries the data of a browser new-window request (a dispatch object, flags, a context URL and a
 * target URL) to handlers, with every value settable, including Cancel.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class WebBrowserNewWindow3EventArgs : EventArgs
    {
        public WebBrowserNewWindow3EventArgs(object ppDisp, bool cancel, int flags, Uri urlContext, Uri url)
        {
            PpDisp = ppDisp;
            Cancel = cancel;
            Flags = flags;
            UrlContext = urlContext;
            Url = url;
        }

        public object PpDisp { get; set; }
        public bool Cancel { get; set; }
        public int Flags { get; set; }
        public Uri UrlContext { get; set; }
        public Uri Url { get; set; }
    }
}
