/*
 * Hosts a WinForms WebBrowser that shows chat HTML written straight into its document instead of
 * loaded by navigation. The constructor opens about:blank, and the first Navigated event captures
 * the document, writes any HTML that SetHtml queued before then, blocks every later navigation and
 * raises DocumentInitialized. Right-clicks reach callers through ExtDocHostUIHandler as
 * RequestContextMenu with client coordinates. Left clicks on an element with a positive
 * recommendationid attribute raise TradeMakerTradeIdeaSelected. The selection members read the
 * live MSHTML selection once the document exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class BrowserWrapper : UserControl
    {
        private System.Windows.Forms.WebBrowser webBrowser;

        /// <summary>
        /// Null until the first Navigated event; SetHtml, ScrollIntoView and HasSelection check it
        /// to tell whether content can be written or read yet.
        /// </summary>
        private HtmlDocument _document;

        private ExtDocHostUIHandler _hostUIHandler;

        /// <summary>
        /// True only until the first navigation completes; once it is false webBrowser_Navigating
        /// cancels every navigation, so links inside the written HTML do not replace the page.
        /// </summary>
        private bool _allowNavigate;

        private const string AboutBlank = "about:blank";

        public BrowserWrapper()
        {
            InitializeComponent();
            
            _allowNavigate = true;
            // This about:blank load fires webBrowser_Navigated, which captures the document;
            // without it SetHtml would keep queueing.
            webBrowser.Navigate(AboutBlank);
            // With no document neither the context menu handler nor the click hook is attached, so
            // RequestContextMenu and TradeMakerTradeIdeaSelected are never raised.
            if (webBrowser.Document == null)
            {
                return;
            }
            _hostUIHandler = new ExtDocHostUIHandler(webBrowser.Document.DomDocument);
            _hostUIHandler.RequestContextMenu += hostUIHandler_RequestContextMenu;
            webBrowser.Document.Click += Document_Click;
        }

        private void Document_Click(object sender, HtmlElementEventArgs e)
        {
            if (webBrowser.Document != null)
            {                
                // Cursor.Position is in screen coordinates. PointToClient makes it relative to
                // this control, and subtracting the browser's Left and Top makes it relative to
                // the browser, as GetElementFromPoint expects; with the browser docked at 0,0 that
                // offset is zero.
                var pt1 = Cursor.Position;
                var pt2 = this.PointToClient(pt1);
                pt2.Offset(-webBrowser.Left, -webBrowser.Top);
                
                var elem = webBrowser.Document.GetElementFromPoint(pt2);
                if (elem == null)
                {
                    return;
                }
                
                // An element without the attribute gives an empty string and is ignored. A
                // non-numeric value makes Convert.ToInt32 throw, and zero or negative ids raise
                // nothing.
                var id = elem.GetAttribute("recommendationid");
                if (id.Length > 0)
                {
                    var recId = Convert.ToInt32(id);
                    if (recId > 0)
                    {
                        TradeMakerTradeIdeaSelected.SafeInvoke(this, new TradeIdeaSelectedEventArgs(recId));
                    }
                }


            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the handler so it stops calling back, and clears this control's own
                // subscribers before the base class disposes the browser.
                if (_hostUIHandler != null)
                {
                    _hostUIHandler.RequestContextMenu -= hostUIHandler_RequestContextMenu;
                    _hostUIHandler = null;
                }
                RequestContextMenu = null;
            }

            base.Dispose(disposing);
        }

        public event EventHandler<ContextMenuEventArgs> RequestContextMenu;
        public event EventHandler<TradeIdeaSelectedEventArgs> TradeMakerTradeIdeaSelected;
        public event EventHandler DocumentInitialized;

        public WebBrowser InternalBrowser { get { return webBrowser; } }

        public void ScrollIntoView(string id, bool topOfObject)
        {
            if (_document != null)
            {
                var elem = _document.All[id];
                if (elem != null)
                {
                    elem.ScrollIntoView(topOfObject);
                }
            }
        }
        
        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            
        }
        
        private void webBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Only the first completed navigation is handled; later Navigated events find the
            // document already set.
            if (_document == null)
            {
                _allowNavigate = false;
                _document = webBrowser.Document;
                if (_document != null)
                {
                    _document.Title = Text;
                    // Writes the HTML that SetHtml queued before the document existed, then
                    // empties the queue so it is written only once.
                    if (string.Empty != _queuedHtml)
                    {
                        _document.Write(_queuedHtml);
                        _queuedHtml = string.Empty;
                    }
                    OnDocumentInitialized();
                }
            }
        }

        private void OnDocumentInitialized()
        {
            DocumentInitialized.SafeInvoke(this, EventArgs.Empty);
        }
        
        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!_allowNavigate)
            {
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// Holds only the latest HTML passed to SetHtml before the document was ready; each new
        /// call overwrites the earlier one.
        /// </summary>
        private string _queuedHtml = string.Empty;
        public void SetHtml(string html)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (_document != null)
                {
                    // OpenNew(true) discards the current content, so the write replaces the page
                    // instead of appending to it.
                    _document.OpenNew(true);
                    _document.Write(html);
                }
                else
                {
                    _queuedHtml = html;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        
        public void SetZoomFactor(int zoom)
        {

        }

        private void hostUIHandler_RequestContextMenu(object sender, ContextMenuEventArgs e)
        {
            // Treats the handler's point as screen coordinates and converts it to this control's
            // client coordinates before passing it on.
            RequestContextMenu.SafeInvoke(this, new ContextMenuEventArgs(this.PointToClient(e.Location)));
        }
        
        public bool HasSelection
        {
            get
            {
                // Nothing is selected before the document is initialized (a browser without an
                // engine never gets one), so the context menu still opens.
                if (_document == null) return false;
                string type = ((mshtml.IHTMLDocument2)_document.DomDocument).selection.type;
                return type != "None";
            }
        }
        
        public string Selection
        {
            get
            {
                if (HasSelection)
                {
                    mshtml.IHTMLTxtRange textRange = (mshtml.IHTMLTxtRange) ((mshtml.IHTMLDocument2) _document.DomDocument).selection.createRange();
                    return textRange.text;
                }
                return string.Empty;
            }
        }
        
        public void CopySelectionToClipboard()
        {            
            if (Selection != null)
            {
                Clipboard.SetDataObject(Selection, true);
            }
            else
            {
                ClientStation.Log.Error("BrowserWrapper.CopySelectionToClipboard() - attempt to copy null to clipboard.");
            }
        }

        public class ContextMenuEventArgs : EventArgs
        {
            private readonly Point _location;

            public ContextMenuEventArgs(Point p)
            {
                _location = p;
            }

            public Point Location
            {
                get { return _location; }
            }
        }
        
        public class TradeIdeaSelectedEventArgs : EventArgs
        {
            private readonly int _id;

            public TradeIdeaSelectedEventArgs(int id)
            {
                _id = id;
            }

            public int Id { get { return _id; } }
        }

        /// <summary>
        /// Substitutes the context menu handling of DocHostUIHandler and invokes its own event.
        /// </summary>
        private class ExtDocHostUIHandler : DocHostUIHandler
        {
            public event EventHandler<ContextMenuEventArgs> RequestContextMenu;

            public ExtDocHostUIHandler(object browserDocument)
                : base(browserDocument)
            {
            }

            public override int ShowContextMenu(uint dwID, ref Interop.POINT ppt, object pcmdtReserved, object pdispReserved)
            {
                RequestContextMenu.SafeInvoke(this, new ContextMenuEventArgs(new Point(ppt.x, ppt.y)));
                // Returning S_OK tells the browser that the host handled the menu, so the browser
                // shows none of its own.
                return 0; //S_OK
            }
        }
        
        /// <summary>
        /// Turns off the browser's built-in context menu and wires the navigation events that do
        /// the one-time document capture and the navigation blocking.
        /// </summary>
        private void InitializeComponent()
        {
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(264, 184);
            this.webBrowser.TabIndex = 1;
            this.webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser_Navigated);
            this.webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
            this.webBrowser.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser_NewWindow);

            this.Controls.Add(this.webBrowser);
            this.Name = "BrowserWrapper";
            this.Size = new System.Drawing.Size(264, 184);
            this.ResumeLayout(false);
        }
    }
}
