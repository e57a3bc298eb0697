/*
 * Hosts an embedded web browser in a dialog form that subclasses extend through protected virtual
 * On* hooks, which the private browser, info bar and shell event handlers forward to. Navigate
 * records the request in one shared NavigateParameters object and clears the error flag. A
 * navigation error sets that flag, shows a message in the top panel and logs it, and a later
 * WorkstationMemoryModeChange notification from the shell replays the recorded request. Popup
 * windows are routed to a hidden instance of this form, which hands its first http navigation to
 * the system shell and then closes itself. Sizing helpers scale a 96-dpi size, or the document's
 * scroll size, and grow or shrink the form by the difference.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    public class WebBrowserBaseForm : Form
    {
        /// <summary>
        /// Holds the arguments of the most recent Navigate call so OnShellNotification can resend
        /// the same request after an error. There is one instance for the life of the form, and
        /// each Navigate overwrites all four fields.
        /// </summary>
        private readonly NavigateParameters _navigateParameters = new NavigateParameters();
        private class NavigateParameters
        {
            public string Url { get; set; }
            public byte[] PostData { get; set; }

            public string TargetFrameName { get; set; }
            public string AdditionalHeaders { get; set; }

            /// <summary>
            /// Only the URL is checked, so a request with a URL and null post data, frame and
            /// headers, as the one-argument Navigate stores, still counts as replayable. Before any
            /// Navigate call Url is null, so nothing is replayed.
            /// </summary>
            public bool AreValid
            {
                get { 
                    return !string.IsNullOrEmpty(Url);
                }
            }
        }

        /// <summary>
        /// Compared in OnNavigateError, so errors while loading this URL are left to the browser
        /// and change no state here.
        /// </summary>
        protected const string AboutBlank = "about:blank";
        private const string Http = "http";
        /// <summary>
        /// Set by OnNavigateError and cleared at the start of each Navigate, so a replay happens
        /// only when the latest navigation reported an error.
        /// </summary>
        bool _navigateErrorOccured;

        #region Constructors

        protected WebBrowserBaseForm()
        {
            InitializeComponent();
            // With the control's own shortcuts off, editing keys are handled in PreviewKeyDown,
            // where HandleEdit runs them as document commands.
            WebBrowser.WebBrowserShortcutsEnabled = false;
        }

        /// <summary>
        /// Both arguments are required here, whereas the parameterless constructor leaves Shell and
        /// Log null. Subscribing to Shell.Notification is what lets OnShellNotification retry
        /// failed pages.
        /// </summary>
        protected WebBrowserBaseForm(IShell shell, ILog log) :
            this()
        {
            if (shell == null)
                throw new ArgumentNullException("shell");
            if (log == null) 
                throw new ArgumentNullException("log");

            Log = log;
            Shell = shell;
            Shell.Notification += Shell_Notification;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (webBrowser != null)
                {
                    // Stopping before disposing halts any load still running. Exceptions that
                    // Util.IsCriticalException does not flag are logged as a warning, so the rest
                    // of Dispose still runs.
                    try
                    {
                        StopNavigate();
                        webBrowser.Dispose();
                        webBrowser = null;
                    }
                    catch (Exception e)
                    {
                        if (Util.IsCriticalException(e))
                            throw;
                        ClientStation.Log.Warn("WebBrowserBaseForm.Dispose() - WebBrowser failed to stop", e);
                    }
                }

                if (Shell != null)
                {
                    // Removing the handler drops the shell's reference to this form, so the shell
                    // no longer calls OnShellNotification on a disposed form.
                    Shell.Notification -= Shell_Notification;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        
        #region Properties

        /// <summary>
        /// Set only by the two-argument constructor, so it is null on a form built with the
        /// parameterless one.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected IShell Shell { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ILog Log { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected Panel TopPanel
        {
            get { return pnlTtop; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected Panel MainPanel
        {
            get { return pnlMain; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected InfoBar InfoBar
        {
            get { return infoBar; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected WebBrowserEx WebBrowser
        {
            get { return webBrowser; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private bool ExternalBrowser { get; set; }
        #endregion

        protected void Navigate(string urlString)
        {
            // let OnShellNotification() know that we started navigation from the beginning
            _navigateParameters.Url        = urlString;
            _navigateParameters.PostData           = null;
            _navigateParameters.TargetFrameName    = null;
            _navigateParameters.AdditionalHeaders  = null;

            // The wait cursor set here is restored to the default in OnDocumentCompleted or
            // OnNavigateError.
            Cursor.Current = Cursors.WaitCursor;
            _navigateErrorOccured = false;
            webBrowser.Navigate(_navigateParameters.Url);
        }

        protected void Navigate(string urlString, string targetFrameName, byte[] postData, string additionalHeaders)
        {
            // The full request, including post data and headers, is stored so a replay from
            // OnShellNotification resends the same post to the same frame.
            _navigateParameters.Url                = urlString;
            _navigateParameters.PostData           = postData;
            _navigateParameters.TargetFrameName    = targetFrameName;
            _navigateParameters.AdditionalHeaders  = additionalHeaders;

            Cursor.Current = Cursors.WaitCursor;
            _navigateErrorOccured = false;
            webBrowser.Navigate(_navigateParameters.Url, _navigateParameters.TargetFrameName, 
                _navigateParameters.PostData, _navigateParameters.AdditionalHeaders);
        }

        protected void StopNavigate()
        {
            webBrowser.Stop();
        }

        private void ShowMessage(string message, StatusIcon icon)
        {
            SuspendLayout();
            try
            {
                // The icon list is assigned once, on the first message, and never in design mode,
                // so the designer does not touch ClientStation.Resources.
                if (infoBar.ImageList == null && !DesignMode)
                {
                    infoBar.ImageList = ClientStation.Resources.Icons;
                }

                // The form grows by the top panel's height so the browser area keeps its size.
                // HideMessage subtracts the same height, so the two calls must stay paired.
                Height += pnlTtop.Height;
                TopPanel.Visible = true;
                infoBar.ImageIndex = ClientStation.Resources.GetIconIndex(icon);
                infoBar.Text = message;
                infoBar.Show();
            }
            finally
            {
                ResumeLayout();
            }
        }

        private void HideMessage()
        {
            SuspendLayout();
            try
            {
                Height -= pnlTtop.Height;
                TopPanel.Visible = false;
                infoBar.Hide();
            }
            finally
            {
                ResumeLayout();
            }
        }

        protected Size GetDocumentSize()
        {
            HtmlDocument doc = WebBrowser.Document;
            // Returns the body's scroll size only when both sides are positive. With no document,
            // no body, or a zero or negative side, Size.Empty is returned.
            if (doc != null && doc.Body != null && !doc.Body.ScrollRectangle.Size.IsEmpty && doc.Body.ScrollRectangle.Size.Width > 0 && doc.Body.ScrollRectangle.Size.Height > 0 )
                return doc.Body.ScrollRectangle.Size;
            return Size.Empty;
        }

        protected void SetSize(int width, int height)
        {
            // Zoom and size use the same 96-dpi factor, so page content and window are scaled
            // alike.
            SetDefaultZoomFactor();

            Size webBrowserCurrentSize = WebBrowser.Size;
            Size suggestedBrowserSize = new Size(width, height);
            
            // A width or height of zero or less means the document's own size is used, for example
            // SetSize(0, 0) after the page has loaded.
            if (width <= 0 || height <= 0)
            {
                suggestedBrowserSize = GetDocumentSize();
            }

            // document or user defined size is in 96-dpi mode
            double scaleFactorUsed = UIHelper.Get96DpiScaleFactor(WebBrowser).Width;
            // The horizontal factor is used for both sides. At 1.5, a 400 by 300 request becomes
            // 600 by 450.
            suggestedBrowserSize.Height = (int) (suggestedBrowserSize.Height * scaleFactorUsed);
            suggestedBrowserSize.Width = (int) (suggestedBrowserSize.Width * scaleFactorUsed);

            // Continuing the example, if the browser is now 580 by 420, the difference is 20 by 30
            // and the form's Size grows by that much. A difference of 0 by 0 leaves the form as it
            // is.
            Size extraSizeNeeded = suggestedBrowserSize - webBrowserCurrentSize;

            if (!extraSizeNeeded.IsEmpty)
                Size += extraSizeNeeded;
        }

        private void SetDefaultZoomFactor()
        {
            double scaleFactorUsed = UIHelper.Get96DpiScaleFactor(WebBrowser).Width;
            // The factor is applied once, so at 1.25 the zoom is 125 percent and at 1.5 it is 150
            // percent; the cast truncates the fraction.
            WebBrowser.SetZoomFactor((int)(scaleFactorUsed * 100));
        }

        /// <summary>
        /// Launch a new process with its UseShellExecute property set to true. 
        /// This way Windows will use its knowledge of "file extentions" to laucch the right external application.
        /// </summary>
        /// <param name="url"></param>
        private void LaunchExternalBrowser(string url)
        {
            var startInfo = new ProcessStartInfo { UseShellExecute = true, FileName = url };
            var process = new Process { StartInfo = startInfo };
            process.Start();
        }

        private void HandleNewWindow3(WebBrowserNewWindow3EventArgs e)
        {
            // The popup gets a new hidden instance of this form that shares the same shell and
            // log. In webBrowser_Navigating, ExternalBrowser makes it pass its first http URL to
            // LaunchExternalBrowser and then close.
            var form = new WebBrowserBaseForm(Shell, Log)
                           {
                               ExternalBrowser = true, // tell the browser to launch external application to process the URL
                               Visible = false
                           };

            var h = form.Handle; // make sure, the form gets a handle created
            // Assigning the hidden browser's Application to PpDisp makes the popup's navigation
            // run in that browser. Clearing Cancel lets the popup proceed.
            e.PpDisp = form.WebBrowser.Application;
            form.WebBrowser.RegisterAsBrowser = true;
            e.Cancel = false;
        }

        /// <summary>
        /// Modifiers is compared as a whole value. So Control+Shift+C matches neither the Control
        /// case nor the Shift case and falls to default, where only Delete acts. Keys that are not
        /// listed do nothing here.
        /// </summary>
        private void HandleEdit(PreviewKeyDownEventArgs e)
        {
            if (WebBrowser.Document == null)
            {
                return;
            }

            // Select Shortcuts
            // Cut     -> shift-delete, control-x
            // Copy    -> control-insert, control-c
            // Paste   -> shift-insert, control-v
            // Delete  -> delete

            switch (e.Modifiers)
            {
                case Keys.Control:
                    switch (e.KeyCode)
                    {
                        case Keys.Insert: // fall-through
                        case Keys.C:
                            WebBrowser.Document.ExecCommand("Copy", false, null);
                            break;
                        case Keys.V:
                            WebBrowser.Document.ExecCommand("Paste", false, null);
                            break;
                        case Keys.X:
                            WebBrowser.Document.ExecCommand("Cut", false, null);
                            break;
                        case Keys.A:
                            WebBrowser.Document.ExecCommand("SelectAll", false, null);
                            break;
                    }
                    break;
                case Keys.Shift:
                    switch (e.KeyCode)
                    {
                        case Keys.Insert:
                            WebBrowser.Document.ExecCommand("Paste", false, null);
                            break;
                        case Keys.Delete:
                            WebBrowser.Document.ExecCommand("Cut", false, null);
                            break;
                    }
                    break;
                default:
                    switch (e.KeyCode)
                    {
                        case Keys.Delete:
                            WebBrowser.Document.ExecCommand("Delete", false, null);
                            break;
                    }
                    break;
            }
        }

        // for popup browser only
        private void HandleClose(PreviewKeyDownEventArgs e)
        {
            // Forms without a control box are not closed from the keyboard here.
            if (!ControlBox)
            {
                return;
            }

            switch (e.Modifiers)
            {
                case Keys.Alt:
                    if (Keys.F4 == e.KeyCode)
                    {
                        DialogResult = DialogResult.Cancel;
                        Close();
                    }
                    break;

                // Any modifier state other than Alt alone lands here, so Escape closes the form
                // whether or not Shift or Control is held.
                default:
                    switch (e.KeyCode)
                    {
                        case Keys.Escape:
                            DialogResult = DialogResult.Cancel;
                            Close();
                            break;
                    }
                    break;
            }
        }

        #region OnEvent()

        protected virtual void OnWebBrowserPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // Editing runs before closing, and both see the same key. An override that skips the
            // base call loses the edit shortcuts and the Escape and Alt+F4 closing.
            HandleEdit(e);
            HandleClose(e);
        }

        protected virtual void OnShellNotification(NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.WorkstationMemoryModeChange:
                    // Replays with all four stored arguments only if the error flag is set and a
                    // URL is stored. The flag stays set, so each further
                    // WorkstationMemoryModeChange retries again until a Navigate call clears it.
                    if (_navigateErrorOccured && _navigateParameters.AreValid)
                    {
                        // let's try again, maybe this time we will succeed
                        webBrowser.Navigate(_navigateParameters.Url, _navigateParameters.TargetFrameName, 
                            _navigateParameters.PostData, _navigateParameters.AdditionalHeaders);
                    }
                    break;

                default:
                    break;
            }
        }

        protected virtual void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
        }

        /// <summary>
        /// Restores the cursor set by Navigate, so overrides should call the base to keep that
        /// behaviour.
        /// </summary>
        protected virtual void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        protected virtual void OnProgressChanged(WebBrowserProgressChangedEventArgs e)
        {
            // Progress with a positive maximum and a non-negative current value is reported to the
            // shell. It sends SetWindowTitle once ReadyState is Complete and SetWindowPercent
            // before that, both carrying the form's Text.
            if (e.MaximumProgress > 0 && e.CurrentProgress >= 0)
            {
                if (webBrowser.ReadyState == WebBrowserReadyState.Complete)
                {
                    Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.SetWindowTitle, Text));
                }
                else
                {
                    Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.SetWindowPercent, Text));
                }
            }
        }

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            // to reload about-blank after retrieval error we stop it here first.
            if (e.Url == AboutBlank)
                return;

            // Cancelling stops the error from going on to the browser. The cursor and flag are set
            // before the status switch, so even a 200 status counts as an error for retries.
            e.Cancel = true;
            Cursor.Current = Cursors.Default;
            _navigateErrorOccured = true;
            switch (e.StatusCode)
            {
                // Status 200 ends here with no message and no log entry.
                case 200:
                    return;

                // For example, 404 shows the page-not-found text, while 500 or any other code
                // shows the generic page error. Both then reach the log line.
                case 404:
                    ShowMessage(ClientStation.Strings.BrowserPage404Error, StatusIcon.Error);
                    break;
                    
                default:
                    ShowMessage(ClientStation.Strings.BrowserPageError, StatusIcon.Error);
                    break;
            }

            Log.WarnFormat("Failed to retrieve a web page {0}. Error={1} {2}", e.Url, e.StatusCode, e.StatusCodeText);
        }
        #endregion

        #region WebBrowser events

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            OnDocumentCompleted(e);
        }

        private void webBrowser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            OnProgressChanged(e);
        }

        private void webBrowser_NewWindow3(object sender, WebBrowserNewWindow3EventArgs e)
        {
            HandleNewWindow3(e);
        }

        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // do nothing for non http: protocols
            if (!e.Url.Scheme.StartsWith(Http))
            {
                return;
            }

            // Only http and https get this far, since StartsWith matches both. about:blank and
            // other schemes never reach OnNavigating.
            if (ExternalBrowser)
            {
                // The flag is cleared first so only the first http navigation is handed off. Close
                // is queued with BeginInvoke, so the form closes after this Navigating handler
                // returns instead of during it.
                ExternalBrowser = false;
                LaunchExternalBrowser(e.Url.ToString());
                BeginInvoke(new MethodInvoker(Close));
            }
            else
            {
                OnNavigating(e);
            }
        }

        private void webBrowser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            OnNavigateError(e);
        }

        #endregion

        #region Subscribers of other events

        private void webBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            OnWebBrowserPreviewKeyDown(e);
        }

        private void infoBar_MessageConfirmed(object sender, EventArgs e)
        {
            // In this form, the info bar's confirmation is the only path that hides the message
            // and shrinks the form back.
            HideMessage();
        }

        private void Shell_Notification(object sender, NotifyEventArgs e)
        {
            OnShellNotification(e);
        }
        #endregion

        #region Designer stuff
        private System.ComponentModel.IContainer components;
        private Dalneza.FrontEnd.ClientStation.Controls.InfoBar infoBar;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlTtop;
        private Dalneza.FrontEnd.ClientStation.Controls.WebBrowserEx webBrowser;

        /// <summary>
        /// Wires the browser and info bar events to the private handlers above, which forward to
        /// the virtual hooks. Layout of the panels and the form comes from the resource file
        /// through ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserBaseForm));
            pnlMain = new System.Windows.Forms.Panel();
            webBrowser = new Dalneza.FrontEnd.ClientStation.Controls.WebBrowserEx();
            pnlTtop = new System.Windows.Forms.Panel();
            infoBar = new Dalneza.FrontEnd.ClientStation.Controls.InfoBar();
            pnlMain.SuspendLayout();
            pnlTtop.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Controls.Add(webBrowser);
            resources.ApplyResources(pnlMain, "pnlMain");
            pnlMain.Name = "pnlMain";
            // 
            // webBrowser
            // 
            webBrowser.AllowWebBrowserDrop = false;
            resources.ApplyResources(webBrowser, "webBrowser");
            webBrowser.Name = "webBrowser";
            webBrowser.RegisterAsBrowser = false;
            webBrowser.NavigateError += new Dalneza.FrontEnd.ClientStation.Controls.WebBrowserNavigateErrorEventHandler(webBrowser_NavigateError);
            webBrowser.NewWindow3 += new Dalneza.FrontEnd.ClientStation.Controls.WebBrowserNewWindow3EventHandler(webBrowser_NewWindow3);
            webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
            webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(webBrowser_Navigating);
            webBrowser.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(webBrowser_ProgressChanged);
            webBrowser.PreviewKeyDown += new PreviewKeyDownEventHandler(webBrowser_PreviewKeyDown);
            // 
            // pnlTtop
            // 
            pnlTtop.Controls.Add(infoBar);
            resources.ApplyResources(pnlTtop, "topPanel");
            pnlTtop.Name = "topPanel";
            // 
            // infoBar
            // 
            resources.ApplyResources(infoBar, "infoBar");
            infoBar.Name = "infoBar";
            infoBar.MessageConfirmed += new System.EventHandler(infoBar_MessageConfirmed);
            // 
            // WebBrowserBaseForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pnlMain);
            Controls.Add(pnlTtop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WebBrowserBaseForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            pnlMain.ResumeLayout(false);
            pnlTtop.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
