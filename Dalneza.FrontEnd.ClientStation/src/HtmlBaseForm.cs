using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Base of the dialogs that show an HTML page built in code (order approval, disclaimers):
    /// a browser filling <see cref="panelBrowser"/>, above the buttons the derived form adds.
    /// </summary>
    public class HtmlBaseForm : Form
    {
        private const string AboutBlank = "about:blank";
        private string _pendingHtml;

        /// <summary>
        /// Parent panel for the WebBrowser
        /// </summary>
        protected Panel panelBrowser;

        /// <summary>
        /// Shows the HTML
        /// </summary>
        protected WebBrowser webBrowser;

        public HtmlBaseForm()
        {
            panelBrowser = new Panel { Name = "panelBrowser", Dock = DockStyle.Fill };
            webBrowser = new WebBrowser { Name = "webBrowser", Dock = DockStyle.Fill, AllowWebBrowserDrop = false, MinimumSize = new System.Drawing.Size(20, 20) };
            webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;
            panelBrowser.Controls.Add(webBrowser);
            Controls.Add(panelBrowser);
        }

        /// <summary>
        /// Handles the browser's UI (context menu, window.external) once a document is loaded.
        /// </summary>
        protected DocHostUIHandler UIHandler { get; set; }

        /// <summary>
        /// Shows <paramref name="html"/> in the browser; before the browser has a document the HTML is
        /// kept and shown when the blank page has loaded.
        /// </summary>
        protected void ShowHtml(string html)
        {
            DocumentDisplayed = true;
            if (webBrowser.Document == null)
            {
                _pendingHtml = html;
                webBrowser.Navigate(AboutBlank);
                return;
            }

            _pendingHtml = null;
            webBrowser.Document.OpenNew(true);
            webBrowser.Document.Write(html);
        }

        /// <summary>
        /// True once ShowHtml handed its HTML to the browser.
        /// </summary>
        protected bool DocumentDisplayed { get; private set; }

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (webBrowser.Document == null)
                return;

            if (UIHandler != null)
                UIHandler.HandleDocument(webBrowser.Document.DomDocument);

            if (_pendingHtml != null)
                ShowHtml(_pendingHtml);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && UIHandler != null && !webBrowser.IsDisposed && webBrowser.Document != null)
                UIHandler.StopHandlingDocument(webBrowser.Document.DomDocument);
            base.Dispose(disposing);
        }
    }
}
