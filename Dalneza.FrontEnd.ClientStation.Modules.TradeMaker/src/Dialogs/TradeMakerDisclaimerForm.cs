/*
 * Shows a disclaimer as HTML in an embedded browser and returns OK only once the user's acceptance
 * has been recorded through the shell. OnLoad hooks the browser's Navigating event before
 * ShowHtml, so the disclaimer's own page load passes through the handler while any link the user
 * clicks is cancelled and opened outside the form. Accept calls Confirm, which needs the document
 * to be displayed and then logs the view on the shell's connection and stores the accepted flag
 * for the session's user. Cancel, closing the form or a failed Confirm all end with
 * DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    public class TradeMakerDisclaimerForm : HtmlBaseForm
    {
        /// <summary>
        /// Supplies the connection, settings and session info that Confirm uses. It is set once in
        /// the constructor.
        /// </summary>
        private readonly IShell _shell;

        public TradeMakerDisclaimerForm(IShell shell)
        {
            InitializeComponent();

            _shell = shell;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The application icon lookup is skipped when the form is hosted in the Windows Forms
            // designer.
            if (!DesignMode)
            {
                Icon = ClientStation.Resources.GetApplicationIcon();
            }

            // Redirect the links in the disclaimer to the local web browser, instead of using the embedded web browser control.
            webBrowser.Navigating += webBrowser_Navigating;

            // The handler is attached just above, before ShowHtml, so the initial load into
            // about:blank reaches it and is let through.
            string html = ClientStation.Resources.GetString("TradeMaker_Disclaimer");
            ShowHtml(html);
        }

        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // The disclaimer's own page (about:blank, which ShowHtml writes it into) loads. Every
            // other navigation inside the embedded browser is cancelled, so the disclaimer stays
            // on screen. Only schemes starting with "http" (which covers https) go to the shell;
            // other links are dropped.
            if (e.Url.AbsoluteUri == "about:blank")
                return;
            e.Cancel = true;

            if (e.Url.Scheme.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                string url = e.Url.AbsoluteUri;
                // With UseShellExecute set to true, the operating system opens the URL with its
                // default handler for that scheme.
                Process.Start(new ProcessStartInfo() { FileName = url, UseShellExecute = true });
            }
        }

        private void buttonAccept_Click(object sender, EventArgs e)
        {
            // Confirm returns false either when the document was never displayed or when recording
            // the acceptance threw a non-critical exception.
            if (Confirm())
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                // Closing the disclaimer form when the accept click fails will cause this to appear again when the user logs in again.
                DialogResult = DialogResult.Cancel;
            }

            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonPrint_Click(object sender, EventArgs e)
        {
            // This prints the disclaimer as it is currently loaded in the embedded browser.
            webBrowser.ShowPrintDialog();
        }

        /// <summary>
        /// Returns true only if the document is displayed and both the server log call and the
        /// per-user setting save finish without throwing. They run in that order, so a failure in
        /// the log call means the setting is never saved. Critical exceptions are rethrown, while
        /// any other exception is logged as a warning and the method returns false.
        /// </summary>
        protected bool Confirm()
        {
            if (DocumentDisplayed)
            {
                try
                {
                    ClientStation.Log.Debug("Disclaimer for TradeMaker Accepted.");
                    _shell.Connection.LogClientMessageResponse(ClientMessageType.TradeMaker, ClientMessageAction.View, 0, null);
                    _shell.Settings.SetTradeMakerDisclaimerAccepted(_shell.SessionInfo.UserId);

                    return true;
                }
                catch (Exception exception)
                {
                    if (Util.IsCriticalException(exception))
                        throw;

                    ClientStation.Log.Warn("TradeMakerDisclaimerForm.Confirm - Disclaimer acknowledge failed.", exception);
                }
            }
            return false;
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify
        /// the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeMakerDisclaimerForm));
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAccept = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // panelBrowser
            // 
            resources.ApplyResources(this.panelBrowser, "panelBrowser");
            // 
            // buttonPrint
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAccept
            // 
            resources.ApplyResources(this.buttonAccept, "buttonAccept");
            this.buttonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Click += new System.EventHandler(this.buttonAccept_Click);
            // 
            // TradeMakerDisclaimerForm
            // 
            this.AcceptButton = this.buttonAccept;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonAccept);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonPrint);
            this.Name = "TradeMakerDisclaimerForm";
            this.Controls.SetChildIndex(this.panelBrowser, 0);
            this.Controls.SetChildIndex(this.buttonPrint, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonAccept, 0);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// These are created in InitializeComponent. The form is not partial and declares neither
        /// panelBrowser nor webBrowser, so both are inherited from HtmlBaseForm.
        /// </summary>
        private  Button buttonPrint;
        private  Button buttonCancel;
        private  Button buttonAccept;
        #endregion
    }
}
